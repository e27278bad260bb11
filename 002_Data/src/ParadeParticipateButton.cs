/*
 * Participation button for one friend parade: it shows one of three views chosen from the
 * participation state, and it forwards clicks to the action passed to Initialize.
 */
using System;
using UnityEngine;
using UniRx;

public class ParadeParticipateButton : MonoBehaviour
{
	[SerializeField]
	private GameObject participateView;
	[SerializeField]
	private GameObject reassignView;
	[SerializeField]
	private GameObject completedView;
	[SerializeField]
	private UIButton button;
	[SerializeField]
	private UILabel availableCountLabel;
	[SerializeField]
	private UILabel reassignAvailableCountLabel;
	[SerializeField]
	private UILabel reassignParticipatingCountLabel;

	private Action onClick;
	private ParadeParticipationSummaryModel participation;

	public void Initialize (ParadeParticipationSummaryModel participation, Action onClick)
	{
		this.participation = participation;
		this.onClick = onClick;
		UpdateView ();
	}

	public void OnClicked ()
	{
		onClick ();
	}

	private void UpdateView ()
	{
		// All three views are hidden first, so only one is active after the branches below.
		participateView.SetActive (false);
		reassignView.SetActive (false);
		completedView.SetActive (false);

		// A finished or expired parade disables the button and shows the completed view.
		if (participation.IsFinished || participation.IsExpired) {
			button.isEnabled = false;
			completedView.SetActive (true);
			return;
		}

		button.isEnabled = true;
		// With no members placed, the join view shows the available slots; otherwise the reassign
		// view shows both the available and the participating counts.
		if (participation.Members.Count == 0) {
			participateView.SetActive (true);
			availableCountLabel.text = participation.Parade.AvailableCount.ToString ();
		}
		else {
			reassignView.SetActive (true);
			reassignAvailableCountLabel.text = participation.Parade.AvailableCount.ToString ();
			reassignParticipatingCountLabel.text = participation.Members.Count.ToString ();
		}
	}
}
