using System;
using System.Configuration;
using System.Net;
using System.Windows.Forms;

namespace RoboSearchY
{
    public partial class F_KeyCtrl : Form
    {
        /// <summary>
        /// ライセンスキー確認ダイアログ
        /// </summary>
        /// <param name="mode">0:起動時のチェック（コンストラクタがダイアログを表示する）</param>
        public F_KeyCtrl(int mode)
        {
            InitializeComponent();
            // At start-up the caller only reads DialogResult, so the dialog shows itself.
            if (mode == 0) ShowDialog();
        }

        /// <summary>
        /// 「OK」ボタン
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            if (KeyTextBox.Text.Trim() == "")
            {
                MessageBox.Show("ライセンスキーが入力されていません", "", MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
                return;
            }

            if (!LicenseCheck(KeyTextBox.Text))
            {
                MessageBox.Show("ライセンスキーを確認できませんでした", "エラー", MessageBoxButtons.OK, MessageBoxIcon.Hand);
                return;
            }

            DialogResult = DialogResult.OK;
            Close();
        }

        // ライセンスサーバーに問い合わせる。応答が「OK」のときだけ有効
        private bool LicenseCheck(string key)
        {
            try
            {
                using (WebClient wc = new WebClient())
                {
                    return wc.DownloadString(ConfigurationManager.AppSettings["LicenseServer"] + "?key=" + Uri.EscapeDataString(key)) == "OK";
                }
            }
            catch
            {
                // A refusal by HTTP status, or no answer at all, is no licence.
                return false;
            }
        }
    }
}
