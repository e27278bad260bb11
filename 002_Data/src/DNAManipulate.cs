/*
 * Edits a copy of one avatar's traits and colours and charges crystals for the difference.
 * Initialize clones the avatar chosen by AvatarManager: avatarModel takes every click, while
 * beforeAvatarModel keeps the entry state. DNAChangeSumCrystal compares the two to price the edit,
 * and the baseline also marks which trait and colour cells were the original choice. Each trait or
 * colour click updates avatarModel, then UpdateOutsideView refreshes the price label and the NGUI
 * preview, and the selection highlights follow. OnDecidedButton opens DNAManipulateConfirmWindow,
 * whose crystal step calls back into OnUseDiamondButton to save the model and move to the Ingame
 * scene.
 */
using UnityEngine;
using System;
using System.Linq;
using UniRx;

public class DNAManipulate : DNACommon
{
	[SerializeField]
	private UILabel diamondLabel;

	[SerializeField]
	private DNAEyeTab eyeTab;

	// NGUIにおいてアバターを表示する箇所。古いのでprefab管理に
	[SerializeField]
	private GameObject NGUIAvatarPos;

	[SerializeField]
	private Prefab avatarBasePrefab;

	// 表示しているアバター
	private NguiAvatarViewer viewer;
	/// <summary>
	/// Working copy that every trait and colour click writes to; its id is set from the stored
	/// model only just before saving.
	/// </summary>
	private AvatarModel avatarModel;
	/// <summary>
	/// Avatar as it was on entry; used to price the edit and to mark which cells were the original
	/// choice.
	/// </summary>
	private AvatarModel beforeAvatarModel;

	protected override int DisplayItemCount { get { return 9; } }


	public override void Initialize()
	{
		base.Initialize();
		eyeTab.Initialize();
		eyeTab.OnTabChanged = OnEyeTabSelect;

		//
		// ここで複製したものを操作する。
		//

		avatarModel = SingletonBehaviour<AvatarManager>.Instance.FindModelByIDFromUnworkable(SingletonBehaviour<AvatarManager>.Instance.DNAManipulateAvatarId).Clone();
		// The baseline is cloned from the working copy before any edit, so it holds the avatar as
		// it was on entry.
		beforeAvatarModel = avatarModel.Clone();

		InitializeAvatarView();
		// Opens on the Face category; the LoadDNA callback below highlights the face trait and
		// colour once loading completes.
		OnSelectTabButton(Model.MstAvatarTrait.Categories.Face);
		beardButton.gameObject.SetActive(!avatarModel.IsFemale);

		LoadDNA(() =>
			{
				AvatarModel.Traits.Gene g = avatarModel.traits.FindByMstAvatarTraitCategory (Model.MstAvatarTrait.Categories.Face);
				TraitSelectedObjChange (g.MstAvatarTrait);
				ColorSelectedObjChange (g.MstAvatarTraitColor);
			});
	}

	protected override void OnSelectTabButton(Model.MstAvatarTrait.Categories category)
	{
		base.OnSelectTabButton(category);
		// For Eye the gene is looked up for the side chosen in eyeTab; the trait highlight uses
		// VisualizeTrait while the colour highlight uses the gene's own colour.
		AvatarModel.Traits.Gene g = avatarModel.traits.FindByMstAvatarTraitCategory(category, traitOption(category));
		TraitSelectedObjChange(avatarModel.traits.VisualizeTrait(category));
		ColorSelectedObjChange (g.MstAvatarTraitColor);
	}

	protected override void UpdateView()
	{
		base.UpdateView();
		UpdateOutsideView();
	}

	private void UpdateOutsideView()
	{	
		 // The price is the crystal cost of every difference between the working copy and the
		 // baseline, recomputed on each refresh.
		 diamondLabel.text = avatarModel.traits.DNAChangeSumCrystal (beforeAvatarModel).ToString ();

		// ビューの更新はviewだけでOK
		if (viewer != null)
		{
			// viewer stays null until InitializeAvatarView has run, and the preview update is
			// skipped in that case.
			viewer.UpdateView(avatarModel);
		}

		// The costume is reset to the gender's default costume on every refresh.
		if (avatarModel != null)
			avatarModel.costume.Mst = Model.MstCostume.FindDefaultCostume (avatarModel.gender);
		// The left/right eye tab is shown only for the Eye category, the only category for which
		// traitOption picks a side.
		eyeTab.gameObject.SetActive (currentSelectCategory == Model.MstAvatarTrait.Categories.Eye);


	}
		
	protected override DNATrait GenerateDNATrait(Transform parent)
	{
		return dnaTraitPrefab.InstantiateTo<DNATrait>(parent);
	}
		
	protected override void InitializeDNATrait(DNATrait dnaTrait, Model.MstAvatarTrait trait)
	{
		// The third argument flags the trait the avatar had on entry, taken from
		// beforeAvatarModel, so the original mark does not move as the user clicks.
		dnaTrait.Initialize(trait, beforeAvatarModel.gender, beforeAvatarModel.traits.VisualizeTrait (trait.Category).Id == trait.Id);
		dnaTrait.name = string.Format("DNATRait_{0}", trait.Id);
		dnaTrait.onClick = OnDNATraitClicked;

		// Traits whose id is not in avatarTraitModel.mstAvatarTraitIds are still listed but shown
		// as not available; the same id list goes to UpdateTrait on click.
		var adapt = Array.Exists(avatarTraitModel.mstAvatarTraitIds, i => i == trait.Id);
		if (! adapt)
        {
            dnaTrait.NotAbvailable();
        }
	}

	protected override void GenerateDNAColor(UIGrid parent, Model.MstAvatarTraitColor color)
	{
		// Mouth has no colour choices: the grid stays empty for that category, and mouth colours
		// are never added to other categories.
		if (currentSelectCategory == Model.MstAvatarTrait.Categories.Mouth) {
			return;
		}

		if (color.IsMouthCategory) {
			return;
		}
		// The colour cell initially selected is the baseline's colour for the current category and
		// eye side.
		AvatarModel.Traits.Gene g = beforeAvatarModel.traits.FindByMstAvatarTraitCategory(currentSelectCategory, traitOption(currentSelectCategory));
		var item = parent.gameObject.InstantiateTo<DNAColor>(dnaColorPrefab);
		item.name = string.Format("DNAColor_{0}", color.Id);
		item.Initialize(color, g.MstAvatarTraitColorId == color.Id);
		item.onClick = OnDNAColorClicked;

	}
	protected override void UpdateScrollDNATrait(DNATrait viewItem)
	{
		AvatarModel.Traits.Gene g = avatarModel.traits.FindByMstAvatarTraitCategory (currentSelectCategory, traitOption(currentSelectCategory));
		// Re-applies the highlight to the trait the edited avatar currently shows after the list
		// scrolls.
		TraitSelectedObjChange(avatarModel.traits.VisualizeTrait(currentSelectCategory));
	}

	private void ColorSelectedObjChange(Model.MstAvatarTraitColor color)
	{
		foreach (var selectObj in colorGrid.GetChildList())
		{
			var setData = selectObj.gameObject.GetComponent<DNAColor> ();
			setData.Select(setData.MstData.Id == color.Id);
			// For eyes the original mark is recomputed per cell, because it depends on which eye
			// side eyeTab has selected.
			if (currentSelectCategory == Model.MstAvatarTrait.Categories.Eye) {// 右目左目設定されているものを確認
				AvatarModel.Traits.Gene g = beforeAvatarModel.traits.FindByMstAvatarTraitCategory(currentSelectCategory, traitOption(currentSelectCategory));
				setData.UpdateOrigin (setData.MstData.Id == g.MstAvatarTraitColorId);

			}
		}

	}

	private void TraitSelectedObjChange(Model.MstAvatarTrait trait)
	{
		DNATrait[] variables = traitGrid.gameObject.GetComponentsInChildren<DNATrait>();
		foreach (var item in variables)
		{
			// Only cells whose trait id matches are selected; the rest are deselected.
			item.Select(item.MstData.Id == trait.Id);
		}
	}

	public void OnDNATraitClicked(DNATrait dnaTrait)
	{
		// UpdateTrait receives the baseline and the allowed id list; the price and preview are
		// refreshed before the highlight moves.
		avatarModel.traits.UpdateTrait(beforeAvatarModel, dnaTrait.MstData, avatarTraitModel.mstAvatarTraitIds);

		UpdateOutsideView ();
		TraitSelectedObjChange (dnaTrait.MstData);
	}

	public void OnDNAColorClicked(DNAColor dnaColor)
	{
		// The colour goes to the gene chosen by the colour's own category and, for eyes, the side
		// selected in eyeTab.
		avatarModel.traits.UpdateColorTrait (dnaColor.MstData,traitOption (dnaColor.MstData.Category));
		UpdateOutsideView ();
		ColorSelectedObjChange (dnaColor.MstData);
	}
   
	/// <summary>
	/// Maps a category to the gene option used for lookups: Eye becomes LeftEye or RightEye from
	/// eyeTab, with any tab other than LeftEye counting as right, and every other category uses
	/// None.
	/// </summary>
	private AvatarModel.Traits.Option traitOption (Model.MstAvatarTrait.Categories category)
	{
		AvatarModel.Traits.Option op = AvatarModel.Traits.Option.None;
		if (category == Model.MstAvatarTrait.Categories.Eye) {
			if (eyeTab.CurrentDNAEyeTabType == DNAEyeTab.DNAEyeTabType.LeftEye) {
				op = AvatarModel.Traits.Option.LeftEye;
			}
			else
			{
				op= AvatarModel.Traits.Option.RightEye;
			}
		} 
		return op;
	}

	// アバターに関するビューを初期化する
	private void InitializeAvatarView()
	{
		// The prefab is placed under NGUIAvatarPos, and its control components are removed so only
		// its sprites remain for NguiAvatarViewer to drive.
		var avatarAsset = avatarBasePrefab.InstantiateTo (NGUIAvatarPos.transform);
		var nguiAvatarControl = avatarAsset.gameObject.GetComponentInChildren<AvatarNGUISettings> ();
		// Setup runs while the settings components still exist; Unity's Destroy below only takes
		// effect at the end of the frame.
		nguiAvatarControl.Setup(); //これで、安易Loadを回避できる
		CharacterSettingsBase[] settings = avatarAsset.GetComponents<CharacterSettingsBase> ();
		foreach (var com in settings) {
			Destroy (com);
		}

		Destroy(avatarAsset.GetComponent <NGUIAvatarControl> ());

		Destroy (avatarAsset.GetComponent <AvatarPartsRenderer> ()); //なくてもいい

		avatarAsset.SetActive (true); 
		// 先にセルを全部消す
		var cells = avatarAsset.gameObject.GetComponentsInChildren<SpriteRenderer>(true);
		foreach (var cell in cells)
		{
			cell.sprite = null;
			cell.enabled = false;
		}
		// Front and back views sit side by side at double scale, the front at x = -100 and the
		// back at x = 55.
		avatarAsset.transform.FindChild ("AvatarFront").transform.localPosition = new Vector2 (-100, 0);
		avatarAsset.transform.FindChild ("AvatarFront").transform.localScale = new Vector3 (2, 2, 1);

		avatarAsset.transform.FindChild ("AvatarBack").gameObject.SetActive (true);
		avatarAsset.transform.FindChild ("AvatarBack").transform.localPosition = new Vector2 (55, 0);
		avatarAsset.transform.FindChild ("AvatarBack").transform.localScale = new Vector3 (2, 2, 1);
		viewer = avatarAsset.AddComponent<NguiAvatarViewer>(); //adComponentじゃなくて: viewerがとれないので
		viewer.Initialize(true);

	}




	public void OnDecidedButton()
	{
		// Only a positive cost opens the purchase dialog; with zero cost only a no-change notice
		// appears. The cost is recomputed again when the window's crystal step fires.
		if (avatarModel.traits.DNAChangeSumCrystal (beforeAvatarModel) > 0) {
			DNAManipulateConfirmWindow window = DNAManipulateConfirmWindow.GenerateYesNo (avatarModel.traits.DNAChangeSumCrystal (beforeAvatarModel), beforeAvatarModel, avatarModel);
			// The window hands back applyMethod once crystals are approved; OnUseDiamondButton
			// calls it only after saving finishes.
			window.onUseCrystal = (applyMethod) => {
				OnUseDiamondButton (avatarModel.traits.DNAChangeSumCrystal (beforeAvatarModel), applyMethod);
			};
		}
		else 
		{
			ConfirmWindow.GenerateOK (Localization.Get ("DNAManipulate.NotChange"));
		}
	}

	// ダイアログから
	public override void OnHairTabSelect (DNAHairTab.DNAHairTabType selectType)
	{
		base.OnHairTabSelect (selectType);
		// After the hair tab changes, the trait highlight follows the edited avatar's gene for the
		// current category.
		AvatarModel.Traits.Gene g = avatarModel.traits.FindByMstAvatarTraitCategory (currentSelectCategory, traitOption (currentSelectCategory));
		TraitSelectedObjChange (g.MstAvatarTrait);
	}

	public void OnEyeTabSelect (DNAEyeTab.DNAEyeTabType selectType)
	{

		// Switching eye side only moves the colour highlight, to the edited colour of the newly
		// selected side.
		AvatarModel.Traits.Gene g = avatarModel.traits.FindByMstAvatarTraitCategory (currentSelectCategory, traitOption(currentSelectCategory));
		ColorSelectedObjChange (g.MstAvatarTraitColor);
	}

	public void OnUseDiamondButton(int needCrystal, Action<int, Vector3> applyMethod)
	{
		// Before saving, the working copy is given the id of the avatar being edited, looked up
		// again from AvatarManager.
		avatarModel.id = SingletonBehaviour<AvatarManager> .Instance.FindModelByIDFromUnworkable (SingletonBehaviour<AvatarManager>.Instance.DNAManipulateAvatarId).id;
		// After saving, applyMethod gets the cost and a zero position, then the scene moves to
		// Ingame; AddTo ties the subscription to this component's lifetime.
		avatarModel.SaveManipulatedTrait ().Done (_ =>
			{
				if(applyMethod != null) {
					applyMethod(needCrystal, Vector3.zero);
				}
				SceneController.Current.MoveScene("Ingame");
			})
			.AddTo (this);
	}
}
