// Stands in for SQLite4Unity3d's SQLiteOpenFlags and CreateFlags (the values of SQLite's own flags, as sqlite-net has them).
using System;

namespace SQLite4Unity3d
{
	[Flags]
	public enum SQLiteOpenFlags
	{
		ReadWrite = SQLite.SQLiteOpenFlags.ReadWrite,
		Create = SQLite.SQLiteOpenFlags.Create,
	}

	[Flags]
	public enum CreateFlags
	{
		None = SQLite.CreateFlags.None,
	}
}
