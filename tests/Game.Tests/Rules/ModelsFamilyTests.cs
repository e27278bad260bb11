/*
 * Checks the family rules on bare AvatarModel objects, most of them given a fixed age through
 * Aged, and on a small AvatarCollection. The affinity, rut and gene-edit tests load the game
 * first, because they read ranks, facilities and the configured edit price. Each test changes one
 * input at a time and checks that the result moves as the rule says.
 */
using System.Collections.Generic;
using Xunit;

/// <summary>
/// Rules of the family's models that marriage, children, work, retirement and gene editing rest on
/// (jobs 33-46): ages, heirs, affinity, workload, ruts and the price of an edit.
/// </summary>
public class ModelsFamilyTests
{
	static AvatarModel Aged(int age)
	{
		return new AvatarModel { fixedAge = age };
	}

	[Fact]
	public void AgeDecidesChildhoodMarriageWorkAndRetirementAtTheirBoundaries()
	{
		// A baby is under 3, a child is 3 to 14, and an adult is 15 or older.
		Assert.True(Aged(2).IsBaby);
		Assert.True(Aged(3).IsChild && !Aged(3).IsBaby);
		Assert.True(Aged(14).IsChild && !Aged(14).IsAdult);
		Assert.True(Aged(15).IsAdult);

		// Marriage is open from 18 to 45, and is closed to anyone who already has a spouseId.
		Assert.False(Aged(17).CanMarry);
		Assert.True(Aged(18).CanMarry && Aged(45).CanMarry);
		Assert.False(Aged(46).CanMarry);
		Assert.False(new AvatarModel { fixedAge = 30, spouseId = 7 }.CanMarry);

		// Work runs from 10 to 49 and voluntary retirement from 20 to 49. At 50 only forced
		// retirement remains.
		Assert.False(Aged(9).Workable);
		Assert.True(Aged(10).Workable && Aged(49).Workable);
		Assert.False(Aged(19).CanRetire);
		Assert.True(Aged(20).CanRetire && Aged(49).CanRetire);
		Assert.False(Aged(49).CanForceRetire);
		Assert.True(Aged(50).CanForceRetire && !Aged(50).CanRetire && !Aged(50).Workable);
		var sailor = Aged(30);
		// An avatar assigned to a trade voyage cannot retire, even at an age that otherwise allows
		// it.
		sailor.Assign(AvatarModel.AssignType.TradeVoyage);
		Assert.False(sailor.CanRetire);
	}

	[Fact]
	public void HeirIsAChildElseTheSpouseElseASiblingElseAnyWorkingMember()
	{
		// The head and the sister share fatherId 90, which makes her a sibling. The cousin shares
		// no parent, and the grandmother at 70 is past working age.
		var head = new AvatarModel { id = 1, isHead = true, spouseId = 2, fatherId = 90, fixedAge = 48 };
		var spouse = new AvatarModel { id = 2, spouseId = 1, fixedAge = 45 };
		var child = new AvatarModel { id = 3, fatherId = 1, motherId = 2, fixedAge = 20 };
		var sister = new AvatarModel { id = 4, fatherId = 90, fixedAge = 40 };
		var cousin = new AvatarModel { id = 5, fixedAge = 30 };
		var grandmother = new AvatarModel { id = 6, fixedAge = 70 };
		var family = new AvatarCollection(new[] { head, spouse, child, sister, cousin, grandmother });

		// While the child is there, only the child qualifies; each removal moves the choice down
		// one tier.
		Assert.Equal(new[] { child }, family.CollectInheritable());
		family.Remove(child);
		Assert.Equal(new[] { spouse }, family.CollectInheritable());
		family.Remove(spouse);
		Assert.Equal(new[] { sister }, family.CollectInheritable());
		family.Remove(sister);
		// The cousin, at 30, qualifies only as a working member, and the grandmother never
		// appears.
		Assert.Equal(new[] { cousin }, family.CollectInheritable());
	}

	[Fact]
	public void AffinityAddsRankAgeCharmAndTasteAndLiftsANegativeScoreByTheSendersModesty()
	{
		GameHarness.LoadGame();
		var from = new AvatarModel { fixedAge = 20 };
		from.ability.favorite = 30;
		from.ability.personality = 30;
		var younger = new AvatarModel { fixedAge = 18 };
		younger.ability.charm = 10;
		younger.ability.personality = 40;
		// The older avatar shares the younger one's ability object, so the two differ only in age.
		var older = new AvatarModel { fixedAge = 22, ability = younger.ability };
		var commoner = Model.MstRank.FindByRankLevel(1);
		var gentry = Model.MstRank.FindByRankLevel(3);

		// Two ranks up 6, two years younger 2, charm 10, tastes 10 apart -5.
		Assert.Equal(13, ProposalModel.AffinityPoint(from, younger, commoner, gentry));
		// Two ranks down -6, two years older -2, 10, -5 make -3; a personality of 30 adds 50 - 30.
		Assert.Equal(17, ProposalModel.AffinityPoint(from, older, gentry, commoner));
	}

	[Fact]
	public void WorkloadGrowsWithEveryTenVitalityAndIsRestoredWhenTheWorkEnds()
	{
		var worker = new AvatarModel();
		worker.ability.vitality = 5;
		// Vitality 5 still gives a workload of 1, and vitality 37 gives 3.
		Assert.Equal(1, worker.MaxWorkload());
		worker.ability.vitality = 37;
		Assert.Equal(3, worker.MaxWorkload());

		// Each Assign with true uses one unit, leaving 3 − 2 = 1 and marking the worker busy.
		worker.Assign(AvatarModel.AssignType.Work, true);
		worker.Assign(AvatarModel.AssignType.Work, true);
		Assert.Equal(1, worker.AvailableWorkload());
		Assert.True(worker.IsBusy);
		worker.Unassign();
		Assert.Equal(3, worker.AvailableWorkload());
		// With vitality 0 nothing is available, even after Unassign.
		worker.ability.vitality = 0;
		Assert.Equal(0, worker.AvailableWorkload());
	}

	[Fact]
	public void WorkerFallsIntoARutAtAFacilityWorkedInARowUnlessSkilledEnough()
	{
		GameHarness.LoadGame();
		var field = Model.MstFacility.FindByID(111);
		var worker = new AvatarModel();
		worker.ability.personality = 80;
		worker.skill.FarmingLevel = 5;
		worker.RegisterWorkHistory(field.Id);
		// 80 for the last job there, less 50 for the skill, stays below 100.
		Assert.False(worker.IsStuckInARutAt(field));

		worker.RegisterWorkHistory(field.Id);
		worker.RegisterWorkHistory(field.Id);
		// The last three jobs weigh 1, 0.6 and 0.4: 80 * 2 - 50.
		Assert.True(worker.IsStuckInARutAt(field));
		// At 10 a level, as the 50 for level 5 implies, level 7 takes off 70: 160 − 70 = 90, which
		// is below 100.
		worker.skill.FarmingLevel = 7;
		Assert.False(worker.IsStuckInARutAt(field));
	}

	[Fact]
	public void GeneEditChargesEachChangedPartOnceAMatchingEyePairAsOneAndASetHairstyleAsTwo()
	{
		GameHarness.LoadGame();
		var before = new AvatarModel { trait = new List<int> { 1, 11, 21, 31, 41, 51, 61, 1, 11, 11, 21, 31 } };
		// The clone starts identical to the original, so it costs nothing.
		var edited = before.Clone();
		var price = Game.Config.Price.manipulateTrait;
		Assert.Equal(0, edited.traits.DNAChangeSumCrystal(before));

		// Mouth, both eyes to one new colour, and the set hairstyle 31/41 for 32/42.
		edited.trait[(int)AvatarModel.Traits.Protocol.Mouth] = 22;
		edited.trait[(int)AvatarModel.Traits.Protocol.LeftEyeColor] = 12;
		edited.trait[(int)AvatarModel.Traits.Protocol.RightEyeColor] = 12;
		edited.trait[(int)AvatarModel.Traits.Protocol.FrontHair] = 32;
		edited.trait[(int)AvatarModel.Traits.Protocol.BackHair] = 42;
		Assert.Equal(4 * price, edited.traits.DNAChangeSumCrystal(before));

		// Eyes that end in two colours are charged one each: 11/12 turned 12/11.
		before.trait[(int)AvatarModel.Traits.Protocol.RightEyeColor] = 12;
		edited.trait[(int)AvatarModel.Traits.Protocol.RightEyeColor] = 11;
		// The mouth costs 1, each eye costs 1, and the set hairstyle costs 2, which makes 5
		// prices.
		Assert.Equal(5 * price, edited.traits.DNAChangeSumCrystal(before));
	}
}
