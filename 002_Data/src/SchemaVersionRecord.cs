/*
 * Stores one bundle version string per row, written by SchemaVersionStorage.Update.
 */
using LocalDataBase;

public class SchemaVersionRecord : SqliteRecodeBase<SchemaVersionRecord>
{
	public string version { get; set; }
}
