/*
 * Lets the user view, add and delete named spreadsheet ranges held in a native statistics-ranges
 * array and stored in an embedded-reports file. Form_ReportRanges_Manage creates the array on
 * load, fills it from the file that WorkbookHiddenPageData.LoadEmbeddedReports finds, and lists
 * its entries. New ranges come from Form_AddReportRange, and changes stay in the array until OK
 * saves it to the file named by MakeEmbeddedReportsFileName. OK then registers that file through
 * RV_SetEmbeddedReportsOptionsFile and records its path in the options sheet. Form_AddReportRange
 * can also run from the main window: it loads its own array, appends one range and saves it the
 * same way.
 */
namespace CyvaTra
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Drawing;

    using System.Linq;

    using System.Windows.Forms;
    using ModelRisk_StandAlone;
    using DevExpress.Spreadsheet;

    public class Form_ReportRanges_Manage : System.Windows.Forms.Form
    {
        /// <summary>
        /// Native handle from CYVATRA_CreateStatisticsRangesArray; released by the OK and Cancel
        /// handlers, not by Dispose.
        /// </summary>
        private nint m_StatisticsRanges;
        private System.Windows.Forms.ListView listReportsRanges;
        private System.Windows.Forms.Button btnRangeDel;
        private System.Windows.Forms.Button btnRangeAdd;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Button btnOK;

        private string m_strRef = "";
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// An optional strRef is kept so that Load opens the add dialog with it already filled in.
        /// The Localization lookups sit between SwitchToLocale and SwitchToEnglish, so they resolve
        /// in the UI language and the switch is undone right after.
        /// </summary>
        public Form_ReportRanges_Manage(string strRef = "")
        {
            InitializeComponent();

            LangUI_Handler.SwitchToLocale();
            this.btnRangeDel.Text = ModelRisk_StandAlone.Localization.Form_ReportRanges_Manage_Delete;
            this.btnRangeAdd.Text = ModelRisk_StandAlone.Localization.Form_ReportRanges_Manage_Add;
            this.btnClose.Text = ModelRisk_StandAlone.Localization.InitializeComponentAdvanced_Cancel;
            this.Text = Localization.Form_ReportRanges_Manage_EmbeddedReportsRanges;
            LangUI_Handler.SwitchToEnglish();

            m_strRef = strRef;
        }

        private void Form_ReportRanges_Manage_Load(object sender, EventArgs e)
        {
            // The columns split the list's client width: w1 takes half, truncated, and w2 takes
            // the rest minus one pixel. A width of 1000 gives 500 and 499.
            int w = this.listReportsRanges.ClientSize.Width;
            int w1 = (int)(w * 0.5);
            int w2 = w - w1 - 1;
            LangUI_Handler.SwitchToLocale();
            listReportsRanges.Columns.Add(ModelRisk_StandAlone.Localization.Form_ReportRanges_Manage_Load_UsedRange, w1);
            listReportsRanges.Columns.Add(ModelRisk_StandAlone.Localization.Form_ReportRanges_Manage_Load_ReportName, w2);
            LangUI_Handler.SwitchToEnglish();


            // The native array must exist before Refresh or AddNewRange uses it. this.Refresh()
            // calls the class's own Refresh below, not Control.Refresh, and that method loads the
            // saved ranges into the array.
            m_StatisticsRanges = CyvaTra.CYVATRA_CreateStatisticsRangesArray();
            this.Refresh();
            if (m_strRef.Length != 0)
            {
                AddNewRange(m_strRef);
            }
        }

        /// <summary>
        /// Reloads the array from the embedded-reports file and redraws the list. If no file is
        /// found, or the read does not return 1, the list stays cleared.
        /// </summary>
        void Refresh() 
        {
            listReportsRanges.Items.Clear();
            string strFile;
            if (!WorkbookHiddenPageData.LoadEmbeddedReports(out strFile))
                return;
            if (1 != CyvaTra.CYVATRA_ReadStatisticsRangesArray_From_File(m_StatisticsRanges, strFile))
                return;
            RefreshCore();
        }

        /// <summary>
        /// Rebuilds the list only from the native array, without reading the file, so unsaved
        /// additions stay visible. Each row's text is the entry's name and its sub-item is the
        /// reference. An entry whose read does not return 1 gets no row.
        /// </summary>
        void RefreshCore() 
        {
            listReportsRanges.Items.Clear();
            string strRef="";
            string strName ="";
            int n = CyvaTra.CYVATRA_ReadStatisticsRangesCount(m_StatisticsRanges);
            int i = 0;
            IntPtr pBufRef = new IntPtr();
            IntPtr pBufName = new IntPtr();
            while (i < n)
            {
                strRef = "";
                strName = "";

                if (1 != CyvaTra.CYVATRA_ReadStatisticsRangeOptions(m_StatisticsRanges, i, out pBufRef, out pBufName))
                {
                }
                else
                {
                    strRef = CMRString.IntPtrToString(pBufRef);
                    strName = CMRString.IntPtrToString(pBufName);

                    listReportsRanges.Items.Add(strName).SubItems.Add(strRef);
                }
                i++;
            }
        }

        private void btnRangeAdd_Click(object sender, EventArgs e)
        {
            AddNewRange();
        }

        /// <summary>
        /// On OK, the reference is checked with Utils.is_range, then parsed to a CellRange and
        /// written back through cell_to_str into frm.m_Ref. A range is added only if both steps
        /// succeed. RefreshCore is used rather than Refresh, because a reload from the file would
        /// drop the addition that has not been saved.
        /// </summary>
        void AddNewRange(string strRef="")
        {
            Form_AddReportRange frm = new Form_AddReportRange(strRef);
            if (System.Windows.Forms.DialogResult.OK == frm.ShowDialog())
            {
                if (!Utils.is_range(frm.m_Ref))
                {
                    MessageBox.Show("The Reference is not valid!");
                }
                else
                {
                    DevExpress.Spreadsheet.CellRange cr = Utils.get_range(frm.m_Ref);
                    if (!Utils.cell_to_str(out frm.m_Ref, ref cr))
                    {
                        MessageBox.Show("The Reference is not valid!");
                    }
                    else
                    {
                        CyvaTra.CYVATRA_AddStatisticsRange(m_StatisticsRanges, frm.m_Name, frm.m_Ref);
                        RefreshCore();
                        listReportsRanges.Refresh();
                    }
                }
            }
        }

        private void btnRangeDel_Click(object sender, EventArgs e)
        {
            // Indices are captured before any row is removed, because removing rows renumbers the
            // remaining items.
            var lstIndex = new List<int>();
            foreach (ListViewItem item in this.listReportsRanges.SelectedItems)
                lstIndex.Add(item.Index);
            foreach (ListViewItem item in this.listReportsRanges.SelectedItems)
            {
                this.listReportsRanges.Items.Remove(item);
                this.listReportsRanges.Refresh();
            }

            // Native entries are deleted from the last collected index to the first. With indices
            // in ascending order, each deletion leaves the pending lower ones in place: selecting
            // rows 1 and 3 deletes entry 3, then entry 1.
            int[] aIndices = lstIndex.ToArray();
            for (int i = aIndices.Count() - 1; i > -1; i--)
            {
                CyvaTra.CYVATRA_DeleteStatisticsRange(m_StatisticsRanges, lstIndex[i]);
            }
        }

        /// <summary>
        /// The array is saved, and only if the save returns 1 is the file registered and its path
        /// written to cell F3 of the options sheet, once the hidden page is ready. If no file name
        /// can be made, the method returns with the form still open and the array still held.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            string strFile;
            if (!WorkbookHiddenPageData.MakeEmbeddedReportsFileName(out strFile))
                return;

            if (1 == CyvaTra.CYVATRA_SaveStatisticsRangesArray_To_File(m_StatisticsRanges, strFile))
            {
                CyvaTra.RV_SetEmbeddedReportsOptionsFile(strFile);

                if (WorkbookHiddenPageData.InitHiddenPage_ForCommonOptions(true))
                {
                    WorkbookHiddenPageData.SaveFileToRow(WorkbookHiddenPageData.MROPTIONS_SHEET_NAME1 + @"!F3", strFile);
                }
            }
            // The array is released whether or not the save succeeded, so the handle must not be
            // used after this point.
            CyvaTra.CYVATRA_DeleteStatisticsRangesArray(m_StatisticsRanges);

            this.Close();
        }

        /// <summary>
        /// Cancel discards all unsaved changes by releasing the array without writing it.
        /// </summary>
        private void btnClose_Click(object sender, EventArgs e)
        {
            CyvaTra.CYVATRA_DeleteStatisticsRangesArray(m_StatisticsRanges);
            this.Close();
        }

        private void Form_ReportRanges_Manage_FormClosed(object sender, FormClosedEventArgs e)
        {

        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_ReportRanges_Manage));
            listReportsRanges = new ListView();
            btnRangeDel = new Button();
            btnRangeAdd = new Button();
            btnClose = new Button();
            btnOK = new Button();
            SuspendLayout();

            listReportsRanges.FullRowSelect = true;
            listReportsRanges.HideSelection = false;
            listReportsRanges.Location = new Point(45, 43);
            listReportsRanges.Margin = new Padding(5);
            listReportsRanges.Name = "listReportsRanges";
            listReportsRanges.Size = new Size(1231, 264);
            listReportsRanges.TabIndex = 23;
            listReportsRanges.UseCompatibleStateImageBehavior = false;
            listReportsRanges.View = System.Windows.Forms.View.Details;

            btnRangeDel.Location = new Point(1296, 48);
            btnRangeDel.Margin = new Padding(5);
            btnRangeDel.Name = "btnRangeDel";
            btnRangeDel.Size = new Size(197, 48);
            btnRangeDel.TabIndex = 22;
            btnRangeDel.Text = "Delete";
            btnRangeDel.UseVisualStyleBackColor = true;
            btnRangeDel.Click += btnRangeDel_Click;

            btnRangeAdd.Location = new Point(1296, 111);
            btnRangeAdd.Margin = new Padding(5);
            btnRangeAdd.Name = "btnRangeAdd";
            btnRangeAdd.Size = new Size(197, 48);
            btnRangeAdd.TabIndex = 21;
            btnRangeAdd.Text = "Add";
            btnRangeAdd.UseVisualStyleBackColor = true;
            btnRangeAdd.Visible = false;
            btnRangeAdd.Click += btnRangeAdd_Click;

            btnClose.Location = new Point(640, 331);
            btnClose.Margin = new Padding(5);
            btnClose.Name = "btnClose";
            btnClose.Size = new Size(165, 48);
            btnClose.TabIndex = 24;
            btnClose.Text = "Cancel";
            btnClose.UseVisualStyleBackColor = true;
            btnClose.Click += btnClose_Click;

            btnOK.Location = new Point(456, 331);
            btnOK.Margin = new Padding(5);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(165, 48);
            btnOK.TabIndex = 25;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;

            AutoScaleDimensions = new SizeF(16F, 31F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(1520, 405);
            Controls.Add(btnOK);
            Controls.Add(btnClose);
            Controls.Add(listReportsRanges);
            Controls.Add(btnRangeDel);
            Controls.Add(btnRangeAdd);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(3, 2, 3, 2);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form_ReportRanges_Manage";
            StartPosition = FormStartPosition.CenterScreen;
            Text = "Simulation Embedded Reports Ranges";
            FormClosed += Form_ReportRanges_Manage_FormClosed;
            Load += Form_ReportRanges_Manage_Load;
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code


    }

    #region Add Value

    /// <summary>
    /// Asks for one range: a reference and an optional name. Form_ReportRanges_Manage shows it
    /// modally and reads m_Ref and m_Name afterwards. The main window also holds it in
    /// m_frmAddReportRange, which each closing handler here disposes and sets to null.
    /// </summary>
    public class Form_AddReportRange : System.Windows.Forms.Form
    {
        private nint m_StatisticsRanges;
        private System.Windows.Forms.Label label1;
        private System.Windows.Forms.TextBox txtRef;
        private System.Windows.Forms.TextBox txtName;
        private System.Windows.Forms.Label label2;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private Button button1;

        private System.ComponentModel.IContainer components = null;
        public string m_Name = "";
        public string m_Ref = "";
        public Form_AddReportRange(string Ref="", string Name="")
        {
            InitializeComponent();
            m_Ref = Ref;
            m_Name = Name;
        }

        /// <summary>
        /// Loads the saved ranges into this form's own array, so that OK saves them together with
        /// the new range. If no file is found, or the read fails, the array stays as it was
        /// created.
        /// </summary>
        private void Form_AddReportRange_Load(object sender, EventArgs e)
        {
            txtRef.Text = m_Ref;
            txtName.Text = m_Name;
            // Localize
            LangUI_Handler.SwitchToLocale();
            label1.Text = ModelRisk_StandAlone.Localization.Form_AddReportRange_Load_UsedRange;
            label2.Text = ModelRisk_StandAlone.Localization.Form_AddReportRange_Load_NameOptional;
            this.Text = ModelRisk_StandAlone.Localization.Form_AddReportRange_Load_AddSimulationEmbeddedReport;
            btnCancel.Text = ModelRisk_StandAlone.Localization.InitializeComponentAdvanced_Cancel;
            LangUI_Handler.SwitchToEnglish();

            m_StatisticsRanges = CyvaTra.CYVATRA_CreateStatisticsRangesArray();

            string strFile;
            if (!WorkbookHiddenPageData.LoadEmbeddedReports(out strFile))
                return;
            if (1 != CyvaTra.CYVATRA_ReadStatisticsRangesArray_From_File(m_StatisticsRanges, strFile))
            {
            }
        }

        /// <summary>
        /// Validates and normalizes the reference the same way AddNewRange does, appends it, then
        /// saves and registers the whole array as the manager's OK does. After closing, it disposes
        /// the main window's form reference and clears that reference along with the remembered
        /// range and name.
        /// </summary>
        private void btnOK_Click(object sender, EventArgs e)
        {
            m_Name = txtName.Text;
            m_Ref = txtRef.Text;
            if (!Utils.is_range(m_Ref))
            {
                MessageBox.Show("The Reference is not valid!");
            }
            else
            {
                DevExpress.Spreadsheet.CellRange cr = Utils.get_range(m_Ref);
                if (!Utils.cell_to_str(out m_Ref, ref cr))
                {
                    MessageBox.Show("The Reference is not valid!");
                }
                else
                {
                    CyvaTra.CYVATRA_AddStatisticsRange(m_StatisticsRanges, m_Name, m_Ref);
                    string strFile;
                    if (!WorkbookHiddenPageData.MakeEmbeddedReportsFileName(out strFile))
                        return;
                    if (1 == CyvaTra.CYVATRA_SaveStatisticsRangesArray_To_File(m_StatisticsRanges, strFile))
                    {
                        CyvaTra.RV_SetEmbeddedReportsOptionsFile(strFile);
                        if (WorkbookHiddenPageData.InitHiddenPage_ForCommonOptions(true))
                        {
                            WorkbookHiddenPageData.SaveFileToRow(WorkbookHiddenPageData.MROPTIONS_SHEET_NAME1 + @"!F3", strFile);
                        }
                    }
                    CyvaTra.CYVATRA_DeleteStatisticsRangesArray(m_StatisticsRanges);

                    this.Close();
                    Program.m_MainWnd.m_frmAddReportRange.Dispose();
                    Program.m_MainWnd.m_frmAddReportRange = null;
                    Program.m_MainWnd.m_strCurrReportRange_Ref = "";
                    Program.m_MainWnd.m_strCurrReportRange_Name = "";
                }
            }
        }

        /// <summary>
        /// The "..." button stores the typed reference and name on the main window before this form
        /// is disposed, so the values outlive the form, and then calls the main window's
        /// AddEmbeddedReport.
        /// </summary>
        private void button1_Click(object sender, EventArgs e)
        {
            m_Name = txtName.Text;
            m_Ref = txtRef.Text;
            Program.m_MainWnd.m_strCurrReportRange_Ref = m_Ref;
            Program.m_MainWnd.m_strCurrReportRange_Name = m_Name;
            
            this.Close();
            Program.m_MainWnd.m_frmAddReportRange.Dispose();
            Program.m_MainWnd.m_frmAddReportRange = null;
            Program.m_MainWnd.AddEmbeddedReport();
        }

        /// <summary>
        /// Leaves the file untouched. Only the main window's reference to this form is disposed and
        /// cleared.
        /// </summary>
        private void btnCancel_Click(object sender, EventArgs e)
        {
            this.Close();
            Program.m_MainWnd.m_frmAddReportRange.Dispose();
            Program.m_MainWnd.m_frmAddReportRange = null;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }


        #region Windows Form Designer generated code
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(Form_AddReportRange));
            label1 = new Label();
            txtRef = new TextBox();
            txtName = new TextBox();
            label2 = new Label();
            btnOK = new Button();
            btnCancel = new Button();
            button1 = new Button();
            SuspendLayout();

            label1.Location = new Point(13, 48);
            label1.Margin = new Padding(5, 0, 5, 0);
            label1.Name = "label1";
            label1.Size = new Size(472, 31);
            label1.TabIndex = 0;
            label1.Text = "Used Range :";
            label1.TextAlign = ContentAlignment.TopRight;

            txtRef.Location = new Point(493, 46);
            txtRef.Margin = new Padding(5);
            txtRef.Name = "txtRef";
            txtRef.Size = new Size(780, 38);
            txtRef.TabIndex = 1;

            txtName.Location = new Point(493, 104);
            txtName.Margin = new Padding(5);
            txtName.Name = "txtName";
            txtName.Size = new Size(780, 38);
            txtName.TabIndex = 3;

            label2.Location = new Point(30, 104);
            label2.Margin = new Padding(5, 0, 5, 0);
            label2.Name = "label2";
            label2.Size = new Size(453, 31);
            label2.TabIndex = 2;
            label2.Text = "Name [optional] :";
            label2.TextAlign = ContentAlignment.TopRight;

            btnOK.DialogResult = DialogResult.OK;
            btnOK.Location = new Point(493, 176);
            btnOK.Margin = new Padding(5);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(165, 48);
            btnOK.TabIndex = 4;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(680, 176);
            btnCancel.Margin = new Padding(5);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(165, 48);
            btnCancel.TabIndex = 5;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;

            button1.Location = new Point(1275, 44);
            button1.Name = "button1";
            button1.Size = new Size(48, 42);
            button1.TabIndex = 6;
            button1.Text = "...";
            button1.UseVisualStyleBackColor = true;
            button1.Click += button1_Click;

            AutoScaleDimensions = new SizeF(16F, 31F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(1525, 247);
            Controls.Add(button1);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtName);
            Controls.Add(label2);
            Controls.Add(txtRef);
            Controls.Add(label1);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(5);
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form_AddReportRange";
            StartPosition = FormStartPosition.CenterParent;
            Text = "Add Simulation embedded Report";
            TopMost = true;
            Load += Form_AddReportRange_Load;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Windows Form Designer generated code
    }
    #endregion Add Value
}
