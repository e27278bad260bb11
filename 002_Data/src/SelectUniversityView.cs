/*
 * Lets the user choose a university and an avatar, then pay for that avatar's entry exam.
 * Initialize builds an avatar carousel of eligible workers and starts an asynchronous load of the
 * current universities; OnLoad then creates one list item for each master university. UpdateView
 * refreshes the count, period, detail, items and button after every change of avatar or selection.
 * The examination button either confirms a money entry or, when entries have reached facility
 * capacity, offers a crystal capacity extension. Entry pays with money when the user has enough
 * and otherwise falls back to a crystal entry. On success OnEntryDone records the entry, raises
 * OnEntry and navigates back.
 */
using System;
using System.Collections.Generic;
using UniRx;
using UnityEngine;

public class SelectUniversityView : BaseUI
{
	[SerializeField] private Prefab avatarTurnViewPrefab;
	[SerializeField] private Transform avatarTurnViewPosition;
	[SerializeField] private UIGrid grid;
	[SerializeField] private UIButton examinationButton;
	[SerializeField] private UILabel entryCountLabel;
	[SerializeField] private GameObject examinationWarningLabel;
	[SerializeField] private GameObject aggregateWarnLabel;
	[SerializeField] private GameObject lockedUniversityWarnLabel;
	[SerializeField] private GameObject noneLabel;
	[SerializeField] private Prefab itemPrefab;
	[SerializeField] private SelectUniversityDetail detail;
	[SerializeField] private Transform listContents;
	[SerializeField] private UniversityPeriodLabel periodLabel;

	private UniversityCollection currentUniversities;
	private LoadingIcon loadingIcon;
	private ButlerUseMoneyWindow butlerMoneyWindow;
	private ButlerUseCrystalWindow butlerCrystalWindow;
	private UniversityAvatarTurnView avatarTurnView;
	private AvatarModel avatar;
	private FacilityModel facility;
	private SelectUniversityItem selectItem;
	/// <summary>
	/// Filled only by GenerateItems, so it stays empty until the current universities have loaded.
	/// </summary>
	private List<SelectUniversityItem> itemList = new List<SelectUniversityItem>();

	private Model.MstUniversity SelectMstUniversity
	{
		get
		{
			if (selectItem == null)
				return null;
			return selectItem.MstUniversity;
		}
	}

	/// <summary>
	/// Returns null before OnLoad has run or when no current university matches the selected master
	/// id.
	/// </summary>
	private UniversityModel SelectUniversity
	{
		get
		{
			if (SelectMstUniversity == null)
				return null;

			if (currentUniversities == null)
				return null;

			return currentUniversities.FindByMstId(SelectMstUniversity.Id);
		}
	}

	/// <summary>
	/// Requires both master and current data, and the university must be unlocked and activated for
	/// the user.
	/// </summary>
	private bool CanExecuteEntry
	{
		get
		{
			var mst = SelectMstUniversity;
			var cur = SelectUniversity;

			if (mst == null || cur == null)
				return false;

			return !mst.IsLocked() && Game.User.IsActivateUniversity(mst);
		}
	}

	/// <summary>
	/// Called with the entered avatar after a successful money or crystal entry.
	/// </summary>
	public Action<AvatarModel> OnEntry;

	public void Initialize(AvatarModel model)
	{
		avatar = model;
		facility = Game.User.Facilities.University;
		// Offers only available workers that can enter, are not enrolled and are not already
		// taking an entry exam.
		AvatarCollection collection =
			SingletonBehaviour<AvatarManager>.Instance.Workers.FindAll(
				(AvatarModel a) => !a.IsEnrolledInUniversity && 
				!IngameController.Instance.Universities.ExistEntryingAvatar(a) && a.CanEntryUniversity && a.IsAvailable);
		collection.SortBirthday();
		collection.HeadToFirst();

		avatarTurnView = avatarTurnViewPrefab.InstantiateTo<UniversityAvatarTurnView>(avatarTurnViewPosition);
		avatarTurnView.Initialize(avatar, collection);
		// Keeps the avatar field in step with the carousel, because the entry methods read the
		// field.
		avatarTurnView.OnChangeAvatar = delegate(int index, AvatarModel selectAvatar) {
			avatar = selectAvatar;
			UpdateSelectAvatar(selectAvatar);
			UpdateView();
		};
		avatarTurnView.onDetailButton = delegate(AvatarModel a)
		{
			AvatarWidgetView avatarWidgetView = SingletonBehaviour<UIManager>.Instance.GenerateUI<AvatarWidgetView>().Initialize(a);
			// Refreshes with the field's avatar, not the one whose detail was shown.
			avatarWidgetView.OnDisappearing = delegate
			{
				RestoreFromAvatarDetail(a);
			};
			navigation.BaseUI.AddChild(avatarWidgetView);
			navigation.PushUI(avatarWidgetView);
		};

		// Items do not exist yet at this point, so UpdateSelectAvatar only updates the detail
		// here; GenerateItems applies the avatar to each item later.
		UpdateCurrentUniversity();
		UpdateSelectAvatar(model);
		UpdateView();
	}

	private void UpdateCurrentUniversity()
	{
		var currents = IngameController.Instance.Universities;

		noneLabel.SetActive(false);
		// The loading icon stays until OnLoad destroys it.
		loadingIcon = LoadingIcon.InstantiateTo(listContents.gameObject, false);

		// An empty collection gets a full update; otherwise only the counts are refreshed. AddTo
		// disposes the request when this component is destroyed.
		if (currents.Currents.Count == 0)
		{
			currents.Update(OnLoad);
		}
		else
		{
			currents.UpdateCounts().Done(_ => OnLoad()).AddTo(this);
		}
	}

	private void RestoreFromAvatarDetail(AvatarModel showedAvatar)
	{
		UpdateSelectAvatar(avatar);
		UpdateView();
	}

	private void OnLoad()
	{
		currentUniversities = IngameController.Instance.Universities.Currents;

		Destroy(loadingIcon.gameObject);

		// With no current universities, items are not built and UpdateView is skipped.
		if (currentUniversities.Count == 0)
		{
			noneLabel.SetActive(true);
			return;
		}

		GenerateItems();

		UpdateView();
	}

	private void UpdateSelectAvatar(AvatarModel avatar)
	{
		detail.SetAvatar(avatar);

		foreach (SelectUniversityItem i in itemList)
			i.SetSelectAvatar(avatar);
	}

	private void GenerateItems()
	{
		Util.DeleteAllChildren(grid.transform);
		itemList.Clear();

		List<Model.MstUniversity> list = new List<Model.MstUniversity>(Game.Mst.Universities);
		// Sorts by ascending Id using the difference of Ids as the comparison.
		list.Sort((Model.MstUniversity a, Model.MstUniversity b) => (a.Id - b.Id));

		foreach (Model.MstUniversity i in list)
		{
			SelectUniversityItem item = Util.InstantiateTo<SelectUniversityItem>(grid.gameObject, itemPrefab);
			// Ids are zero-padded to four digits, so Id 7 gives "item0007".
			item.name = string.Format("item{0:0000}", i.Id);
			item.Initialize(i);
			item.SetSelectAvatar(avatar);
			item.onSelect = delegate (SelectUniversityItem select)
			{
				selectItem = select;
				detail.SetUniversity(SelectMstUniversity, SelectUniversity);
				UpdateView();
			};
			itemList.Add(item);
		}

		grid.Reposition();
	}

	private void UpdateView()
	{
		UpdateEntryCount();
		periodLabel.ShowCurrentPeriod();
		UpdateDetails();
		UpdateItems();
		UpdateEntryButton();
	}

	private void UpdateEntryCount()
	{
		// Counts entries across all universities against the facility's capacity.
		entryCountLabel.text = Localization.Format("SelectUniversityView.EntryCount", IngameController.Instance.Universities.AllEntries.Count, facility.Capacity);
	}

	private void UpdateEntryButton()
	{
		// Resets everything first so that each early return leaves the button disabled and only
		// the relevant warning shown.
		examinationButton.isEnabled = false;
		examinationWarningLabel.SetActive(false);
		aggregateWarnLabel.SetActive(false);
		lockedUniversityWarnLabel.SetActive(false);

		if (selectItem == null)
			return;

		if (!CanExecuteEntry)
		{
			// This warning is shown for any failure of CanExecuteEntry, including missing current
			// data.
			lockedUniversityWarnLabel.SetActive(true);
			return;
		}

		bool canSatisfied = SelectMstUniversity.IsRequirementsMet(avatar);
		bool canEntry = SelectUniversity.CanEntry;

		// Both warnings can show at once; the button is enabled only when neither applies.
		examinationWarningLabel.SetActive(!canSatisfied);
		aggregateWarnLabel.SetActive(!canEntry);

		if (!canSatisfied)
			return;

		if (!canEntry)
			return;

		examinationButton.isEnabled = true;
	}

	private void UpdateItems()
	{
		foreach (SelectUniversityItem i in itemList)
		{
			i.Select(i == selectItem);
			i.UpdateView();
		}
	}

	private void UpdateDetails()
	{
		if (currentUniversities == null || currentUniversities.Count == 0)
		{
			detail.SetMessage(string.Empty);
		}
		else
		{
			// The message depends on whether any current university still accepts entries.
			if (currentUniversities.ExistsCanEntry)
			{
				detail.SetMessage(Localization.Get("SelectUniversityView.SelectDetail.Message"));
			}
			else
			{
				detail.SetMessage(Localization.Get("SelectUniversityView.EntryEndDetail.Message"));
			}
		}

		detail.UpdateView();
	}

	private void OnEntryDone()
	{
		FarmRoot.FixedObjects.GetUniversity().Entry(avatar);
		OnEntry(avatar);
		navigation.Back();
	}

	public void OnBackButton()
	{
		if (navigation != null)
			navigation.Back();
	}

	public void OnExaminationButton()
	{
		// Ignores presses while a money confirmation window reference is held.
		if (butlerMoneyWindow != null)
			return;

		if (!CanExecuteEntry)
			return;

		int count = IngameController.Instance.Universities.AllEntries.Count;
		int capacity = facility.Capacity;

		// For example, with 3 entries and capacity 3 the user is offered an extension instead of
		// an entry.
		if (count < capacity)
		{
			ComfirmEntry();
		}
		else
		{
			ComfirmExtendCapacity();
		}
	}

	private void ComfirmExtendCapacity()
	{
		int? needCrystal = GetRequireExtendCrystal();

		// A missing value means there is no next expansion, so the capacity is full.
		if (!needCrystal.HasValue)
		{
			ButlerMessagePopup.Generate(Localization.Get("SelectUniversityView.ExtendCapacityFullMessage"));
			return;
		}

		ButlerUseCrystalWindow w =
			ButlerUseCrystalWindow.GenerateYesNo(needCrystal.GetValueOrDefault(),	Localization.Get("SelectUniversityView.ExtendCapacityMessage"));

		// The count label's animator is reset and disabled now and enabled only once crystals are
		// used.
		var animator = entryCountLabel.GetComponent<Animator>();
		ResetExpandingAnimator(animator);

		w.onUseCrystal =
			(Action<int, Vector3> applyMethod) =>
			{
				ExtendCapacity(needCrystal.Value, applyMethod);
				var effect = entryCountLabel.GetComponent<Effect>();
				effect.Show();

				animator.enabled = true;
			};
	}

	private void ExtendCapacity(int needCrystal, Action<int, Vector3> applyMethod)
	{
		// Once the expansion succeeds, applyMethod receives the crystal amount and the count label
		// is refreshed.
		facility.ExpandWithCrystal(Game.User.Items).WithLock(UIManager.LockType.Transparent).
			Done(_ =>
			{
				applyMethod(needCrystal, Vector3.zero);
				UpdateEntryCount();
			}
		).AddTo(this);
	}

	private int? GetRequireExtendCrystal()
	{
		Model.MstFacilityExpansion expantion = facility.NextExpansion;
		if (expantion == null)
			return null;

		if (expantion.Ingredients.Count <= 0)
			Debug.LogError("Error: failed to get MstFacilityExpantionIngredient.");

		// The price is the amount of the first ingredient of the next expansion.
		return expantion.Ingredients[0].Amount;
	}

	private void ResetExpandingAnimator(Animator animator)
	{
		// Detaching and reattaching the controller restarts the animator from its initial state.
		RuntimeAnimatorController cont = animator.runtimeAnimatorController;
		animator.runtimeAnimatorController = null;
		animator.runtimeAnimatorController = cont;

		animator.enabled = false;
	}

	private void ComfirmEntry()
	{
		Model.MstUniversity mstUniversity = SelectMstUniversity;
		int money = mstUniversity.EntryMoney;

		butlerMoneyWindow = ButlerUseMoneyWindow.GenerateYesNo(money, Localization.Format("SelectUniversityView.EntryDialog.Coin.Message", mstUniversity.FullName));
		butlerMoneyWindow.onOK = delegate(ConfirmWindow md)
		{
			// Enters at once if the university raises no ability, or if at least one raised
			// ability is still below the upper limit; otherwise asks a second confirmation about
			// the limit.
			if (IsAllPowerDown(mstUniversity) || ExistPowerUp(mstUniversity, avatar.ability))
			{
				Entry(money);
				return;
			}

			AvatarConfirmWindow w = AvatarConfirmWindow.GenerateYesNoAsButler(Localization.Get("SelectUniversityView.EntryLimit.Message"));
			w.onOK = delegate(ConfirmWindow d)
			{
				Entry(money);
			};
		};
	}

	private void Entry(int money)
	{
		// Without enough money the entry switches to the crystal path.
		if (Game.User.IsEnoughMoney(money))
		{
			SelectUniversity.Entry(avatar).
				WithLock(UIManager.LockType.Normal).
				Done((UniversityEntryModel entry) =>
				{
					SingletonBehaviour<IconLauncher>.Instance.CreateFallMoneyIcon(Vector3.zero, -money);
					// Money is deducted locally only after the server accepts the entry.
					Game.User.Money -= money;
					OnEntryDone();
				}).
				Conflict((string message) =>
				{
					ConfirmWindow.GenerateOK(message);
					navigation.BaseUI.Close();
				}
			);
		}
		else
		{
			EntryByCrystal();
		}
	}

	private void EntryByCrystal()
	{
		// Ignores repeat calls while a crystal window reference is held, and checks entry
		// permission again.
		if (butlerCrystalWindow != null)
			return;

		if (!CanExecuteEntry)
			return;

		Model.MstUniversity mstUniv = SelectMstUniversity;
		UniversityModel university = SelectUniversity;
		int crystal = mstUniv.EntryCrystal;

		butlerCrystalWindow =
			ButlerUseCrystalWindow.GenerateYesNo(crystal, Localization.Format("SelectUniversityView.EntryDialog.Crystal.Message", university.MstUniversity.FullName));
		butlerCrystalWindow.onUseCrystal =
			(Action<int, Vector3> applyMethod) =>
			{
				university.EntryWithCrystal(avatar).
					WithLock(UIManager.LockType.Normal).
					Done((UniversityEntryModel entry) =>
					{
						// Crystals are applied only after the server accepts the entry.
						applyMethod(crystal, Vector3.zero);
						OnEntryDone();
					}).
					Conflict((string message) =>
					{
						ConfirmWindow.GenerateOK(message);
						butlerCrystalWindow.Close();
						navigation.BaseUI.Close();
					}
				);
			};
	}

	/// <summary>
	/// Zero counts as not raising, so a university with all three values at or below zero returns
	/// true.
	/// </summary>
	private bool IsAllPowerDown(Model.MstUniversity mstUniv)
	{
		if (mstUniv.AppliedVitality > 0)
			return false;

		if (mstUniv.AppliedIntelligence > 0)
			return false;

		if (mstUniv.AppliedCharm > 0)
			return false;

		return true;
	}

	/// <summary>
	/// True when any positively applied ability is below the limit: with limit 100, AppliedVitality
	/// 5 and vitality 80 it returns true, but with vitality 100 it does not.
	/// </summary>
	private bool ExistPowerUp(Model.MstUniversity mstUniv, AvatarModel.Ability ability)
	{
		int limitValue = mstUniv.AbilityUpperLimit;

		if (CanPowerUp(mstUniv.AppliedVitality, limitValue, ability.vitality))
			return true;

		if (CanPowerUp(mstUniv.AppliedIntelligence, limitValue, ability.intelligence))
			return true;

		if (CanPowerUp(mstUniv.AppliedCharm, limitValue, ability.charm))
			return true;

		return false;
	}

	private bool CanPowerUp(int baseValue, int limitValue, int avatarValue)
	{
		if (baseValue <= 0)
			return false;

		if (limitValue <= avatarValue)
			return false;

		return true;
	}
}
