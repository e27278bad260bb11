/*
 * One row in a trade-ship avatar picker, bound to an avatar container. Initialize stores the
 * container and callbacks, sets the selection and joined markers, and redraws from the user's
 * avatar whose id matches the container's AvatarId. The avatar panel is created on the first call
 * and reused afterwards, so an element can be rebound to another container. Tapping passes the
 * element itself to the select or detail callback.
 */
using UnityEngine;
using UniRx;
using Model;

public class TradeShipAvatarSelectElement : MonoBehaviour
{
	[SerializeField] Transform avatarPanelRoot;
	[SerializeField] Prefab avatarPanelPrefab;
	[SerializeField] UIAvatarNameView nameView;
	[SerializeField] GameObject selection;
	[SerializeField] NGUIAvatarIcon overlayView;
	[SerializeField] TradeShipAvatarStatusWidget avatarStatusWidget;
	[SerializeField] GameObject joinView;
	[SerializeField] GameObject captainIcon;
	TradeShipAvatarContainerModel container;
	System.Action<TradeShipAvatarSelectElement> onSelect;
	System.Action<TradeShipAvatarSelectElement> onDetail;
	AvatarPanel avatarPanel;

	public TradeShipAvatarContainerModel Container { get { return container; } }

	public void Initialize (TradeShipAvatarContainerModel container, bool selected, bool joined, System.Action<TradeShipAvatarSelectElement> onSelect, System.Action<TradeShipAvatarSelectElement> onDetail)
	{
		this.container = container;
		if (avatarPanel == null) {
			avatarPanel = avatarPanelPrefab.InstantiateTo<AvatarPanel> (avatarPanelRoot.transform);
			// The options start from no icons, then turn on bring-friend and the marriage and
			// proposal related icons.
			var option = AvatarPanel.IconOption.None;
			option.married = true;
			option.bringFriend = true;
			option.marriageActivity = true;
			option.proposalSent = true;
			option.proposalReceived = true;
			option.proposalHesitant = true;
			avatarPanel.Option = option;
		}
		this.onSelect = onSelect;
		this.onDetail = onDetail;
		Selection = selected;
		Join = joined;
		UpdateView ();
	}

	/// <summary>
	/// Both flags are stored only as the active state of their marker objects.
	/// </summary>
	public bool Selection {
		get { return selection.activeSelf; }
		set { selection.SetActive (value); }
	}

	public bool Join {
		get { return joinView.activeSelf; }
		set { joinView.SetActive (value); }
	}

	public void OnSetActiveSelection ()
	{
		Selection = !selection.activeSelf;
	}

	public void OnSelect ()
	{
		onSelect (this);
	}

	public void OnDetail ()
	{
		onDetail (this);
	}

	void UpdateView ()
	{
		var avatarModel = Game.User.Avatars.Find (a => a.id == container.AvatarId);
		avatarPanel.Initialize (avatarModel, Game.User.Proposals.ToList (), false);
		nameView.Initialize (avatarModel);
		captainIcon.SetActive (container.IsCaptain);
		// The overlay icon takes the panel's control after the panel has been initialized with the
		// avatar.
		overlayView.SetNGUIAvatar (avatarPanel.Control);
		avatarStatusWidget.Avatar = avatarModel;
	}
}
