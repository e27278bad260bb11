/*
 * Builds the top status bar: money, crystals, avatar counts, popularity and the university and
 * trade summaries. Initialize in minimum mode shows only money and crystals. Either way it polls
 * the crystal sale icons every second. The click callback passed in is forwarded to the child
 * summaries and runs before each window opens.
 */
using System.Linq;
using UnityEngine;
using UniRx;
using Model;

public class UserStatusWidget : MonoBehaviour {

	[SerializeField]
	private UILabel moneyLabel;
	[SerializeField]
	private Transform moneyIcon;
	[SerializeField]
	private UILabel diamondLabel;
	[SerializeField]
	private Transform diamondIcon;
	[SerializeField]
	private UILabel avatarLabel;
	[SerializeField]
	private UILabel popularityLabel;
	[SerializeField]
	private UILabel universityTopCountLabel;
	[SerializeField]
	private GameObject diamondSaleIcon;
	[SerializeField]
	private GameObject diamondBigSaleIcon;
	[SerializeField]
	private GameObject wallAdIcon;
	[SerializeField]
	private UniversitySummaryLabel universitySummary;
	[SerializeField]
	private GameObject popularityObject;
	[SerializeField]
	private GameObject avatarObject;
	[SerializeField]
	private TradeSummaryLabel tradeSummary;

	private System.Action onClicked;
	public Transform MoneyIconTransform { get { return moneyIcon; } }
	public Transform DiamondIconTransform { get { return diamondIcon; } }

	public void Initialize(bool minimum, System.Action onClicked) {
		this.onClicked = onClicked;
		var user = Game.User;
		moneyLabel.text = user.Money.ToString();
		diamondLabel.text = user.Crystal.ToString();
		// Minimum mode hides the extra widgets and skips their setup, including the trade
		// summary's subscriptions.
		avatarObject.SetActive(!minimum);
		popularityObject.SetActive(!minimum);
		universitySummary.gameObject.SetActive(!minimum);
		tradeSummary.gameObject.SetActive(!minimum);
		if (!minimum) {
			UpdateAvatarLabel();
			UpdatePopularityLabel();
			UpdateUniversityTopCountLabel();
			tradeSummary.Initialize(Game.User.TradeShip, onClicked);
		}

		// Runs in both modes and is disposed together with this component.
		Observable.Interval(System.TimeSpan.FromSeconds(1f)).Subscribe((_) => {
			UpdateCrystalSale();
		})
		.AddTo(this);
	}

	public void UpdateMoneyLabel() {
		var user = Game.User;
		var labelCounter = moneyLabel.GetComponent<LabelCounterAnimation>();
		labelCounter.StartCounterAnimation(user.Money);
	}

	public void UpdateCrystalLabel() {
		var user = Game.User;
		var labelCounter = diamondLabel.GetComponent<LabelCounterAnimation>();
		labelCounter.StartCounterAnimation(user.Crystal);
	}

	public void UpdateCrystalSale() {
		// After the buy stop time, no sale icon is shown. A bonus campaign shows the big icon.
		// Otherwise the small icon follows the first-sale campaign. The wall-ad icon is set
		// independently.
		if (GameTime.Now >= Game.Config.BuyStopTime) {
			diamondBigSaleIcon.SetActive(false);
			diamondSaleIcon.SetActive(false);
		}
		else if (OprBonusCrystalSale.IsCrystalCampaign) {
			diamondBigSaleIcon.SetActive(true);
			diamondSaleIcon.SetActive(false);
		}
		else {
			diamondBigSaleIcon.SetActive(false);
			diamondSaleIcon.SetActive(OprFirstCrystalSale.IsCrystalCampaign);
		}

		wallAdIcon.SetActive(Game.Evt.IsWallAd);
	}

	public void UpdateAvatarLabel() {
		var avatars = SingletonBehaviour<AvatarManager>.Instance.Workers;
		// The count is the number of workers for which AssignedAvatar returns true (busy, or
		// placed at a school facility), shown over the total number of workers.
		var notAssignedAvatar = avatars.FindAll(AssignedAvatar);
		avatarLabel.text = string.Format("{0}/{1}",notAssignedAvatar.Count, avatars.Count);
	}

	bool AssignedAvatar(AvatarModel avatar) {
		if (avatar.IsBusy) {
			return true;
		}

		// An avatar with no control found counts only if it is busy.
		var avatarControl = AvatarManager.Avatars.FindByID(avatar.id.Value);
		if (avatarControl != null) {
			var isAssignSchool = avatarControl.Facility is SchoolFacility;
			if (isAssignSchool) return true;
		}
		return false;
	}

	public void UpdatePopularityLabel() {
		var user = Game.User;
		popularityLabel.text = user.popularity.PopularityValue.ToString();
	}

	public void UpdateUniversityTopCountLabel() {
		// Re-running Initialize refreshes the label and visibility and re-stores the callback.
		universitySummary.Initialize(Game.User, onClicked);
	}

	public void OnChargeButtonClicked() {
		if (onClicked != null) onClicked();
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<CrystalChargeWindow>();
	}

	public void OnPopularityUIClicked() {
		if (onClicked != null) onClicked();
		var win = SingletonBehaviour<UIManager>.Instance.PresentUI<PopularityWindow>();
		win.Initialize(Game.User);
	}

	public bool SetActiveTradeSummary
	{
		set { tradeSummary.gameObject.SetActive(value); }
	}
}
