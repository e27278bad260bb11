/*
 * Stores, per roulette id, the time it was last checked as a GameTime string; the lookup returns
 * the first match or null.
 */
using System.Linq;
using LocalDataBase;

public class RouletteRecord : SqliteRecodeBase<RouletteRecord>
{
	public int rouletteId { get; set; }

	public string checkedTime { get; set; }

	public static RouletteRecord FindByRouletteId(int rouletteId)
	{
		return SqliteRecodeBase<RouletteRecord>.Table().Where((RouletteRecord r) => r.rouletteId == rouletteId).FirstOrDefault<RouletteRecord>();
	}
}
