/*
 * Main slot machine screen. Awake builds the reel; Initialize fills the period, banner, crystal
 * labels and reel from the current event. Paid play (through the diamond window), free play and
 * charge each send a model request; on success, PlaySlot locks input and spins the reel. When the
 * spin stops, input is unlocked and a result popup appears; after it disappears, the item is
 * granted, a homing icon flies out, and the view refreshes. Tapping the banner opens the pattern
 * lineup window.
 */
using System;
using UnityEngine;

public class SlotMachineView : BaseUI
{
	[SerializeField]
	private Prefab slotMachineReelPrefab;

	[SerializeField]
	private GameObject reelPoint;

	[SerializeField]
	private BannerLoader bannner;

	[SerializeField]
	private UILabel periodLabel;

	[SerializeField]
	private UILabel havingCrystalLabel;

	[SerializeField]
	private UILabel requiredCrystalLabel;

	[SerializeField]
	private FreePlayField freePlayField;

	[SerializeField]
	private UIButton useCrystalStartButton;

	[SerializeField]
	private GameObject useCrystalStartEnable;

	[SerializeField]
	private GameObject useCrystalStartDisable;

	private SlotMachineReel slotMachineReel;

	private PatternLineupWindow patternLineupWindow;

	private SlotMachineResultView resultView;

	private EvtSlotMachine evtSlotMachine;

	private SlotMachineModel slotMachineModel;

	public Action onPlay;

	public Action onRecievePrize;

	public override void Awake()
	{
		// The reel exists before base.Awake and before any Initialize call uses it.
		slotMachineReel = Util.InstantiateTo<SlotMachineReel>(reelPoint, slotMachineReelPrefab);
		base.Awake();
	}

	public void Initialize(SlotMachineModel model)
	{
		EvtSlotMachine evt = Game.Evt.slotMachine;
		// Both dates are formatted as month/day hour:minute.
		periodLabel.text = Localization.Format("SlotMachineView.Period", evt.startAt.ToString("M/d H:mm"), evt.endAt.ToString("M/d H:mm"));
		freePlayField.gameObject.SetActive(evt.chargeButtonVisible);
		freePlayField.OnChargeClicked = OnCharge;
		freePlayField.OnFreePlayClicked = OnFreePlay;
		bannner.LoadImage(evt.bannerImagePath);
		slotMachineModel = model;
		slotMachineReel.Initialize(model);
		if (evt.chargeButtonVisible)
		{
			freePlayField.Initialize(model);
		}
		UpdateView();
	}

	private void UpdateView()
	{
		UpdateCrystalView();
		if (!slotMachineModel.ExistsPrize)
		{
			ShowComplete(active: true);
		}
		else
		{
			ShowComplete(active: false);
			// The paid button is enabled only while free play is unavailable.
			EnableCrystalButton(!slotMachineModel.CanFreePlay);
		}
		// Marks the cell the reel last stopped on as obtained.
		slotMachineReel.UpdateView();
	}

	private void ShowComplete(bool active)
	{
		useCrystalStartButton.gameObject.SetActive(!active);
		// The free play field is changed only when charging is visible, since it stays hidden
		// otherwise.
		if (Game.Evt.slotMachine.chargeButtonVisible)
		{
			freePlayField.gameObject.SetActive(!active);
		}
		slotMachineReel.SetCompleteView(active);
	}

	private void EnableCrystalButton(bool active)
	{
		useCrystalStartButton.isEnabled = active;
		useCrystalStartEnable.SetActive(active);
		useCrystalStartDisable.SetActive(!active);
	}

	private void UpdateCrystalView()
	{
		requiredCrystalLabel.text = Game.Evt.slotMachine.price.ToString();
		havingCrystalLabel.text = Game.User.Crystal.ToString();
	}

	private void PlaySlot(int prizeId, SlotMachineReel.PlayType playType)
	{
		if (onPlay != null)
		{
			onPlay();
		}
		EnableCrystalButton(active: false);
		if (Game.Evt.slotMachine.chargeButtonVisible)
		{
			freePlayField.IsEnable = false;
		}
		// The transparent lock blocks input for the whole spin; the stop callback releases it.
		SingletonBehaviour<UIManager>.Instance.Lock(UIManager.LockType.Transparent);
		slotMachineReel.Play(prizeId, playType, delegate
		{
			SingletonBehaviour<UIManager>.Instance.Unlock();
			ShowResultView(prizeId);
		});
	}

	private void ShowResultView(int prizeId)
	{
		// Only one result popup at a time; calls while one exists do nothing.
		if (!(resultView != null))
		{
			slotMachineReel.Grayout(gray: true);
			resultView = SingletonBehaviour<UIManager>.Instance.PresentUI<SlotMachineResultView>();
			EvtSlotMachine evt = Game.Evt.slotMachine;
			EvtSlotMachinePrize evtPrize = evt.FindPrize(prizeId);
			resultView.Initialize(evtPrize);
			// After the popup closes, the item is added to the user's items and a homing icon
			// flies from the reel's center.
			resultView.OnDisappeared = delegate
			{
				Model.MstItem obj = Model.MstItem.FindById(evtPrize.mstCostumePatternId);
				Vector3 worldCenterPosition = UIManager.NGUILocalToNGUIWorld(reelPoint.transform);
				HomingIcon icon = SingletonBehaviour<IconLauncher>.Instance.CreateHomingApparelIcon(worldCenterPosition, obj, 1);
				Game.User.Items.ObtainItem(obj.Id, 1);
				SetHomingEffect(icon);
				slotMachineReel.Grayout(gray: false);
				if (Game.Evt.slotMachine.chargeButtonVisible)
				{
					freePlayField.IsEnable = true;
				}
				UpdateView();
				if (onRecievePrize != null)
				{
					onRecievePrize();
				}
			};
		}
	}

	private void SetHomingEffect(HomingIcon icon)
	{
		// Puts the icon's panel above existing panels and attaches the follow effect.
		icon.FacilityPanel.depth = UIPanel.nextUnusedDepth;
		Util.InstantiateTo(icon.gameObject, SharedPrefab.Find("UIEffFollow"));
	}

	public void OnUseCrystalStartButton()
	{
		string message = Localization.Get("SlotMachineView.UseDiamondWindow.Message");
		UseDiamondWindow useDiamondWindow = UseDiamondWindow.GenerateYesNo(message, Game.Evt.slotMachine.price);
		useDiamondWindow.onUseCrystal = delegate(Action<int, Vector3> applyMethod)
		{
			// On success the window's callback receives the price and a zero vector, the crystal
			// label refreshes, and the reel spins with the red lever. On conflict the diamond
			// window closes and the message is shown.
			slotMachineModel.Play().WithLock().Done(delegate(int prizeId)
			{
				if (applyMethod != null)
				{
					applyMethod(Game.Evt.slotMachine.price, Vector3.zero);
				}
				UpdateCrystalView();
				PlaySlot(prizeId, SlotMachineReel.PlayType.Paid);
			})
				.Conflict(delegate(string msg)
				{
					useDiamondWindow.Close();
					ConfirmWindow.GenerateOK(msg);
				});
		};
		useDiamondWindow.onChargeCrystal = delegate
		{
			// Charging crystals from within the window refreshes the displayed count.
			UpdateCrystalView();
		};
	}

	public void OnFreePlay()
	{
		// Free play skips the diamond window and pulls the blue lever.
		slotMachineModel.FreePlay().WithLock().Done(delegate(int prizeId)
		{
			PlaySlot(prizeId, SlotMachineReel.PlayType.Free);
		})
			.Conflict(delegate(string msg)
			{
				ConfirmWindow.GenerateOK(msg);
			});
	}

	public void OnCharge()
	{
		slotMachineModel.Charge().WithLock().Done(delegate
		{
			freePlayField.ChargeEffectAnimation();
			UpdateView();
		})
			.Conflict(delegate(string msg)
			{
				ConfirmWindow.GenerateOK(msg);
			});
	}

	public void OnBannerTap()
	{
		// One lineup window per view, and only after Initialize has set the model.
		if (patternLineupWindow == null && slotMachineModel != null)
		{
			patternLineupWindow = SingletonBehaviour<UIManager>.Instance.PresentUI<PatternLineupWindow>("PatternLineupWindow", null);
			patternLineupWindow.Initialize(slotMachineModel);
		}
	}
}
