/*
 * One login bonus campaign with its daily rewards; IsActive treats both the start and the end time
 * as inclusive.
 */
using System.Collections.Generic;

public class OprLoginBonus
{
	public int id;
	public bool isSpecial;
	public GameTime startAt;
	public GameTime endAt;
	public int year;
	public int month;
	public List<OprLoginBonusReward> rewards;

	/// <summary>
	/// 開催中か
	/// </summary>
	public bool IsActive {
		get {
			var now = GameTime.Now;
			return (startAt <= now && now <= endAt);
		}
	}
}
