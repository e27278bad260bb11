/*
 * Wires the buttons of the in-game menu. Initialize hides most of them in minimum mode, stores a
 * callback for the click handlers and ties the friend badge contents to the menu button's open and
 * close events. RefreshReceivedFriendRequestCount mirrors a friend request count on two badges.
 * Most click handlers first invoke onClicked, then present a window directly, through
 * TutorialManager.Insert, or after a server status check.
 */
using System;
using UnityEngine;
using Model;
using UniRx;

public class IngameMenuWidget : MonoBehaviour
{
	[SerializeField] private GameObject settingButton;
	[SerializeField] private GameObject lobiButton;
	[SerializeField] private GameObject layoutButton;
	[SerializeField] private GameObject locationMatchingButton;
	[SerializeField] private GameObject familyTreeButton;
	[SerializeField] private GameObject announcementButton;
	[SerializeField] private BeginnerButton beginnerButton;
	[SerializeField] private IngameMenuButton menuButton;
	[SerializeField] private GameObject menuButtonRequestCountBadge;
	[SerializeField] private UILabel menuButtonRequestCountLabel;
	[SerializeField] private GameObject friendButtonBadgeContents;
	[SerializeField] private GameObject friendButtonRequestCountBadge;
	[SerializeField] private UILabel friendButtonRequestCountLabel;

	/// <summary>
	/// Stored by Initialize and invoked first in most click handlers; the null-conditional calls
	/// tolerate it being unset.
	/// </summary>
	private Action onClicked;

	public void Initialize(bool minimum, System.Action onClicked)
	{
		this.onClicked = onClicked;
		settingButton.SetActive(!minimum);
		lobiButton.SetActive(!minimum);
		layoutButton.SetActive(!minimum);
		// The location-matching button also requires AppConfig.IsJapanese.
		locationMatchingButton.SetActive(!minimum && AppConfig.IsJapanese);
		familyTreeButton.SetActive(!minimum);
		announcementButton.SetActive(!minimum);
		beginnerButton.Initialize(onClicked);

		menuButton.Initialize();
		// Friend badge contents are shown when menuButton reports it will open and hidden when it
		// will close.
		menuButton.onWillOpen = () => {
			friendButtonBadgeContents.SetActive(true);
		};
		menuButton.onWillClose = () => {
			friendButtonBadgeContents.SetActive(false);
		};
	}

	public void RefreshReceivedFriendRequestCount(int count)
	{
		// A count of zero or less hides both badges and leaves their labels unchanged; a positive
		// count writes the same number to both.
		if (count > 0) {
			menuButtonRequestCountBadge.SetActive(true);
			menuButtonRequestCountLabel.text = count.ToString();
			friendButtonRequestCountBadge.SetActive(true);
			friendButtonRequestCountLabel.text = count.ToString();
		}
		else {
			menuButtonRequestCountBadge.SetActive(false);
			friendButtonRequestCountBadge.SetActive(false);
		}
	}

	public void OnSettingButtonClicked()
	{
		onClicked?.Invoke();
		SingletonBehaviour<UIManager>.Instance.PresentUI<SettingWindow>("SettingWindow");
	}

	public void OnFriendButtonClicked()
	{
		onClicked?.Invoke();
		// Opening the friend list is handed to TutorialManager.Insert as an action under the
		// OpenFriend category, rather than called directly.
		SingletonBehaviour<TutorialManager>.Instance.Insert(
			SupplementalTutorialModel.Categories.OpenFriend,
			() => SingletonBehaviour<UIManager>.Instance.PresentUI<FriendListWindow>(),
			true
		);
	}

	public void OnLobiButtonClicked()
	{
		onClicked?.Invoke();
		var window = ConfirmWindow.GenerateYesNo(Localization.Get("IngameUIRoot.LobiButton.Dialog.Message"));
		// The external URL opens only when OK is pressed in the dialog.
		window.onOK = (ConfirmWindow _) => {
			Application.OpenURL(OfficialSite.LobiURL);
		};
	}

	public void OnLayoutButtonClicked()
	{
		onClicked?.Invoke();
		var parade = ParadeManager.Instance;
		// While a parade is marching, the layout window is blocked: a popup message appears at the
		// button's world position and the method returns.
		if (parade != null && parade.IsMarching) {
			var pos = layoutButton.transform.position;
			var message = Localization.Get("Layout.Parade.Message");
			SingletonBehaviour<PopupMessageNotifier>.Instance.NoticeMessageOnUI(message, pos);
			return;
		}
		SingletonBehaviour<TutorialManager>.Instance.Insert(
			SupplementalTutorialModel.Categories.Layouts,
			() => {
				var layoutSet = SingletonBehaviour<UIManager>.Instance.PresentUI<LayoutWindow>();
				layoutSet.Initialize();
			},
			true
		);
	}

	public void OnLocationMatchingButtonClicked()
	{
		// Only Available status opens the window; maintenance and every other code show a message.
		Api.LocationMatchingApi
		   .SocketServerStatus()
		   .WithLock()
		   .Done(status => {
			   if (status.code == SocketServerStatus.Code.Available) {
				   SingletonBehaviour<UIManager>.Instance.PresentUI<LocationMatchingWindow>();
			   }
			   else if (status.code == SocketServerStatus.Code.UnderMaintenance) {
				   var message = Localization.Get("LocationMatching.UnderMaintenance.Message");
				   ConfirmWindow.GenerateOK(message);
			   }
			   else {
				   var message = Localization.Get("LocationMatching.ConnectionError.Message");
				   ConfirmWindow.GenerateOK(message);
			   }
		   })
		   .AddTo(this);
	}

	public void OnFamilyTreeButtonClicked()
	{
		// Unlike most handlers here, onClicked is not invoked before changing scene.
		SceneController.Current.MoveScene("FamilyTree");
	}

	public void OnAnnouncementButtonClicked()
	{
		var announcement = SingletonBehaviour<UIManager>.Instance.PresentUI<AnnouncementWindow>();
		announcement.Initialize(null);
	}
}
