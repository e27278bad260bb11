/*
 * Shows the detail panel of the balloon screen: the selected cargo's item, rewards and help
 * buttons, or the flight panel once every cargo is packed. Initialize stores the balloon model,
 * the owner flag and the viewed player. Each later UpdateView call then picks the owner or
 * neighbor layout from the selection and the all-packed flag. The public button handlers only
 * forward to callback fields, which BalloonView assigns and which must be set before a tap.
 */
using UnityEngine;
using UniRx;

public class BalloonViewDetail : MonoBehaviour
{
	[SerializeField]
	private GameObject selectingDetail;

	[SerializeField]
	private UIButton sellbutton;

	[SerializeField]
	private InventoryItem inventoryItem;

	[SerializeField]
	private UILabel cargoRewardPointLabel;

	[SerializeField]
	private UILabel cargoRewardRankPointLabel;

	[SerializeField]
	private UILabel cargoRewardExpLabel;

	[SerializeField]
	private UILabel cargoRewardMoneyLabel;

	[SerializeField]
	private UISprite cargoRewardPointDisableSprite;

	[SerializeField]
	private UISprite cargoRewardRankPointDisableSprite;

	[SerializeField]
	private UISprite cargoRewardExpDisableSprite;

	[SerializeField]
	private UISprite cargoRewardMoneyDisableSprite;

	[SerializeField]
	private UILabel helperLabel;

	[SerializeField]
	private UIButton flightBalloonButton;

	[SerializeField]
	private UILabel flightHelperLabel;

	[SerializeField]
	private GameObject flightDetail;

	[SerializeField]
	private UILabel flightRemainCountLabel;

	[SerializeField]
	private GameObject helpButtons;

	[SerializeField]
	private UILabel neighborHelpLabel;

	[SerializeField]
	private UILabel friendHelpButtonLabel;

	[SerializeField]
	private UILabel globalHelpButtonLabel;

	[SerializeField]
	private UIButton changeCargoButton;
	/// <summary>
	/// Shared reference to the model BalloonView loaded. Each update reads the cargos and shipping
	/// state from it.
	/// </summary>
	private BalloonModel balloonModel;
	/// <summary>
	/// Picks the owner or neighbor layout, and whether rewards for help-requested cargos are
	/// replaced by a help text.
	/// </summary>
	private bool isOwnBalloon;

	public System.Action onShippingButtonTap;
	public System.Action onPackButtonTap;
	public System.Action<BalloonCargoModel.HelpType> onHelpButtonTap;
	public System.Action onChangeButtonTap;

	/// <summary>
	/// The viewed neighbor. It is null on the own balloon, where it is never read.
	/// </summary>
	private UserProfileModel playerModel;

	public void Initialize(BalloonModel balloonModel, bool isOwnBalloon, UserProfileModel player)
	{
		this.balloonModel = balloonModel;
		this.isOwnBalloon = isOwnBalloon;
		this.playerModel = player;
		// Default helper text. The neighbor layout overwrites it with its own texts.
		this.helperLabel.text = Localization.Get("BalloonViewDetail.Owner.SelectingHelpLabel");
	}

	public void UpdateView(BalloonCargoModel selectingCargo, bool isAllPacked)
	{
		if (this.isOwnBalloon)
		{
			UpdateViewOwner(selectingCargo, isAllPacked);
		}
		else
		{
			UpdateViewNeighbor(selectingCargo, isAllPacked, this.playerModel);
		}
	}

	private void SetItemIcon(BalloonCargoModel cargoModel)
	{
		// Looks up the player's own held item, even on a neighbor's balloon.
		var itemModel = Game.User.Items.FindByMstID(cargoModel.MstItem.Id);
		this.inventoryItem.Initialize(itemModel);
		// Grays the icon when too few are held. Example: 3 held of 5 required shows a gray icon
		// and a red "3[-]/5". The [-] ends the red color, so the required part keeps the label's
		// color.
		var gray = itemModel.amount < cargoModel.amount;
		this.inventoryItem.SetColor(gray ? Color.gray : Color.white);
		this.inventoryItem.SetAmountLabelText(itemModel.amount + "[-]/" + cargoModel.amount, gray ? Color.red : Color.white);
	}

	private void UpdateViewOwner(BalloonCargoModel cargoModel, bool isAllPacked)
	{
		// The sell button state is set first. The branches below only change the other panels.
		UpdateSellButtonView(cargoModel, isAllPacked);
		// Help labels are only refreshed when a cargo is selected.
		if (cargoModel != null) UpdateHelpButtonLabels(cargoModel);
		// Branch order matters: shipping ended wins over all packed, which wins over no selection.
		// Example: a finished balloon shows a remaining count of 0 and a disabled flight button
		// even with a cargo selected.
		if (this.balloonModel.IsShippingEnd)
		{
			this.helperLabel.enabled = false;
			this.selectingDetail.SetActive(false);
			this.flightDetail.SetActive(true);
			this.flightRemainCountLabel.text = "0";
			this.flightBalloonButton.isEnabled = false;
			this.flightHelperLabel.enabled = false;
		}
		else if (isAllPacked)
		{
			this.helperLabel.enabled = false;
			this.selectingDetail.SetActive(false);
			this.flightDetail.SetActive(true);
			// Once all cargos are packed, shows how many shipments remain, taken from the balloon
			// model.
			this.flightRemainCountLabel.text = this.balloonModel.GetRemainShipCount(true).ToString();
		}
		else if (cargoModel == null)
		{
			this.helperLabel.enabled = true;
			this.selectingDetail.SetActive(false);
			this.flightDetail.SetActive(false);
		}
		else
		{
			this.helperLabel.enabled = false;
			this.selectingDetail.SetActive(true);
			this.flightDetail.SetActive(false);
			SetItemIcon(cargoModel);

			SetCargoRewardLabel(cargoModel);

			// The cargo can only be changed while no help is requested.
			this.changeCargoButton.isEnabled = cargoModel.helpType == BalloonCargoModel.HelpType.NoHelp;
		}
	}

	private void UpdateViewNeighbor(BalloonCargoModel cargoModel, bool isAllPacked, UserProfileModel player)
	{
		UpdateSellButtonView(cargoModel, isAllPacked);
		// Neighbors never see the help buttons or the flight panel.
		this.helpButtons.SetActive(false);
		this.flightDetail.SetActive(false);

		// True if the player can pack any cargo. That needs a cargo that is not yet packed, has
		// help requested, is open to everyone or to a friend viewer, and has a required level at
		// most the player's level.
		var result = this.balloonModel.Cargos.Exists(m =>
			!m.IsPacked
			&& m.helpType != BalloonCargoModel.HelpType.NoHelp
			&& (m.helpType == BalloonCargoModel.HelpType.GlobalHelp || player.IsFriend)
			&& m.RequiredLevel <= Game.User.Level);
		// If no cargo is open to this player, the sell button is hidden whatever is selected.
		if (!result)
		{
			this.helperLabel.enabled = true;
			this.helperLabel.text = Localization.Get("BalloonViewDetail.Neighbors.NotHelperText");
			this.sellbutton.gameObject.SetActive(false);
			this.selectingDetail.SetActive(false);
			this.neighborHelpLabel.enabled = false;
		}
		else if (cargoModel == null)
		{
			this.helperLabel.enabled = true;
			this.helperLabel.text = Localization.Get("BalloonViewDetail.Neighbors.HelperText");
			this.sellbutton.gameObject.SetActive(true);
			this.sellbutton.isEnabled = false;
			this.selectingDetail.SetActive(false);
			this.neighborHelpLabel.enabled = false;
		}
		else
		{
			this.helperLabel.enabled = false;
			this.sellbutton.gameObject.SetActive(true);
			// Applies the same four conditions as the check above to the selected cargo alone.
			this.sellbutton.isEnabled = !cargoModel.IsPacked
				&& cargoModel.helpType != BalloonCargoModel.HelpType.NoHelp
				&& (cargoModel.helpType == BalloonCargoModel.HelpType.GlobalHelp || player.IsFriend)
				&& cargoModel.RequiredLevel <= Game.User.Level;
			this.selectingDetail.SetActive(true);
			this.neighborHelpLabel.enabled = true;
			SetItemIcon(cargoModel);
			SetCargoRewardLabel(cargoModel);
		}
	}

	private void UpdateSellButtonView(BalloonCargoModel cargoModel, bool isAllPacked)
	{
		this.sellbutton.gameObject.SetActive(true);
		// Owner rule: the button is enabled only when a cargo is selected, not packed and without
		// a help request. The neighbor layout then overrides the enabled state.
		if (cargoModel == null)
		{
			this.sellbutton.isEnabled = false;
		}
		else
		{
			var isActive = !cargoModel.IsPacked && cargoModel.helpType == BalloonCargoModel.HelpType.NoHelp;
			this.sellbutton.isEnabled = isActive;
		}
	}

	/// <summary>
	/// Ui Reload
	/// ヘルプボタンの文言
	/// </summary>
	/// <param name="cargoModel">CargoModel</param>
	private void UpdateHelpButtonLabels(BalloonCargoModel cargoModel)
	{
		// The button for the help type already in use shows the cancel text. This matches
		// BalloonView treating a repeat tap as a cancel.
		switch (cargoModel.helpType)
		{
			case BalloonCargoModel.HelpType.NoHelp:
				this.friendHelpButtonLabel.text = Localization.Get("BalloonViewDetail.FriendHelpButtonLabel");
				this.globalHelpButtonLabel.text = Localization.Get("BalloonViewDetail.GlobalHelpButtonLabel");
				break;

			case BalloonCargoModel.HelpType.GlobalHelp:
				this.friendHelpButtonLabel.text = Localization.Get("BalloonViewDetail.FriendHelpButtonLabel");
				this.globalHelpButtonLabel.text = Localization.Get("BalloonViewDetail.HelpButtonLabel.Cancel");
				break;

			case BalloonCargoModel.HelpType.FriendHelp:
				this.friendHelpButtonLabel.text = Localization.Get("BalloonViewDetail.HelpButtonLabel.Cancel");
				this.globalHelpButtonLabel.text = Localization.Get("BalloonViewDetail.GlobalHelpButtonLabel");
				break;

			default:
				break;
		}
	}

	private void SetCargoRewardLabel(BalloonCargoModel cargoModel)
	{
		// Nothing changes without a selection.
		if (cargoModel == null)
			return;

		// On the player's own balloon, a help-requested cargo shows the help text and disable
		// sprites in place of every reward number. Neighbors always see the numbers.
		var isHelp = cargoModel.helpType != BalloonCargoModel.HelpType.NoHelp;

		// The point label is set first and overwritten below in the help case.
		this.cargoRewardPointLabel.text = cargoModel.RewardPoint.ToString();
		this.cargoRewardPointDisableSprite.enabled = isHelp && isOwnBalloon;
		this.cargoRewardRankPointDisableSprite.enabled = isHelp && isOwnBalloon;
		this.cargoRewardExpDisableSprite.enabled = isHelp && isOwnBalloon;
		this.cargoRewardMoneyDisableSprite.enabled = isHelp && isOwnBalloon;
		if (isHelp && isOwnBalloon)
		{
			var str = Localization.Get("BalloonViewDetail.HelpReward");
			this.cargoRewardPointLabel.text = str;
			this.cargoRewardRankPointLabel.text = str;
			this.cargoRewardExpLabel.text = str;
			this.cargoRewardMoneyLabel.text = str;
		}
		else
		{
			this.cargoRewardRankPointLabel.text = cargoModel.RewardRankPoint.ToString();
			this.cargoRewardExpLabel.text = cargoModel.RewardExp.ToString();
			this.cargoRewardMoneyLabel.text = cargoModel.RewardMoney.ToString();
		}
	}

	public void ShippingButtonActive(bool active)
	{
		this.flightBalloonButton.isEnabled = active;
	}

	/// <summary>
	/// 「梱包する」ボタンが押されたとき
	/// </summary>
	public void OnPackButton()
	{
		// The callbacks are invoked without a null check, so BalloonView must have assigned them.
		// onShippingButtonTap comes from BalloonView.Initialize; the others come from
		// InitializeView.
		onPackButtonTap();
	}

	/// <summary>
	/// 友達に求助するボタンが押された
	/// </summary>
	public void OnHelpFriendButton()
	{
		var helpType = BalloonCargoModel.HelpType.FriendHelp;
		onHelpButtonTap(helpType);
	}

	/// <summary>
	/// 全球に求助するボタンが押された
	/// </summary>
	public void OnHelpGlobalButton()
	{
		var helpType = BalloonCargoModel.HelpType.GlobalHelp;
		onHelpButtonTap(helpType);
	}

	/// <summary>
	/// 荷物の変更ボタン
	/// </summary>
	public void OnChangeCargoButton()
	{
		this.onChangeButtonTap();
	}

	/// <summary>
	/// 気球を飛ばすボタンが押された
	/// </summary>
	public void OnFlightBalloonButton()
	{
		onShippingButtonTap();
	}
}
