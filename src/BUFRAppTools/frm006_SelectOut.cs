/*
 * Lets the user choose which data categories are converted, and stores the choice in shared
 * category parameters. On load it runs a serial-number check that sets the demo flag and the
 * title. It then copies the shared SELECT_OUT, SELECT_CODE and SELECT_NAME arrays into local
 * arrays sized by BUFRSection3.CategorysCounts and shows one grid row with a checkbox per
 * category. The three selection buttons change only the grid checkboxes. OK copies the checkboxes
 * back into the shared SELECT_OUT, saves them and sets gOk_CancelFlag; Cancel clears that flag and
 * closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;

namespace BUFRAppTools
{
	public class frm006_SelectOut : Form
	{
            internal ComboBox cmbCType;
            internal global::System.Windows.Forms.Label lblType;
            internal global::System.Windows.Forms.ComboBox cmbCName;
            internal global::System.Windows.Forms.GroupBox GroupBox2;
            internal global::System.Windows.Forms.Button Button5;
            internal global::System.Windows.Forms.Button Button2;
            internal global::System.Windows.Forms.Button Button1;
            internal global::System.Windows.Forms.GroupBox GroupBox1;
            internal global::System.Windows.Forms.DataGridView DataGridView1;
            internal global::System.Windows.Forms.Button btnCancel;
            internal global::System.Windows.Forms.Button btnGo;
            internal global::System.Windows.Forms.GroupBox GroupBox5;
            internal global::System.Windows.Forms.Label label1;
            /// <summary>
            /// The column order fixes the cell indexes every handler uses: 0 is the 1-based row
            /// number, 1 the convert checkbox, 2 the category code and 3 its name, so reordering
            /// columns breaks each handler.
            /// </summary>
            private global::System.Windows.Forms.DataGridViewTextBoxColumn Column1;
            private global::System.Windows.Forms.DataGridViewCheckBoxColumn Column2;
            private global::System.Windows.Forms.DataGridViewTextBoxColumn Column3;
            private global::System.Windows.Forms.DataGridViewTextBoxColumn Column4;
            protected override void Dispose(bool disposing)
            {
                if (disposing && this.components != null) {
                    this.components.Dispose();
                }
                base.Dispose(disposing);
            }

            /// <summary>
            /// Code and name columns are read-only and rows cannot be added or deleted by the user,
            /// so the row count stays the category count that Load creates.
            /// </summary>
            [global::System.Diagnostics.DebuggerStepThrough()]
            private void InitializeComponent()
            {
                global::System.Windows.Forms.DataGridViewCellStyle DataGridViewCellStyle1 = new global::System.Windows.Forms.DataGridViewCellStyle();
                global::System.Windows.Forms.DataGridViewCellStyle DataGridViewCellStyle2 = new global::System.Windows.Forms.DataGridViewCellStyle();
                global::System.Windows.Forms.DataGridViewCellStyle DataGridViewCellStyle3 = new global::System.Windows.Forms.DataGridViewCellStyle();
                global::System.ComponentModel.ComponentResourceManager resources = new global::System.ComponentModel.ComponentResourceManager(typeof(frm006_SelectOut));
                this.cmbCType = new global::System.Windows.Forms.ComboBox();
                this.lblType = new System.Windows.Forms.Label();
                this.cmbCName = new global::System.Windows.Forms.ComboBox();
                this.GroupBox2 = new global::System.Windows.Forms.GroupBox();
                this.label1 = new System.Windows.Forms.Label();
                this.Button5 = new global::System.Windows.Forms.Button();
                this.Button2 = new global::System.Windows.Forms.Button();
                this.Button1 = new global::System.Windows.Forms.Button();
                this.GroupBox1 = new global::System.Windows.Forms.GroupBox();
                this.DataGridView1 = new global::System.Windows.Forms.DataGridView();
                this.Column1 = new System.Windows.Forms.DataGridViewTextBoxColumn();
                this.Column2 = new System.Windows.Forms.DataGridViewCheckBoxColumn();
                this.Column3 = new System.Windows.Forms.DataGridViewTextBoxColumn();
                this.Column4 = new System.Windows.Forms.DataGridViewTextBoxColumn();
                this.btnCancel = new global::System.Windows.Forms.Button();
                this.btnGo = new global::System.Windows.Forms.Button();
                this.GroupBox5 = new global::System.Windows.Forms.GroupBox();
                this.GroupBox2.SuspendLayout();
                this.GroupBox1.SuspendLayout();
                ((System.ComponentModel.ISupportInitialize)this.DataGridView1).BeginInit();
                this.SuspendLayout();
                //
                //cmbCType
                //
                this.cmbCType.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbCType.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
                this.cmbCType.FormattingEnabled = true;
                this.cmbCType.Location = new System.Drawing.Point(51, 44);
                this.cmbCType.Name = "cmbCType";
                this.cmbCType.Size = new System.Drawing.Size(334, 20);
                this.cmbCType.TabIndex = 12;
                //
                //lblType
                //
                this.lblType.AutoSize = true;
                this.lblType.Location = new System.Drawing.Point(6, 47);
                this.lblType.Name = "lblType";
                this.lblType.Size = new System.Drawing.Size(35, 12);
                this.lblType.TabIndex = 9;
                this.lblType.Text = "名称：";
                //
                //cmbCName
                //
                this.cmbCName.DropDownStyle = global::System.Windows.Forms.ComboBoxStyle.DropDownList;
                this.cmbCName.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
                this.cmbCName.FormattingEnabled = true;
                this.cmbCName.Location = new System.Drawing.Point(50, 18);
                this.cmbCName.Name = "cmbCName";
                this.cmbCName.Size = new System.Drawing.Size(165, 20);
                this.cmbCName.TabIndex = 8;
                //
                //GroupBox2
                //
                this.GroupBox2.Controls.Add(this.label1);
                this.GroupBox2.Controls.Add(this.cmbCType);
                this.GroupBox2.Controls.Add(this.lblType);
                this.GroupBox2.Controls.Add(this.cmbCName);
                this.GroupBox2.Controls.Add(this.Button5);
                this.GroupBox2.Controls.Add(this.Button2);
                this.GroupBox2.Controls.Add(this.Button1);
                this.GroupBox2.Location = new System.Drawing.Point(4, 453);
                this.GroupBox2.Name = "GroupBox2";
                this.GroupBox2.Size = new System.Drawing.Size(630, 77);
                this.GroupBox2.TabIndex = 61;
                this.GroupBox2.TabStop = false;
                this.GroupBox2.Text = "変換項目の条件設定";
                //
                //label1
                //
                this.label1.AutoSize = true;
                this.label1.Location = new System.Drawing.Point(6, 21);
                this.label1.Name = "label1";
                this.label1.Size = new System.Drawing.Size(38, 12);
                this.label1.TabIndex = 13;
                this.label1.Text = "コード：";
                //
                //Button5
                //
                this.Button5.Location = new System.Drawing.Point(391, 18);
                this.Button5.Name = "Button5";
                this.Button5.Size = new System.Drawing.Size(113, 52);
                this.Button5.TabIndex = 6;
                this.Button5.Text = "条件で追加変換";
                this.Button5.UseVisualStyleBackColor = true;
                this.Button5.Click += new EventHandler(Button5_Click);
                //
                //Button2
                //
                this.Button2.Location = new System.Drawing.Point(510, 47);
                this.Button2.Name = "Button2";
                this.Button2.Size = new System.Drawing.Size(114, 23);
                this.Button2.TabIndex = 4;
                this.Button2.Text = "すべて変換しない";
                this.Button2.UseVisualStyleBackColor = true;
                this.Button2.Click += new EventHandler(Button2_Click);
                //
                //Button1
                //
                this.Button1.Location = new System.Drawing.Point(510, 18);
                this.Button1.Name = "Button1";
                this.Button1.Size = new System.Drawing.Size(114, 23);
                this.Button1.TabIndex = 3;
                this.Button1.Text = "すべて変換する";
                this.Button1.UseVisualStyleBackColor = true;
                this.Button1.Click += new EventHandler(Button1_Click);
                //
                //GroupBox1
                //
                this.GroupBox1.Controls.Add(this.DataGridView1);
                this.GroupBox1.Location = new System.Drawing.Point(4, 5);
                this.GroupBox1.Name = "GroupBox1";
                this.GroupBox1.Size = new System.Drawing.Size(633, 442);
                this.GroupBox1.TabIndex = 60;
                this.GroupBox1.TabStop = false;
                this.GroupBox1.Text = "変換項目一覧";
                //
                //DataGridView1
                //
                this.DataGridView1.AllowUserToAddRows = false;
                this.DataGridView1.AllowUserToDeleteRows = false;
                this.DataGridView1.AllowUserToResizeRows = false;
                this.DataGridView1.ColumnHeadersHeightSizeMode = global::System.Windows.Forms.DataGridViewColumnHeadersHeightSizeMode.AutoSize;
                this.DataGridView1.Columns.AddRange(new global::System.Windows.Forms.DataGridViewColumn[] {
				this.Column1,
				this.Column2,
				this.Column3,
				this.Column4
			});
                this.DataGridView1.Dock = global::System.Windows.Forms.DockStyle.Fill;
                this.DataGridView1.Location = new global::System.Drawing.Point(3, 15);
                this.DataGridView1.Name = "DataGridView1";
                this.DataGridView1.RowHeadersVisible = false;
                this.DataGridView1.RowTemplate.Height = 21;
                this.DataGridView1.SelectionMode = global::System.Windows.Forms.DataGridViewSelectionMode.FullRowSelect;
                this.DataGridView1.Size = new global::System.Drawing.Size(627, 424);
                this.DataGridView1.TabIndex = 54;
                //
                //Column1
                //
                DataGridViewCellStyle1.Alignment = global::System.Windows.Forms.DataGridViewContentAlignment.MiddleCenter;
                this.Column1.DefaultCellStyle = DataGridViewCellStyle1;
                this.Column1.HeaderText = "No.";
                this.Column1.Name = "Column1";
                this.Column1.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.Column1.ToolTipText = "番号";
                this.Column1.Width = 40;
                //
                //Column2
                //
                this.Column2.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
                this.Column2.HeaderText = "変換有無";
                this.Column2.Name = "Column2";
                this.Column2.ToolTipText = "変換有無";
                this.Column2.Width = 60;
                //
                //Column3
                //
                DataGridViewCellStyle2.Alignment = global::System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                this.Column3.DefaultCellStyle = DataGridViewCellStyle2;
                this.Column3.HeaderText = "カテゴリ・コード名";
                this.Column3.Name = "Column3";
                this.Column3.ReadOnly = true;
                this.Column3.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.Column3.ToolTipText = "カテゴリのコード名称";
                //
                //Column4
                //
                this.Column4.AutoSizeMode = global::System.Windows.Forms.DataGridViewAutoSizeColumnMode.Fill;
                DataGridViewCellStyle3.Alignment = global::System.Windows.Forms.DataGridViewContentAlignment.MiddleLeft;
                this.Column4.DefaultCellStyle = DataGridViewCellStyle3;
                this.Column4.HeaderText = "名　称";
                this.Column4.Name = "Column4";
                this.Column4.ReadOnly = true;
                this.Column4.SortMode = global::System.Windows.Forms.DataGridViewColumnSortMode.NotSortable;
                this.Column4.ToolTipText = "コードの名称";
                //
                //btnCancel
                //
                this.btnCancel.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
                this.btnCancel.Location = new global::System.Drawing.Point(529, 543);
                this.btnCancel.Name = "btnCancel";
                this.btnCancel.Size = new global::System.Drawing.Size(105, 37);
                this.btnCancel.TabIndex = 58;
                this.btnCancel.Text = "キャンセル";
                this.btnCancel.Click += new EventHandler(btnCancel_Click);
                //
                //btnGo
                //
                this.btnGo.FlatStyle = global::System.Windows.Forms.FlatStyle.System;
                this.btnGo.Location = new global::System.Drawing.Point(418, 543);
                this.btnGo.Name = "btnGo";
                this.btnGo.Size = new global::System.Drawing.Size(105, 37);
                this.btnGo.TabIndex = 57;
                this.btnGo.Text = "O K";
                this.btnGo.Click += new EventHandler(btnGo_Click);
                //
                //GroupBox5
                //
                this.GroupBox5.Location = new global::System.Drawing.Point(4, 536);
                this.GroupBox5.Name = "GroupBox5";
                this.GroupBox5.Size = new global::System.Drawing.Size(630, 3);
                this.GroupBox5.TabIndex = 59;
                this.GroupBox5.TabStop = false;
                //
                //frm006_SelectOut
                //
                this.AutoScaleDimensions = new global::System.Drawing.SizeF(6.0f, 12.0f);
                this.AutoScaleMode = global::System.Windows.Forms.AutoScaleMode.Font;
                this.BackColor = global::System.Drawing.Color.LightSteelBlue;
                this.ClientSize = new global::System.Drawing.Size(640, 584);
                this.Controls.Add(this.GroupBox2);
                this.Controls.Add(this.GroupBox1);
                this.Controls.Add(this.btnCancel);
                this.Controls.Add(this.btnGo);
                this.Controls.Add(this.GroupBox5);
                this.FormBorderStyle = global::System.Windows.Forms.FormBorderStyle.FixedToolWindow;
                this.Icon = ((global::System.Drawing.Icon)resources.GetObject("$this.Icon"));
                this.Name = "frm006_SelectOut";
                this.StartPosition = global::System.Windows.Forms.FormStartPosition.CenterScreen;
                this.Text = "frm006_SelectOut";
                this.Load += new EventHandler(frm006_SelectOut_Load);
                this.GroupBox2.ResumeLayout(false);
                this.GroupBox2.PerformLayout();
                this.GroupBox1.ResumeLayout(false);
                ((System.ComponentModel.ISupportInitialize)this.DataGridView1).EndInit();
                this.ResumeLayout(false);
            }
        private System.ComponentModel.IContainer components = null;
        SirialNumbers.clsSirialNumbers SirialNumber = new SirialNumbers.clsSirialNumbers();
        /// <summary>
        /// These arrays are null until Load creates them, so btnGo depends on Load having run; OK
        /// writes only 0 or 1 into mSELECT_OUT, with 1 meaning convert.
        /// </summary>
        private int[] mSELECT_OUT = null;
        private string[] mSELECT_CODE = null;
        private string[] mSELECT_NAME = null;

		public frm006_SelectOut()
		{
			InitializeComponent();
            this.FormClosing += new FormClosingEventHandler(this.Form_FormClosing);
            DataGridView1.Columns[0].Visible = true;
            DataGridView1.Columns[1].Visible = true;
            DataGridView1.Columns[2].Visible = true;
            DataGridView1.Columns[3].Visible = true;
            lblType.Visible = true;
            cmbCType.Visible = true;
        }

        private void Form_FormClosing(System.Object sender, System.Windows.Forms.FormClosingEventArgs e)
        {
            // Clearing Cancel on a user close means this handler never holds the window open;
            // other close reasons pass through unchanged.
            if (e.CloseReason == CloseReason.UserClosing) {
                e.Cancel = false;
            }
        }
        private void frm006_SelectOut_Load(System.Object sender, System.EventArgs e)
        {
            // A return of 1 marks the full version, and any other value sets the global demo flag
            // and adds the trial tag to the title; RSIRIAL_NUMBER goes by ref, so the call may
            // change that shared value.
            int iRET = SirialNumber.Sirial_Numbers(BUFRTools.clsBUFRDataType.RSIRIAL_GROUP, ref BUFRTools.clsBUFRDataType.RSIRIAL_NUMBER, "EXAMPLE-CORP", clsCommon.gCPU_LICENSE_FLAG);
            if (iRET == 1) {
                clsCommon.gVersion_Demo = false;
                this.Text = BUFRTools.clsBUFRDataType.APP_NAME + " [抽出変換項目の選択]";
            }
            else {
                clsCommon.gVersion_Demo = true;
                this.Text = BUFRTools.clsBUFRDataType.APP_NAME + " [お試し版] [抽出変換項目の選択]";
            }
            this.Visible = true;
            this.ShowInTaskbar = true;
            // TopMost is set before Show and cleared after it, which brings the window to the
            // front once without keeping it above others; DoEvents then lets it paint before the
            // grid fills.
            this.TopMost = true;
            this.Show();
            this.WindowState = FormWindowState.Normal;
            this.TopMost = false;
            Application.DoEvents();

            //	各カテゴリの対象を表示する。 
            int CategoryCount = BUFRTools.BUFRSection3.CategorysCounts;
            mSELECT_OUT = new int[CategoryCount];
            mSELECT_CODE = new string[CategoryCount];
            mSELECT_NAME = new string[CategoryCount];

            int no = 0;
            // The foreach only counts while index no copies entry by entry, so each shared array
            // needs at least CategoryCount items or an IndexOutOfRangeException escapes Load,
            // which has no catch.
            foreach (int VAR in mSELECT_OUT) {
                mSELECT_OUT[no] = BUFRTools.clsParameterCategorys.SELECT_OUT[no];
                mSELECT_CODE[no] = BUFRTools.clsParameterCategorys.SELECT_CODE[no];
                mSELECT_NAME[no] = BUFRTools.clsParameterCategorys.SELECT_NAME[no];
                no += 1;
            }

            cmbCName.Items.Clear();
            // Index 0 is the 'すべて' entry that Button5 treats as match-all, and entry j+1 is the
            // trimmed value of category j; a null code or name makes Trim throw.
            cmbCName.Items.Add("すべて");
            for (int j = 0; j <= mSELECT_CODE.Length - 1; j++) {
                cmbCName.Items.Add(mSELECT_CODE[j].Trim());
            }
            cmbCName.SelectedIndex = 0;

            cmbCType.Items.Clear();
            cmbCType.Items.Add("すべて");
            for (int j = 0; j <= mSELECT_NAME.Length - 1; j++) {
                cmbCType.Items.Add(mSELECT_NAME[j].Trim());
            }
            cmbCType.SelectedIndex = 0;

            //	抽出変換項目をGrideView に表示する。
            DataGridView1.Rows.Clear();
            for (int i = 0; i <= CategoryCount - 1; i++) {
                DataGridView1.Rows.Add();
                DataGridView1.Rows[i].Cells[0].Value = (i + 1).ToString().Trim();
                DataGridView1.Rows[i].Cells[1].Value = false;
                // Only a stored value of exactly 1 shows checked; 0 or any other number, such as
                // 2, shows unchecked and is written back as 0 on OK.
                if (mSELECT_OUT[i] == 1)
                    DataGridView1.Rows[i].Cells[1].Value = true;
                DataGridView1.Rows[i].Cells[2].Value = mSELECT_CODE[i];
                DataGridView1.Rows[i].Cells[3].Value = mSELECT_NAME[i];
            }

            //	ボタンをアクティブにする。
            btnGo.Enabled = true;
            btnCancel.Enabled = true;
        }
        private void btnGo_Click(System.Object sender, System.EventArgs e)
        {
            // The flag is set before the try and reset only in the catch. A failure partway leaves
            // shared entries already copied changed, and the form closes either way.
            clsCommon.gOk_CancelFlag = true;
            try {
                //	変換データの変更
                int iMAX = DataGridView1.Rows.Count;
                for (int i = 0; i <= iMAX - 1; i++) {
                    // Each entry is reset to 0 and becomes 1 only when its checkbox is true; a
                    // null cell makes the bool cast throw into the catch.
                    mSELECT_OUT[i] = 0;
                    BUFRTools.clsParameterCategorys.SELECT_OUT[i] = mSELECT_OUT[i];
                    if ((bool)DataGridView1.Rows[i].Cells[1].Value) {
                        mSELECT_OUT[i] = 1;
                        BUFRTools.clsParameterCategorys.SELECT_OUT[i] = mSELECT_OUT[i];
                    }
                }
                //	予約領域は必ず変換する。
                for (int i = 0; i <= BUFRTools.clsParameterCategorys.SELECT_LOCK_DATA - 1; i++) {
                    // After the grid copy, the first SELECT_LOCK_DATA shared entries become 1
                    // whatever their checkboxes say; with SELECT_LOCK_DATA = 2, rows 1 and 2 stay
                    // converted even if unchecked.
                    BUFRTools.clsParameterCategorys.SELECT_OUT[i] = 1;
                }
                BUFRTools.clsParameterCategorys.WRITE_Category_Data(mSELECT_OUT);
            }
            catch (Exception) {
                clsCommon.gOk_CancelFlag = false;
                System.Windows.Forms.MessageBox.Show("設定に失敗しました。", "設定確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
            this.Close();
        }
        private void btnCancel_Click(System.Object sender, System.EventArgs e)
        {
            clsCommon.gOk_CancelFlag = false;
            this.Close();
        }
        private void Button5_Click(System.Object sender, System.EventArgs e)
        {
            try {
                // Rows are only ever checked, never cleared, so repeated presses add to the
                // selection. A row is checked when its code matches the code combo or its name
                // matches the name combo, and 'すべて' in either matches every row. With code 'すべて',
                // all rows end checked whatever name is chosen.
                string CCode = cmbCName.Text.Trim();
                string CType = cmbCType.Text.Trim();
                int iMAX = DataGridView1.Rows.Count;
                for (int i = 0; i <= iMAX - 1; i++) {
                    // A null code or name cell makes ToString throw; rows already visited keep
                    // their new check, and the warning is shown.
                    if (DataGridView1.Rows[i].Cells[2].Value.ToString().Trim() == CCode || CCode == "すべて") {
                        DataGridView1.Rows[i].Cells[1].Value = true;
                    }
                    if (DataGridView1.Rows[i].Cells[3].Value.ToString().Trim() == CType || CType == "すべて") {
                        DataGridView1.Rows[i].Cells[1].Value = true;
                    }
                }
                //	予約領域は必ず変換する。
                for (int i = 0; i <= BUFRTools.clsParameterCategorys.SELECT_LOCK_DATA - 1; i++) {
                    // Reserved rows are re-checked after filtering; if SELECT_LOCK_DATA exceeds
                    // the row count, the indexer throws into the catch.
                    DataGridView1.Rows[i].Cells[1].Value = true;
                }
            }
            catch (Exception) {
                System.Windows.Forms.MessageBox.Show("条件を変換に失敗しました。", "条件を変換確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        private void Button1_Click(System.Object sender, System.EventArgs e)
        {
            try {
                int iMAX = DataGridView1.Rows.Count;
                for (int i = 0; i <= iMAX - 1; i++) {
                    DataGridView1.Rows[i].Cells[1].Value = true;
                }
            }
            catch (Exception) {
                System.Windows.Forms.MessageBox.Show("[すべて変換する]に失敗しました。", "[すべて変換する]確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
        private void Button2_Click(System.Object sender, System.EventArgs e)
        {
            try {
                int iMAX = DataGridView1.Rows.Count;
                for (int i = 0; i <= iMAX - 1; i++) {
                    // The pass below re-checks the reserved rows, so with SELECT_LOCK_DATA = 3
                    // only rows 1 to 3 remain checked.
                    DataGridView1.Rows[i].Cells[1].Value = false;
                }
                //	予約領域は必ず変換する。
                for (int i = 0; i <= BUFRTools.clsParameterCategorys.SELECT_LOCK_DATA - 1; i++) {
                    DataGridView1.Rows[i].Cells[1].Value = true;
                }
            }
            catch (Exception) {
                System.Windows.Forms.MessageBox.Show("[すべて変換しない]に失敗しました。", "[すべて変換しない]確認", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Warning);
            }
        }
    }
}
