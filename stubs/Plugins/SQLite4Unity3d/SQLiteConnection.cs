// Stands in for SQLite4Unity3d's SQLiteConnection: hands on to sqlite-net (package sqlite-net-pcl).
using System;

namespace SQLite4Unity3d
{
	public class SQLiteConnection : IDisposable
	{
		readonly SQLite.SQLiteConnection connection;

		public SQLiteConnection(string databasePath, SQLiteOpenFlags openFlags, bool storeDateTimeAsTicks)
		{
			connection = new SQLite.SQLiteConnection(databasePath, (SQLite.SQLiteOpenFlags)openFlags, storeDateTimeAsTicks);
		}

		public TableQuery<T> Table<T>() where T : new()
		{
			Map(typeof(T));
			return new TableQuery<T>(connection.Table<T>());
		}

		public void CreateTable<T>(CreateFlags createFlags = CreateFlags.None)
		{
			connection.CreateTable(typeof(T), (SQLite.CreateFlags)createFlags | Flags(typeof(T)));
		}

		public void DropTable<T>()
		{
			connection.DropTable(Map(typeof(T)));
		}

		public T Find<T>(object pk) where T : new()
		{
			Map(typeof(T));
			return connection.Find<T>(pk);
		}

		public int Insert(object obj)
		{
			Map(obj.GetType());
			return connection.Insert(obj);
		}

		public int Update(object obj)
		{
			Map(obj.GetType());
			return connection.Update(obj);
		}

		public int Delete<T>(object primaryKey)
		{
			return connection.Delete(primaryKey, Map(typeof(T)));
		}

		public void BeginTransaction()
		{
			connection.BeginTransaction();
		}

		public void Commit()
		{
			connection.Commit();
		}

		public void Rollback()
		{
			connection.Rollback();
		}

		public void Dispose()
		{
			connection.Dispose();
		}

		// sqlite-net reads only its own attributes, so a primary key marked with this namespace's
		// [PrimaryKey] / [AutoIncrement] is handed on as its "implicit" id primary key.
		SQLite.TableMapping Map(Type type)
		{
			return connection.GetMapping(type, Flags(type));
		}

		static SQLite.CreateFlags Flags(Type type)
		{
			var flags = SQLite.CreateFlags.None;
			foreach (var p in type.GetProperties())
			{
				if (!p.IsDefined(typeof(PrimaryKeyAttribute), true))
				{
					continue;
				}
				// Unlike SQLite4Unity3d, which takes [PrimaryKey] on a property of any name, this
				// stub throws unless the key property is named as sqlite-net's implicit key (Id,
				// in any letter case).
				if (!string.Equals(p.Name, SQLite.Orm.ImplicitPkName, StringComparison.OrdinalIgnoreCase))
				{
					throw new NotSupportedException("Primary key " + type.Name + "." + p.Name + " must be named Id");
				}
				flags |= SQLite.CreateFlags.ImplicitPK;
				if (p.IsDefined(typeof(AutoIncrementAttribute), true))
				{
					flags |= SQLite.CreateFlags.AutoIncPK;
				}
			}
			return flags;
		}
	}
}
