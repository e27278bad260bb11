/*
 * Models one member slot of a parade, which may be a butler (no avatar), a new unsaved member (no
 * id), a foreign member or an IsOb member. It also tracks the slot's manneri value. Static helpers
 * derive cheer points and bonus chance from an avatar's ability. The ReduceManneri calls lower the
 * local value only after the server call succeeds.
 */
using Data;
using Model;
using UniPromise;
using UnityEngine;

public class ParadeMemberModel
{
	Data.ParadeMember data;

	public ParadeMemberModel (Data.ParadeMember data)
	{
		this.data = data;
	}

	public int? Id { get { return data.id; } }

	public int? AvatarId { get { return data.avatarId; } }

	public string ForeignUserName { get { return data.foreignUserName; } }

	public bool IsMandatory { get { return data.ordinality == Ordinality.Mandatory; } }

	public bool IsOptional { get { return data.ordinality == Ordinality.Optional; } }

	public bool IsButler { get { return AvatarId == null; } }

	public bool IsOb { get { return data.isOb; } }

	public bool IsForeign { get { return data.origin == Origin.Foreign; } }

	public bool IsNew { get { return Id == null; } }

	public Promise<AvatarModel> Avatar {
		get {
			if (IsButler) return new ResolvedPromise<AvatarModel>(null);
			return AvatarModelPool.Fetch (data.avatarId.Value);
		}
	}

	/// <summary>
	/// Charm below 10 gives 1; otherwise integer division by 10, e.g. charm 37 gives 3.
	/// </summary>
	public static int CheerPoint(AvatarModel.Ability ability)
	{
		if (ability.charm < 10) return 1;
		return ability.charm / 10;
	}

	public static int BonusCheerPoint(AvatarModel.Ability ability)
	{
		// e.g. charm 37 gives 3 cheer points, so 300 bonus.
		return 100 * ParadeMemberModel.CheerPoint (ability);
	}

	public static float PercentOfBonusChance(AvatarModel.Ability ability)
	{
		// Personality is clamped to 1..100 and divided by 10, e.g. 0 gives 0.1 and 250 gives 10.
		var percent = Mathf.Clamp ((float)ability.personality, 1.0f, 100.0f);
		return percent / 10.0f;
	}

	public static float SecondsOfBonusChance(AvatarModel.Ability ability)
	{
		// Personality is clamped to 0..99, and higher personality means fewer seconds, e.g. 30
		// gives 7, 0 gives 10 and 99 gives 0.1.
		var seconds = Mathf.Clamp ((float)ability.personality, 0.0f, 99.0f);
		return (100.0f - seconds) / 10.0f;
	}

	public void Handoff()
	{
		// Clearing the avatar id makes the member a butler, so Avatar resolves null afterwards.
		data.avatarId = null;
	}

	/// <summary>
	/// A member counts as manneri at 100 or more.
	/// </summary>
	public bool IsManneri { get { return data.manneri >= 100; } }

	public void AppeaseNoble (AvatarModel avatar)
	{
		// Adds half the avatar's personality with integer division, e.g. 45 adds 22.
		data.manneri += avatar.ability.personality / 2;
	}

	public bool HasForeignUserName
	{
		get { return !string.IsNullOrEmpty(data.foreignUserName); }
	}

	void ReduceManneriInternal ()
	{
		// Removes one full 100 and floors at zero, e.g. 130 becomes 30 and 60 becomes 0.
		data.manneri -= 100;
		if (data.manneri < 0) data.manneri = 0;
	}

	public Promise<UniRx.Unit> ReduceManneri ()
	{
		return Api.ParadeMemberApi.ReduceManneri(this).Done(_ => ReduceManneriInternal());
	}

	public Promise<UniRx.Unit> ReduceManneriWithCrystal ()
	{
		return Api.ParadeMemberApi.ReduceManneriWithCrystal(this).Done(_ => ReduceManneriInternal());
	}

	public enum Ordinality
	{
		Mandatory,
		Optional,
	}

	public enum Origin
	{
		Local,
		Foreign,
	}
}
