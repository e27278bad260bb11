/*
 * Holds a noble's cheer point total keyed by noble id, with a lookup that returns the first
 * matching row or null.
 */
using System.Linq;
using LocalDataBase;

public class ParadeNobleRecord : SqliteRecodeBase<ParadeNobleRecord>
{
	public int paradeNobleId { get; set; }

	public int cheerPoint { get; set; }

	/// <summary>
	/// Changes only the in-memory total; Save must follow to persist it.
	/// </summary>
	public void IncreaseCheerPoint(int point)
	{
		this.cheerPoint += point;
	}

	public int CheerPoint
	{
		get
		{
			return this.cheerPoint;
		}
	}

	public static ParadeNobleRecord FindByParadeNobleId(int paradeNobleId)
	{
		return SqliteRecodeBase<ParadeNobleRecord>.Table().Where((ParadeNobleRecord r) => r.paradeNobleId == paradeNobleId).FirstOrDefault<ParadeNobleRecord>();
	}
}
