/*
 * Lays out an avatar's marriage picture: the idle avatar, name, age, skill pips, ability ranks and
 * points, family name and university, themed by gender. Initialize fills everything once. SetScale
 * and its helpers resize the contents and clip region to fit a target size. CaptureImage renders
 * the picture through a separate camera to a PNG in the internal cache and hands back the file
 * path.
 */
using System.Collections.Generic;
using UnityEngine;

public class MarriagePictureView : BaseUI {
	[SerializeField] UIWidget imageSize;
	[SerializeField] Camera imageCamera;

	[SerializeField] Transform contents;
	[SerializeField] UIAvatarView uiAvatarView;
	[SerializeField] UILabel nameLabel;
	[SerializeField] UILabel ageLabel;

	[SerializeField] Prefab skillItemPrefab;
	[SerializeField] UIGrid skillGrid;

	[SerializeField] UILabel vitalityLabel;
	[SerializeField] UILabel vitalityPointLabel;
	[SerializeField] UILabel intelligenceLabel;
	[SerializeField] UILabel intelligencePointLabel;
	[SerializeField] UILabel charmLabel;
	[SerializeField] UILabel charmPointLabel;
	[SerializeField] UILabel personalityLabel;
	[SerializeField] UILabel personalityPointLabel;

	[SerializeField] UIGrid descriptionGrid;
	[SerializeField] UILabel familyNameLabel;
	[SerializeField] GameObject university;
	[SerializeField] UILabel universityLabel;
	[SerializeField] UISprite topGraduateIcon;

	AvatarModel avatar;
	float scale = 1.0f;
	public float Scale { get { return this.scale; } }

	public void Initialize(AvatarModel avatar)
	{
		this.avatar = avatar;

		UpdateView();
		this.Theme = SharedPrefab.Find<UITheme>(avatar.IsFemale ? "FemaleTheme" : "MaleTheme");
	}

	void UpdateView()
	{
		uiAvatarView.Load(avatar, null);
		uiAvatarView.Control.ChangeAnimation(AnimationRequest.Avatar.Idle());

		string ageAndGenderKey = avatar.IsFemale ? "MarriagePictureView.AgeAndGender.Female" : "MarriagePictureView.AgeAndGender.Male";
		this.nameLabel.text = avatar.name;
		this.ageLabel.text = Localization.Format(ageAndGenderKey, avatar.Age);

		UpdateSkills();
		UpdateAbilities();

		// Avatars with an owning user show that user's family name; others fall back to the
		// current player's.
		if (avatar.user != null) {
		    this.familyNameLabel.text = UserDecorator.FamilyName(avatar.UserProfile);
		} else {
		    this.familyNameLabel.text = UserDecorator.FamilyName(Game.User);
		}

		UpdateUniversity();

		// Repositioning after the university row may have been hidden keeps the remaining rows
		// packed.
		this.descriptionGrid.repositionNow = true;
		this.descriptionGrid.Reposition();
	}

	void UpdateSkills()
	{
		// Order matters: index i is passed as Skill.Type i + 1, so this array must follow that
		// enum's order.
		int[] skillLvs = {
			avatar.skill.FarmingLevel,
			avatar.skill.FishingLevel,
			avatar.skill.HuntingLevel,
			avatar.skill.MiningLevel,
			avatar.skill.SmithingLevel,
			avatar.skill.CookingLevel,
			avatar.skill.TailoringLevel,
			avatar.skill.TalkingLevel,
			avatar.skill.VoyagingLevel
		};

		for (int i = 0; i < skillLvs.Length; ++i) {
			var item = this.skillItemPrefab.InstantiateTo<MarriagePictureSkillItem>(this.skillGrid.transform);
			// Zero-padded prefixes such as 0002_ and 0010_ sort in the same order as the index.
			item.gameObject.name = i.ToString("D4") + "_" + item.gameObject.name; // スキル並び順が不定なので調整するため
			item.Initialize((Skill.Type)(i + 1), skillLvs[i]);
		}
		this.skillGrid.repositionNow = true;
		this.skillGrid.Reposition();
	}

	void UpdateAbilities()
	{
		this.vitalityLabel.text = AvatarDecorator.VitalityText(avatar);
		this.intelligenceLabel.text = AvatarDecorator.IntelligenceText(avatar);
		this.charmLabel.text = AvatarDecorator.CharmText(avatar);
		this.personalityLabel.text = AvatarDecorator.PersonalityText(avatar);

		// Numeric points appear only for clarified avatars. Otherwise the point labels are hidden
		// and only the rank texts show.
		if (avatar.IsClarified) {
			this.vitalityPointLabel.text = avatar.ability.vitality.ToString();
			this.intelligencePointLabel.text = avatar.ability.intelligence.ToString();
			this.charmPointLabel.text = avatar.ability.charm.ToString();
			this.personalityPointLabel.text = avatar.ability.personality.ToString();
		} else {
		    this.vitalityPointLabel.gameObject.SetActive(false);
		    this.intelligencePointLabel.gameObject.SetActive(false);
		    this.charmPointLabel.gameObject.SetActive(false);
		    this.personalityPointLabel.gameObject.SetActive(false);
		}
	}

	private void UpdateUniversity()
	{
		var degree = avatar.universityDegree;
		// A degree counts only in the Received state. If the university record is missing, the row
		// stays visible with its prefab text.
		var received = (degree != null && degree.state == UniversityDegreeModel.State.Received);
		if (received) {
			var mstUniversity = Model.MstUniversity.FindByID(degree.mstUniversityId);
			if (mstUniversity != null) {
				this.universityLabel.text = Localization.Format("Common.Avatar.GraduateUniversity", mstUniversity.FullName);
				this.topGraduateIcon.gameObject.SetActive(degree.IsTop);
			}
		} else {
			university.SetActive(false);
		}
	}

	public void SetScale(float scale)
	{
		var ratio = scale / this.scale;
		this.scale = scale;

		var localScale = contents.localScale;
		localScale.x = scale;
		localScale.y = scale;
		contents.localScale = localScale;

		if (MainPanel.clipping != UIDrawCall.Clipping.None) {
			var clipRegion = MainPanel.baseClipRegion;
			// The clip size follows the change from the previous scale, so it always matches the
			// absolute contents scale; for example 0.5 then 2 gives twice the start size.
			clipRegion.z = clipRegion.z * ratio;
			clipRegion.w = clipRegion.w * ratio;
			MainPanel.baseClipRegion = clipRegion;
		}
	}

	public void SetFullSize()
	{
		SetScale(GetScreenScale());
	}

	public void SetImageSize()
	{
		SetScale(CalculateScale(GetImageSize()));
	}

	public void SetTargetSize(int width, int height)
	{
		SetScale(CalculateScale(new Vector2(width, height)));
	}

	public float GetScreenScale()
	{
		return CalculateScale(GetScreenSize());
	}

	/// <summary>
	/// Returns the scale that fits targetSize inside the current view size, which is the smaller of
	/// the width and height ratios. For example, for a 1000 x 2000 target over a 500 x 500 view,
	/// 2000/1000 = 2 exceeds 500/500 = 1, so the width ratio 1000/500 = 2 is used, while the height
	/// ratio would give 4.
	/// </summary>
	float CalculateScale(Vector2 targetSize)
	{
		var viewSize = GetViewSize();

		var viewHeight = targetSize.y;
		var viewWidth = targetSize.x;

		var screenHeight = viewSize.y;
		var screenWidth = viewSize.x;

		var screenRatio = viewHeight / viewWidth;
		var viewRatio = screenHeight / screenWidth;
		if (screenRatio > viewRatio) {
			return viewWidth / screenWidth;
		} else {
			return viewHeight / screenHeight;
		}
	}

	Vector2 GetScreenSize()
	{
		return MainPanel.GetWindowSize();
	}

	Vector2 GetViewSize()
	{

		// A clipped panel reports its own view size. Otherwise the size comes from the bounds of
		// all widgets under the panel.
		if (MainPanel.clipping != UIDrawCall.Clipping.None) {
			return MainPanel.GetViewSize();
		}

		var bounds = NGUIMath.CalculateRelativeWidgetBounds(MainPanel.transform, false);
		var size = bounds.size;
		return new Vector2(size.x, bounds.size.y);
	}

	Vector2 GetImageSize()
	{
		return new Vector2(imageSize.width, imageSize.height);
	}

	public void CaptureImage(System.Action<string> onCaptured)
	{
		var root = NGUITools.FindInParents<UIRoot>(gameObject);
		// This works out to view height divided by the root's activeHeight; for example, a
		// 640-high view with activeHeight 1280 gives 640 / 640 * 0.5 = 0.5.
		var cameraSize = GetViewSize().y / (root.activeHeight * 0.5f) * 0.5f;
		var imageSize = GetImageSize();
		// The camera's aspect follows the imageSize widget, so the capture matches its width and
		// height.
		imageCamera.aspect = imageSize.x / imageSize.y;
		imageCamera.orthographicSize = cameraSize;
		imageCamera.gameObject.SetActive(true);

		var capturer = SingletonBehaviour<ScreenCapturer>.Instance;
		capturer.CaptureTargets(new List<Camera> { imageCamera }, imageSize).Done(texture =>
		{
			imageCamera.gameObject.SetActive(false); // 死なないように無効化しておく

			// Every capture writes to the same file name, replacing the previous picture.
			var dirPath = ZaldeTia.UnityDataPath.DataPath.InternalCachePath + "/share";
			System.IO.Directory.CreateDirectory(dirPath); // ディレクトリ自動生成

			var bytes = texture.EncodeToPNG();
			var path = dirPath + "/marriage_picture.png";
			System.IO.File.WriteAllBytes(path, bytes);

			if (onCaptured != null) onCaptured(path);
		});
	}
}
