/*
 * Runs a keyword search on the shopping site's search page and stores the listed items in a local
 * SQLite database. A click downloads the first results page on the UI thread, and GetSearchResult
 * parses each item block into a row of dtUpdate. The BackgroundWorker then opens every row's item
 * page in turn through ItemPageNavigation to add the catch copy and description, and DBInsert
 * writes all rows plus one search record in a single transaction. dtUpdate, dtIdx and the search
 * fields are shared between the UI thread and the worker. The form closes with OK once the worker
 * completes, and closing it early requests cancellation.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Text.RegularExpressions;
using System.Data;
using System.Data.Common;
using System.Data.SQLite;

namespace RoboSearchY
{
    public partial class F_search : Form
    {
        // ローカル変数
        private SQLiteDBCommon sqlcommon = new SQLiteDBCommon();
        /// <summary>
        /// Timestamp taken once per click, so every s_result row and the matching s_time row carry
        /// the same value and can be joined on it.
        /// </summary>
        private string datestring = "";
        /// <summary>
        /// Holds one row per parsed search result from parsing until saving; the column names must
        /// match the keys DBInsert reads.
        /// </summary>
        private DataTable dtUpdate = new DataTable();
        /// <summary>
        /// Index of the next row whose item page ItemPageNavigation fetches; it only moves forward.
        /// </summary>
        private int dtIdx = 0;
        /// <summary>
        /// One client serves both the UTF-8 search page and the EUC-JP item pages, so its Encoding
        /// is set before each download.
        /// </summary>
        private WebClientR webC = new WebClientR();

        /// <summary>
        /// Copied from the inputs at click time so DBInsert can record the search in s_time.
        /// </summary>
        private string keyword = "";
        /// <summary>
        /// Holds the combo box's display text, not the cid sent in the query.
        /// </summary>
        private string category = "";

        public F_search()
        {
            InitializeComponent();
            // Each column name here is used as the DataRow key in GetSearchResult,
            // ItemPageNavigation and DBInsert.
            dtUpdate.Columns.Add("順位", Type.GetType("System.Int32"));
            dtUpdate.Columns.Add("商品名", Type.GetType("System.String"));
            dtUpdate.Columns.Add("商品説明", Type.GetType("System.String"));
            dtUpdate.Columns.Add("キャッチコピー", Type.GetType("System.String"));
            dtUpdate.Columns.Add("キーワード個数", Type.GetType("System.Int32"));
            dtUpdate.Columns.Add("キーワード比率", Type.GetType("System.Double"));
            dtUpdate.Columns.Add("レビュー数", Type.GetType("System.Int32"));
            dtUpdate.Columns.Add("レビュー平均", Type.GetType("System.Double"));
            dtUpdate.Columns.Add("ストア", Type.GetType("System.String"));
            dtUpdate.Columns.Add("カテゴリ", Type.GetType("System.String"));
            dtUpdate.Columns.Add("金額", Type.GetType("System.Int32"));
            dtUpdate.Columns.Add("あすつく", Type.GetType("System.String"));
            dtUpdate.Columns.Add("送料", Type.GetType("System.String"));
            dtUpdate.Columns.Add("ポイント", Type.GetType("System.String"));
            dtUpdate.Columns.Add("ウォレット", Type.GetType("System.String"));
            dtUpdate.Columns.Add("クレジット", Type.GetType("System.String"));
            dtUpdate.Columns.Add("代引", Type.GetType("System.String"));
            dtUpdate.Columns.Add("銀行", Type.GetType("System.String"));
            dtUpdate.Columns.Add("コンビニ", Type.GetType("System.String"));
            dtUpdate.Columns.Add("URL", Type.GetType("System.String"));
        }

        /// <summary>
        /// フォームロード
        /// </summary>
        private void F_search_Load(object sender, EventArgs e)
        {
            // Index 0 means "all categories", for which CmdToCid adds no cid parameter.
            CmbCategory.SelectedIndex = 0;
            ActiveControl = KeywordTextBox;
        }

        /// <summary>
        /// 「取得」ボタン
        /// </summary>
        private void btnSearch_Click(object sender, EventArgs e)
        {
            // Input that is empty or only whitespace stops here, before any control is disabled.
            if (KeywordTextBox.Text.Trim() == "")
            {
                MessageBox.Show("キーワードが入力されていません", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            // The inputs stay disabled for the whole run, from this download through the worker's
            // save, and the progress label becomes visible.
            ButtonControl(false);
            // Fixed here, before any download, so a long item-page phase doesn't change the stored
            // date.
            datestring = SQLiteDBCommon.DateTimeConvert(DateTime.Now);
            keyword = KeywordTextBox.Text;
            category = CmbCategory.Text;
            this.webC.Encoding = System.Text.Encoding.UTF8;
            string source = "";
            try
            {
                // This first download runs synchronously on the UI thread; n=50 asks for up to 50
                // results, and CmdToCid appends the category filter or nothing.
                source = this.webC.DownloadString("http://search.shopping.yahoo.co.jp/search?ei=UTF-8&p=" + Uri.EscapeDataString(KeywordTextBox.Text) + "&tab_ex=commerce&n=50&slider=0" + CmdToCid());
            }
            catch
            {
                // A failed search download saves nothing; the form stays open for another try.
                MessageBox.Show("検索結果の取得中にエラーが発生しました", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                ButtonControl(true);
                return;
            }
            // Fills dtUpdate before the worker starts, so the worker only enriches rows that
            // already exist.
            GetSearchResult(source);
            // The IsBusy guard keeps a second RunWorkerAsync from throwing while a run is still
            // active.
            if (!backworker.IsBusy) backworker.RunWorkerAsync();
        }

        /// <summary>
        /// Passing false locks the inputs and shows lblProcess, the label ProgressChanged writes
        /// to; passing true reverses both.
        /// </summary>
        private void ButtonControl(bool enabled)
        {
            CmbCategory.Enabled = enabled;
            KeywordTextBox.Enabled = enabled;
            btnSearch.Enabled = enabled;
            btnCancel.Enabled = enabled;
            if (enabled) lblProcess.Visible = false;
            else lblProcess.Visible = true;
        }

        private void GetSearchResult(string source)
        {
            int i = 1;
            // Each match is one item block; (\t|[^\t]) matches any character, newlines included,
            // and the lazy *? stops at the first "</div>\n</div>\n\n".
            foreach (Match m in new Regex("<div class=\"Wrapper\">(?<html>(\\t|[^\\t])*?)</div>\\n</div>\\n\\n").Matches(source))
            {
                // itemMatchを含む場合は保存対象データから除外
                if (m.Groups["html"].Value.Contains("<div class=\"itemMatch\">")) continue;
                
                // A skipped itemMatch block takes no rank, because i only grows after a row is
                // added.
                string text = m.Groups["html"].Value;
                DataRow dr = dtUpdate.NewRow();
                dr["順位"] = i;
                // Reviews default to zero so items without reviews store 0 instead of null.
                dr["レビュー数"] = 0;
                dr["レビュー平均"] = 0.00;

                // URL
                Group aMatch = new Regex("elName\"><a href=\"(?<href>.+?)\"").Match(text).Groups["href"];
                if (aMatch.Success) dr["URL"] = aMatch.Value;

                // 商品名・キーワード個数の集計結果から割り出したキーワードの比率（検索結果での順位算出のための基礎データになるかもしれない）
                // 検索ワード（太字）の下に「予約」タグが入っている場合に、本来出るはずの太字文字の情報が獲得できない
                Group nMatch = new Regex("<h3 class=\"elName\"><a (?<a>.+?)\">\\n(?<itemname>.+?)</a></h3>").Match(text).Groups["itemname"];
                int kCount = 0, kLength = 0;
                string iName = "";
                if (nMatch.Success)
                {
                    iName = nMatch.Value;
                    // iNameの前後の余分な太字タグを削除する
                    iName = iName.Replace("<em>", "");
                    iName = iName.Replace("</em>", "");
                    iName = iName.Replace("<span class=\"icReserve\">予約</span>", "");
                    dr["商品名"] = iName;
                    MatchCollection emc = new Regex("<em>(?<em>.+?)</em>").Matches(nMatch.Value);
                    kCount = emc.Count;
                    foreach (Match eM in emc)
                    {
                        kLength += eM.Groups["em"].Value.Length;
                    }
                }
                // The ratio is keyword characters over the stripped name length; for example, a
                // 10-character name with two hits of 2 and 3 characters gives 5 / 10 = 0.5, and an
                // empty name gives 0 instead of a division by zero.
                if (iName == "") dr["キーワード比率"] = 0;
                else
                {
                    dr["キーワード比率"] = (double)kLength / iName.Length;
                    // The count is only set with a nonempty name; otherwise that column stays
                    // null.
                    dr["キーワード個数"] = kCount;
                }

                // あすつくによる配送（文字列検索で機械的に追記「あすつく」「きょうつく」）
                Group quickMatch = new Regex("<p class=\"deliver\">(?<deliver>.+?)</p>").Match(text).Groups["deliver"];
                if (quickMatch.Success)
                {
                    if (quickMatch.Value.Contains("あすつく")) dr["あすつく"] = "○";
                    // Checked after the あすつく test, so a block holding both words ends up with ◎.
                    if (quickMatch.Value.Contains("きょうつく")) dr["あすつく"] = "◎";
                }

                // クレジット
                Regex regex = new Regex("<span class=\"icPay\">カード</span>");
                if (regex.IsMatch(text)) dr["クレジット"] = "○";

                // 代引き
                regex = new Regex("<span class=\"icPay\">代引</span>");
                if (regex.IsMatch(text)) dr["代引"] = "○";

                // コンビニ
                regex = new Regex("<span class=\"icPay\">コンビニ</span>");
                if (regex.IsMatch(text)) dr["コンビニ"] = "○";
                
                // ストア
                Group storeMatch = new Regex("<p class=\"str\">ストア：<a (?<hreg>.+?)>(?<store>.+?)</a>").Match(text).Groups["store"];
                if (storeMatch.Success) dr["ストア"] = storeMatch.Value;

                // カテゴリ
                Group categoryMatch = new Regex("<dl class=\"e\"><dt>カテゴリ：</dt><dd>\n<a href=\"(?<link>.*?)\">(?<category>.*?)</a>\n</dd></dl>").Match(text).Groups["category"];
                if (categoryMatch.Success) dr["カテゴリ"] = categoryMatch.Value;

                // Tポイント
                Group pMatch = new Regex("<p class=\"tPoint\">Tポイント(?<point>.+?)<img").Match(text).Groups["point"];
                if (pMatch.Success) dr["ポイント"] = pMatch.Value;

                // 送料無料
                if (text.Contains("<p class=\"sendFree\">条件付き送料無料</p>")) dr["送料"] = "○";
                // Checked after the conditional test, so full free shipping (◎) wins if both
                // markers appear.
                if (text.Contains("<p class=\"sendFreeFull\">送料無料</p>")) dr["送料"] = "◎";

                // 商品価格
                Group priceMatch = new Regex("<p class=\"price\"><em>(?<price>.+?)</em>円</p>").Match(text).Groups["price"];
                // Commas are removed so a price such as "1,280" becomes "1280" for the Int32
                // column.
                if (priceMatch.Success) dr["金額"] = priceMatch.Value.Replace(",","");

                // レビュー数
                Group iCount = new Regex("class=\"exSNum\">(?<count>.+?)件</a></dd></dl>").Match(text).Groups["count"];
                // Commas are removed here too, so "1,024" reviews becomes "1024" for the Int32
                // column.
                if (iCount.Success) dr["レビュー数"] = iCount.Value.Replace(",","");

                // レビュー平均
                Group revAverage = new Regex("<span class=\"elStar(?<rate>.*?)\" title=\"(?<average>.+?)点\">").Match(text).Groups["average"];
                // Only the title text before 点 is kept, such as "4.5", and it goes into the Double
                // column.
                if (revAverage.Success) dr["レビュー平均"] = revAverage.Value;

                dtUpdate.Rows.Add(dr);
                i++;
            }
        }

        /// <summary>
        /// 商品個別ページのデータ取得
        /// </summary>
        private void ItemPageNavigation(System.ComponentModel.DoWorkEventArgs e)
        {
            // Checked at the start of every call, so a cancel request stops the run between item
            // pages and skips the save.
            if (backworker.CancellationPending)
            {
                e.Cancel = true;
                return;
            }

            if (dtIdx < dtUpdate.Rows.Count)
            {
                // The numbers in the message are one-based, such as "(3/48)" while the row at
                // dtIdx 2 is loading.
                backworker.ReportProgress(0, "商品情報取得中...(" + (dtIdx + 1) + "/" + dtUpdate.Rows.Count + ")");
                string source = "";
                // Item pages are read as EUC-JP, unlike the UTF-8 search page.
                this.webC.Encoding = System.Text.Encoding.GetEncoding("euc-jp");
                try
                {
                    source = this.webC.DownloadString(dtUpdate.Rows[dtIdx]["URL"].ToString());
                }
                catch
                {
                    // A failed page download leaves source empty, so neither field is set for that
                    // row and the loop moves on.
                    source = "";
                }
                // When the client's TargetUri isn't about:blank, it replaces the stored URL, so
                // the row keeps that address instead of the search result link.
                if (this.webC.TargetUri.ToString() != "about:blank") dtUpdate.Rows[dtIdx]["URL"] = this.webC.TargetUri;

                // 商品キャッチコピー（両テンプレ共通）
                Group cMatch = Regex.Match(source, "<p class=\"lead\"><strong>(?<catchcopy>.*?)</strong></p>").Groups["catchcopy"];
                if (cMatch.Success) dtUpdate.Rows[dtIdx]["キャッチコピー"] = cMatch.Value;

                // 商品説明（両テンプレ共通）
                Group dMatch = Regex.Match(source, "<p class=\"pt2\" property=\"rdfs:comment\">(?<comment>[^\n]+)</p>").Groups["comment"];
                if (dMatch.Success) dtUpdate.Rows[dtIdx]["商品説明"] = dMatch.Value;

                dtIdx += 1;
                ItemPageNavigation(e);
            }
            else
            {
                // Reached only after every row was processed without cancellation.
                bool isInserted = false;

                backworker.ReportProgress(0, "データ保存中...");
                // Runs even when there were no rows, so a search with no results still writes its
                // s_time record.
                isInserted = DBInsert();

                if (dtUpdate.Rows.Count == 0)
                    MessageBox.Show("検索結果は0件でした", "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);

                if (isInserted)
                {
                    MessageBox.Show("検索結果をデータベースに保存しました", "完了", MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                    return;
                }
            }

        }

        /// <summary>
        /// Writes every dtUpdate row into s_result and then one s_time row inside a single
        /// transaction. Any exception shows a message and returns false; the transaction is then
        /// disposed without Commit, so nothing from this run is kept.
        /// </summary>
        private bool DBInsert()
        {
            try
            {
                using (SQLiteConnection connection = new SQLiteConnection("Data Source=" + sqlcommon.db_path))
                {
                    connection.Open();
                    using (DbTransaction transaction = connection.BeginTransaction())
                    {
                        using (SQLiteCommand command = new SQLiteCommand(connection))
                        {
                            // DBのs_resultにデータ保存
                            foreach (DataRow dr in dtUpdate.Rows)
                            {
                                command.CommandText = "insert into s_result (ID,日付,順位,商品名,商品説明,キャッチコピー,キーワード個数,キーワード比率,レビュー数,レビュー平均,ストア,カテゴリ,金額,あすつく,送料,ポイント,ウォレット,クレジット,代引,銀行,コンビニ,URL) values(@ID,@日付,@順位,@商品名,@商品説明,@キャッチコピー,@キーワード個数,@キーワード比率,@レビュー数,@レビュー平均,@ストア,@カテゴリ,@金額,@あすつく,@送料,@ポイント,@ウォレット,@クレジット,@代引,@銀行,@コンビニ,@URL)";
                                command.Parameters.Add(new SQLiteParameter("@ID", null));
                                // datestring links every result row to the s_time row written
                                // below.
                                command.Parameters.Add(new SQLiteParameter("@日付", datestring));
                                command.Parameters.Add(new SQLiteParameter("@順位", dr["順位"]));
                                command.Parameters.Add(new SQLiteParameter("@商品名", dr["商品名"]));
                                command.Parameters.Add(new SQLiteParameter("@商品説明", dr["商品説明"]));
                                command.Parameters.Add(new SQLiteParameter("@キャッチコピー", dr["キャッチコピー"]));
                                command.Parameters.Add(new SQLiteParameter("@キーワード個数", dr["キーワード個数"]));
                                command.Parameters.Add(new SQLiteParameter("@キーワード比率", dr["キーワード比率"]));
                                command.Parameters.Add(new SQLiteParameter("@レビュー数", dr["レビュー数"]));
                                command.Parameters.Add(new SQLiteParameter("@レビュー平均", dr["レビュー平均"]));
                                command.Parameters.Add(new SQLiteParameter("@ストア", dr["ストア"]));
                                command.Parameters.Add(new SQLiteParameter("@カテゴリ", dr["カテゴリ"]));
                                command.Parameters.Add(new SQLiteParameter("@金額", dr["金額"]));
                                command.Parameters.Add(new SQLiteParameter("@あすつく", dr["あすつく"]));
                                command.Parameters.Add(new SQLiteParameter("@送料", dr["送料"]));
                                command.Parameters.Add(new SQLiteParameter("@ポイント", dr["ポイント"]));
                                command.Parameters.Add(new SQLiteParameter("@ウォレット", dr["ウォレット"]));
                                command.Parameters.Add(new SQLiteParameter("@クレジット", dr["クレジット"]));
                                command.Parameters.Add(new SQLiteParameter("@代引", dr["代引"]));
                                command.Parameters.Add(new SQLiteParameter("@銀行", dr["銀行"]));
                                command.Parameters.Add(new SQLiteParameter("@コンビニ", dr["コンビニ"]));
                                command.Parameters.Add(new SQLiteParameter("@URL", dr["URL"]));
                                command.ExecuteNonQuery();
                            }
                            // DBのs_timeにデータ保存
                            command.CommandText = "insert into s_time (日付,キーワード,検索カテゴリ) values(@日付,@キーワード,@検索カテゴリ)";
                            command.Parameters.Add(new SQLiteParameter("@日付", datestring));
                            command.Parameters.Add(new SQLiteParameter("@キーワード", keyword));
                            command.Parameters.Add(new SQLiteParameter("@検索カテゴリ", category));
                            command.ExecuteNonQuery();
                        }
                        // Until this call, none of the inserts are committed.
                        transaction.Commit();
                    }
                }

                return true;
            }
            catch
            {
                MessageBox.Show("データベース保存中にエラーが発生いたしました", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return false;
            }
        }

        /// <summary>
        /// キャンセルボタン
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            // Reached only while the inputs are enabled, because ButtonControl(false) disables
            // this button during a run.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        // カテゴリをcidに変換
        private string CmdToCid()
        {
            string cid = "";
            switch (CmbCategory.SelectedIndex)
            {
                case 1:
                    // ファッション
                    cid = "&cid=13457";
                    break;
                case 2:
                    // 食品
                    cid = "&cid=2498";
                    break;
                case 3:
                    // ダイエット、健康
                    cid = "&cid=2500";
                    break;
                case 4:
                    // コスメ、香水
                    cid = "&cid=2501";
                    break;
                case 5:
                    // パソコン、周辺機器
                    cid = "&cid=2502";
                    break;
                case 6:
                    // AV機器、カメラ
                    cid = "&cid=2504";
                    break;
                case 7:
                    // 家電
                    cid = "&cid=2505";
                    break;
                case 8:
                    // 家具、インテリア
                    cid = "&cid=2506";
                    break;
                case 9:
                    // 花、ガーデニング
                    cid = "&cid=2507";
                    break;
                case 10:
                    // キッチン、生活雑貨、日用品
                    cid = "&cid=2508";
                    break;
                case 11:
                    // DIY、工具、文具
                    cid = "&cid=2503";
                    break;
                case 12:
                    // ペット用品、生き物
                    cid = "&cid=2509";
                    break;
                case 13:
                    // 楽器、趣味、学習
                    cid = "&cid=2510";
                    break;
                case 14:
                    // ゲーム、おもちゃ
                    cid = "&cid=2511";
                    break;
                case 15:
                    // ベビー、キッズ、マタニティ
                    cid = "&cid=2497";
                    break;
                case 16:
                    // スポーツ
                    cid = "&cid=2512";
                    break;
                case 17:
                    // レジャー、アウトドア
                    cid = "&cid=2513";
                    break;
                case 18:
                    // 自転車、車、バイク
                    cid = "&cid=2514";
                    break;
                case 19:
                    // CD、音楽ソフト
                    cid = "&cid=2516";
                    break;
                case 20:
                    // DVD、映像ソフト
                    cid = "&cid=2517";
                    break;
                case 21:
                    // 本、雑誌、コミック
                    cid = "&cid=10002";
                    break;
            }
            // Index 0 and any index without a case return an empty string, so no category filter
            // is sent.
            return cid;
        }

        private void backworker_DoWork(object sender, System.ComponentModel.DoWorkEventArgs e)
        {
            ItemPageNavigation(e);
        }

        private void backworker_ProgressChanged(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            // The message comes from UserState, not the percentage, because every ReportProgress
            // call passes 0.
            lblProcess.Text = e.UserState.ToString();
        }

        /// <summary>
        /// Runs on the UI thread after DoWork returns, including after a cancellation. It releases
        /// the table and closes the form with OK.
        /// </summary>
        private void backworker_RunWorkerCompleted(object sender, System.ComponentModel.RunWorkerCompletedEventArgs e)
        {
            lblProcess.Visible = false;
            // After this the field is null, so a second search on this form instance can't reuse
            // it.
            dtUpdate.Dispose();
            dtUpdate = null;
            GC.Collect();
            DialogResult = DialogResult.OK;
            this.Close();
        }

        private void F_search_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Only requests cancellation; the worker sees the request at its next
            // ItemPageNavigation call, and the form closes without waiting for it.
            if (backworker.IsBusy) backworker.CancelAsync();
        }
    }
}
