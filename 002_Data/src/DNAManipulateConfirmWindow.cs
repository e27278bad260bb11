/*
 * Confirmation dialog that shows each edited avatar part before and after, marks what changed, and
 * runs the crystal purchase. GenerateYesNo builds the window, and Initialize fills the price label
 * and both columns from the two models. On OK the amount goes to GameController.TryConsumeCrystal.
 * When that succeeds, onUseCrystal receives a wrapped apply callback that the caller invokes after
 * its own work; the callback unlocks the buttons, plays the pay sound and closes the window.
 * DNAPartImage and AfterDNAPartImage describe the per-category UI slots set up in the inspector.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class DNAPartImage {
	/// <summary>
	/// Trait category this slot shows; genes of this category fill it.
	/// </summary>
	public Model.MstAvatarTrait.Categories category;

	/// <summary>
	/// Root of the slot; it is hidden when the other hair half is a set hair.
	/// </summary>
	public GameObject avatarParts;

	// 男女パーツ
	public GameObject genderView;

	// 色のパーツ
	public UISprite mainColorView;

	/// <summary>
	/// Receives the right-eye colour for eyes, while mainColorView takes every other colour.
	/// </summary>
	public UISprite subColorView;
}

[Serializable]
public class AfterDNAPartImage : DNAPartImage{
	/// <summary>
	/// 変わったタイミングの
	/// </summary>
	public GameObject changeMarker;
	/// <summary>
	/// Main and sub colour change markers, matching mainColorView and subColorView.
	/// </summary>
	public GameObject changeMainColorMarker;
	public GameObject changeSubColorMarker;
}

public class DNAManipulateConfirmWindow : ConfirmWindow
{
	[SerializeField]
	private UILabel crystalLabel;

	/// <summary>
	/// Depth given to every thumbnail loader created in the slots.
	/// </summary>
	[SerializeField]
	private int itemDepth=500;

	[SerializeField]
	private string crystalUseSE = "se_common_pay_use";

	/// <summary>
	/// Crystal amount to charge, set in Initialize and passed to TryConsumeCrystal.
	/// </summary>
	private int needCrystal;

	[SerializeField]
	private List<DNAPartImage> beforItems;

	[SerializeField]
	private List<AfterDNAPartImage> afterItems;

	[SerializeField]
	private UIGrid hairBeforGrid;
	[SerializeField]
	private UIGrid hairAfterGrid;

	[SerializeField]
	private Prefab partsImage;


	/// <summary>
	/// Set by the caller; it receives an apply callback after crystals are approved, and invoking
	/// that callback finishes the purchase and closes the window.
	/// </summary>
	public Action<Action<int, Vector3>> onUseCrystal;


	public static DNAManipulateConfirmWindow GenerateYesNo(int needCrystal ,AvatarModel beforModel, AvatarModel afterModel)
	{
			// The message is empty; the content comes from the part images and the price label
			// filled by Initialize.
			var window = GenerateYesNo<DNAManipulateConfirmWindow>(string.Empty);
			window.Initialize(needCrystal, beforModel, afterModel);
			return window;
	}

	private AvatarModel beforModel;
	private AvatarModel afterModel;

	protected void Initialize(int needCrystal , AvatarModel beforModel, AvatarModel afterModel)
	{
		
		this.needCrystal = needCrystal;
		crystalLabel.text = needCrystal.ToString ();

		this.beforModel = beforModel;
		this.afterModel = afterModel;
	
		ItemViewUpdate ();

	}

	private void ItemViewUpdate()
	{
		AvatarBeforePartsItmeSet ();
		AvatarAfterPartsItmeSet ();

		// The hair grids are repositioned only after both columns are filled.
		hairBeforGrid.repositionNow = true;
		hairAfterGrid.repositionNow = true;
		hairBeforGrid.Reposition ();
		hairAfterGrid.Reposition ();

	}

	private void AvatarBeforePartsItmeSet()
	{
		foreach (var item in beforItems) {
			AvatarPartsItmeSet(item, beforModel);
		}
		// 前髪をあとにする可能性（やりにくいので事後処理）
		var frontHair = beforItems.Find (item => item.category == Model.MstAvatarTrait.Categories.FrontHair);
		var backHair = beforItems.Find (item => item.category == Model.MstAvatarTrait.Categories.BackHair);
		var beforGeneFront = beforModel.traits.FindByMstAvatarTraitCategory (Model.MstAvatarTrait.Categories.FrontHair);
		var beforeGeneBack = beforModel.traits.FindByMstAvatarTraitCategory (Model.MstAvatarTrait.Categories.BackHair);
		// If the back hair is a set hair, the front hair slot is hidden; otherwise a set front
		// hair hides the back hair slot.
		if (beforeGeneBack.MstAvatarTrait.SetHair) {
			frontHair.avatarParts.SetActive (false);
		} else if (beforGeneFront.MstAvatarTrait.SetHair) {
			backHair.avatarParts.SetActive (false);
		}
	}

	private void AvatarPartsItmeSet(DNAPartImage item ,AvatarModel avatarModel)
	{
		List<AvatarModel.Traits.Gene> genes = avatarModel.traits.FindAllByTraitCategory (item.category);
		// Body-option genes are ignored for both colours and thumbnail. For eyes the right-eye
		// gene colours subColorView and the left-eye gene colours mainColorView.
		genes.RemoveAll (g => g.option == AvatarModel.Traits.Option.Body);
		for (int i = 0; i < genes.Count; i++) {

			if(genes[i].option == AvatarModel.Traits.Option.RightEye)
			{
				item.subColorView.color = genes[i].MstAvatarTraitColor.Color;
			}
			else
			{
				item.mainColorView.color = genes[i].MstAvatarTraitColor.Color;
			}
		}
		// Female avatars get beard colours but no beard thumbnail.
		if(item.category == Model.MstAvatarTrait.Categories.Beard && avatarModel.IsFemale)
		{
			return;
		}
		AvatarModel.Traits.Option option = AvatarModel.Traits.Option.None;
		if (item.category == Model.MstAvatarTrait.Categories.Eye) {
			option = AvatarModel.Traits.Option.LeftEye; // 左右で違う瞳は用意できない
		}

		// The thumbnail comes from the gene whose option is None, or LeftEye for eyes, so one
		// image stands for both eyes.
		var gene = genes.Find (g => g.option == option);
		var avatarParts = partsImage.InstantiateTo<UI2DSpriteLoader> (item.genderView.transform);

		// Gender is taken from the model being shown on each side.
		if (avatarModel.IsMale) {
			// The female thumbnail path is used for every non-male avatar, except for beard.
			avatarParts.Load (gene.MstAvatarTrait.ThumbnailMaleResourcePath);
		} else if(item.category != Model.MstAvatarTrait.Categories.Beard) {
			avatarParts.Load (gene.MstAvatarTrait.ThumbnailFeMaleResourcePath);
		}
		avatarParts.Depth = this.itemDepth;
	}


	private void AvatarAfterPartsItmeSet()
	{
		foreach (var item in afterItems) {
			AvatarPartsItmeSet (item, afterModel);
			// For each baseline gene of this category, the after model's gene with the same option
			// is compared. A different trait id lights changeMarker, and a different colour id
			// lights the sub marker for the right eye or the main marker otherwise. With two eye
			// genes both write changeMarker, so the last one in Genes decides it.
			foreach (var gene in beforModel.traits.Genes) {
				if (gene.option == AvatarModel.Traits.Option.Body) {
					continue;
				}
				if (gene.MstAvatarTrait.Category != item.category) {
					continue;
				}
				var changeFlag = afterModel.traits.FindByMstAvatarTraitCategory (gene.MstAvatarTrait.Category, gene.option);
				item.changeMarker.SetActive (changeFlag.MstAvatarTraitId != gene.MstAvatarTraitId);
				if (gene.option == AvatarModel.Traits.Option.RightEye) {
					item.changeSubColorMarker.SetActive(changeFlag.MstAvatarTraitColorId != gene.MstAvatarTraitColorId);
				} else {
				
					item.changeMainColorMarker.SetActive(changeFlag.MstAvatarTraitColorId != gene.MstAvatarTraitColorId);
				}
			}
		}
		// 前髪をあとにする可能性（やりにくいので事後処理）
		var frontHair = afterItems.Find (item => item.category == Model.MstAvatarTrait.Categories.FrontHair);
		var backHair = afterItems.Find (item => item.category == Model.MstAvatarTrait.Categories.BackHair);
		var afterGeneFront = afterModel.traits.FindByMstAvatarTraitCategory (Model.MstAvatarTrait.Categories.FrontHair);
		var afterGeneBack = afterModel.traits.FindByMstAvatarTraitCategory (Model.MstAvatarTrait.Categories.BackHair);
		// Same set-hair rule as the before column, using the after model's hair genes.
		if (afterGeneBack.MstAvatarTrait.SetHair) {
			frontHair.avatarParts.SetActive (false);
		} else if (afterGeneFront.MstAvatarTrait.SetHair) {
			backHair.avatarParts.SetActive (false);
		}
	}

	public override void OnOKButtonClicked()
	{
		// OnOKは使えないので
		if (onOK != null)
		{
			// onOK is not supported here: a set onOK is only logged, never called.
			Debug.LogError("Invalid onOK delegate. Instead use onUseCrystal.");
		}

		// Buttons stay locked until the wrapped callback runs or the crystal consumption fails.
		LockButtons();
		SingletonBehaviour<GameController>.Instance.TryConsumeCrystal(needCrystal, applyMethod =>
			{
				if (onUseCrystal != null)
				{
					// Wrapped so that the caller's work runs before crystals are applied and the
					// window closes.
					Action<int, Vector3> method = (amount, pos) =>
					{
						applyMethod(amount, pos);
						UnlockButtons();
						SingletonBehaviour<SoundManager>.Instance.PlaySound(crystalUseSE);
						Close();
					};
					onUseCrystal(method);
				}
			}, () =>
			{
				// The failure path only unlocks the buttons; the window stays open.
				UnlockButtons();
			});
	}



	public override void Close(bool animation)
	{
		base.Close(animation);
	}

	public void CancelUseCrystal()
	{
		// Re-enables the buttons locked by OnOKButtonClicked without closing the window.
		UnlockButtons();
	}
}
