/*
 * Read-only trait gallery. It shows every available trait and color for the selected category,
 * drawn for a male or female avatar chosen with two buttons, and marks traits outside the user's
 * bundle as not available. Cells are disabled so they cannot be picked, and mouth colors are left
 * out. Initialize selects the Face tab before LoadDNA, so the first draw happens when the bundle
 * arrives, followed by the gender button update.
 */
using System;
using UnityEngine;
using Model;
using System.Linq;

public class DNAReference : DNACommon
{
	// category「ヘアー」が表示されるオブジェクトを更新したいので、取得。
	[SerializeField] UIButton maleButton;
	[SerializeField] UIButton femaleButton;

	[SerializeField] GameObject maleButtonChecked;
	[SerializeField] GameObject femaleButtonChecked;

	// 現在展開しているギャラリーの性別を格納する。
	AvatarModel.Gender currentGender;

	public override void Initialize ()
	{
		base.Initialize ();
		OnSelectTabButton (Model.MstAvatarTrait.Categories.Face);
		// Load DNA
		LoadDNA (()=>{
			UpdateGender ();
		});
	}


	#region Gender

	/// <summary>
	/// Raises the male click event.
	/// </summary>
	public void OnMaleClicked ()
	{
		// 性別を変更
		currentGender = AvatarModel.Gender.Male;
		// ボタンの更新
		UpdateGender ();
		// viewの更新
		UpdateView();
	}

	/// <summary>
	/// Raises the female click event.
	/// </summary>
	public void OnFemaleClicked ()
	{
		// 性別を変更
		currentGender = AvatarModel.Gender.Female;

		// ボタンの更新
		UpdateGender ();
		// viewの更新
		UpdateView();

	}

	protected override void UpdateView ()
	{
		base.UpdateView ();

		// The female button is disabled while the beard tab is selected; the beard tab itself is
		// shown only for Male.
		femaleButton.isEnabled = !beardButton.IsSelect;

	}
	/// <summary>
	/// Updates the gender.
	/// </summary>
	void UpdateGender ()
	{
		// チェックマークの移動
		maleButtonChecked.SetActive (currentGender == AvatarModel.Gender.Male);
		femaleButtonChecked.SetActive (currentGender == AvatarModel.Gender.Female);

		// 表示するパーツの性別変更
		beardButton.gameObject.SetActive(currentGender == AvatarModel.Gender.Male);
	}

	#region DNACommon implementation

	protected override int DisplayItemCount {
		get {
			return 6;
		}
	}

	protected override DNATrait GenerateDNATrait (Transform parent)
	{
		return dnaTraitPrefab.InstantiateTo<DNATrait> (parent);
	}
	protected override void InitializeDNATrait (DNATrait dnaTrait, Model.MstAvatarTrait trait)
	{
		// DNAReferenceの場合は、DNATraitを選択できない。
		dnaTrait.IsEnable = false;
		// パーツの初期化
		dnaTrait.Initialize (trait, currentGender);
		dnaTrait.name = string.Format ("DNATRait_{0}", trait.Id);

		// Traits whose id is missing from the user's bundle get the not-available overlay, which
		// DNATrait.UpdateView clears again on every Initialize.
		if (!Array.Exists (avatarTraitModel.mstAvatarTraitIds, i => i == trait.Id)) {
			dnaTrait.NotAbvailable ();
		}
	}

	protected override void GenerateDNAColor (UIGrid parent, Model.MstAvatarTraitColor color)
	{
		// mouthカラー、もしくはマウスの場合は、生成しない
		if (currentSelectCategory == Model.MstAvatarTrait.Categories.Mouth || 
			color.IsMouthCategory) {
			return;
		}

		var dnaColor = Util.InstantiateTo<DNAColor> (parent.gameObject, dnaColorPrefab);
		dnaColor.name = string.Format ("DNATRait_{0}", color.Id);
		dnaColor.IsEnable = false;
		dnaColor.Select (false);
		dnaColor.Initialize (color);
	}

	/// <summary>
	/// Empty because InitializeDNATrait already sets up the whole cell when the scroll view rebinds
	/// it.
	/// </summary>
	protected override void UpdateScrollDNATrait (DNATrait viewItem)
	{
	}
	#endregion
	#endregion
}
