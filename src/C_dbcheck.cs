/*
 * Makes sure the SQLite data file exists and its schema is current before the program starts. The
 * constructor creates a new database when the file is missing. DBVersionCheck reads the stored
 * version, and if it is older than now_db_version it calls update_catchcopy to add the two newer
 * s_result columns.
 */
using System.IO;
using System.Windows.Forms;
using System.Data.SQLite;

namespace RoboSearchY
{
	class C_dbcheck
	{
		SQLiteDBCommon sqlcommon = new SQLiteDBCommon();

		public C_dbcheck()
		{
			if(File.Exists(sqlcommon.db_path) == false)
				sqlcommon.CreateDB();
		}

		/// <summary>
		/// 既存DBのバージョンチェックを行う
		/// 旧バージョンDBのバージョンアップ処理を行う
		/// </summary>
		/// <returns>true:DBバージョンOK false:DBバージョアップ失敗</returns>
		public bool DBVersionCheck()
		{
			int ver = 0;

			string sql = "select ver from s_system";
			System.Data.DataTable dt = sqlcommon.ExecuteDataTable(sql, null);
			foreach(System.Data.DataRow r in dt.Rows)
			{
				// With several rows in s_system the last one wins; with no rows ver stays 0, so
				// the upgrade runs.
				ver = int.Parse(r["ver"].ToString());
			}

			if(ver < sqlcommon.now_db_version)
			{
				if(update_catchcopy(ver) == false) return false;
			}

			return true;
		}


		private bool update_catchcopy(int version)
		{
			int dbver = 2;

			// Example: a file at version 1 is upgraded; a file at version 2 or higher returns true
			// unchanged.
			if(version >= dbver) return true;

			try
			{
				using(SQLiteConnection conn = new SQLiteConnection("Data Source=" + sqlcommon.db_path))
				{
					conn.Open();
					using(SQLiteTransaction tr = conn.BeginTransaction())
					using(SQLiteCommand cmd = new SQLiteCommand(conn))
					{
						// The version and the columns commit together; a failure partway rolls all
						// of them back, so the next start tries the upgrade again.
						cmd.CommandText = "update s_system set ver = " + dbver.ToString();
						cmd.ExecuteNonQuery();
						cmd.CommandText = "alter table s_result add キャッチコピー TEXT";
						cmd.ExecuteNonQuery();
						cmd.CommandText = "alter table s_result add キーワード個数 INTEGER";
						cmd.ExecuteNonQuery();
						tr.Commit();
					}
				}
				return true;
			}
			catch
			{
				// The false return goes back through DBVersionCheck, and Main then exits.
				MessageBox.Show("データファイル更新中にエラーが発生しました", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
				return false;
			}
		}

	}
}
