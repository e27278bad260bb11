/*
 * Base for storage types; Migrate creates or migrates the table for T.
 */
using LocalDataBase;

public abstract class BaseSQLiteStorage<T> where T : SqliteRecodeBase<T>, new()
{
	protected BaseSQLiteStorage() { }

	public static void Migrate()
	{
		DataService.CreateOrMigrateTable<T>();
	}
}
