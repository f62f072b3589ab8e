/*
 * These tests run searches end to end through the UI, with the default web proxy pointed at
 * ShopStub. They check what lands in s_time and s_result: order and ranks, the fields parsed from
 * listings, the catch copy and description from product pages, the redirected product URL and the
 * category filter. A second test hands a built page straight to F_search's private GetSearchResult
 * by reflection and reads its private dtUpdate table to check the listing rules.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Data.SQLite;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Windows.Forms;
using RoboSearchY.Stubs;
using Xunit;

namespace RoboSearchY.Tests
{
    public class SearchTests
    {
        // Types the keyword, picks the category and presses 取得 in the open F_search.
        static bool Search(string keyword, int category)
        {
            Form search = UiScript.Find("F_search");
            // When the search window is not open, the step does nothing and reports false.
            if (search == null) return false;
            UiScript.Get<TextBox>(search, "KeywordTextBox").Text = keyword;
            // The category is chosen by list index: 0 is stored as すべてのカテゴリから and 10 as
            // キッチン、生活雑貨、日用品, as the listed categories asserted below show.
            UiScript.Get<ComboBox>(search, "CmbCategory").SelectedIndex = category;
            return UiScript.Click("F_search", "btnSearch");
        }

        // The s_result rows of one search, by rank.
        static DataRow[] Rows(SQLiteDBCommon db, object date)
        {
            List<SQLiteParameter> paramlist = new List<SQLiteParameter> { new SQLiteParameter("@日付", date) };
            return db.ExecuteDataTable("select * from s_result where 日付 = @日付 order by 順位", paramlist).Rows.Cast<DataRow>().ToArray();
        }

        [Fact]
        public void SearchesFromTheMainWindowSaveListingsWithTheirProductPages()
        {
            UiScript.FreshDatabase();
            new C_dbcheck();
            SQLiteDBCommon db = new SQLiteDBCommon();
            F_main main = new F_main();
            UiScript ui = null;
            string firstDone = null;
            string[] listed = null;
            using (new ShopStub(ShopStub.LicenseServer.Port))
            using (ui = new UiScript(
                () => UiScript.Click("F_main", "btnNew"),
                () => Search("マグ", 0),
                () => ui.TakeMessage(),
                () => (firstDone = SQLiteDBCommon.DateTimeConvert(DateTime.Now)) != null && UiScript.Find("F_search") == null,
                // s_time is keyed by the second: the next search starts in a later one.
                () => SQLiteDBCommon.DateTimeConvert(DateTime.Now) != firstDone && UiScript.Click("F_main", "btnNew"),
                () => Search("マグ", 10),
                () => ui.TakeMessage(),
                () => UiScript.Find("F_search") == null && UiScript.Click("F_main", "btnNew"),
                () => Search("  ", 0),
                () => ui.TakeMessage(),
                () => UiScript.Click("F_search", "btnCancel"),
                () =>
                {
                    if (UiScript.Find("F_search") != null) return false;
                    listed = UiScript.Column(UiScript.Get<DataGridView>(main, "dgvTime"), "検索カテゴリ");
                    main.Close();
                    return true;
                }))
            {
                WebRequest.DefaultWebProxy = new WebProxy("127.0.0.1", ShopStub.LicenseServer.Port);
                main.ShowDialog();
            }

            Assert.Equal(new[] { "検索結果をデータベースに保存しました", "検索結果をデータベースに保存しました", "キーワードが入力されていません" }, ui.Messages);
            Assert.Equal(new[] { "キッチン、生活雑貨、日用品", "すべてのカテゴリから" }, listed);

            DataRow[] searches = db.ExecuteDataTable("select * from s_time order by 日付", null).Rows.Cast<DataRow>().ToArray();
            Assert.Equal(2, searches.Length);
            Assert.All(searches, s => Assert.Equal("マグ", s["キーワード"]));

            // Ordered by 日付, searches[0] is the earlier, all-categories search.
            DataRow[] all = Rows(db, searches[0]["日付"]);
            // k003 is marked itemMatch and left out; the ranks close up.
            Assert.Equal(new[] { "北欧 マグカップ 350ml 食洗機対応", "ステンレス 保温マグ 蓋付き", "本マグロ 中トロ 柵 500g 冷凍", "マグネット式 USBケーブル 1m" }, all.Select(r => r["商品名"]).ToArray());
            // Ranks run 1 to 4 with no gap and come back from SQLite as long.
            Assert.Equal(new object[] { 1L, 2L, 3L, 4L }, all.Select(r => r["順位"]).ToArray());

            DataRow mug = all[0];
            Assert.Equal("森のキッチン", mug["ストア"]);
            Assert.Equal("キッチン、生活雑貨、日用品", mug["カテゴリ"]);
            Assert.Equal(1280L, mug["金額"]);
            Assert.Equal(1234L, mug["レビュー数"]);
            Assert.Equal(4.5, mug["レビュー平均"]);
            // ListingRules below shows where the marks come from: ◎ for 送料 follows from a
            // sendFreeFull line, and ○ from a conditional line alone.
            Assert.Equal(new object[] { "○", "◎", "5倍", "○", "○", "○" }, new[] { "あすつく", "送料", "ポイント", "クレジット", "代引", "コンビニ" }.Select(c => mug[c]).ToArray());
            Assert.Equal("毎朝のコーヒーをもっと楽しく", mug["キャッチコピー"]);
            Assert.Equal("電子レンジと食洗機に対応した陶器のマグカップです。", mug["商品説明"]);
            // The stored URL is the product page that the /click link redirects to, not the
            // listing link itself.
            Assert.Equal("http://store.shopping.yahoo.co.jp/kitchen-mori/k001.html", mug["URL"]);
            // The name is 20 characters long and holds マグ once, so the ratio is 1×2/20 = 0.1.
            Assert.Equal(2.0 / "北欧 マグカップ 350ml 食洗機対応".Length, mug["キーワード比率"]);

            DataRow tuna = all[2];
            // With no reviews, 0 and 0.0 are stored, and absent flags are NULL rather than empty
            // strings.
            Assert.Equal(new object[] { 0L, 0.0, DBNull.Value, "○", DBNull.Value }, new[] { "レビュー数", "レビュー平均", "あすつく", "送料", "ポイント" }.Select(c => tuna[c]).ToArray());

            DataRow[] kitchen = Rows(db, searches[1]["日付"]);
            // The category filter keeps two products, and k002's URL carries its own store.
            Assert.Equal(new[] { "北欧 マグカップ 350ml 食洗機対応", "ステンレス 保温マグ 蓋付き" }, kitchen.Select(r => r["商品名"]).ToArray());
            Assert.Equal("http://store.shopping.yahoo.co.jp/zakka-hana/k002.html", kitchen[1]["URL"]);
        }

        [Fact]
        public void ListingRules()
        {
            // The page holds three listings: one marked itemMatch, one with マグ emphasised twice
            // and a reservation span, and one without the keyword.
            string page = "<div class=\"Wrapper\">\n<div class=\"itemMatch\">同じ商品</div>\n<h3 class=\"elName\"><a href=\"http://a/1\">\n<em>マグ</em>カップ</a></h3>\n</div>\n</div>\n\n"
                + "<div class=\"Wrapper\">\n<h3 class=\"elName\"><a href=\"http://a/2\">\n<em>マグ</em>カップ<em>マグ</em><span class=\"icReserve\">予約</span></a></h3>\n"
                + "<p class=\"deliver\">きょうつく あすつく</p>\n<p class=\"sendFree\">条件付き送料無料</p>\n<p class=\"sendFreeFull\">送料無料</p>\n</div>\n</div>\n\n"
                + "<div class=\"Wrapper\">\n<h3 class=\"elName\"><a href=\"http://a/3\">\n保温ボトル</a></h3>\n"
                + "<p class=\"deliver\">あすつく</p>\n<p class=\"sendFree\">条件付き送料無料</p>\n</div>\n</div>\n\n";
            using (F_search search = new F_search())
            {
                typeof(F_search).GetMethod("GetSearchResult", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(search, new object[] { page });
                DataRow[] rows = ((DataTable)typeof(F_search).GetField("dtUpdate", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(search)).Rows.Cast<DataRow>().ToArray();

                // The itemMatch listing is dropped and numbering counts only kept listings. The
                // values are int because they have not been through SQLite.
                Assert.Equal(new object[] { 1, 2 }, rows.Select(r => r["順位"]).ToArray());
                // The name is the link text without tags or the icReserve span, マグカップマグ, 7
                // characters long. Two マグ give a count of 2 and a ratio of 2×2/7 = 4/7. Two
                // delivery words and the sendFreeFull line both give ◎.
                Assert.Equal(new object[] { "http://a/2", "マグカップマグ", "◎", "◎", 2, 4.0 / 7 }, new[] { "URL", "商品名", "あすつく", "送料", "キーワード個数", "キーワード比率" }.Select(c => rows[0][c]).ToArray());
                // A listing without the keyword gets a count of 0 and a ratio of 0.0, and single
                // delivery or conditional-only shipping gives ○.
                Assert.Equal(new object[] { "○", "○", 0, 0.0 }, new[] { "あすつく", "送料", "キーワード個数", "キーワード比率" }.Select(c => rows[1][c]).ToArray());
            }
        }
    }
}
