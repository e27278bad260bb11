/*
 * Check is true while no row holds the current bundle version; Update then appends a row for it
 * and keeps older rows.
 */
using UniLinq;

public class SchemaVersionStorage : BaseSQLiteStorage<SchemaVersionRecord>
{
	public static bool Check()
	{
		string nowVersion = BundleInfo.Version;
		return !SchemaVersionRecord.Exist((SchemaVersionRecord r) => r.version == nowVersion);
	}

	public static void Update()
	{
		string nowVersion = BundleInfo.Version;
		SchemaVersionRecord schema = SchemaVersionRecord.Create();
		schema.version = nowVersion;
		schema.Save();
	}
}
