/*
 * This test seeds two searches and three result rows, then reads the main window's grids from
 * inside its modal loop. The search list must be newest first, and the newest search's rows must
 * show on load. Choosing the second row must show the older search's rows sorted by rank.
 */
using System.Windows.Forms;
using Xunit;

namespace RoboSearchY.Tests
{
    public class MainWindowTests
    {
        [Fact]
        public void ListsSearchesNewestFirstAndTheSelectedOnesRowsByRank()
        {
            UiScript.FreshDatabase();
            new C_dbcheck();
            SQLiteDBCommon db = new SQLiteDBCommon();
            db.ExecuteNonQuery("insert into s_time values('2026-03-01 10:00:00', 'マグ', 'すべてのカテゴリから')", null);
            db.ExecuteNonQuery("insert into s_time values('2026-03-02 09:30:00', 'はちみつ', '食品')", null);
            // マグB is inserted before マグA, so only the order by 順位 can put マグA first.
            db.ExecuteNonQuery("insert into s_result(日付, 順位, 商品名) values('2026-03-01 10:00:00', 2, 'マグB'), ('2026-03-02 09:30:00', 1, 'はちみつA'), ('2026-03-01 10:00:00', 1, 'マグA')", null);

            string[] searches = null, newestRows = null, olderRows = null;
            F_main main = new F_main();
            using (new UiScript(
                () =>
                {
                    DataGridView time = UiScript.Get<DataGridView>(main, "dgvTime"), result = UiScript.Get<DataGridView>(main, "dgvResult");
                    searches = UiScript.Column(time, "キーワード");
                    newestRows = UiScript.Column(result, "商品名");
                    // Moving the current cell raises SelectionChanged, which reloads dgvResult
                    // before the next read.
                    time.CurrentCell = time.Rows[1].Cells[0];
                    olderRows = UiScript.Column(result, "商品名");
                    main.Close();
                    return true;
                }))
            {
                main.ShowDialog();
            }
            Assert.Equal(new[] { "はちみつ", "マグ" }, searches);
            Assert.Equal(new[] { "はちみつA" }, newestRows);
            Assert.Equal(new[] { "マグA", "マグB" }, olderRows);
        }
    }
}
