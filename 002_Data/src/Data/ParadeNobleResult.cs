/*
 * Outcome of serving one parade noble: member count, rank, exp and money rewards, cheer, time and
 * trend points, elapsed, total and average times, grade and noble type.
 */
namespace Data
{
	using Data;
	using Model;

	public class ParadeNobleResult
	{
		// 従僕
		public int membersCount;

		public int rankPoint;
		public int exp;
		public int money;

		// 声援
		public int cheerPoint;
		// 時間
		public int timeBonusPoint;
		// 流行スコア
		public int trendPoint;
		public int elapsedTime;

		// グレード
		public ParadeNobleResultModel.Grade grade;

		public int totalTime;
		public int averageTime;

		public ParadeNobleType nobleType;
	}
}
