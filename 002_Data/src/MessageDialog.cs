/*
 * Shows one letter in full and claims its attachments the first time it is opened. Initialize must
 * come before Start. It stores the LetterModel, and for an unreceived letter it lowers the unread
 * count and asks the model to receive it. It then grants each attachment kind, with each grant
 * attaching a follow effect to a homing icon. Start strips an optional link tag from the body,
 * keeps its text as the web target and lays out the buttons to match.
 */
using System;
using System.Text.RegularExpressions;
using UniRx;
using UnityEngine;

using Model;

public class MessageDialog : WindowUI
{
	private const int facilityReapUIPanelDepth = 100;
	private const int OKButtonLeftAnchorAbsolute = -30;
	private const int OKButtonLeftAnchorAbsoluteWithWebButton = 100;
	private const int OKButtonSpriteWidth = 280;
	private const int OKButtonSpriteWidthWithWebButton = 155;

	[SerializeField]
	private UILabel bodyLabel;

	[SerializeField]
	private GameObject effectPos;

	[SerializeField]
	private GameObject webButtonObject;

	[SerializeField]
	private UISprite okButtonSprite;

	private LetterModel mailboxModel;
	private Action onDeleteListener;
	private string mailboxUrl;


	public Action OnDeleteListener
	{
		set
		{
			this.onDeleteListener = value;
		}
	}


	private void Start()
	{
		this.UpdateView();
	}

    
	private void UpdateView()
	{
		string rawMessage = mailboxModel.Message;
		string matchString;
		bool isMatch = this.SearchLinkTag(out matchString);

		if (isMatch)
		{
			rawMessage = rawMessage.Replace(matchString, string.Empty);
			// For a body containing <link> wall </link>, this keeps "wall" after trimming.
			// OnWebButton treats that value as a request for the in-game ads window instead of a
			// URL.
			this.mailboxUrl = matchString.Replace("<link>", string.Empty).Replace("</link>", string.Empty).Trim();
		}

		// なぜか直接入力すると黒でなく紺とかになるので黒指定する
		this.bodyLabel.text = "[000000]" + rawMessage + "[-]";

		this.AdjustButtonsLayout(isMatch);
	}

	private bool SearchLinkTag(out string matchString)
	{
		// The dot does not match a newline and the star is greedy, so the tag must sit on one
		// line. The match runs from the first opening tag to the last closing tag on that line.
		Regex reg = new Regex("<link>(.*)</link>", RegexOptions.IgnoreCase);
		Match m = reg.Match(this.mailboxModel.Message);
		matchString = m.Value;

		return m.Success;
	}

	private void AdjustButtonsLayout(bool isDisplayWebButton)
	{
		if (isDisplayWebButton)
		{
			this.okButtonSprite.rightAnchor.Set(this.webButtonObject.transform, 1.0f, OKButtonLeftAnchorAbsoluteWithWebButton);
			this.okButtonSprite.width = OKButtonSpriteWidthWithWebButton;
		}
		else
		{
			this.okButtonSprite.leftAnchor.Set(this.webButtonObject.transform, 0.0f, OKButtonLeftAnchorAbsolute);
			this.okButtonSprite.width  = OKButtonSpriteWidth;
		}
		// Resetting and updating the anchors makes the changed anchor and width take effect before
		// the web button is shown or hidden.
		this.okButtonSprite.ResetAnchors();
		this.okButtonSprite.UpdateAnchors();

		this.webButtonObject.SetActive(isDisplayWebButton);
	}


	public void Initialize(LetterModel model)
	{
		this.mailboxModel = model;

		if (!this.mailboxModel.AlreadyReceived)
		{
			this.PresentRecieve();
		}
	}


	private void PresentRecieve()
	{
		// The count drops as soon as the receive request starts, before Done reports success.
		IngameController.Instance.User.popularity.unreadLetterCount--;

		// Each attachment kind is checked on the letter returned by Receive, so one letter can
		// grant several kinds. AddTo(this) ties the subscription to this dialog's lifetime.
		this.mailboxModel.Receive()
		.Done(
			(LetterModel letter) =>
			{
				if (letter.ContainsDecoration)
				{
					this.ReceiveDecoration(letter);
				}

				if (letter.ContainsItem)
				{
					this.ReceiveItem(letter);
				}

				if (letter.ContainsMoney)
				{
					this.ReceiveMoney(letter);
				}

				if (letter.ContainsCrystal)
				{
					this.ReceiveCrystal(letter);
				}
			}
		)
		.AddTo(this);
	}

	private void ReceiveDecoration(LetterModel letter)
	{
		MstFacility fac = letter.MstDecoration;
		int count = letter.MstDecorationAmount.Value;
		var facilityManager = SingletonBehaviour<FacilityManager>.Instance;
		facilityManager.AddPresentDecoration(fac.Id, count);
		// The shop entry supplies the icon image and is recorded in ShopStorage, after which the
		// shop menu is refreshed.
		MstShop shop = MstShop.FindByFacilityID(fac.Id);
		var icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingDecorationIcon(Vector3.zero, shop.ImagePath, count);
		this.SetHomingEffect(icon);
		ShopStorage.Record(shop);
		IngameController.Instance.IngameUIRoot.Shop.UpdateMenuItem();
	}

	private void ReceiveItem(LetterModel letter)
	{
		HomingIcon icon = null;
		int itemCount = letter.MstItemAmount.GetValueOrDefault();
		// Costume patterns and ordinary items are granted through different IngameController
		// calls, and both return the homing icon that gets the effect.
		if (letter.MstItem.IsCostumePattern)
		{
			icon = IngameController.Instance.ObtainCostumePatternWithHomingIcon(letter.MstItem, itemCount, Vector3.zero);
		}
		else
		{
			icon = IngameController.Instance.ObtainItemWithHomingIcon(letter.MstItem, itemCount, Vector3.zero);
		}
		this.SetHomingEffect(icon);
	}

	private void ReceiveMoney(LetterModel letter)
	{
		int money = letter.Money.Value;
		Game.User.Money += money;
		HomingIcon icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingMoneyIcon(Vector3.zero, money);
		this.SetHomingEffect(icon);
	}

	private void ReceiveCrystal(LetterModel letter)
	{
		int crystal = letter.Crystal.Value;
		Game.User.Crystal += crystal;
		HomingIcon icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingCrystalIcon(Vector3.zero, crystal);
		this.SetHomingEffect(icon);
	}


	public void OnOKButton()
	{
		this.navigation.Back(true);
	}


	public void OnDeleteButton()
	{
		ConfirmWindow confirmWindow = ConfirmWindow.GenerateYesNo(Localization.Get("MessageDialog.Message"), null);
		// Nothing happens unless the player confirms. From the mailbox, the delete listener
		// rebuilds the list before this dialog navigates back.
		confirmWindow.onOK = (w) =>
		{
			this.mailboxModel.Destroy();
			if (this.onDeleteListener != null)
			{
				this.onDeleteListener();
			}

			this.navigation.Back(true);
		};
	}


	public void OnWebButton()
	{
		if (this.mailboxUrl.ToLower() == "wall")
		{
			SingletonBehaviour<UIManager>.Instance.PresentUI<MailToWallAdsWindow>();
		}
		else
		{
			Application.OpenURL(this.mailboxUrl);
		}
	}

	private void SetHomingEffect(HomingIcon icon)
	{
		// UIEffFollowのために、HomingIconのパネルの深度を変えておく
		icon.FacilityPanel.depth = facilityReapUIPanelDepth;
		Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
	}
}
