/*
 * Wraps a raw achievement master record and builds one grade wrapper per raw grade when
 * constructed. Lookups by grade number, the lowest grade and threshold crossing all run over that
 * wrapped list. The static finders search the global achievement list held by Game.Mst, by id or
 * by category plus an optional target master id.
 */
using UnityEngine;
using UniLinq;
using System.Collections.Generic;

namespace Model
{
	public class MstAchievement : IIdentifiedModel
	{
		public enum Categories
		{
			SendProposal,
			ReceiveProposal,
			ArrangeMarriage,
			PraiseChild,
			InheritFamily,
			AdoptAvatar,
			RemoveWeed,
			CompleteKingOrder,
			CompleteOrder,
			CollectRecipe,
			VisitNeighbor,
			KioskRevenue,
			TapLand,
			ExpandFacility,
			AttendSchool,
			PlayRoulette,
			PurchaseFriendCart,
			NeighborTreeChopDown,
			CompletePrincessOrder,
			TotalLoginDay,
			PassUniversity,
			LocationMatching,
			TradeVoyageSuccess,
			TradeParty,
			TradeEnhanceSuccess,
		}

		Data.MstAchievement data;
		public List<MstAchievementGrade> Grades;

		public MstAchievement(Data.MstAchievement data)
		{
			this.data = data;
			// Grades is materialized once here by ToList, so it is a separate list from
			// data.grades.
			this.Grades = data.grades.Select(g => new MstAchievementGrade(g)).ToList();
		}

		public int Id { get { return this.data.id; } }
		public string Title { get { return this.data.title; } }
		public string Description { get { return this.data.description; } }
		public int DisplayOrder { get { return this.data.displayOrder; } }

		public MstAchievementGrade FindByGrade(int grade)
		{
			// Returns null when no grade has that number; if numbers repeat, the first in list
			// order wins.
			return this.Grades.Find(mag => mag.Number == grade);
		}

		/// <summary>
		/// 変化した数値から達成できる目標が存在しているかどうかを返す
		/// </summary>
		/// <remarks>
		/// ログボが昨日12日間達成していて、今日1日ログインした時の13日間が達成できる目標になる
		/// よってその場合、戻り値はtrueになる
		/// </remarks>
		public bool IsAchievedGradeExist(int beforeAmount, int afterAmount)
		{
			// A grade counts only when its threshold lies in the half-open range (before, after].
			// With before 12 and after 13, a grade needing 13 matches and a grade needing 12 does
			// not, since it was already reached.
			return this.Grades.Exists(g => (beforeAmount < g.RequiredAmount && g.RequiredAmount <= afterAmount));
		}

		public MstAchievementGrade MinByGrade()
		{
			MstAchievementGrade result = null;
			foreach (var g in this.Grades)
			{
				// Strict greater-than keeps the earliest grade on ties; an empty Grades list
				// returns null.
				if (result == null || result.Number > g.Number)
				{
					result = g;
				}
			}
			return result;
		}

		public static MstAchievement FindByID(int id)
		{
			return Game.Mst.Achievements.FetchById(id);
		}

		public static MstAchievement FindByCategoryAndTargetId(
			MstAchievement.Categories category,
			int? targetMstId = null
		)
		{
			return Game.Mst.Achievements.Find(a => {
				// The default null target is compared as it is and does not act as a wildcard.
				return a.data.category == category && a.data.targetMstId == targetMstId;
			});
		}
	}
}
