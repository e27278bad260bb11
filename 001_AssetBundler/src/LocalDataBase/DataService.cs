using System.Collections.Generic;
using System.Linq.Expressions;
using SQLite4Unity3d;
using System;
using System.IO;
using ZaldeTia.UnityDataPath;
using Debug = UnityEngine.Debug;

namespace LocalDataBase {
	/// <summary>
	/// Lazily created singleton holding the one SQLite connection.
	/// </summary>
	public class DataService
	{
		private static DataService instance;

		private SQLiteConnection connection;
		/// <summary>
		/// Lists the types migrated on this instance. A reload starts it empty, so tables get
		/// migrated again.
		/// </summary>
		private List<string> migratedList = new List<string>();

		/// <summary>
		/// 唯一のインスタンスとなるため、プライベートのコンストラクタ
		/// </summary>
		private DataService()
		{
			LoadDB();
		}

		/// <summary>
		/// シングルトンにする
		/// </summary>
		/// <value>The instance.</value>
		private static DataService Instance
		{
			get
			{
				if (instance == null)
				{
					instance = new DataService();
				}
				return instance;
			}
		}

		/// <summary>
		/// 以前のディレクトリのパス
		/// </summary>
		/// <value>The file path.</value>
		public static string OldDirectory
		{
			get
			{
				return string.Format("{0}/LocalStorage", DataPath.InternalFilesPath);
			}
		}

		/// <summary>
		/// ファイルのパス
		/// </summary>
		/// <value>The file path.</value>
		public static string FilePath
		{
			get {
				var filepath = DataPath.InternalFilesPath;
				const string filename = "/LocalStorage.db";
				return filepath + filename;
			}
		}

		/// <summary>
		/// SQLiteの只のコネクションオプジェクト
		/// </summary>
		public void LoadDB()
		{
			// Leftover data from the old directory is deleted on every load.
			if (Directory.Exists(OldDirectory)) {
				Directory.Delete(OldDirectory, true);
			}
			try
			{
				// Create makes the file if it is missing. The false argument stores DateTime as
				// text rather than ticks, and changing it alters how existing rows are read.
				connection = new SQLiteConnection(FilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
			}
			catch(Exception e){
				Debug.LogWarning ("Load DB Fail.\n" + e.Message);
				// If opening fails, the file is deleted and opening is tried once again on a fresh
				// file; if that fails too, the error is thrown to the caller.
				ClearDBFile ();
				connection = new SQLiteConnection(FilePath, SQLiteOpenFlags.ReadWrite | SQLiteOpenFlags.Create, false);
			}
		}

		/// <summary>
		/// Replaces the instance, so later calls use a new connection.
		/// </summary>
		public static void ReLoadDB(){
			if (instance != null) {
				instance.CloseConnection ();
				instance = null;
				Debug.LogWarning ("ReLoadDB");
			}
			instance = new DataService ();
		}

		/// <summary>
		/// Begin the transaction.
		/// </summary>
		public static void Begin()
		{
			// Prefer Transaction.Execute, which handles nesting; direct calls are not counted.
			Instance.connection.BeginTransaction();
		}
		#region Public Method
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		public static TableQuery<T> Table<T>() where T : SqliteRecodeBase<T>, new()
		{
			return Instance.connection.Table<T>();
		}

		/// <summary>
		/// Check the table.
		/// </summary>
		public static bool CheckTable<T>()
		{
			// True only for types migrated since this instance started, not for tables that are
			// already in the file.
			return Instance.migratedList.Exists(s => s == typeof(T).FullName);
		}

		/// <summary>
		/// 테이블 구조가 변경된 경우, 새로 생성 
		/// </summary>
		public static void CreateOrMigrateTable<T>() where T : SqliteRecodeBase<T>, new()
		{
			if (Instance.migratedList.Exists(s => s == typeof(T).FullName))
				return;

			Instance.migratedList.Add( typeof(T).FullName );
			Instance.connection.CreateTable<T>(CreateFlags.None);
		}

		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="id">Identifier.</param>
		public static T Find<T>(int id) where T : SqliteRecodeBase<T>, new()
		{
			return Instance.connection.Find<T>(id);
		}

		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="recode">Recode.</param>
		public static void Insert<T>(T recode) where T : SqliteRecodeBase<T>, new()
		{
			Instance.connection.Insert(recode);
		}
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="recode">Recode.</param>
		public static void Update<T>(T recode) where T : SqliteRecodeBase<T>, new()
		{
			Instance.connection.Update(recode);
		}
		/// <summary>
		/// メインの一つ
		/// </summary>
		/// <typeparam name="T">The 1st type parameter.</typeparam>
		/// <param name="id">Identifier.</param>
		public static void Delete<T>(int id) where T : SqliteRecodeBase<T>, new()
		{
			// Deletes by primary key.
			Instance.connection.Delete<T>(id);
		}
		#endregion
		/// <summary>
		/// コミットを行う。
		/// </summary>
		public static void Commit()
		{
			Instance.connection.Commit();
		}
		/// <summary>
		/// ロールバックを行う。
		/// </summary>
		public static void Rollback()
		{
			Instance.connection.Rollback();
		}
		/// <summary>
		/// DBファイルを削除する。
		/// </summary>
		public static void ClearDBFile()
		{
			if (instance != null)
			{
				instance.CloseConnection();
				instance = null;
			}
			// The connection is closed first so the file is not held open while it is deleted. The
			// next access creates an empty database.
			if (File.Exists(FilePath))
			{
				File.Delete(FilePath);
			}
		}
		/// <summary>
		/// テーブルをリセットすための物
		/// </summary>
		public static void ResetTable<T>()
		{
			// Drops all rows of T.
			Instance.connection.DropTable<T>();
			Instance.connection.CreateTable<T>();
		}
		/// <summary>
		/// データベースの接続をオフ
		/// </summary>
		public void CloseConnection()
		{
			// A connection that never opened has nothing to close.
			if (this.connection != null) this.connection.Dispose();
			// Clears the singleton so the next access reopens; a replaced instance's finalizer
			// leaves its successor alone.
			if (instance == this) instance = null;
		}

		~DataService()
		{
			CloseConnection();
		}
	}
}
