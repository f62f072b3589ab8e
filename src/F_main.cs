/*
 * The main window lists saved searches from s_time, newest first, on the left. Each change of
 * selection there fills the right grid with that search's s_result rows in rank order, matched on
 * their shared 日付 value. The 新規データ取得 button opens F_search modally and reloads the list only when
 * F_search returns OK.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SQLite;

namespace RoboSearchY
{
    public partial class F_main : Form
    {
        // ローカル変数
        private SQLiteDBCommon sqlcommon = new SQLiteDBCommon();

        public F_main()
        {
            InitializeComponent();
        }

        /// <summary>
        /// フォームロード
        /// </summary>
        private void F_main_Load(object sender, EventArgs e)
        {
            SearchListLoad();
        }

        /// <summary>
        /// 「新規データ取得」ボタン
        /// </summary>
        private void btnNew_Click(object sender, EventArgs e)
        {
            using (F_search search = new F_search())
            {
                // F_search closes with OK once a run has finished.
                if (search.ShowDialog(this) == DialogResult.OK) SearchListLoad();
            }
        }

        // 保存済みの検索一覧（新しい順）
        private void SearchListLoad()
        {
            // Rebinding sets a current row, which raises SelectionChanged and so loads the newest
            // search's results at once, as MainWindowTests expects.
            dgvTime.DataSource = sqlcommon.ExecuteDataTable("select 日付,キーワード,検索カテゴリ from s_time order by 日付 desc", null);
        }

        // 選択された検索の結果（順位順）
        private void dgvTime_SelectionChanged(object sender, EventArgs e)
        {
            if (dgvTime.CurrentRow == null)
            {
                // An empty list leaves no current row, so the old results are cleared.
                dgvResult.DataSource = null;
                return;
            }
            List<SQLiteParameter> paramlist = new List<SQLiteParameter>();
            // The selected row's 日付 value is the key that picks its rows in s_result.
            paramlist.Add(new SQLiteParameter("@日付", dgvTime.CurrentRow.Cells["日付"].Value));
            dgvResult.DataSource = sqlcommon.ExecuteDataTable("select * from s_result where 日付 = @日付 order by 順位", paramlist);
        }
    }
}
