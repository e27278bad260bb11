using System.Collections.Generic;

/// <summary>
/// Builds the fixed avatars that do not come from the server: one DummyAvatarModel per DummyType,
/// drawn from the prebuilt atlas named by atlasName, the tutorial's sample avatar Wataru, and
/// mannequins that wear a costume on the first traits of the master data.
/// </summary>
public static class DummyAvatarModelFactory
{
	/// <summary>
	/// Every fixed avatar is a grown-up of this age.
	/// </summary>
	const int fixedAge = 20;

	public static DummyAvatarModel Butler() { return Generate(DummyType.Butler, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Maid() { return Generate(DummyType.Maid, AvatarModel.Gender.Female); }
	public static DummyAvatarModel PhysicalTeacher() { return Generate(DummyType.PhysicalTeacher, AvatarModel.Gender.Male); }
	public static DummyAvatarModel CharmTeacher() { return Generate(DummyType.CharmTeacher, AvatarModel.Gender.Male); }
	public static DummyAvatarModel BrainTeacher() { return Generate(DummyType.BrainTeacher, AvatarModel.Gender.Male); }
	public static DummyAvatarModel AlmightyTeacher() { return Generate(DummyType.AlmightyTeacher, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Knight() { return Generate(DummyType.Knight, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Minister() { return Generate(DummyType.Minister, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Princess() { return Generate(DummyType.Princess, AvatarModel.Gender.Female); }
	public static DummyAvatarModel Prince() { return Generate(DummyType.Prince, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Prince2() { return Generate(DummyType.Prince2, AvatarModel.Gender.Male); }
	public static DummyAvatarModel Queen() { return Generate(DummyType.Queen, AvatarModel.Gender.Female); }
	public static DummyAvatarModel King() { return Generate(DummyType.King, AvatarModel.Gender.Male); }

	/// <summary>
	/// Followers come in numbered variants; useNumber picks the atlas, e.g. "KnightFollower2".
	/// </summary>
	public static DummyAvatarModel KnightFollower(int useNumber) { return Generate(DummyType.KnightFollower, AvatarModel.Gender.Male, useNumber); }
	public static DummyAvatarModel MinisterFollower(int useNumber) { return Generate(DummyType.MinisterFollower, AvatarModel.Gender.Male, useNumber); }
	public static DummyAvatarModel PrincessFollower(int useNumber) { return Generate(DummyType.PrincessFollower, AvatarModel.Gender.Female, useNumber); }
	public static DummyAvatarModel PrinceFollower(int useNumber) { return Generate(DummyType.PrinceFollower, AvatarModel.Gender.Male, useNumber); }
	public static DummyAvatarModel Prince2Follower(int useNumber) { return Generate(DummyType.Prince2Follower, AvatarModel.Gender.Male, useNumber); }
	public static DummyAvatarModel QueenFollower(int useNumber) { return Generate(DummyType.QueenFollower, AvatarModel.Gender.Female, useNumber); }
	public static DummyAvatarModel KingFollower(int useNumber) { return Generate(DummyType.KingFollower, AvatarModel.Gender.Male, useNumber); }

	/// <summary>
	/// The sample marriage partner of the tutorial: a fixed avatar that plays no NPC role.
	/// </summary>
	public static DummyAvatarModel Wataru()
	{
		var model = new DummyAvatarModel();
		model.type = DummyType.None;
		model.atlasName = "Wataru";
		model.name = Localization.Get("DummyAvatarModel.Name.Wataru");
		model.gender = AvatarModel.Gender.Male;
		model.fixedAge = fixedAge;
		return model;
	}

	public static AvatarModel Mannequin(AvatarModel.Gender gender)
	{
		return Mannequin(gender, Model.MstCostume.FindDefaultCostume(gender), null);
	}

	/// <summary>
	/// A plain avatar, not a dummy, so its atlas is assembled from its parts and shows the costume.
	/// Without a colour the costume takes colour 1, as CloneWithDefaultCostume does.
	/// </summary>
	public static AvatarModel Mannequin(AvatarModel.Gender gender, Model.MstCostume mstCostume, Model.MstCostumeColor mstCostumeColor)
	{
		var model = new AvatarModel();
		model.gender = gender;
		model.fixedAge = fixedAge;

		var face = FirstTrait(Model.MstAvatarTrait.Categories.Face);
		var eye = FirstTrait(Model.MstAvatarTrait.Categories.Eye);
		var mouth = FirstTrait(Model.MstAvatarTrait.Categories.Mouth);
		var hairColor = FirstColor(Model.MstAvatarTrait.Categories.FrontHair);
		var eyeColor = FirstColor(Model.MstAvatarTrait.Categories.Eye);
		// In AvatarModel.Traits.Protocol order.
		model.trait = new List<int> {
			face,
			eye,
			mouth,
			FirstTrait(Model.MstAvatarTrait.Categories.FrontHair),
			FirstTrait(Model.MstAvatarTrait.Categories.BackHair),
			FirstTrait(Model.MstAvatarTrait.Categories.EyeBrow),
			FirstTrait(Model.MstAvatarTrait.Categories.Beard),
			FirstColor(Model.MstAvatarTrait.Categories.Face),
			eyeColor,
			eyeColor,
			FirstColor(Model.MstAvatarTrait.Categories.Mouth),
			hairColor,
		};

		model.costume.Mst = mstCostume;
		if (mstCostumeColor != null)
		{
			model.costume.Color = mstCostumeColor;
		}
		else
		{
			model.costume.mstCostumeColorId = 1;
		}
		return model;
	}

	static DummyAvatarModel Generate(DummyType type, AvatarModel.Gender gender, int? useNumber = null)
	{
		var model = new DummyAvatarModel();
		model.id = -(int)type;
		model.type = type;
		model.atlasName = type.ToString() + (useNumber.HasValue ? useNumber.Value.ToString() : string.Empty);
		model.name = Localization.Get("DummyAvatarModel.Name." + type);
		model.gender = gender;
		model.fixedAge = fixedAge;
		return model;
	}

	static int FirstTrait(Model.MstAvatarTrait.Categories category)
	{
		var traits = Model.MstAvatarTrait.FindAllByCategory(category);
		return traits.Count > 0 ? traits[0].Id : 0;
	}

	static int FirstColor(Model.MstAvatarTrait.Categories category)
	{
		var color = Game.Mst.AvatarTraitColors.Find(c => c.Category == category);
		return color != null ? color.Id : 0;
	}
}
