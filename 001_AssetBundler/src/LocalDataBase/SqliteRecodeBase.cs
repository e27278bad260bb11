using System;
using System.Linq;
using System.Linq.Expressions;

using UnityEngine;

using SQLite4Unity3d;

namespace LocalDataBase
{
	/// <summary>
	/// Base for records; id 0 marks a row that has not been inserted yet.
	/// </summary>
	public class SqliteRecodeBase<T> where T : SqliteRecodeBase<T>, new()
	{
		[PrimaryKey,AutoIncrement]
		public int id { get; set; }

		private bool IsNew
		{
			get { return id == 0; }
		}

		public static void Migrate()
		{
			// Skips when already migrated by the current DataService instance.
			if (DataService.CheckTable<T>()) return;

			Transaction.Execute(()=>{
				DataService.CreateOrMigrateTable<T>();
			});
		}

		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <returns>The create.</returns>
		public static T Create()
		{
			// Inserts a default row right away, so every call adds a row.
			T record = new T();

			DataService.Insert<T>(record);
			return record;
		}
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <returns>The delete.</returns>
		/// <param name="id">Identifier.</param>
		public static void Delete(int id)
		{
			DataService.Delete<T>(id);
		}
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <returns>The exist.</returns>
		/// <param name="func">Func.</param>
		public static bool Exist(Expression<Func<T, bool>> func)
		{
			// Builds a SQL count from the expression; only expressions the query provider can
			// translate work.
			return SqliteRecodeBase<T>.Table().Where(func).Count() > 0;
		}
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <returns>The table.</returns>
		public static TableQuery<T> Table()
		{
			return DataService.Table<T>();
		}
		/// <summary>
		/// セーブ
		/// </summary>
		public void Save()
		{
			// Insert assigns the auto-increment id, so a second Save updates the same row.
			if (IsNew) DataService.Insert<T>(this as T);
			else DataService.Update<T>(this as T);
		}
		/// <summary>
		/// 削除する。
		/// </summary>
		public void Delete()
		{
			DataService.Delete<T>(this.id);
		}
	}
}
