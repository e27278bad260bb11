/*
 * Confirms spending crystals on an action, showing the cost, an optional notice, and optional
 * item, costume or gender icons. Factories create the window via ConfirmWindow and initialize it
 * with either a fixed cost or a RemainingCounter. With a counter, Update recomputes and redisplays
 * the cost each frame and closes the window once the counter completes. OK locks the buttons and
 * asks GameController to consume the crystals: on success onUseCrystal gets a callback that
 * applies the purchase, unlocks and closes; otherwise the buttons unlock and onChargeCrystal runs.
 */
using System;
using UnityEngine;
using Model;

public class UseDiamondWindow : ConfirmWindow {

	public enum WindowType {
		Common = 0,
		Church = 1,
	}

	[SerializeField] UILabel noticeLabel;
	[SerializeField] UILabel diamondLabel;
	[SerializeField] UIGrid labelGrid;
	[SerializeField] UI2DSprite icon;
	[SerializeField] UISprite commonBackground;
	[SerializeField] UISprite churchBackground;
	[SerializeField] GameObject genderObj;
	[SerializeField] GameObject maleIcon;
	[SerializeField] GameObject femaleIcon;

	int needCrystal;
	RemainingCounter counter;
	WindowType type;

	/// <summary>
	/// Any value other than Common shows the church background.
	/// </summary>
	public WindowType Type {
		get { return type; }
		set {
			type = value;
			if (type == WindowType.Common) {
				commonBackground.gameObject.SetActive(true);
				churchBackground.gameObject.SetActive(false);
			} else {
				commonBackground.gameObject.SetActive(false);
				churchBackground.gameObject.SetActive(true);
			}
		}
	}

	public static UseDiamondWindow GenerateYesNo(string message, int needCrystal, string noticeMessage = "") {
		var d = ConfirmWindow.GenerateYesNo<UseDiamondWindow>(message);
		d.Initialize(needCrystal, noticeMessage);
		return d;
	}

	public static UseDiamondWindow GenerateYesNo(string message, RemainingCounter counter, string noticeMessage = "") {
		var d = ConfirmWindow.GenerateYesNo<UseDiamondWindow>(message);
		d.Initialize(counter, noticeMessage);
		return d;
	}

	public static UseDiamondWindow Generate(string message, int needCrystal, string okString, string cancelString, string noticeMessage = "") {
		var d = ConfirmWindow.Generate<UseDiamondWindow>(message, okString, cancelString);
		d.Initialize(needCrystal, noticeMessage);
		return d;
	}

	public static UseDiamondWindow Generate(string message, RemainingCounter counter, string okString, string cancelString, string noticeMessage = "") {
		var d = ConfirmWindow.Generate<UseDiamondWindow>(message, okString, cancelString);
		d.Initialize(counter, noticeMessage);
		return d;
	}

	protected void Initialize(int needCrystal, string noticeMessage = "") {
		InitializeCommon(needCrystal, noticeMessage);
	}

	protected void Initialize(RemainingCounter counter, string noticeMessage = "") {
		this.counter = counter;
		InitializeCommon(this.counter.CalculateAmountOfCrystal(), noticeMessage);
	}

	void InitializeCommon(int needCrystal, string noticeMessage) {
		this.needCrystal = needCrystal;
		diamondLabel.text = needCrystal.ToString();

		// A non-empty notice is shown; the default empty string hides the label.
		if (noticeMessage != string.Empty) {
			noticeLabel.text = noticeMessage;
			noticeLabel.gameObject.SetActive(true);
		} else {
			noticeLabel.gameObject.SetActive(false);
		}

		// Icon is optional.
		if (labelGrid != null) {
			labelGrid.Reposition();
		}
		// Clears any earlier sprite and collapses the icon until a Set...Icon method loads one.
		if (icon != null) {
			icon.sprite2D = null;
			SetIconActive(false);
		}
	}

	public void SetItemIcon(int mstItemId) {
		if (icon == null) {
			return;
		}
		var tex = Model.MstItem.FindById(mstItemId).ImagePath;
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(tex,
			delegate(Sprite sprite) {
				icon.sprite2D = sprite;
				SetIconActive(true);
			});
	}

	public void SetCostumeIcon(MstCostume mstCostume, MstCostumeColor mstColor) {
		if (icon == null) {
			return;
		}
		// Unlike SetItemIcon, the icon is activated at once, before the sprite arrives; the
		// callback checks that the window still exists and that the sprite loaded.
		SingletonBehaviour<AssetManager>.Instance.Get<Sprite>(mstCostume.ThumbnailPath(mstColor),
			sprite => {
				if (!AlreadyDestroyed() && sprite != null) {
					icon.sprite2D = sprite;
				}
			});
		SetIconActive(true);
	}

	public void SetGenderIcon(AvatarModel.Gender gender) {
		genderObj.SetActive(true);
		var isMale = (gender == AvatarModel.Gender.Male);
		maleIcon.SetActive(isMale);
		femaleIcon.SetActive(!isMale);
	}

	void SetIconActive(bool active) {
		if (active) {
			// Copying the height makes the icon square; hiding it sets the width to 0.
			icon.width = icon.height;
			icon.enabled = true;
		} else {
			icon.width = 0;
			icon.enabled = false;
		}
	}

	public Action<Action<int, Vector3>> onUseCrystal;
	public Action onChargeCrystal;

	public override void OnOKButtonClicked() {
		if (onOK != null) {
			// アイテム消費ウィンドウを拡張するときの作業が漏れないように制限。
			Debug.LogError("Invalid onOK delegate. Instead use onUseCrystal.");
		}
		// Buttons stay locked until the success callback, the failure branch or CancelUseCrystal
		// unlocks them.
		isOK = true;
		LockButtons();
		// A counter's cost changes over time, so it is recomputed at the moment of confirmation.
		if (counter != null) {
			this.needCrystal = counter.CalculateAmountOfCrystal();
		}
		SingletonBehaviour<GameController>.
			Instance.TryConsumeCrystal(this.needCrystal, applyMethod => {
				if (onUseCrystal != null) {
					Action<int, Vector3> callback = (amount, pos) => {
						applyMethod(amount, pos);
						UnlockButtons();
						Close();
					};
					// A disabled component gets no Update, so the counter can no longer change the
					// cost or close the window while onUseCrystal runs.
					enabled = false;
					onUseCrystal(callback);
				}
			}, () => {
				UnlockButtons();
				if (onChargeCrystal != null) {
					onChargeCrystal();
				}
			});
	}

	private bool isCompletedWork = false;

	public void SortLabelLayer(Comparison <Transform> customSort) {
		labelGrid.sorting = UIGrid.Sorting.Custom;
		labelGrid.onCustomSort = customSort;
	}

	/// <summary>
	/// Disabling here also stops Update from calling Close again on later frames.
	/// </summary>
	public override void Close(bool animation) {
		enabled = false;
		base.Close(animation);
	}

	public void CancelUseCrystal() {
		UnlockButtons();
	}

	void Update() {
		if (counter != null) {
			needCrystal = counter.CalculateAmountOfCrystal();
			diamondLabel.text = needCrystal.ToString();
			if (counter.IsCompleted()) {
				Close();
			}
		}
	}
}
