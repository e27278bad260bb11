/*
 * Wraps the raw environment data. ServerTime parses the stored string with DateTimeOffset.Parse on
 * each access, so a malformed value throws FormatException whenever it is read.
 */
using System;

namespace Model
{
public class Env
{
	Data.Env data;

	public Env (Data.Env data)
	{
		this.data = data;
	}

	// Property
	public DateTimeOffset ServerTime { get { return DateTimeOffset.Parse (data.serverTime); } }
	public string LatestMstRevision { get { return data.mstRevision; } }
	public bool WallAdEnabled { get { return data.wallAdEnabled; } }
	public bool VideoAdEnabled { get { return data.videoAdEnabled; } }
}
}
