/*
 * Base class for avatar trait galleries. Tab buttons pick a trait category, a hair sub-tab picks
 * front, back or special hair, and the view fills a recycling trait scroll view and a color grid
 * for that category. LoadDNA fetches the user's trait bundle, draws it, and only then marks the
 * component initialized, so earlier tab changes record the category without redrawing. Subclasses
 * decide how trait and color cells are created and initialized, and how many trait items are
 * displayed. Each redraw resets both scroll views and can apply per-category clip regions from the
 * serialized adjusters.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public abstract class DNACommon : SingletonBehaviour<DNACommon>
{
	/// <summary>
	/// ユーザーのアバターパーツ情報
	/// </summary>
	protected AvatarTraitsBundle avatarTraitModel;

	/// <summary>
	/// Set by OnSelectTabButton; for the hair tab it becomes FrontHair or BackHair depending on the
	/// hair sub-tab.
	/// </summary>
	protected Model.MstAvatarTrait.Categories currentSelectCategory;

	// 表示するパーツリスト
	protected List<Model.MstAvatarTrait> mstAvatarTraits;

	#region SerializeField

	// parts
	[SerializeField] protected UIGrid traitGrid;
	// color 
	[SerializeField] protected UIGrid colorGrid;

	// Data Pefabs
	[SerializeField] protected Prefab dnaTraitPrefab;
	[SerializeField] protected Prefab dnaColorPrefab;

	#endregion


	#region SerializeField

	// tab buttons
	[SerializeField] protected DNATabButton faceButton;
	[SerializeField] protected DNATabButton mouthButton;
	[SerializeField] protected DNATabButton hairButton;
	[SerializeField] protected DNATabButton beardButton;
	[SerializeField] protected DNATabButton eybrowButton;
	[SerializeField] protected DNATabButton eyeButton;

	[SerializeField] protected DNAHairTab hairTab;

	// Scroll View of Trait
	[SerializeField] protected UIMultiColumnRollScrollView traitGridParent;

	// Sclol View of Color.
	[SerializeField] protected UIScrollView colorGridParent;

	#endregion

	protected bool isInitialized;

	/// <summary>
	/// True when the special hair sub-tab is chosen. It is passed to FindAllByCategory for every
	/// category, not only hair.
	/// </summary>
	protected bool isSetHair;

	public virtual bool IsInitialized {
		get {
			return isInitialized;
		}
	}

	/// <summary>
	/// Passed to the trait scroll view's Initialize as the item count to display; DNAReference
	/// returns 6.
	/// </summary>
	protected abstract int DisplayItemCount { get; }

	#region SerializeFields

	[SerializeField] List<ScrollPanelAdjuster> panelAdjusters;

	#endregion

	public virtual void Initialize ()
	{
		// tab buttonの初期化
		faceButton.onSelect = OnSelectTabButton;
		mouthButton.onSelect = OnSelectTabButton;
		hairButton.onSelect = OnSelectTabButton;
		beardButton.onSelect = OnSelectTabButton;
		eybrowButton.onSelect = OnSelectTabButton;
		eyeButton.onSelect = OnSelectTabButton;

		hairTab.Initialize ();
		// OnHairTabSelect ignores its argument and re-runs tab selection, so hair sub-tab clicks
		// redraw through the same path as tab clicks.
		hairTab.onTabChanged = OnHairTabSelect;
	}

	/// <summary>
	/// Loads the DNA.
	/// </summary>
	protected virtual void LoadDNA (System.Action onSuccess = null)
	{
		Api.AvatarTraitApi.UniqueTraits ()
			.Done (model => {

			// The view is drawn only after this assignment, because UpdateColorGrid reads the
			// bundle's color id list.
			avatarTraitModel = model;
			UpdateView ();
			// Set after the first UpdateView, so OnSelectTabButton calls made before the load only
			// change selection state.
			isInitialized = true;
			// パーツのスクロール位置を合わせる。(指定よりかなり深く潜っていることがあるので)
			ScrollVewReset(traitGridParent, colorGridParent, true);
			if (onSuccess != null) {
				onSuccess.Invoke ();
			}
		})
			.AddTo (this);
	}

	/// <summary>
	/// UIを更新
	/// </summary>
	protected virtual void UpdateView ()
	{
		// viewの更新
		UpdateTraitGrid ();
		UpdateColorGrid ();

		hairTab.gameObject.SetActive (
			currentSelectCategory == Model.MstAvatarTrait.Categories.FrontHair || 
			currentSelectCategory == Model.MstAvatarTrait.Categories.BackHair
		);
	}

	/// <summary>
	/// Updates the trait grid.
	/// </summary>
	void UpdateTraitGrid ()
	{
		Util.DeleteAllChildren (traitGrid.transform);

		// Only available traits are listed. Their count sizes the scroll view, which may return
		// fewer view items than there are traits.
		mstAvatarTraits = Model.MstAvatarTrait.FindAllByCategory (currentSelectCategory, isSetHair).FindAll (m => m.IsAvailable);

		// A temporary empty GameObject is passed as the item template and destroyed as soon as
		// Initialize returns.
		var dummyItem = new GameObject ();
		var viewItems = traitGridParent.Initialize (mstAvatarTraits.Count, dummyItem, DisplayItemCount);
		GameObject.Destroy (dummyItem);

		// Cells are filled only up to the smaller of the trait count and the cell count. Further
		// data is bound through InitForItemAtIndex, which is registered below as onUpdateItem.
		for (int i = 0; i < Mathf.Min(mstAvatarTraits.Count, viewItems.Count); i++) {

			var trait = mstAvatarTraits [i];
			var dnaTrait = GenerateDNATrait (viewItems[i].transform);
			InitializeDNATrait (dnaTrait, trait);
		}

		traitGrid.Reposition ();
		traitGrid.repositionNow = true;
		traitGridParent.onUpdateItem = InitForItemAtIndex;
	}

		
	protected abstract DNATrait GenerateDNATrait (Transform parent);
	protected abstract void InitializeDNATrait (DNATrait viewItem, Model.MstAvatarTrait trait);
	protected abstract void GenerateDNAColor (UIGrid parent, Model.MstAvatarTraitColor color);
	protected abstract void UpdateScrollDNATrait (DNATrait viewItem);

	/// <summary>
	/// Updates the color grid.
	/// </summary>
	void UpdateColorGrid ()
	{
		Util.DeleteAllChildren (colorGrid.transform);

		for (int i = 0; i < avatarTraitModel.mstAvatarTraitColorIds.Length; i++) {

			var color = Model.MstAvatarTraitColor.FindByID (avatarTraitModel.mstAvatarTraitColorIds [i]);

			// A color is kept only when its category equals the one ConvertToUsingTraitCategory
			// gives for the selected trait category; the subclass can still skip some.
			if (color.Category != Model.MstAvatarTraitColor.ConvertToUsingTraitCategory (currentSelectCategory)) {
				continue;
			}
			GenerateDNAColor (colorGrid, color);
		}

		colorGrid.Reposition ();
		colorGrid.repositionNow = true;
	}
	#region UIMultiColumnRollScrollViewItem

	/// <summary>
	/// Inits for item at index.
	/// </summary>
	/// <param name="index">Index.</param>
	/// <param name="transforms">Transforms.</param>
	void InitForItemAtIndex (int index, List<Transform> transforms)
	{
		// index is the data index of the row's first transform. For example, index 12 with three
		// transforms binds traits 12, 13 and 14. A cell past the end of the list, or one lacking a
		// DNATrait child, is hidden.
		for (int i = 0; i < transforms.Count; i++) {
			// アイテム毎のindex
			var dataIndex = index + i;
			var dnaTraits = transforms [i].GetComponentsInChildren<DNATrait> (true);

			if (dataIndex < mstAvatarTraits.Count && dnaTraits.Length > 0) {
				transforms [i].gameObject.SetActive (true);
				InitializeDNATrait (dnaTraits [0], mstAvatarTraits [dataIndex]);
				UpdateScrollDNATrait (dnaTraits [0]);
			} else {
				transforms [i].gameObject.SetActive (false);
			}
		}
	}
	#endregion

	/// <summary>
	/// Raises the select tab button event.
	/// </summary>
	protected virtual void OnSelectTabButton (Model.MstAvatarTrait.Categories category)
	{
		// Exactly one tab button shows as selected; the hair button covers both FrontHair and
		// BackHair.
		faceButton.Select (category == Model.MstAvatarTrait.Categories.Face);
		mouthButton.Select (category == Model.MstAvatarTrait.Categories.Mouth);
		hairButton.Select (category == Model.MstAvatarTrait.Categories.FrontHair || category == Model.MstAvatarTrait.Categories.BackHair);
		beardButton.Select (category == Model.MstAvatarTrait.Categories.Beard);
		eybrowButton.Select (category == Model.MstAvatarTrait.Categories.EyeBrow);
		eyeButton.Select (category == Model.MstAvatarTrait.Categories.Eye);

		switch (category) {
		case Model.MstAvatarTrait.Categories.Face:
		case Model.MstAvatarTrait.Categories.Mouth:
		case Model.MstAvatarTrait.Categories.Eye:
		case Model.MstAvatarTrait.Categories.EyeBrow:
		case Model.MstAvatarTrait.Categories.Beard:
			currentSelectCategory = category;
			break;
		case Model.MstAvatarTrait.Categories.FrontHair:
		case Model.MstAvatarTrait.Categories.BackHair:
			// For hair, the sub-tab decides rather than the passed category: the BackHair sub-tab
			// gives BackHair, and FrontHair or SpecialHair gives FrontHair.
			if (hairTab.CurrentHairTabType == DNAHairTab.DNAHairTabType.BackHair) {
				// back
				currentSelectCategory = Model.MstAvatarTrait.Categories.BackHair;
			} else {
				// front
				currentSelectCategory = Model.MstAvatarTrait.Categories.FrontHair;
			} 
			// Assigned only in the hair branch, so it keeps its last hair value while another tab
			// is open.
			isSetHair = hairTab.CurrentHairTabType == DNAHairTab.DNAHairTabType.SpecialHair;
			break;
		}
		if (IsInitialized) {
			// 初期化されてから
			UpdateView ();
			ScrollVewReset(traitGridParent, colorGridParent);
		}
	}
	#region DNA Hair Tab

	public virtual void OnHairTabSelect (DNAHairTab.DNAHairTabType selectType)
	{
		// Re-runs selection with the current category, so choosing a sub-tab while on hair
		// re-reads CurrentHairTabType and redraws.
		OnSelectTabButton (currentSelectCategory);
	}

	#endregion

	/// <summary>
	/// Scrolls the vew reset.
	/// Scrollの選択肢が変わる度に、初期位置までスクロールさせる。
	/// </summary>
	/// <param name="traitScroll">Trait scroll.</param>
	/// <param name="colorScroll">Color scroll.</param>
	/// <param name="flg">If set to <c>true</c> resets the color scroll object position after a short wait.</param>
	private void ScrollVewReset (UIScrollView traitScroll, UIScrollView colorScroll, bool flg = false)
	{
		traitScroll.ResetPosition ();
		colorScroll.ResetPosition ();

		// Find returns null when no adjuster matches the category; the clip regions are then left
		// as they were.
		var adjuster = panelAdjusters.Find (a => a.category == currentSelectCategory);
		if (adjuster != null) {
			traitScroll.GetComponent<UIPanel> ().baseClipRegion = adjuster.traitClip;
			colorScroll.GetComponent<UIPanel> ().baseClipRegion = adjuster.colorClip;
		}
		if (flg) {
			// なんか深く潜りがちだから、ちょっと待ってオブジェ自体をもとに戻す。
			StartCoroutine ("ScrollPositionReset", colorScroll.gameObject);
		}
	}

	private IEnumerator ScrollPositionReset (GameObject colorScroll)
	{
		// Waits 0.05 seconds, then zeroes the color scroll object's local position and its panel's
		// clip offset.
		yield return new WaitForSeconds (.05f);
		colorScroll.transform.localPosition = Vector3.zero;

		var panel = colorScroll.GetComponent<UIPanel> ();

		panel.clipOffset = new Vector2 (0, 0);
	}

	[System.Serializable]
	public class ScrollPanelAdjuster
	{
		public Model.MstAvatarTrait.Categories category;
		public Vector4 traitClip;
		public Vector4 colorClip;
	}

}
