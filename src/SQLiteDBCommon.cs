using System;
using System.Collections.Generic;
using System.IO;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;
using System.Windows.Forms;

namespace RoboSearchY
{
	/// <summary>
	/// SQLite common class.
	/// </summary>
	class SQLiteDBCommon
	{
		#region -- Constracta --
		#region SQLiteDBCommon()
		/// <summary>
		/// Initialize for the [SQLiteDBCommon] class.
		/// </summary>
		public SQLiteDBCommon()
		{
			// Built from the roaming application data folder, so each Windows user gets a separate
			// database file.
			db_path = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\ExampleWorks\RoboSearchY\" + DB_FILE;
			connectionstring = "Data Source=" + db_path;
		}
		#endregion // SQLiteDBCommon

		#endregion // Constructor

		#region -- Properties --

		#region db_file
		/// <summary>
		/// Database file name.
		/// </summary>
		public const string DB_FILE = "searchdata.db";
		#endregion // db_file

		#region db_path
		/// <summary>
		/// Get the Database file path.
		/// </summary>
		public string db_path = "";
		#endregion // db_path

		#region now_db_version
		/// <summary>
		/// Get now Database tables version.
		/// </summary>
		public readonly int now_db_version = 2;
		#endregion // now_db_version

		#region connectionstring
		/// <summary>
		/// Get the SQLite ConnectionString.
		/// </summary>
		private string connectionstring = "";
		#endregion // connectionstring
		#endregion // Properties

		#region -- Public method --

		#region CreateDB()
		/// <summary>
		/// Create sqlite search database.
		/// </summary>
		public void CreateDB()
		{
			// Any failure is swallowed, so a half-built file can be left behind and a caller only
			// learns of it from later queries.
			try
			{
				// フォルダの確認と作成
				if(Directory.Exists(Path.GetDirectoryName(db_path)) == false)
				{
					// CreateDirectory also creates any missing parent folders, and SQLite will not
					// create the folder when it opens the file.
					Directory.CreateDirectory(Path.GetDirectoryName(db_path));
				}
				using(SQLiteConnection conn = new SQLiteConnection(connectionstring))
				{
					// Opening creates an empty database file if none exists at db_path.
					conn.Open();
					using(SQLiteCommand cmd = new SQLiteCommand(conn))
					{
						// Column names are Japanese identifiers, so every SQL statement against
						// this table must spell them exactly the same way.
						cmd.CommandText = "CREATE TABLE s_result(" +
											"ID integer primary key autoincrement," +
											"日付 text," +
											"順位 integer," +
											"商品名 text," +
											"商品説明 text," +
											"キャッチコピー text," +
											"キーワード個数 text," +
											"キーワード比率 real," +
											"レビュー数 integer," +
											"レビュー平均 real," +
											"ストア text," +
											"カテゴリ text," +
											"金額 integer," +
											"あすつく text," +
											"送料 text," +
											"ポイント text," +
											"ウォレット text," +
											"クレジット text," +
											"代引 text," +
											"銀行 text," +
											"コンビニ text," +
											"URL text)";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "CREATE INDEX itemidx ON s_result(商品名)";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "CREATE INDEX dateidx ON s_result(日付)";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "CREATE INDEX urlidx ON s_result(URL)";
						cmd.ExecuteNonQuery();

						// 日付 is the primary key, so two searches saved with the same
						// second-resolution timestamp collide.
						cmd.CommandText = "CREATE TABLE s_time(" +
										"日付 text primary key," +
										"キーワード text," +
										"検索カテゴリ text)";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "CREATE INDEX dateidx2 ON s_time(日付)";
						cmd.ExecuteNonQuery();

						cmd.CommandText = "CREATE TABLE s_system(ver integer)";
						cmd.ExecuteNonQuery();
						// Records the schema version that C_dbcheck compares against
						// now_db_version on startup.
						cmd.CommandText = "INSERT INTO s_system VALUES (" + now_db_version.ToString() + ")";
						cmd.ExecuteNonQuery();
					}
				}
			}
			catch
			{
			}
		}
		#endregion	//CreateDB()

		#region ExecuteNonQuery()
		/// <summary>
		/// Run a non-query statement for SQLite in a transaction.
		/// </summary>
		/// <param name="sql">SQL statement name</param>
		/// <param name="paramlist">Bind parameters</param>
		/// <returns>Number of updated rows</returns>
		public int ExecuteNonQuery(string sql, List<SQLiteParameter> paramlist)
		{
			// Returns -1 on any error, which callers must tell apart from 0 rows affected.
			try
			{
				int result = 0;
				using(SQLiteConnection conn = new SQLiteConnection(connectionstring))
				{
					conn.Open();
					using(DbTransaction tr = conn.BeginTransaction())
					{
						using(SQLiteCommand cmd = new SQLiteCommand(conn))
						{
							cmd.CommandText = sql;
							if(paramlist != null)
							{
								foreach(SQLiteParameter param in paramlist)
								{
									// Parameters are added as given, so one SQLiteParameter
									// instance should not be shared between concurrent calls.
									cmd.Parameters.Add(param);
								}
							}
							result = cmd.ExecuteNonQuery();
						}
						// Commits only after the statement succeeds; when an exception leaves the
						// using block, the transaction is disposed without a commit.
						tr.Commit();
					}
				}
				return result;
			}
			catch
			{
				return -1;
			}
		}
		#endregion // ExecuteNonQuery()

		#region ExecuteReader()
		/// <summary>
		/// Run a SELECT statement for SQLite.
		/// </summary>
		/// <param name="sql">SQL statement name.</param>
		/// <param name="paramlist">Bind parameters.</param>
		/// <returns>Return the results of the SELECT statement.</returns>
		public SQLiteDataReader ExecuteReader(string sql, List<SQLiteParameter> paramlist)
		{
			SQLiteConnection conn = null;
			SQLiteCommand cmd = null;
			try
			{
				// The connection is not in a using block, because it has to stay open while the
				// caller reads.
				conn = new SQLiteConnection(connectionstring);
				cmd = new SQLiteCommand(sql, conn);
				if(paramlist != null)
				{
					foreach(SQLiteParameter param in paramlist)
					{
						cmd.Parameters.Add(param);
					}
				}
				conn.Open();
				// CloseConnection ties the connection's lifetime to the reader, so the caller must
				// dispose the reader or the file stays open. Returns null on error.
				return cmd.ExecuteReader(CommandBehavior.CloseConnection);
			}
			catch
			{
				// On error no reader owns the connection, so it is closed here.
				if(cmd != null) cmd.Dispose();
				if(conn != null) conn.Dispose();
				return null;
			}
		}
		#endregion	// ExecuteReader()

		#region ExecuteDataTable()
		/// <summary>
		/// Run a SELECT statement for SQLite.
		/// </summary>
		/// <param name="sql">SQL statement name.</param>
		/// <param name="paramlist">Bind parameters.</param>
		/// <returns>Return the results of the SELECT statement.</returns>
		public DataTable ExecuteDataTable(string sql, List<SQLiteParameter> paramlist)
		{
			// Exceptions are not caught here, unlike the other query methods. The adapter opens
			// and closes the connection itself.
			DataTable dt = new DataTable();
			using(SQLiteConnection conn = new SQLiteConnection(connectionstring))
			using(SQLiteCommand cmd = new SQLiteCommand(sql, conn))
			{
				if(paramlist != null)
				{
					foreach(SQLiteParameter param in paramlist)
					{
						cmd.Parameters.Add(param);
					}
				}
				using(SQLiteDataAdapter adp = new SQLiteDataAdapter(cmd))
				{
					adp.Fill(dt);
				}
			}
			return dt;
		}
		#endregion	// ExecuteDataTable

		#region Vacuum.
		/// <summary>
		/// Rebuilds the file to reclaim free pages. It needs free disk space of about the database
		/// size and fails while another connection holds a transaction.
		/// </summary>
		public void Vacuum()
		{
			using(SQLiteConnection conn = new SQLiteConnection(connectionstring))
			{
				conn.Open();
				using(SQLiteCommand cmd = new SQLiteCommand(conn))
				{
					cmd.CommandText = "vacuum";
					cmd.ExecuteNonQuery();
				}
			}
		}
		#endregion	// Vacuum.

		#region GetSchema
		public DataTable GetSchema()
		{
			DataTable dt = new DataTable();
			using(SQLiteConnection conn = new SQLiteConnection(connectionstring))
			{
				conn.Open();
				dt = conn.GetSchema("TABLES");
				conn.Close();
			}
			return dt;
		}
		#endregion	//GetSchema

		#endregion // Public method

		#region -- Static method --

		#region DateTimeConvert()
		/// <summary>
		/// Date Time convert string for SQL insert or update.
		/// </summary>
		/// <param name="dt">DateTime class</param>
		/// <returns>Convert result</returns>
		public static string DateTimeConvert(DateTime dt)
		{
			// This fixed, zero-padded format sorts as text in time order, so comparisons on the 日付
			// columns work as string comparisons.
			return dt.ToString("yyyy-MM-dd HH:mm:ss");
		}
		#endregion // DateTimeConvert()

		#endregion // Static method
	}
}
