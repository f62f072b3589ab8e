/*
 * These tests run C_dbcheck.DBVersionCheck and SQLiteDBCommon against a real SQLite file. A
 * missing database must be created at schema version 2. A version-1 file must gain the new
 * s_result columns and keep its rows. An upgrade that fails partway must keep nothing, stay at
 * version 1 and show one error message. A failing multi-statement ExecuteNonQuery must return -1
 * and commit none of its statements.
 */
using System.Data;
using System.Data.SQLite;
using System.IO;
using System.Linq;
using Xunit;

namespace RoboSearchY.Tests
{
    public class DatabaseTests
    {
        static string[] Columns(SQLiteDBCommon db, string table)
        {
            return db.ExecuteDataTable("pragma table_info(" + table + ")", null).Rows.Cast<DataRow>().Select(r => r["name"].ToString()).ToArray();
        }

        [Fact]
        public void MissingDatabaseIsCreatedAtVersion2()
        {
            UiScript.FreshDatabase();
            SQLiteDBCommon db = new SQLiteDBCommon();
            // The database must be absent here, so the check below has to create it.
            Assert.False(File.Exists(db.db_path));

            Assert.True(new C_dbcheck().DBVersionCheck());

            Assert.True(File.Exists(db.db_path));
            // SQLite integers come back as long, hence 2L rather than 2.
            Assert.Equal(2L, db.ExecuteDataTable("select ver from s_system", null).Rows.Cast<DataRow>().Single()["ver"]);
            Assert.Contains("キャッチコピー", Columns(db, "s_result"));
            Assert.Equal(new[] { "日付", "キーワード", "検索カテゴリ" }, Columns(db, "s_time"));
        }

        [Fact]
        public void Version1DatabaseGetsTheNewColumnsAndVersion2()
        {
            UiScript.FreshDatabase();
            SQLiteDBCommon db = new SQLiteDBCommon();
            Directory.CreateDirectory(Path.GetDirectoryName(db.db_path));
            // This builds a version-1 layout by hand: s_result without キャッチコピー or キーワード個数, and
            // s_system holding 1.
            db.ExecuteNonQuery("create table s_result(ID integer primary key autoincrement, 日付 text, 順位 integer, 商品名 text, URL text)", null);
            db.ExecuteNonQuery("create table s_time(日付 text primary key, キーワード text, 検索カテゴリ text)", null);
            db.ExecuteNonQuery("create table s_system(ver integer)", null);
            db.ExecuteNonQuery("insert into s_system values(1)", null);
            // One old row shows that the upgrade keeps existing data.
            db.ExecuteNonQuery("insert into s_result(日付, 順位, 商品名) values('2026-01-01 00:00:00', 1, '旧データ')", null);

            Assert.True(new C_dbcheck().DBVersionCheck());

            Assert.Equal(2L, db.ExecuteDataTable("select ver from s_system", null).Rows[0]["ver"]);
            string[] columns = Columns(db, "s_result");
            Assert.Contains("キャッチコピー", columns);
            Assert.Contains("キーワード個数", columns);
            Assert.Equal("旧データ", db.ExecuteDataTable("select 商品名 from s_result", null).Rows[0]["商品名"]);

            // One addition fails (the column is there already): nothing of the upgrade stays, and
            // version 1 makes the next start try again.
            UiScript.FreshDatabase();
            db = new SQLiteDBCommon();
            Directory.CreateDirectory(Path.GetDirectoryName(db.db_path));
            db.ExecuteNonQuery("create table s_result(ID integer primary key autoincrement, キーワード個数 integer)", null);
            db.ExecuteNonQuery("create table s_system(ver integer)", null);
            db.ExecuteNonQuery("insert into s_system values(1)", null);
            // ui is set to null first because the lambda below reads it, and C# needs the variable
            // assigned before a lambda can capture it.
            UiScript ui = null;
            using (ui = new UiScript(() => ui.TakeMessage()))
            {
                Assert.False(new C_dbcheck().DBVersionCheck());
            }
            // Exactly one message is expected, the update error.
            Assert.Equal(new[] { "データファイル更新中にエラーが発生しました" }, ui.Messages);
            Assert.Equal(1L, db.ExecuteDataTable("select ver from s_system", null).Rows[0]["ver"]);
            Assert.DoesNotContain("キャッチコピー", Columns(db, "s_result"));
        }

        [Fact]
        public void FailingStatementsReturnMinusOneOrNullAndCommitNothing()
        {
            UiScript.FreshDatabase();
            // The bare constructor must leave s_time in place, since the select below reads it.
            new C_dbcheck();
            SQLiteDBCommon db = new SQLiteDBCommon();

            // The first insert is valid and the second fails on a missing table. The -1 result
            // together with an empty s_time shows that both statements ran as one unit that was
            // undone.
            Assert.Equal(-1, db.ExecuteNonQuery("insert into s_time values('2026-01-01 00:00:00', 'a', 'b'); insert into no_such_table values(1)", null));
            Assert.Equal(0, db.ExecuteDataTable("select * from s_time", null).Rows.Count);
            // A failing query gives null instead of throwing.
            Assert.Null(db.ExecuteReader("select * from no_such_table", null));
        }
    }
}
