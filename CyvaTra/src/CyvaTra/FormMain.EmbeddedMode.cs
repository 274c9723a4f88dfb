/*
 * Runs the form when another program hosts it: it takes settings either from a request object or
 * from an options file, loads the named workbook and prepares the simulation session for it. The
 * shared settings live in static fields of SessionOptions and Program. The setup order matters:
 * settings are filled first, the workbook is loaded next, and only then are SessionOptions and the
 * session bound to the loaded document. When the form is hosted, closing a modified workbook asks
 * the user whether to save it first.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Spreadsheet;
using ModelRisk_StandAlone;


namespace CyvaTra
{
    public partial class FormMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        void notifyIcon_Click(object sender, EventArgs e)
        {
            if (Program.m_bForTam)
            {
            }
        }

        [STAThread]
        public void OpenThis()
        {
            this.Show();
            // Calculation mode is Automatic only while the simulation options are written into the
            // workbook. Afterwards it is set to AutomaticExceptTables, so data tables are left out
            // of automatic recalculation.
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode =
                             CalculationMode.Automatic;
            SessionOptions.SaveSimulationOptions_ToWorkbook();
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode =
                        CalculationMode.AutomaticExceptTables;
        }

        [STAThread]
        public void OpenThisParams(TamaraSpreadsheetService.RequestWithParams options)
        {
            // Clearing this flag before Show makes FormMain_VisibleChanged skip its options-file
            // branch. Without it, showing the form could reload settings from a file over the
            // request values.
            Program.OptionsInAFile = false;

            CyvaTra.LantarioSID_ClearCache();
            CyvaTra.LantarioSID_DeleteCache();
            // Must run before the ribbon, sample combo and LoadFile lines below, because they all
            // read the SessionOptions fields it fills.
            InitParams(options);

            m_Ribbon.GetGroupByName("SimulationGroup").Visible = SessionOptions.m_SimulationVisible;
            m_Ribbon.GetGroupByName("ModelRiskGroup").Visible = !Program.m_bForTam;

            m_itemComboSamples.EditValue = SessionOptions.m_Samples;

            LoadFile(SessionOptions.m_WorkbookPath);
            // SessionOptions.Init and InitDocument take the document that LoadFile just opened, so
            // they have to follow it.
            SessionOptions.Init(this.spreadsheetControl1.Document);
            Program.m_Session.InitDocument();

            Ribbon.Update();
            this.spreadsheetControl1.Update();
            this.Show();
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode =
                             CalculationMode.Automatic;
            SessionOptions.SaveSimulationOptions_ToWorkbook();
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode =
                        CalculationMode.AutomaticExceptTables;
        }

        /// <summary>
        /// Copies path, counts and flags from the request into SessionOptions. It resets seeding to
        /// no fixed seed, mode 0 and no seeds, blanks the VMRS and custom library paths, and starts
        /// an empty result-range list. Names are copied into a new list before being passed by ref,
        /// so the request's own collection is not handed over. A null Names makes AddRange throw.
        /// </summary>
        private void InitParams(TamaraSpreadsheetService.RequestWithParams options)
        {
           SessionOptions.m_WorkbookPath = options.Path;
           SessionOptions.m_Simulations = options.Simulations;
           SessionOptions.m_Samples = options.Samples;
           SessionOptions.m_bUseFixedSeed = false;
           SessionOptions.m_SeedMode = 0;
           SessionOptions.m_seeds = null;
           SessionOptions.m_VMRS_FileName = "";
           SessionOptions.m_bAutoRun = options.AutoRun;
           SessionOptions.m_bShowWindow = options.ShowWnd;
           SessionOptions.m_bOpenRV_after_Finish = options.OpenRV;
           SessionOptions.m_CustomLibraryPath = "";
           SessionOptions.m_SimulationVisible = options.SimulationVisible;
           SessionOptions.m_ApplicationsVisible = options.ApplicationsVisible;
           SessionOptions.m_ResultRanges = new List<SessionOptions.ResultRange>();
           var names = new List<string>();
           names.AddRange(options.Names);
           SessionOptions.SetSimulation_Names(ref names);
        }

        private void FormMain_VisibleChanged(object sender, EventArgs e)
        {
            if (Program.m_bForTam)
            {
                // Acts only when the form becomes visible, the options come from a file and a file
                // name is set. OpenThisParams clears OptionsInAFile, so its own Show does not
                // enter here.
                if (Visible == true && Program.OptionsInAFile == true && 
                    string.IsNullOrEmpty(Program.m_sOptionFile) == false)
                {
                    CyvaTra.LantarioSID_ClearCache();
                    CyvaTra.LantarioSID_DeleteCache();

                    SessionOptions.ReadOptionsFile(Program.m_sOptionFile);

                    m_Ribbon.GetGroupByName("SimulationGroup").Visible = SessionOptions.m_SimulationVisible;
                    m_Ribbon.GetGroupByName("ModelRiskGroup").Visible = !Program.m_bForTam;

                    m_itemComboSamples.EditValue = SessionOptions.m_Samples;

                    LoadFile(SessionOptions.m_WorkbookPath);
                    SessionOptions.Init(this.spreadsheetControl1.Document);
                    Program.m_Session.InitDocument();
                    Ribbon.Update();
                    this.spreadsheetControl1.Update();
                }
            }
        }

        private void spreadsheetControl1_DocumentClosing(object sender, CancelEventArgs e)
        {
            if (Program.m_bForTam)
            {
                // An unmodified document closes without a prompt.
                if (spreadsheetControl1.Modified == true)
                {
                    // The question is shown in the local language, and the UI is switched back to
                    // English right after.
                    LangUI_Handler.SwitchToLocale();

                    // An empty Path means the workbook has never been saved, so a different
                    // question is shown.
                    string sMsg = spreadsheetControl1.Document.Path.Length == 0 ? ModelRisk_StandAlone.Localization.TheCurrentDocumentHasNotBeenSavedDoYouWantToSaveIt : ModelRisk_StandAlone.Localization.DoYouWantToSaveChangesToTheCurrentWorkbook;
                    bool bSave = System.Windows.Forms.MessageBox.Show(sMsg, "", MessageBoxButtons.YesNo) == DialogResult.Yes;

                    LangUI_Handler.SwitchToEnglish();

                    // Answering No lets the close go ahead and drops the changes. A successful
                    // save also lets it go ahead.
                    if (bSave == true)
                    {
                        // Try to save the document.
                        try
                        {
                            spreadsheetControl1.SaveDocument();
                        }
                        catch (Exception ex)
                        {
                            if (ex.Message != null)
                            {
                                System.Windows.Forms.MessageBox.Show("Save Error!" + ex.Message);
                            }
                            else
                            {
                                System.Windows.Forms.MessageBox.Show("Save Error!");
                            }
                            // A failed save shows the error and cancels the close, so the
                            // document stays open with its changes.
                            e.Cancel = true;
                            return;
                        }
                    }
                }
            }
        }

        protected override void Dispose(bool disposing)
        {
            // Disposes the components container only on an explicit dispose, not when called from
            // a finalizer.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
