/*
 * Shows a user's popularity figures. Initialize fills the title with the user's nickname and
 * writes the friend, bookmark and visitor counts from user.popularity.
 */
using UnityEngine;

public class PopularityWindow : WindowUI
{
	[SerializeField]
	private UILabel titleLabel;

	[SerializeField]
	private UILabel friendNumLabel;

	[SerializeField]
	private UILabel bookmarkNumLabel;

	[SerializeField]
	private UILabel visitorNumLabel;

	/// <summary>
	/// Must be called before the window is shown; the labels are not refreshed afterwards.
	/// </summary>
	public void Initialize(UserModel user)
	{
		titleLabel.text = Localization.Format("PopularityWindow.Title", user.Nickname);
		friendNumLabel.text = user.popularity.friendCount.ToString();
		bookmarkNumLabel.text = user.popularity.bookmarkedCount.ToString();
		visitorNumLabel.text = user.popularity.visitorCount.ToString();
	}
}
