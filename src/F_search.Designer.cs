namespace RoboSearchY
{
    public partial class F_search : System.Windows.Forms.Form
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (this.components != null))
            {
                this.components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code

        private void InitializeComponent()
        {
            this.btnSearch = new System.Windows.Forms.Button();
            this.KeywordTextBox = new System.Windows.Forms.TextBox();
            this.CmbCategory = new System.Windows.Forms.ComboBox();
            this.lblProcess = new System.Windows.Forms.Label();
            this.btnCancel = new System.Windows.Forms.Button();
            this.backworker = new System.ComponentModel.BackgroundWorker();
            this.SuspendLayout();
            this.btnSearch.Location = new System.Drawing.Point(372, 17);
            this.btnSearch.Name = "btnSearch";
            this.btnSearch.Size = new System.Drawing.Size(47, 23);
            this.btnSearch.TabIndex = 1;
            this.btnSearch.Text = "取得";
            this.btnSearch.UseVisualStyleBackColor = true;
            this.btnSearch.Click += new System.EventHandler(this.btnSearch_Click);
            this.KeywordTextBox.Location = new System.Drawing.Point(180, 19);
            this.KeywordTextBox.Name = "KeywordTextBox";
            this.KeywordTextBox.Size = new System.Drawing.Size(175, 19);
            this.KeywordTextBox.TabIndex = 2;
            this.CmbCategory.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.CmbCategory.FormattingEnabled = true;
            this.CmbCategory.Items.AddRange(new object[] {
            "すべてのカテゴリから",
            "ファッション",
            "食品",
            "ダイエット、健康",
            "コスメ、香水",
            "パソコン、周辺機器",
            "AV機器、カメラ",
            "家電",
            "家具、インテリア",
            "花、ガーデニング",
            "キッチン、生活雑貨、日用品",
            "DIY、工具、文具",
            "ペット用品、生き物",
            "楽器、趣味、学習",
            "ゲーム、おもちゃ",
            "ベビー、キッズ、マタニティ",
            "スポーツ",
            "レジャー、アウトドア",
            "自転車、車、バイク",
            "CD、音楽ソフト",
            "DVD、映像ソフト",
            "本、雑誌、コミック"});
            this.CmbCategory.Location = new System.Drawing.Point(12, 19);
            this.CmbCategory.Name = "CmbCategory";
            this.CmbCategory.Size = new System.Drawing.Size(162, 20);
            this.CmbCategory.TabIndex = 3;
            this.lblProcess.Font = new System.Drawing.Font("ＭＳ ゴシック", 11.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(128)));
            this.lblProcess.ForeColor = System.Drawing.Color.Blue;
            this.lblProcess.Location = new System.Drawing.Point(12, 46);
            this.lblProcess.Name = "lblProcess";
            this.lblProcess.Size = new System.Drawing.Size(407, 26);
            this.lblProcess.TabIndex = 5;
            this.lblProcess.Text = "検索結果取得中...";
            this.lblProcess.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            this.lblProcess.Visible = false;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.btnCancel.Location = new System.Drawing.Point(-1, 86);
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.Size = new System.Drawing.Size(75, 23);
            this.btnCancel.TabIndex = 6;
            this.btnCancel.TabStop = false;
            this.btnCancel.Text = "button1";
            this.btnCancel.UseVisualStyleBackColor = true;
            this.btnCancel.Click += new System.EventHandler(this.btnCancel_Click);
            this.backworker.WorkerReportsProgress = true;
            this.backworker.WorkerSupportsCancellation = true;
            this.backworker.DoWork += new System.ComponentModel.DoWorkEventHandler(this.backworker_DoWork);
            this.backworker.ProgressChanged += new System.ComponentModel.ProgressChangedEventHandler(this.backworker_ProgressChanged);
            this.backworker.RunWorkerCompleted += new System.ComponentModel.RunWorkerCompletedEventHandler(this.backworker_RunWorkerCompleted);
            this.AcceptButton = this.btnSearch;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 12F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.ClientSize = new System.Drawing.Size(426, 81);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.lblProcess);
            this.Controls.Add(this.CmbCategory);
            this.Controls.Add(this.KeywordTextBox);
            this.Controls.Add(this.btnSearch);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "F_search";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "新規データ取得";
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.F_search_FormClosing);
            this.Load += new System.EventHandler(this.F_search_Load);
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion

        private System.Windows.Forms.Button btnSearch;
        private System.Windows.Forms.TextBox KeywordTextBox;
        private System.Windows.Forms.ComboBox CmbCategory;
        private System.Windows.Forms.Label lblProcess;
        private System.Windows.Forms.Button btnCancel;
        private System.ComponentModel.BackgroundWorker backworker;
    }
}
