/*
 * Shows the trade ship's status tab: the ship model, grade, four upgrade levels with their values,
 * a situation image, and one of three menus (home, city or voyaging). WillAppear rebuilds all of
 * this from Game.User.TradeShip each time the view appears. The repair widget's callbacks refresh
 * parts of the view when repair state changes. The enhance flow presents an enhance menu and
 * records the grade at that moment. When the menu reports an upgrade, a coroutine locks input,
 * refreshes the labels and plays effects on the changed category. If the grade rose, it also
 * closes the base UI and plays the harbor's grade-up effect.
 */
using System.Collections;
using System.Collections.Generic;
using UniLinq;
using UniRx;
using UnityEngine;

/// <summary>
/// 交易船ステータス表示
/// </summary>
public class TradeShipStatusView : NavigationUI
{
	/// <summary>
	/// Parent transform for the ship instance created in ApplyTradeShip.
	/// </summary>
	[SerializeField] private Transform tradeShipRoot;

	[SerializeField] private UILabel gradeLabel;
	/// <summary>
	/// Effect object that is visible only while the ship's durability is full; its particle sorting
	/// is applied in OnAppear.
	/// </summary>
	[SerializeField] private GameObject maxDurabilityEffect;
	[SerializeField] private UILabel capacityLevelLabel;
	[SerializeField] private UILabel speedLevelLabel;
	[SerializeField] private UILabel fuelLevelLabel;
	[SerializeField] private UILabel durabilityLevelLabel;
	[SerializeField] private UILabel capacityLabel;
	[SerializeField] private UILabel speedLabel;
	[SerializeField] private UILabel fuelLabel;
	[SerializeField] private UILabel maxFuelLabel;
	[SerializeField] private UILabel durabilityLabel;
	[SerializeField] private UITextureLoader situationImage;
	[SerializeField] private UILabel situationLabel;

	[SerializeField] private GameObject homeMenu;
	[SerializeField] private GameObject cityMenu;
	[SerializeField] private GameObject voyagingMenu;

	[SerializeField] private UILabel gradeMaxlabel;

	[SerializeField] private UIButton enhanceButton;
	[SerializeField] private UISprite enhanceableSprite;
	[SerializeField] private UISprite unenhanceableSprite;
	[SerializeField] private UIButton repairButton;
	[SerializeField] private UIButton cityRepairButton;
	[SerializeField] private UIButton diaryButton;

	[SerializeField] private TradeShipRepairWidget repairView;
	[SerializeField] private TradeCityMenuRequiredLevelView repairRequiredLevelLabel;

	/// <summary>
	/// The ship instance currently spawned under tradeShipRoot. ApplyTradeShip destroys it before
	/// creating a new one, so at most one exists at a time.
	/// </summary>
	private TradeShipBehaviour shipBehaviour;

	public UIButton EnhanceButton
	{
		get	{ return enhanceButton; }
	}

	public UIButton RepairButton
	{
		get	{ return repairButton; }
	}

	public UIButton DiaryButton
	{
		get	{ return diaryButton; }
	}

	/// <summary>
	/// Registers three callbacks with the repair widget. The first plays a sound and refreshes the
	/// home menu buttons, and the second does nothing. The third plays the "_end" sound, refreshes
	/// the status labels and home menu, and re-evaluates the full-durability effect.
	/// </summary>
	public void Initialize()
	{
		var tradeShip = Game.User.TradeShip;
		repairView.Initialize(() => {
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_building");
			ApplyHomeMenuInHome(tradeShip);
		}, () => {
		}, () => {
			SingletonBehaviour<SoundManager>.Instance.PlaySound("se_common_building_end");
			ApplyStatus(tradeShip);
			ApplyHomeMenuInHome(tradeShip);
			maxDurabilityEffect.gameObject.SetActive(tradeShip.IsFullDurability);
		});
	}

	/// <summary>
	/// Restores the defaults that WillAppear may have changed on an earlier appearance, such as the
	/// disabled enhance button and the max-grade label.
	/// </summary>
	private void ResetView()
	{
		enhanceButton.isEnabled = true;
		gradeMaxlabel.gameObject.SetActive(false);
		repairButton.isEnabled = true;
	}

	protected override void WillAppear()
	{
		base.WillAppear();

		TradeShipModel tradeShip = Game.User.TradeShip;
		var navigationBar = NavigationBar as UITitleNavigationBar;

		// Must run before the state is applied below, otherwise a max-grade or repair state from
		// the previous showing would remain.
		ResetView();

		navigationBar.SetTitle(tradeShip.Name);
		ApplyTradeShip(tradeShip);
		ApplyStatus(tradeShip);
		// Voyaging is checked first. Only a ship that is not voyaging is split into home or city,
		// and only that case gets the current city's image.
		if (tradeShip.IsVoyaging) {
			ApplyVoyagingSituation(tradeShip);
			SwitchMenu(voyagingMenu, tradeShip);
		} else {
			ApplyCityImage(tradeShip);
			if (tradeShip.IsHome) {
				SwitchMenu(homeMenu, tradeShip);
				ApplyHomeMenuInHome(tradeShip);
			} else {
				SwitchMenu(cityMenu, tradeShip);
				ApplyCityMenuInCity(tradeShip);
			}
		}

		maxDurabilityEffect.gameObject.SetActive(tradeShip.IsFullDurability);
		// The enhanceable and unenhanceable sprites are mutually exclusive and depend only on
		// whether the ship is at home.
		enhanceableSprite.gameObject.SetActive(tradeShip.IsHome);
		unenhanceableSprite.gameObject.SetActive(!tradeShip.IsHome);
		// When no next grade exists, the enhance button is disabled and the max-grade label is
		// shown, overriding what ApplyHomeMenuInHome set.
		if (!tradeShip.IsExistNextGrade)
		{
			enhanceButton.isEnabled = false;
			gradeMaxlabel.gameObject.SetActive(true);
		}
	}

	protected override void OnAppear()
	{
		base.OnAppear();

		// Waits until the end of the next frame before applying the particle sorting layer on the
		// durability effect. The subscription is tied to this view, so it is disposed along with
		// it.
		Observable.TimerFrame(1, FrameCountType.EndOfFrame).Subscribe(
			_ => {
				ParticleSortingLayer p = maxDurabilityEffect.GetComponent<ParticleSortingLayer>();
				p.Apply();
			}).AddTo(this);
	}

	/// <summary>
	/// Activates exactly one of the three menus by comparing references; the tradeShip argument is
	/// not read.
	/// </summary>
	private void SwitchMenu(GameObject activeMenu, TradeShipModel tradeShip)
	{
		homeMenu.SetActive(homeMenu == activeMenu);
		cityMenu.SetActive(cityMenu == activeMenu);
		voyagingMenu.SetActive(voyagingMenu == activeMenu);
	}

	private void ApplyHomeMenuInHome(TradeShipModel tradeShip)
	{
		// Repair is enabled only when a repair can begin, and enhance is disabled while a repair
		// is in progress.
		repairButton.isEnabled = tradeShip.CanBeginReapir;
		enhanceButton.isEnabled = !tradeShip.IsRepairing.Value;
	}

	private void ApplyCityMenuInCity(TradeShipModel tradeShip)
	{
		// When the city's repair is still locked, the button is disabled and the required-level
		// label shows the unlock level. Once unlocked, the button is enabled unless durability is
		// already full.
		if (!tradeShip.CurrentCity.IsReairUnlocked)
		{
			repairRequiredLevelLabel.gameObject.SetActive(true);
			repairRequiredLevelLabel.Initialize(tradeShip.CurrentCity.RepairUnlockLevel);
			cityRepairButton.isEnabled = false;
		}
		else
		{
			repairRequiredLevelLabel.gameObject.SetActive(false);
			cityRepairButton.isEnabled = !tradeShip.IsFullDurability;
		}
	}

	private void ApplyTradeShip(TradeShipModel tradeShip)
	{
		if (shipBehaviour != null)
		{
			Destroy(shipBehaviour.gameObject);
		}

		// The ship prefab is chosen by grade, so the model is rebuilt on every appearance to
		// reflect grade changes.
		var prefab = TradeShipResources.Instance.GetMyShipWithGrade(tradeShip.Grade);
		shipBehaviour = prefab.InstantiateTo<TradeShipBehaviour>(tradeShipRoot);
		shipBehaviour.InitializeUI();
		shipBehaviour.BindModel(tradeShip);
		shipBehaviour.AdjustPivotCenterToOrigin();
		// The move animation plays only while sailing without an active event; otherwise,
		// including in port, the idle animation plays.
		if (tradeShip.IsVoyaging && !tradeShip.Voyage.IsEncounteringEvent)
		{
			shipBehaviour.PlayMoveAnimation();
		}
		else
		{
			shipBehaviour.PlayIdleAnimation();
		}
	}

	private void ApplyStatus(TradeShipModel tradeShip)
	{
		gradeLabel.text = tradeShip.Grade.ToString();

		capacityLevelLabel.text = TradeDecorator.StatusLevel(tradeShip.CapacityLevel);
		speedLevelLabel.text = TradeDecorator.StatusLevel(tradeShip.VelocityLevel);
		fuelLevelLabel.text = TradeDecorator.StatusLevel(tradeShip.FuelLevel);
		durabilityLevelLabel.text = TradeDecorator.StatusLevel(tradeShip.DurabilityLevel);

		capacityLabel.text = tradeShip.ContainerCapacity.ToString();
		// SpeedPerMinute is truncated to an int before formatting, so for example 12.9 is shown as
		// 12.
		speedLabel.text = TradeDecorator.StatusVelocityLabel((int)tradeShip.SpeedPerMinute);
		fuelLabel.text = TradeDecorator.StatusFuel(tradeShip, false);
		maxFuelLabel.text = TradeDecorator.StatusMaxFuel(tradeShip, false);
		durabilityLabel.text = TradeDecorator.StatusDurability(tradeShip, false);
	}

	private void ApplyCityImage(TradeShipModel tradeShip)
	{
		var city = tradeShip.CurrentCity.MstCity;
		situationImage.Load(city.AssetPath, false);
		situationLabel.text = Localization.Format("TradeShip.TradeShipStatusView.InCity", city.Name);
	}

	private void ApplyVoyagingSituation(TradeShipModel tradeShip)
	{
		// The event's own image is used only for an active event that is not an automatic fuel
		// charge. Every other voyaging case shows the FineImagePath image with the voyaging text.
		if (tradeShip.Voyage.IsEncounteringEvent && !tradeShip.Voyage.CurrentEvent.IsAutoFuelCharge)
		{
			situationImage.Load(tradeShip.Voyage.CurrentEvent.EventImagePath, false);
			situationLabel.text = Localization.Get("TradeShip.TradeShipStatusView.InEvent");
		}
		else
		{
			situationImage.Load(TradeShipVoyageEventModel.FineImagePath, false);
			situationLabel.text = Localization.Get("TradeShip.TradeShipStatusView.InVoyaging");
		}
	}

	/// <summary>
	/// If the ship is retiring, the view navigates back instead of opening the diary. If
	/// CheckArrived returns true, nothing further happens here.
	/// </summary>
	public void OnVoyageDiaryButton()
	{
		if (Game.User.TradeShip.IsRetiring.Value)
		{
			navigation.Back();
			return;
		}
		if (TradeDecorator.CheckArrived(this)) return;

		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeVoyageDiaryWindow>();
		window.Initialize(false);
	}

	public void OnNameChangeButton()
	{
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeShipChangeNameWindow>();
		// The new name is written straight to the navigation bar title. The subscription lives as
		// long as the name-change window.
		window.OnNameChangeObserverble().Subscribe(
			newName => {
				var navigationBar = NavigationBar as UITitleNavigationBar;
				navigationBar.SetTitle(newName);
				window.Close();
			}).AddTo(window);
	}

	public void OnRepairButton()
	{
		repairView.OnAddAvatarButton();
	}

	public void OnEnhanceButton()
	{
		if (Game.User.TradeShip.IsRetiring.Value)
		{
			navigation.Back();
			return;
		}
		if (TradeDecorator.CheckArrived(this)) return;

		var tradeShip = Game.User.TradeShip;
		// At home, if a repair can begin, a butler popup is shown instead of the enhance menu.
		if (tradeShip.IsHome && tradeShip.CanBeginReapir)
		{
			ButlerMessagePopup.Generate(Localization.Get("TradeShip.TradeShipStatusView.NotEnhanceDetail"), null, Localization.Get("TradeShip.TradeShipStatusView.NotEnhanceSupplementalText"));
			return;
		}

		SingletonBehaviour<UIManager>.Instance.PresentUI<TradeShipEnhanceMenuView>(ui => {
			AddChild(ui, true);
			// The grade is captured when the menu opens and compared inside the completion
			// callback. For example, a change from 3 to 4 gives canExecGradeUP true, while a
			// level-only upgrade keeps it false.
			var beforeGrade = tradeShip.Grade;
			ui.Initialize(enhanceButton.gameObject.transform, tradeShip, (category) => {
				var nextGrade = tradeShip.Grade;
				var canExecGradeUP = beforeGrade < nextGrade;
				this.StartCoroutine(EmitUpgradeEffectRoutine(tradeShip, category, canExecGradeUP));
			});
		});
	}

	public void OnCityRepairButton()
	{
		var tradeShip = Game.User.TradeShip;
		var window = SingletonBehaviour<UIManager>.Instance.PresentUI<TradeCityRepairWindow>();
		window.Initialize(tradeShip);
		// Re-evaluates the city repair button after the repair window closes, since durability may
		// have changed.
		window.OnDisappeared = () => {
			ApplyCityMenuInCity(tradeShip);
		};
	}

	/// <summary>
	/// Maps an upgrade category to its level label. Any category other than the four listed throws,
	/// and GetCategoryLabel below does the same.
	/// </summary>
	private UILabel GetCategoryLevelLabel(UpgradeCategory category)
	{
		switch (category)
		{
			case UpgradeCategory.Capacity: return capacityLevelLabel;
			case UpgradeCategory.Durability: return durabilityLevelLabel;
			case UpgradeCategory.Fuel: return fuelLevelLabel;
			case UpgradeCategory.Velocity: return speedLevelLabel;
			default: throw new System.ArgumentOutOfRangeException("undefined enum switch, actual : " + (int)category);
		}
	}

	private UILabel GetCategoryLabel(UpgradeCategory category)
	{
		switch (category)
		{
			case UpgradeCategory.Capacity: return capacityLabel;
			case UpgradeCategory.Durability: return durabilityLabel;
			case UpgradeCategory.Fuel: return fuelLabel;
			case UpgradeCategory.Velocity: return speedLabel;
			default: throw new System.ArgumentOutOfRangeException("undefined enum switch, actual : " + (int)category);
		}
	}

	/// <summary>
	/// Input is locked for about two seconds in total: one second before the labels are refreshed
	/// and one second while the effects play. Unlocking happens before the optional grade-up close,
	/// so the harbor effect runs with input restored.
	/// </summary>
	private IEnumerator EmitUpgradeEffectRoutine(TradeShipModel tradeShip, UpgradeCategory category, bool canGradeUP)
	{
		IngameController.Instance.LockInput();

		yield return new WaitForSeconds(1f);

		ApplyStatus(tradeShip);

		var levelLabel = GetCategoryLevelLabel(category);
		EmitEffectWithAnime(levelLabel.gameObject);

		var label = GetCategoryLabel(category);
		EmitEffectWithAnime(label.gameObject);

		yield return new WaitForSeconds(1f);

		IngameController.Instance.UnlockInput();

		if (canGradeUP)
		{
			navigation.BaseUI.Close();
			FarmRoot.FixedObjects.GetTradeShipHarbor().PlayGradeUpEffect();
		}
	}

	/// <summary>
	/// The target must carry both an Animator and an Effect component. The animator is reset before
	/// being enabled so the animation restarts from the beginning.
	/// </summary>
	private void EmitEffectWithAnime(GameObject target)
	{
		var animator = target.GetComponent<Animator>();
		var effect = target.GetComponent<Effect>();

		AnimationHelper.ResetAnime(animator);
		animator.enabled = true;
		effect.Show();
	}

	/// <summary>
	/// Resets the animators of all eight status labels, so an upgrade animation left running is not
	/// still playing when the view is shown again.
	/// </summary>
	private void OnDisable()
	{
		var labels = new List<UILabel>(){
			capacityLabel,
			capacityLevelLabel,
			durabilityLabel,
			durabilityLevelLabel,
			fuelLabel,
			fuelLevelLabel,
			speedLabel,
			speedLevelLabel
		};
		AnimationHelper.ResetAnimes(labels.Select(sa => sa.GetComponent<Animator>()).ToList());
	}
}
