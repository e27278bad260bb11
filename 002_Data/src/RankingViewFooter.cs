/*
 * Page controls under the ranking list. It shows the current and last page through a localized
 * format, enables next and back based on the position, and forwards taps to the callbacks set in
 * Initialize.
 */
using UnityEngine;
using System;

public class RankingViewFooter : MonoBehaviour
{
	[SerializeField]
	private UILabel pagerLabel;

	[SerializeField]
	private UIButton nextPagerButton;

	[SerializeField]
	private UIButton backPagerButton;

	[SerializeField]
	private UIButton ownersRankingButton;

	private Action<bool> onPagerButton;

	private Action onOwnerRankingButton;

	public void Initialize(Action<bool> onPagerButton,
	                       Action onOwnerRankingButton)
	{
		this.onPagerButton = onPagerButton;
		this.onOwnerRankingButton = onOwnerRankingButton;

		// Placeholder page numbers shown until the first UpdateView.
		pagerLabel.text = Localization.Format("RankingViewFooter.Pager", "-", "-");
	}

	public void UpdateView(int currentPage, int lastPage)
	{
		SetPageLabel (currentPage, lastPage);
		UpdatePagerButtonView (currentPage, lastPage);

		// Turns the owner button back on after DisableButtons switched it off for a load.
		ownersRankingButton.isEnabled = true;
	}

	public void DisableButtons()
	{
		backPagerButton.isEnabled = false;
		nextPagerButton.isEnabled = false;
		ownersRankingButton.isEnabled = false;
	}

	private void SetPageLabel (int currentPage, int lastPage)
	{
		pagerLabel.text = Localization.Format("RankingViewFooter.Pager", currentPage, lastPage);
	}

	private void UpdatePagerButtonView(int currentPage, int lastPage)
	{
		// Example: on page 1 of 10, back is off and next is on; on page 10 of 10, next is off.
		nextPagerButton.isEnabled = currentPage < lastPage;
		backPagerButton.isEnabled = currentPage > 1;
	}

	public void OnNextPagerButton ()
	{
		// Taps before Initialize are ignored because no callback is set yet.
		if (onPagerButton != null) {
			onPagerButton (true);
		}
	}

	public void OnBackPagerButton ()
	{
		if (onPagerButton != null) {
			onPagerButton (false);
		}
	}

	public void OnOwnersRankingButton ()
	{
		if (onOwnerRankingButton != null) {
			onOwnerRankingButton ();
		}
	}
}
