/*
 * Shows a screen where the user picks one of their avatars, previews costumes and colors on it,
 * and then commits a costume. Initialize collects the selectable avatars and starts reloading the
 * user's costumes. WillAppear clones the avatar into a preview and starts a coroutine that waits
 * for that reload before it fills the scrolling grid. Tapping an item opens a color picker, and
 * picking a color rewrites only the preview clone. OnDecidedButton sends the preview's costume
 * through allCostumeItems.ChangeCostume and, on success, applies it to the real avatar and re-runs
 * Initialize. Avatar switching by arrows or the select window goes through ChangeAvatar, which
 * rebuilds the grid and resets the preview.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;


public class ChangeClothesView : NavigationUI
{
	[SerializeField]
	private UITwoSidesAvatarView avatarView;
	[SerializeField]
	private UIAvatarNameView avatarNameView;
	[SerializeField]
	private GameObject sichakuIcon;
	[SerializeField]
	private GameObject costumeChangeEffect;

	[SerializeField]
	private Prefab viewItemPrefab;
	[SerializeField]
	private UIGrid grid;
	[SerializeField]
	private UIMultiColumnRollScrollView scrollView;
	[SerializeField]
	private float viewItemScale = 1f;

	[SerializeField]
	private ApparelPressDetector[] pressDetectors;

	/// <summary>
	/// Position in avatars used by the arrow buttons; it comes from IndexOf, so it is -1 when the
	/// avatar is not in the filtered list.
	/// </summary>
	private int currentAvatarIndex = 0;
	private List<AvatarModel> avatars = new List<AvatarModel>();
	/// <summary>
	/// Committed avatar; it only changes after the server accepts a costume change or the user
	/// switches avatar.
	/// </summary>
	private AvatarModel avatar;
	/// <summary>
	/// Working clone of avatar that color choices edit, so the real model stays untouched until
	/// OnDecidedButton succeeds.
	/// </summary>
	private AvatarModel preview;

	private CostumeItemCollection allCostumeItems;
	private List<CostumeItemModel> costumeItems;

	private List<ChangeClothesItem> viewItems = new List<ChangeClothesItem>();
	private ChangeClothesItem currentItem;

	/// <summary>
	/// Gate for UpdateCostumeViewItemsRoutine, which waits until the Reload callback sets this to
	/// true.
	/// </summary>
	private bool isLoaded = false;
	/// <summary>
	/// Set while a server costume change is in flight; OnTapItem ignores taps until the success
	/// callback clears it.
	/// </summary>
	private bool isChanging = false;

	private Action<AvatarModel> onChangeAvatar;

	private CostumeDetailView detailView;
	private CostumeColorPicker picker;

	public void Initialize(AvatarModel avatar)
	{
		this.avatar = avatar;
		UpdateAvatars();
		currentAvatarIndex = avatars.IndexOf(avatar);

		costumeChangeEffect.SetActive(false);

		foreach (var detector in pressDetectors)
		{
			// Any press on one of these detectors clears the selection, which also closes the
			// color picker.
			detector.onPressed = OnPressOther;
		}

		// Cleared before the reload so that a grid rebuild started now waits for the fresh data.
		isLoaded = false;
		allCostumeItems = Game.User.Costumes;
		allCostumeItems.Reload()
			.Done(
				_ =>
				{
					isLoaded = true;
				}
			)
			.AddTo(this);
	}

	public void InitializeFromMyHouse(AvatarModel avatar, Action<AvatarModel> onChangeAvatar)
	{
		this.onChangeAvatar = onChangeAvatar;

		Initialize(avatar);
	}

	protected override void WillAppear()
	{
		base.WillAppear();

		// Rebuilt each time the screen appears, so an unconfirmed color choice from an earlier
		// visit is discarded.
		preview = avatar.Clone();
		UpdateAvatarView();
		UpdateCostumeViewItems();
	}

	private void OnDestroy()
	{
		// Detail view and picker are generated through UIManager, so they are closed here to avoid
		// leaving them open after this view is destroyed.
		CloseDetailView();
		ClosePicker();
	}

	// ------------------------------
	// callbacks
	// ------------------------------
	public void OnAvatarSelectButton()
	{
		SetCurrentItem(null);
		UpdateAvatars();
		OpenAvatarSelectWindow(avatars, selected =>
		{
			currentAvatarIndex = avatars.IndexOf(selected);
			ChangeAvatar(selected);
		});
	}

	public void OnAvatarLeftButton()
	{
		SetCurrentItem(null);

		// Wraps to the last avatar, e.g. with 3 avatars index 0 becomes -1 and then 2.
		currentAvatarIndex--;
		if (currentAvatarIndex < 0)
		{
			currentAvatarIndex = avatars.Count - 1;
		}
		ChangeAvatar(avatars[currentAvatarIndex]);
	}

	public void OnAvatarRightButton()
	{
		SetCurrentItem(null);

		// Wraps to the first avatar, e.g. with 3 avatars index 2 becomes 3 and then 0.
		currentAvatarIndex++;
		if (currentAvatarIndex >= avatars.Count)
		{
			currentAvatarIndex = 0;
		}
		ChangeAvatar(avatars[currentAvatarIndex]);
	}

	public void OnTapItem(ChangeClothesItem viewItem)
	{
		if (isChanging)
		{
			return;
		}
		// Tapping the already selected item passes null, so a second tap deselects it.
		SetCurrentItem(viewItem != currentItem ? viewItem : null);
	}

	public void OnLongPressItem(ChangeClothesItem viewItem, bool isDown)
	{
		if (isDown)
		{
			// Clears the selection first so the picker is closed before the detail view opens;
			// releasing the press closes the detail view.
			SetCurrentItem(null);
			OpenDetailView(viewItem.transform, viewItem.CostumeItem.MstCostume);
		}
		else
		{
			CloseDetailView();
		}
	}

	public void OnPressOther(ApparelPressDetector detector, bool isPressed)
	{
		SetCurrentItem(null);
	}

	private void OnCostumeColorSelected(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		ChangeCostume(mstCostume, mstCostumeColor);

		foreach (var viewItem in viewItems)
		{
			if (viewItem == null) continue;
			if (viewItem.gameObject == null) continue;
			viewItem.ChangeCount(0);
		}
		PlayCostumeChangeEffect();
	}

	public void OnDecidedButton()
	{
		var costume = preview.costume;
		// For a disposable product, a hesitant received proposal for this avatar shows a butler
		// popup and stops before anything is sent.
		var product = Model.MstProduct.FindByMstCostume(costume.Mst);

		if (product.IsDisposable)
		{
			var proposal = Game.User.Proposals.FindReceived(avatar);
			if (proposal != null)
			{
				if (proposal.Hesitant)
				{
					var message = Localization.Get("ChangeClothes.TopCostume.Message.ButlerMessage");
					var supplement = Localization.Get("ChangeClothes.TopCostume.Message.ButlerMessage.Supplement");
					ButlerMessagePopup.Generate(message, null, supplement);

					return;
				}
			}
		}

		SetCurrentItem(null);
		// When the preview costume matches the committed one, nothing is sent and the
		// pending-change icon is hidden.
		if (avatar.costume.IsSameCostume(costume))
		{
			sichakuIcon.SetActive(false);
			return;
		}
		isChanging = true;

		allCostumeItems.ChangeCostume(avatar, costume.Mst, costume.Color)
			.WithLock(UIManager.LockType.Transparent)
			.Done(_ =>
			{
				// Initialize sets isLoaded to false and reloads costumes, so the grid rebuild
				// started next waits for that reload before it draws the updated counts.
				avatar.ChangeCostume(costume, preview.resource);
				SingletonBehaviour<AvatarManager>.Instance.RebuildAvatar(avatar, true);

				Initialize(avatar);

				UpdateCostumeViewItems();
				PlayCostumeChangeEffect();
				isChanging = false;
			})
			.AddTo(this);
	}

	// ------------------------------
	// private methods
	// ------------------------------

	// -------------------------
	// avatar

	private void UpdateAvatars()
	{
		avatars = SingletonBehaviour<AvatarManager>.Instance.Collection.CollectForChangeCostume();
		// Voyaging avatars are dropped, so they appear neither in the arrow cycle nor in the
		// select window.
		avatars.RemoveAll(a => a.IsVoyaging);
	}

	private void UpdateAvatarView()
	{
		// The body shows the preview, which may hold an unconfirmed costume, while the name comes
		// from the committed avatar.
		avatarView.Load(preview, AtlasOption.NoCache);

		avatarNameView.Initialize(avatar);
	}

	// -------------------------
	// costume

	private void UpdateCostumeViewItems()
	{
		sichakuIcon.SetActive(false);
		StartCoroutine(
			UpdateCostumeViewItemsRoutine()
		);
	}

	private IEnumerator UpdateCostumeViewItemsRoutine()
	{
		// Cleared at once so that SetCurrentItem rejects stale items while the routine is still
		// waiting.
		viewItems.Clear();

		while (!isLoaded)
		{
			// DataLoad
			yield return null;
		}

		Util.DeleteAllChildren(grid.transform);

		// CostumeItems
		costumeItems = allCostumeItems.FindAll(c => (c.TotalAmount > 0) && (c.MstCostume.Gender == avatar.gender));
		var defaultCostumes = costumeItems.FindAll(c => c.MstCostume.IsDefaultCostume);
		costumeItems.RemoveAll(c => c.MstCostume.IsDefaultCostume);
		costumeItems.AddRange(defaultCostumes);
		
		var boxTemplate = new GameObject();
		// Only as many items as returned parents are created below; the scroll view refills the
		// rest through InitForItemAtIndex.
		var itemParents = scrollView.Initialize(costumeItems.Count, boxTemplate, 20);
		Destroy(boxTemplate);

		for (var i = 0; i < Mathf.Min(costumeItems.Count, itemParents.Count); i++)
		{
			// CostumeItem
			var costume = costumeItems[i];
			var viewItem = viewItemPrefab.InstantiateTo<ChangeClothesItem>(itemParents[i].transform);
			InitializeViewItem(viewItem, costume);
			viewItems.Add(viewItem);
		}
		grid.repositionNow = true;
		scrollView.ResetPosition();

		// Hooked up after the first fill so that scrolling re-binds the existing items to other
		// data rows.
		scrollView.onUpdateItem = InitForItemAtIndex;
	}

	private void InitializeViewItem(ChangeClothesItem viewItem, CostumeItemModel costume)
	{
		// The costume Id is zero-padded to four digits, e.g. 7 becomes "0007", and 12345 stays
		// "12345".
		viewItem.name = string.Format("{0:0000}", costume.MstCostume.Id);

		viewItem.Initialize(costume);
		viewItem.transform.localScale = new Vector3(viewItemScale, viewItemScale, 1f);

		viewItem.OnTapCallback = OnTapItem;
		viewItem.OnLongPressCallback = OnLongPressItem;
	}

	/// <summary>
	/// Transform i shows costumeItems[index + i]; e.g. with 20 items, index 18 and 3 transforms,
	/// items 18 and 19 are shown and the third transform is hidden.
	/// </summary>
	private void InitForItemAtIndex(int index, List<Transform> transforms)
	{
		for (var i = 0; i < transforms.Count; i++)
		{
			var j = index + i;
			var viewItems = transforms[i].GetComponentsInChildren<ChangeClothesItem>(true);
			if (j < costumeItems.Count && viewItems.Length > 0)
			{
				transforms[i].gameObject.SetActive(true);
				InitializeViewItem(viewItems[0], costumeItems[j]);
			}
			else
			{
				transforms[i].gameObject.SetActive(false);
			}
		}
	}

	private void SetCurrentItem(ChangeClothesItem viewItem)
	{
		// Only items in the current grid can be selected; anything else, including null, clears
		// the selection.
		if (viewItem != null && viewItems.Contains(viewItem))
		{
			currentItem = viewItem;
		}
		else
		{
			currentItem = null;
		}
		UpdateSelection(currentItem);
	}

	private void UpdateSelection(ChangeClothesItem selectItem)
	{
		// The old picker is always closed first, so at most one picker is open.
		ClosePicker();

		foreach (var viewItem in viewItems)
		{
			// Skips entries whose objects have already been destroyed.
			if (viewItem == null) continue;
			if (viewItem.gameObject == null) continue;
			viewItem.SetActiveSelectCursor(selectItem == viewItem);
		}

		if (selectItem != null)
		{
			OpenPicker(selectItem.CostumeItem, scrollView.panel, selectItem, OnCostumeColorSelected);
		}
	}

	private void ChangeAvatar(AvatarModel newAvatar)
	{
		avatar = newAvatar;
		if (onChangeAvatar != null)
		{
			onChangeAvatar(newAvatar);
		}

		// Rebuilds the grid for the new avatar's gender before its preview is re-cloned.
		UpdateCostumeViewItems();

		preview = avatar.Clone();
		UpdateAvatarView();
	}

	private void ChangeCostume(Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		// Each color choice starts from a fresh clone of the committed avatar, so only the latest
		// choice is pending.
		preview = avatar.Clone();

		preview.costume.Mst = mstCostume;
		preview.costume.Color = mstCostumeColor;

		sichakuIcon.SetActive(true);

		// Character
		UpdateAvatarView();
	}

	private void PlayCostumeChangeEffect()
	{
		if (costumeChangeEffect != null)
		{
			costumeChangeEffect.SetActive(true);
			// Resets the effect position before replaying every particle system under it.
			costumeChangeEffect.transform.localPosition = Vector3.zero;
			var effects = costumeChangeEffect.GetComponentsInChildren<ParticleSystem>();
			foreach (var effect in effects)
			{
				effect.Play();
			}
		}
	}

	private void OpenAvatarSelectWindow(List<AvatarModel> list, Action<AvatarModel> onSelected)
	{
		var title = Localization.Get("ChangeClothes.AvatarSelect.Title");
		var ui = SingletonBehaviour<UIManager>.Instance.PresentUI<AvatarSelectWindow>();
		ui.ReceiveSettingsChangeClothes(title, DisplayNumType.None, list, 1, true);
		ui.onDecide = selectedList => {
			// Only the first entry of the decided list is used.
			var selected = selectedList[0];
			onSelected(selected);
		};
	}
	
	private void OpenDetailView(Transform target, Model.MstCostume mstCostume)
	{
		// Only one detail view at a time; a long press while one exists does nothing.
		if (detailView != null) { return; }
		
		detailView = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeDetailView>();
		detailView.BaseDepth = UIPanel.nextUnusedDepth;
		
		detailView.Initialize(mstCostume, target, CostumeDetailView.ShowType.Description);
		
		var pos = UIManager.WorldToScreenPoint(target.position);
		// Shifts left 100 when the point is in the right quarter of the screen, e.g. x 800 on a
		// 1000-wide screen; the vertical offset is +166 when pos.y is below half the height,
		// otherwise -164.
		var marginX = (pos.x > Screen.width * 0.75f) ? -100f : 0f;
		var marginY = (pos.y < Screen.height * 0.5f) ? +166f : -164f;
		detailView.offset = new Vector3(marginX, marginY);
		
		detailView.Open();
	}

	private void CloseDetailView()
	{
		if (detailView != null)
		{
			detailView.Close();
		}
	}

	private void OpenPicker(CostumeItemModel costumeItem, UIPanel viewPanel, UnityEngine.Component viewItem, Action<Model.MstCostume, Model.MstCostumeColor> onSelected)
	{
		var option = CostumeColorPicker.Option.Selectable(true);
		picker = SingletonBehaviour<UIManager>.Instance.GenerateUI<CostumeColorPicker>();
		picker.Initialize(costumeItem, viewPanel, viewItem, option);
		picker.offset = new Vector2(0f, 60f);
		picker.OnColorSelected = onSelected;
		picker.Open();
	}

	private void ClosePicker()
	{
		if (picker != null)
		{
			picker.Close();
		}
	}
}
