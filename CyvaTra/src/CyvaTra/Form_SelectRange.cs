/*
 * Shows a small range-selector window that follows a spreadsheet control's selection and reports
 * the chosen reference to the native library when it closes. SelectionChanged and SheetClick
 * receive the SpreadsheetControl as sender. They put the selection's text from Utils.cell_to_str
 * into txtRef and its size into labelRangeSize. On closing, SetRangeSelectorResultOn_LIBCore
 * receives the text in txtRef, or an empty string on cancel. Then dlgevent is raised and the main
 * window detaches the selector.
 */
namespace CyvaTra
{
    using System;
    using System.ComponentModel;
    using System.Drawing;


    using System.Windows.Forms;
    using ModelRisk_StandAlone;
    using System.Runtime.InteropServices;

    public class Form_SelectRange : System.Windows.Forms.Form
    {
        #region "from LIBCore (skip PInvoke)"

        [DllImport("ModelRisk_StandAlone.dll", EntryPoint = "SetRangeSelectorResultOn_LIBCore", CharSet = CharSet.Unicode)]
        public static extern void SetRangeSelectorResultOn_LIBCore(System.Byte IsCanceled, string strRef);
        #endregion
        private System.Windows.Forms.TextBox txtRef;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;
        private DevExpress.XtraEditors.LabelControl label1;

        /// <summary>
        /// Set to "OK" or "Cancel" during FormClosing and exposed through TEXT, so dlgevent
        /// subscribers can tell how the form was closed.
        /// </summary>
        private String m_objText = "";
        private string m_strRef = "";
        public string m_strCaption = "";
        public string m_strCurrentValue = "";  //  set it when open the form to recall the old setting
        /// <summary>
        /// Only btnOK sets this to true. Closing by Cancel, by Escape through CancelButton, or from
        /// the title bar leaves it false, which counts as cancel.
        /// </summary>
        private bool m_bOK = false;

        public string TEXT 
        { 
            get 
            {
                return m_objText; 
            }
        }

        public string GetRef() 
        {
            return m_strRef;
        }

        public delegate void infoevent(object sender, EventArgs e);
        public event infoevent dlgevent;

        private System.ComponentModel.IContainer components = null;

        private System.Windows.Forms.Label labelRangeSize;
        public Form_SelectRange()
        {
            InitializeComponent();

            this.AcceptButton = this.btnOK;
            this.CancelButton = this.btnCancel;
        }

        private void Form_SelectRange_Load(object sender, EventArgs e)
        {
            // An empty caption keeps the designer text. A current value is shown, and adopted as
            // m_strRef, only if Utils.is_range accepts it.
            if (m_strCaption != null) if(m_strCaption.Length > 0)  label1.Text = m_strCaption;

            if (m_strCurrentValue != null)
            {
                if (m_strCurrentValue.Length > 0)
                {
                    if (Utils.is_range(m_strCurrentValue))
                    {
                        txtRef.Text = m_strCurrentValue;
                        m_strRef = m_strCurrentValue;
                    }
                }
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            m_bOK = true;
            this.Close();
        }

        private void btnCancel_Click(object sender, EventArgs e)
        {
            m_bOK = false;
            this.Close();
        }

        private void Form_SelectRange_FormClosed(object sender, FormClosedEventArgs e)
        {
            // dlgevent is raised here a second time, with null args, after the one raised in
            // FormClosing.
            dlgevent(this, null);
        }

        /// <summary>
        /// The sender must be a SpreadsheetControl, or the cast throws. If cell_to_str fails, the
        /// reference is cleared but labelRangeSize keeps the previous size. SheetClick below does
        /// the same work when the sheet is clicked.
        /// </summary>
        public void SelectionChanged(object sender, EventArgs e) 
        {
            DevExpress.Spreadsheet.CellRange sel = ((DevExpress.XtraSpreadsheet.SpreadsheetControl)sender).ActiveWorksheet.Selection;
            if (sel == null)
            {
                m_strRef = "";
            }
            else
            {
                if (!Utils.cell_to_str(out m_strRef, ref sel))
                {
                    m_strRef = "";
                }
                else
                {
                    UpdateRangeSize(sel.RowCount, sel.ColumnCount);
                }
            }
            txtRef.Text = m_strRef;
            
        }

        public void SheetClick(object sender, EventArgs e) 
        {
            DevExpress.Spreadsheet.CellRange sel = ((DevExpress.XtraSpreadsheet.SpreadsheetControl)sender).ActiveWorksheet.Selection;
            if (sel == null)
            {
                m_strRef = "";
            }
            else
            {
                if (!Utils.cell_to_str(out m_strRef, ref sel))
                {
                    m_strRef = "";
                }
                else
                {
                    UpdateRangeSize(sel.RowCount, sel.ColumnCount);
                }
            }
            txtRef.Text = m_strRef;
        }

        /// <summary>
        /// A 3-row by 2-column selection shows "3 rows x 2 cols".
        /// </summary>
        void UpdateRangeSize(int Rows, int Cols) 
        {
            labelRangeSize.Text = Rows.ToString() + " rows x " + Cols.ToString() + " cols";
        }

        private void Form_SelectRange_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The reported reference is txtRef.Text, so a reference typed by hand takes the place
            // of the last selection. IsCanceled is 0 for OK and 1 for cancel.
            if (m_bOK)
            {
                SetRangeSelectorResultOn_LIBCore(0, txtRef.Text);
                m_objText = "OK";
                dlgevent(this, e);
            }
            else
            {
                SetRangeSelectorResultOn_LIBCore(1, "");
                m_objText = "Cancel";
                dlgevent(this, e);
            }
            Program.m_MainWnd.Detach_RangeSelector();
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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(Form_SelectRange));
            txtRef = new System.Windows.Forms.TextBox();
            btnOK = new System.Windows.Forms.Button();
            btnCancel = new System.Windows.Forms.Button();
            label1 = new DevExpress.XtraEditors.LabelControl();
            labelRangeSize = new Label();
            SuspendLayout();

            txtRef.Location = new Point(10, 34);
            txtRef.Margin = new Padding(1, 1, 1, 1);
            txtRef.Name = "txtRef";
            txtRef.Size = new Size(355, 20);
            txtRef.TabIndex = 0;

            btnOK.Location = new Point(100, 75);
            btnOK.Margin = new Padding(1, 1, 1, 1);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(74, 21);
            btnOK.TabIndex = 1;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;

            btnCancel.Location = new Point(184, 75);
            btnCancel.Margin = new Padding(1, 1, 1, 1);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(74, 21);
            btnCancel.TabIndex = 2;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;
            btnCancel.Click += btnCancel_Click;

            label1.Location = new Point(12, 4);
            label1.Name = "label1";
            label1.Size = new Size(31, 13);
            label1.TabIndex = 3;
            label1.Text = "Range";

            labelRangeSize.AutoSize = true;
            labelRangeSize.Location = new Point(12, 57);
            labelRangeSize.Margin = new Padding(1, 0, 1, 0);
            labelRangeSize.Name = "labelRangeSize";
            labelRangeSize.Size = new Size(0, 13);
            labelRangeSize.TabIndex = 4;

            AutoScaleDimensions = new SizeF(6F, 13F);
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            ClientSize = new Size(372, 104);
            Controls.Add(labelRangeSize);
            Controls.Add(label1);
            Controls.Add(btnCancel);
            Controls.Add(btnOK);
            Controls.Add(txtRef);
            Icon = (Icon)resources.GetObject("$this.Icon");
            Margin = new Padding(1, 1, 1, 1);
            MaximizeBox = false;
            Name = "Form_SelectRange";
            Text = "Select Range";
            FormClosing += Form_SelectRange_FormClosing;
            FormClosed += Form_SelectRange_FormClosed;
            Load += Form_SelectRange_Load;
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Windows Form Designer generated code
    }
}
