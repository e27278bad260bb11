/*
 * Shows a current member count against a required count, and the current count is colored red with
 * NGUI markup while it is below the requirement.
 */
using UnityEngine;

public class ParadeMemberCountLabel : MonoBehaviour
{
	[SerializeField]
	private UILabel provisionCountLabel;
	[SerializeField]
	private UILabel currentCountLabel;

	private int provisionCount;
	private int currentCount;

	/// <summary>
	/// Only stores the values; Start draws them, and later changes go through SetCurrentCount.
	/// </summary>
	public void Initialize (int currentCount, int provisionCount)
	{
		this.currentCount = currentCount;
		this.provisionCount = provisionCount;
	}

	public void SetCurrentCount (int currentCount)
	{
		this.currentCount = currentCount;
		UpdateView ();
	}

	private void Start ()
	{
		UpdateView ();
	}

	private void UpdateView ()
	{
		// For example, current 2 with provision 3 renders a red 2, while 3 of 3 renders plain.
		if (currentCount < provisionCount) {
			currentCountLabel.text = string.Format ("[c30000]{0}[-]", currentCount);
		}
		else {
			currentCountLabel.text = currentCount.ToString ();
		}
		provisionCountLabel.text = provisionCount.ToString ();
	}
}
