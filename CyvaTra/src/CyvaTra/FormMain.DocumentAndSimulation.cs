/*
 * Connects the main form's spreadsheet control to the simulation session, the progress dialog and
 * messages from other windows. Loading a workbook records its path in SessionOptions and then
 * initialises the session document. Simulation runs wrap the session call in a suspended screen
 * update and can launch an external results viewer afterwards. Progress is shown either by a loop
 * that polls simulation counters or by background tasks that push extreme-scenario or goal-seek
 * counters into the same native dialog every 150 ms. WndProc turns WM_COPYDATA and custom message
 * numbers into calls on m_report and the workbook, and passes other messages to the native core.
 */
using ModelRisk_StandAlone;
using DevExpress.Spreadsheet;
using DevExpress.Utils;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraSplashScreen;
using System;
using System.ComponentModel;
using System.Data;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using DevExpress.Utils.Drawing.Helpers;
using static CyvaTra.SelectedRC_Data;
using static ModelRisk_StandAlone.LibForm;

namespace CyvaTra
{
   public partial class FormMain : RibbonForm
   {
      // --------------------------------------------------------------------------------------
      public static bool LoadFile(string filepath, ref SpreadsheetControl ctrl)
      {
         // The path is stored before the length check, so an empty path clears the stored workbook
         // path and returns true without loading anything.
         SessionOptions.m_WorkbookPath = filepath;
         if (SessionOptions.m_WorkbookPath.Length > 0)
         {
            // On a failed load the method returns false before InitDocument, so the session is not
            // re-initialised against a document that did not load.
            if (ctrl.LoadDocument(SessionOptions.m_WorkbookPath, DocumentFormat.Xlsx) == false)
               return false;

            // Runs only after a successful load, so the session always initialises against the
            // workbook that is now in the control.
            Program.m_Session.InitDocument();
         }

         return true;
      }

      public bool LoadFile (string filepath)
      {
         // Passes the form's own spreadsheetControl1 by ref into the static overload, which stores
         // the path and initialises the session.
         if(!LoadFile(filepath, ref spreadsheetControl1))
            return false;

         return true;
      }

      public bool CreateNewDocument()
      {
         // Passes through the control's result and leaves SessionOptions.m_WorkbookPath and the
         // session untouched.
         return spreadsheetControl1.CreateNewDocument();
      }


      public void ReloadDocumentFromFile(string path)
      {
         try
         {
            // A null or empty path is ignored. Without this check the static LoadFile would store
            // an empty path and report success.
            if (string.IsNullOrEmpty(path))
               return;

            // Hop to the UI thread.
            if (this.InvokeRequired)
            {
               // BeginInvoke queues the call and returns at once, so a caller on a worker thread
               // gets control back before the workbook has loaded. Any load error is then logged
               // by the re-entered call on the UI thread.
               this.BeginInvoke(new System.Action(() => ReloadDocumentFromFile(path)));
               return;
            }
            // The bool result is discarded. A failed load leaves the previous document in place
            // with no error logged.
            this.LoadFile(path);
         }
         catch (System.Exception ex)
         {
            // Only exceptions are logged here; a load that returns false passes silently.
            ImpactAnalysis.LogErr("ReloadDocumentFromFile", ex);
         }
      }  //public void ReloadDocumentFromFile(string path)

      public void OpenReportInNewInstance(string path)
      {
         try
         {
            // Loads the path into this form's own spreadsheet control through
            // ReloadDocumentFromFile; no separate process or window is started.
            ReloadDocumentFromFile(path);
         }
         catch (System.Exception ex)
         {
            ImpactAnalysis.LogErr("OpenReportInNewInstance", ex);
         }
      }  //public void OpenReportInNewInstance(string path)

      private void ApplyStandardResultsPath()
      {
      }

      private void LoadExternalWorkbook()
      {
      }

      // --------------------------------------------------------------------------------------
      public void StartSimulation()
      {
         // disable multithreading for workbook
         SessionOptions.m_Workbook.DocumentSettings.Calculation.EnableMultiThreading = false;

         //Start stop-watch
         int tickCount = Environment.TickCount & Int32.MaxValue;

         // disable screen update during simulations
         spreadsheetControl1.BeginUpdate();

         // Error is filled by the session only when the call fails, and it is shown in a message
         // box.
         string Error = "";
         // Run counts, sample counts, fixed-seed flag, seed mode and seeds all come from
         // SessionOptions, so they must be set before this method is called.
         if (!Program.m_Session.StartSimulation(SessionOptions.m_Simulations, SessionOptions.m_Samples, SessionOptions.m_bUseFixedSeed, SessionOptions.m_SeedMode, SessionOptions.m_seeds, out Error))
         {
            // The UI language is switched to the local one just for the message box and switched
            // back to English afterwards. Other dialogs in this file follow the same pattern.
            LangUI_Handler.SwitchToLocale();
            MessageBox.Show(Error);
            LangUI_Handler.SwitchToEnglish();
         }

         // unblock screen update
         spreadsheetControl1.EndUpdate();


         // Both tick values are masked with Int32.MaxValue to clear the sign bit, so each is
         // non-negative. For example, a start of 1000 and an end of 3500 show an elapsed time of
         // 2500 ms.
         int tickCountNow = (Environment.TickCount & Int32.MaxValue);

         // The elapsed milliseconds are appended to the localized caption text after one space.
         label_Simulation_Status.Text = ModelRisk_StandAlone.Localization.StartSimulation_TotalSimulationTime + " " + (tickCountNow - tickCount).ToString();

         // The control may have been hidden or zero-sized when Form1_Load ran in auto-run mode; it
         // is shown again here.
         spreadsheetControl1.Visible = true;

         // Form1_Load forces this flag on for interactive runs, so the results viewer opens after
         // every non-auto-run simulation.
         if (SessionOptions.m_bOpenRV_after_Finish)
            OpenResults(true);
      }  //public void StartSimulation()


      private bool OpenResults(bool AfterSimulation = true)
      {
         // If the workbook short name cannot be obtained, no viewer process is started and false
         // is returned.
         string strArguments;
         if (!PrepareRV_CommandLineArgument(out strArguments))
            return false;

         // open results in the Results Viewer
         try
         {
            // The executable is named without a directory, so Process.Start finds it through the
            // working directory and the search path. A start failure lands in the catch below.
            Process FinishedProcess = new Process();
            FinishedProcess.StartInfo.FileName = "ModelRiskResultsViewer.exe";
            FinishedProcess.StartInfo.Arguments = strArguments;
            FinishedProcess.Start();
         }
         catch
         {
            // After a simulation, the failure is appended to the status label so the run is not
            // interrupted by a dialog. An on-demand request shows a localized message box instead.
            if (AfterSimulation)
            {
               label_Simulation_Status.Text += ModelRisk_StandAlone.Localization.StartSimulation_NoRVFileNoOutputs;
            }
            else
            {
               LangUI_Handler.SwitchToLocale();
               MessageBox.Show(ModelRisk_StandAlone.Localization.itemViewResults_ItemClick_NoResultsFound);
               LangUI_Handler.SwitchToEnglish();
            }
         }

         return true;
      }  //private bool OpenResults(bool AfterSimulation = true)

      private bool PrepareRV_CommandLineArgument(out string cmdparam)
      {
         // cmdparam is set to empty first because an out parameter must be assigned on the early
         // false return.
         cmdparam = "";
         string strBook = "";
         if (!Utils.GetShortWorkbookName(out strBook))
            return false;

         // Builds, for example, /STANDALONE FILE:"res" BOOK:"Model.xlsx" HWND:66000.
         // Handle.ToString() writes the window handle as a decimal number, which lets the viewer
         // find this form.
         cmdparam = "/STANDALONE FILE:\"" + SessionOptions.m_ResultsPath + "\" BOOK:\"" + strBook + "\" HWND:" + Handle.ToString();
         return true;
      }  //private bool PrepareRV_CommandLineArgument(out string cmdparam)


      // ---------------------------------------------------------------------------
      [STAThread]
      private void Form1_Load(object sender, EventArgs e)
      {
         // Position child controls manually
         ResizeChildControls();

         if (!Program.m_bForTam)
         {
            // The custom icon is set only when the m_bForTam flag is off.
            this.Icon = ModelRisk_StandAlone.Resources.LantarioReg;
         }

         // The form's handle is given to the native core before any simulation can start.
         SetParentWndHandle_LIBCore(Handle);

         // The window starts minimized in every mode; auto-run mode may shrink and hide it
         // further.
         WindowState = FormWindowState.Minimized;


         if (SessionOptions.m_bAutoRun)
         {
            if (SessionOptions.m_bShowWindow == false)
            {
               // In auto-run mode without m_bShowWindow the form is made zero-sized and invisible,
               // so the simulation runs with no visible window.
               Size = new System.Drawing.Size(0, 0);
               Visible = false;
            }
         }
         else
         {
            // Interactive sessions always open the results viewer after a simulation, whatever the
            // stored option says.
            SessionOptions.m_bOpenRV_after_Finish = true;
         }

         // start simulation
         if (SessionOptions.m_bAutoRun)
         {
            // Auto-run mode runs the simulation synchronously inside Load and then ends the
            // application, so the form never becomes interactive.
            StartSimulation();
            // Application.Exit closes every window, which raises the form's closing and closed
            // events and so runs their save prompt and cleanup.
            System.Windows.Forms.Application.Exit();
         }
      }  //private void Form1_Load(object sender, EventArgs e)


      private void FormMain_FormClosed(object sender, FormClosedEventArgs e)
      {
         // The model is closed before the simulation engine is freed, the same order CloseWindow
         // uses.
         Program.m_Session.CloseModel();

         Simulation.Free();
      }

      private void btnResPathApplyDefault_Click(object sender, EventArgs e)
      {
         // Reacts to the apply-default button on the results-path setting.
         ApplyStandardResultsPath();
      }

      // Position children manually.
      private void ResizeChildControls()
      {
         try
         {
            // Layout is skipped until the ribbon exists, because every position is measured from
            // the ribbon's bottom edge.
            if (m_Ribbon != null)
            {
               // Stacks the controls with 5-pixel gaps. For example, a ribbon bottom of 120 puts
               // the formula bar at 125; a 25-pixel bar then puts the sheet at 155.
               spreadsheetFormulaBar1.Top = m_Ribbon.Bottom + 5;
               spreadsheetControl1.Top = spreadsheetFormulaBar1.Bottom + 5;
               // The first height estimate uses the outer form height, which includes borders and
               // caption. It is clamped to the client area below.
               spreadsheetControl1.Height = Height - m_Ribbon.Height - spreadsheetFormulaBar1.Height - 20;
               // Gives the sheet equal margins on both sides by using its left offset twice; the
               // formula bar then takes the same width.
               spreadsheetControl1.Width = ClientSize.Width - spreadsheetControl1.Left * 2;
               spreadsheetFormulaBar1.Width = spreadsheetControl1.Width;

               // Largest height that keeps a 5-pixel bottom margin. For example, a client height
               // of 600 with the sheet top at 155 gives 440. Math.Max stops a tiny window from
               // producing a negative height.
               int max = ClientSize.Height - spreadsheetControl1.Top - 5;
               if (spreadsheetControl1.Height > max)
               {
                  spreadsheetControl1.Height = Math.Max(0, max);
               }
            }
         }
         catch
         {
            // ignore resize glitches
         }
      }

      private void FormMain_SizeChanged(object sender, EventArgs e)
      {
         // Every size change, including minimize and restore, repeats the manual layout.
         ResizeChildControls();
      }

      private void spreadsheetControl1_CellEndEdit(object sender, SpreadsheetCellValidatingEventArgs e)
      {
         string strRef;
         // Converts the edited cell into its string reference for the native core.
         Utils.cell_to_str(out strRef, e.Cell);

         // The core is told about every edit, whether the cell holds a constant or a formula.
         CyvaTra.OnEndCellEdit_LIBCore(strRef);

         if (e.Cell.HasFormula)
         {
            if (e.Cell.Formula.IndexOf("LantarioSID") > -1)
            {
            }
         }
      }  //private void spreadsheetControl1_CellEndEdit(object sender, SpreadsheetCellValidatingEventArgs e)

      // --------------------------------------------------------------------------------
      public bool GoToRef(string strRef)
      {
         // A reference that the workbook cannot parse throws here, and the method returns false.
         CellRange R;
         try
         {
            R = SessionOptions.m_Workbook.Range[strRef];
         }
         catch
         {
            return false;
         }

         try
         {
            // The active sheet is switched only when the target is on another sheet, so selecting
            // and scrolling act on the sheet that holds the range.
            if (SessionOptions.m_Workbook.Sheets.ActiveSheet.Name != R.Worksheet.Name)
            {
               SessionOptions.m_Workbook.Sheets.ActiveSheet = R.Worksheet;
            }

            // Selects the range and scrolls it into view on the now-active worksheet.
            spreadsheetControl1.ActiveWorksheet.SelectedCell = R;
            spreadsheetControl1.ActiveWorksheet.ScrollTo(R);
         }
         catch
         {
            return false;
         }

         return true;
      }  //public bool GoToRef(string strRef)


      public bool GetActiveSelection(out string strSel, bool Resize_If_Array, out int Rows, out int Cols)
      {
         // Both counts start at 0, so an early return reports a 0 by 0 selection.
         Rows = Cols = 0;

         CellRange R = spreadsheetControl1.ActiveWorksheet.Selection;
         // Having no selection counts as success, with an empty string and zero size.
         if (R == null)
         {
            strSel = "";
            return true;
         }


         // R is passed by ref, so Utils.cell_to_str may replace it; the row and column counts are
         // read from R after the call.
         if (!Utils.cell_to_str(out strSel, ref R))
         {
            strSel = "";
            return false;
         }

         // Without resizing, the size is the literal selection, so a 2 by 3 selection reports 2
         // rows and 3 columns.
         Rows = R.RowCount;
         Cols = R.ColumnCount;

         if (Resize_If_Array)
         {
            try
            {
               // Only the top-left cell is used to find the array. Selecting any part of a 3 by 2
               // array formula reports 3 rows and 2 columns, while strSel keeps the original
               // selection text.
               if (R.HasArrayFormula)
               {
                  Cell RefCell = spreadsheetControl1.ActiveWorksheet[R.TopRowIndex, R.LeftColumnIndex];
                  CellRange arrayRange = RefCell.GetArrayFormulaRange();
                  if (arrayRange != null)
                  {
                     Rows = arrayRange.RowCount;
                     Cols = arrayRange.ColumnCount;
                  }
               }
            }
            catch
            {
            }
         }

         return true;
      }  //public bool GetActiveSelection(out string strSel)

      public bool Resize_to_Array(string strRef, out string strRefResized, out int Rows, out int Cols)
      {
         // The reference is cleaned by Utils.RemoveEqual before it reaches the range parser.
         Utils.RemoveEqual(ref strRef);

         Rows = Cols = 0;

         // If parsing fails, the out reference still holds the cleaned input and the counts stay
         // 0.
         strRefResized = strRef;

         try
         {
            CellRange R = SessionOptions.m_Workbook.Range[strRef];
            // Only the first cell of the range decides the result, so a multi-cell input is
            // reduced to that cell or to its array.
            Cell RefCell = R.First();

            // A cell outside any array formula gives 1 by 1 and keeps the cleaned reference
            // unchanged.
            Rows = Cols = 1;
            CellRange arrayRange = RefCell.GetArrayFormulaRange();
            if (arrayRange != null)
            {
               Rows = arrayRange.RowCount;
               Cols = arrayRange.ColumnCount;

               // For an array formula, the reference is replaced by the array's full A1 address
               // and its size. For example, a cell inside a 4 by 1 array gives 4 rows and 1
               // column.
               strRefResized = arrayRange.GetReferenceA1();
            }

            // Utils.AddSheetName is then applied to the resulting reference, using the first cell.
            Utils.AddSheetName(ref strRefResized, ref RefCell);
         }
         catch
         {
            // Any failure, such as an unparsable reference, returns false with the partial out
            // values.
            return false;
         }

         return true;
      }  //public bool Resize_to_Array(string strRef, out string strRefResized, out int Rows, out int Cols)

      // --------------------------------------------------------------------------------
      private void comboRepositorySamples_EditValueChanged(object sender, EventArgs e)
      {
         // ClosePopup runs before the value is read, so the drop-down is closed even if parsing
         // fails.
         ComboBoxEdit comboBox = sender as ComboBoxEdit;
         comboBox.ClosePopup();
         try
         {
            // A value that is not an integer makes Convert.ToInt32 throw. The empty catch then
            // keeps the previous sample count and skips the workbook save.
            string strSamples = comboBox.EditValue.ToString();
            SessionOptions.m_Samples = Convert.ToInt32(strSamples);

            // wait cursor till update hidden sheet
            Cursor.Current = Cursors.WaitCursor;

            // do not update sids, that would cause recaculate all SiDs
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Manual;
            // Options are saved to the workbook while calculation is manual. Automatic mode is
            // restored afterwards, but it is skipped if the save throws.
            bool bSidsAreMissing_CalculationModeStayManual = SessionOptions.SaveSimulationOptions_ToWorkbook();
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Automatic;
         }
         catch
         {
         }

         // restore cursor
         Cursor.Current = Cursors.Default;
      } //private void comboRepositorySamples_EditValueChanged(object sender, EventArgs e)

      /// <summary>
      /// This handler and the EditValueChanged handler above do the same update; this one reads the
      /// text of the chosen list item.
      /// </summary>
      private void comboRepositorySamples_SelectedIndexChanged(object sender, EventArgs e)
      {
         ComboBoxEdit comboBox = sender as ComboBoxEdit;
         // Index -1 means no item is selected, for example while the list is being cleared, so
         // nothing is parsed.
         if (comboBox.SelectedIndex == -1)
            return;

         try
         {
            // The item's ToString() text must be an integer; otherwise the catch below leaves
            // m_Samples unchanged.
            string strSamples = comboBox.Properties.Items[comboBox.SelectedIndex].ToString();
            SessionOptions.m_Samples = Convert.ToInt32(strSamples);

            // wait cursor till update hidden sheet
            Cursor.Current = Cursors.WaitCursor;

            // do not update sids, that would cause recaculate all SiDs
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Manual;
            // Calculation mode is switched around the save the same way as in the EditValueChanged
            // handler.
            bool bSidsAreMissing_CalculationModeStayManual = SessionOptions.SaveSimulationOptions_ToWorkbook();
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Automatic;
         }
         catch
         {
         }

         // restore cursor
         Cursor.Current = Cursors.Default;
      } //private void comboRepositorySamples_SelectedIndexChanged(object sender, EventArgs e)

      // --------------------------------------------------------------------------------
      public void RunRangeSelectionWindow(string Caption="", string CurrentValue="", Form_SelectRange.infoevent EventHandlerFnc = null)
      {
         // With no handler given, the default one only unhooks and disposes the selector when it
         // closes.
         if (EventHandlerFnc == null)
         {
            EventHandlerFnc = new Form_SelectRange.infoevent(Form_SelectRange_InfoEvent);
         }

         string strTitle = Caption;
         // An empty caption is replaced by the localized default title.
         if(strTitle.Length == 0)
            strTitle = ModelRisk_StandAlone.Localization.SelectRange;

         // Each call creates a new selector and overwrites m_frmSelectRange, so only the latest
         // selector can be unhooked by the handlers below.
         m_frmSelectRange = new Form_SelectRange();
         // The selector watches the sheet's selection changes and clicks while it is open. The
         // closing handler must remove both subscriptions.
         spreadsheetControl1.SelectionChanged += m_frmSelectRange.SelectionChanged;
         spreadsheetControl1.Click += m_frmSelectRange.SheetClick;

         m_frmSelectRange.Owner = this;
         m_frmSelectRange.m_strCaption = strTitle;
         m_frmSelectRange.m_strCurrentValue = CurrentValue;
         m_frmSelectRange.dlgevent += EventHandlerFnc;
         
         // Show is modeless, so this method returns at once; the result arrives later through
         // dlgevent.
         m_frmSelectRange.Show();
      } //public void RunRangeSelectionWindow(string Caption, string CurrentValue, Form_SelectRange.infoevent EventHandlerFnc)

      void Form_SelectRange_InfoEvent(object sender, System.EventArgs e)
      {
         // A null event argument is the selector's close signal; non-null events are ignored here.
         if (e == null)                // closing event
         {
            spreadsheetControl1.SelectionChanged -= m_frmSelectRange.SelectionChanged;
            spreadsheetControl1.Click -= m_frmSelectRange.SheetClick;

            // Dispose runs after both event subscriptions are removed, so the sheet no longer
            // calls into the disposed form.
            m_frmSelectRange.Dispose();
            m_frmSelectRange = null;
         }
      }  //void Form_SelectRange_InfoEvent(object sender, System.EventArgs e)


      void Form_SelectRange_InfoEvent_EmbeddedReports(object sender, System.EventArgs e)
      {
         // Same closing signal as the default handler, but this one opens the next dialog as well.
         if (e == null)                // closing event
         {
            spreadsheetControl1.SelectionChanged -= m_frmSelectRange.SelectionChanged;
            spreadsheetControl1.Click -= m_frmSelectRange.SheetClick;

            // open next window
            m_frmAddReportRange = new Form_AddReportRange(m_frmSelectRange.GetRef(), m_strCurrReportRange_Name);

            m_frmSelectRange.Dispose();
            m_frmSelectRange = null;

            m_frmAddReportRange.Show();
         }
      }  //void Form_SelectRange_InfoEvent_EmbeddedReports(object sender, System.EventArgs e)

      public void Detach_RangeSelector()
      {
         // Only SelectionChanged is removed; the Click subscription stays in place until the
         // closing handler runs.
         spreadsheetControl1.SelectionChanged -= m_frmSelectRange.SelectionChanged;
      }  //public void Detach_RangeSelector()

      // --------------------------------------------------------------------------------
      private void RunSimulationProgress()
      {
         // The progress dialog is used only when the shared flag m_bShowProgressWindow is set.
         if (m_bShowProgressWindow)
         {
            // Initialize IPC for progress bar counters
            UseProgressWindow = MRLIBGUI_CPDlg_Init(SessionOptions.m_Simulations, SessionOptions.m_Samples, 0) == 1;

            // Run progress bar
            m_frmSimulationProgress = new Form_SimulationProgress(SessionOptions.m_Simulations, SessionOptions.m_Samples);
            // UseProgressWindow is true only when the native Init returns exactly 1. The managed
            // progress form is created and started whatever Init returned.
            m_frmSimulationProgress.Start();
         }
         else
         {
            UseProgressWindow = false;
         }
      }  //private void RunSimulationProgress()

      private static void UpdateProgressWindow()
      {
         // The loop runs on the calling thread and blocks it until another thread sets
         // SimulationIsFinishState.
         if (m_bShowProgressWindow)
         {
            // Pass progress counters to the progress bar
            while (!SimulationIsFinishState)
            {
               // Every 500 ms the current simulation and sample counters are copied from
               // SessionOptions.m_simulation into the native dialog.
               MRLIBGUI_CPDlg_SetSimulationsCounter(SessionOptions.m_simulation.CurrentSimulation);
               MRLIBGUI_CPDlg_SetSamplesCounter(SessionOptions.m_simulation.CurrentSample);
               Thread.Sleep(500);
            }
         }
      }  //private static void UpdateProgressWindow()

      private void CloseSimulationProgress()
      {
         // Setting the flag ends the polling loop in UpdateProgressWindow.
         SimulationIsFinishState = true;
         // The short sleep gives the polling loop a chance to see the flag before the dialog is
         // closed.
         Thread.Sleep(100);
         if (m_bShowProgressWindow)
         {
            // The native dialog is closed before the managed progress form is stopped.
            MRLIBGUI_CloseCPDlg();
            m_frmSimulationProgress.Stop();
         }
      }  //private void CloseSimulationProgress()

      // ------------------------------------------------------------------------
      // ESA progress bars. They use the same progress dialog as the simulation;
      // a background poller pushes the ESA counters into it every 150 ms.
      // ------------------------------------------------------------------------

      // Sizes the progress bar (simulations = extreme scenarios, samples per scenario) and switches
      // into progress-display mode.
      public void EsaSimProgressShow(int totalScenarios, int samplesPerScenario)
      {
         // Both counts are raised to at least 1, so 0 scenarios becomes 1. Each native call has
         // its own try, so one failure does not skip the next step.
         try { MRLIBGUI_CPDlg_Init(totalScenarios < 1 ? 1 : totalScenarios, samplesPerScenario < 1 ? 1 : samplesPerScenario, 0); }
         catch { }
         try { MRLIBGUI_CPDlg_SwitchToProgressView(); }
         catch { }
         try { MRLIBGUI_CPDlg_SetStatusText("Extreme Scenario Analysis - running simulations..."); }
         catch { }
         // simMode true makes the poller read the scenario and sample counters in ESASimProgress.
         StartEsaPoller(true);
      }  //public void EsaSimProgressShow(int totalScenarios, int samplesPerScenario)

      // Sizes the progress bar to the report-building stages.
      public void EsaReportProgressShow(int totalStages)
      {
         // The report uses only the first counter, with one sample per stage; a stage count below
         // 1 is raised to 1.
         try { MRLIBGUI_CPDlg_Init(totalStages < 1 ? 1 : totalStages, 1, 0); }
         catch { }
         try { MRLIBGUI_CPDlg_SwitchToProgressView(); }
         catch { }
         try { MRLIBGUI_CPDlg_SetStatusText("Creating Extreme Scenario report..."); }
         catch { }
         // simMode false makes the poller read the stage number and name in ESAReportProgress.
         StartEsaPoller(false);
      }  //public void EsaReportProgressShow(int totalStages)

      // Stops the poller and closes the dialog.
      public void EsaProgressClose()
      {
         // The poller is stopped before the dialog closes, so it cannot push counters into a
         // closed dialog. This also stops the Goal Seek poller, which uses the same fields.
         StopEsaPoller();
         try { MRLIBGUI_CloseCPDlg(); }
         catch { }
      }  //public void EsaProgressClose()

      // simMode=true polls the simulation statics, false the report-generation statics.
      private void StartEsaPoller(bool simMode)
      {
         // Any earlier poller, ESA or Goal Seek, is cancelled first, because they all share
         // m_esaProgressCts and m_esaProgressTask.
         StopEsaPoller();
         m_esaProgressCts = new CancellationTokenSource();
         CancellationToken token = m_esaProgressCts.Token;
         m_esaProgressTask = Task.Run(() =>
         {
            // lastStatus starts as null, so the first name read, even an empty one, always sets
            // the status text once.
            string lastStatus = null;
            while (!token.IsCancellationRequested)
            {
               try
               {
                  if (simMode)
                  {
                     MRLIBGUI_CPDlg_SetSimulationsCounter(ESASimProgress.Scenario);
                     MRLIBGUI_CPDlg_SetSamplesCounter(ESASimProgress.Sample);
                  }
                  else
                  {
                     MRLIBGUI_CPDlg_SetSimulationsCounter(ESAReportProgress.Number);
                     string name = ESAReportProgress.Name;
                     // Status text is sent only when the stage name changes, while the stage
                     // number is sent on every tick.
                     if (name != lastStatus)
                     {
                        // An empty or null name shows the generic text; otherwise the name follows
                        // the prefix.
                        MRLIBGUI_CPDlg_SetStatusText(string.IsNullOrEmpty(name) ? "Creating report..." : "Creating report: " + name);
                        lastStatus = name;
                     }
                  }
               }
               catch
               {
                  // Dialog already closed / engine not running - keep polling until cancelled.
               }
               // Waiting on the token's handle instead of sleeping lets a cancel end the wait at
               // once. If the handle has already been disposed, the wait throws and the task ends.
               try { token.WaitHandle.WaitOne(150); }
               catch { return; }
            }
         });
      }  //private void StartEsaPoller(bool simMode)

      private void StopEsaPoller()
      {
         // Each step has its own try, so a failure in Cancel or Wait does not stop the fields from
         // being cleared.
         try { m_esaProgressCts?.Cancel(); }
         catch { }
         // Waits at most 1 second for the task. If the task is still running, disposal goes ahead
         // and its next wait on the handle throws, which ends it.
         try { m_esaProgressTask?.Wait(1000); }
         catch { }
         try { m_esaProgressCts?.Dispose(); }
         catch { }
         // Clearing both fields makes a second call do nothing, because the null-conditional calls
         // are skipped.
         m_esaProgressCts = null;
         m_esaProgressTask = null;
      }  //private void StopEsaPoller()

      // --------------------------------------------------------------------------------
      // Goal Seek progress bar - same dialog as the ESA progress, polls the Goal Seek counters.
      public void GsSimProgressShow(int totalTrials, int samplesPerTrial)
      {
         // Both counts are raised to at least 1, as in the ESA version.
         try { MRLIBGUI_CPDlg_Init(totalTrials < 1 ? 1 : totalTrials, samplesPerTrial < 1 ? 1 : samplesPerTrial, 0); }
         catch { }
         try { MRLIBGUI_CPDlg_SwitchToProgressView(); }
         catch { }
         try { MRLIBGUI_CPDlg_SetStatusText("Goal Seek - running simulations..."); }
         catch { }
         // Start a GS-specific poller instead of the ESA poller
         StopEsaPoller();
         // The Goal Seek poller is stored in the ESA fields, so EsaProgressClose and StopEsaPoller
         // also stop it.
         m_esaProgressCts = new CancellationTokenSource();
         CancellationToken token = m_esaProgressCts.Token;
         m_esaProgressTask = Task.Run(() =>
         {
            while (!token.IsCancellationRequested)
            {
               try
               {
                  // Every 150 ms the trial and sample counters are copied from GSSimProgress;
                  // errors are ignored until the task is cancelled.
                  MRLIBGUI_CPDlg_SetSimulationsCounter(GSSimProgress.Trial);
                  MRLIBGUI_CPDlg_SetSamplesCounter(GSSimProgress.Sample);
               }
               catch { }
               try { token.WaitHandle.WaitOne(150); } catch { return; }
            }
         });
      }  //public void GsSimProgressShow(int totalTrials, int samplesPerTrial)

      private void FormMain_FormClosing(object sender, FormClosingEventArgs e)
      {
         // The save prompt appears only for a modified document; an unmodified one goes straight
         // to the mode-specific handling.
         if (spreadsheetControl1.Document.Modified)
         {
            // Set to localized
            LangUI_Handler.SwitchToLocale();
            DialogResult saveOption = XtraMessageBox.Show(ModelRisk_StandAlone.Localization.SaveDialogText, ModelRisk_StandAlone.Localization.SaveDialogCaption, MessageBoxButtons.YesNoCancel, MessageBoxIcon.Question);
            // Re-Set to English
            LangUI_Handler.SwitchToEnglish();

            if (saveOption == DialogResult.Yes)
            {
               // After Yes the document is saved and closing continues; No continues closing
               // without saving.
               spreadsheetControl1.SaveDocument();
            }
            if (saveOption == DialogResult.Cancel)
            {
               // Cancel stops the close and skips both the hide and the cleanup below.
               e.Cancel = true;
               return;
            }
         }

         if (Program.m_bForTam)
         {
            // With m_bForTam set, closing never destroys the form. It is reset to an empty
            // document and hidden for later reuse.
            e.Cancel = true;
            spreadsheetControl1.CreateNewDocument();

            // Clears Program.m_bSpinBlock when the form is hidden.
            Program.m_bSpinBlock = false;
            this.Hide();
         }
         else
         {
            // In normal mode the parent-handle link is removed and the session results are deleted
            // before the form closes. FormMain_FormClosed then closes the model and frees the
            // engine.
            DetachParentWndHandle_LIBCore();

            DeleteSessionResults();
         }
      }  //private void FormMain_FormClosing(object sender, FormClosingEventArgs e)

      public void CloseWindow()
      {
         // Results are deleted first, then the model is closed and the engine freed, which is the
         // same order the normal close path uses.
         DeleteSessionResults();
         Program.m_Session.CloseModel();

         Simulation.Free();
      }  //public void CloseWindow()

      public void ReturnLicense()
      {
         const string strMessageForAdmin =
            "Application must be run using Administrative privilegies to continue operation," +
            "\nalso you can run License Manager for deactivation." +
            "\nContinue operation?\n";

         // Message box asking to run as administrator
         MessageBoxButtons buttons = MessageBoxButtons.YesNo;
         // Anything other than Yes, including closing the box, ends the method without starting
         // anything.
         if (DialogResult.Yes != MessageBox.Show(strMessageForAdmin, "Warning", buttons))
            return;

         // Start MRLicenseManager with /dacmr and runas
         ProcessStartInfo startInfo = new ProcessStartInfo();
         // Verb is only honored with UseShellExecute, and the "runas" verb asks Windows to run the
         // program elevated.
         startInfo.UseShellExecute = true;   // need for setting up Verb
         startInfo.WorkingDirectory = Environment.CurrentDirectory;
         // The license manager is looked up in the application's own directory, not in the working
         // directory set above.
         string strPath = Path.GetDirectoryName(Application.ExecutablePath);
         string strExePath = Path.Combine(strPath, "MRLicenseManager.exe");
         startInfo.FileName = strExePath;
         startInfo.Arguments = "/dacmr";
         startInfo.Verb = "runas";

         try
         {
            // Start throws if, for example, the user declines the elevation prompt or the file is
            // missing; a fallback message is shown instead.
            Process.Start(startInfo);
         }
         catch
         {
            // Set to localized
            LangUI_Handler.SwitchToLocale();
            MessageBox.Show("Please, Run from MRLicenseManager to deactivate License.");
            // Re-Set to English
            LangUI_Handler.SwitchToEnglish();
         }
      }  //public void ReturnLicense()

      // --------------------------------------------------------------------------
      private void SaveOldChartOptions_InResultsViewer()
      {
      }

      #region CYVATRA_MainWindowProc
      // additional user procession
      protected override void WndProc(ref Message m)
      {
         // strRef is filled by Utils.GetShortWorkbookName in case 247.
         string strRef;

         // Cases that return skip base.WndProc below, while cases that break still pass the
         // message to the base form.
         switch (m.Msg)
         {
            case 74:    // WM_COPYDATA
               // lParam of WM_COPYDATA points to a COPYDATASTRUCT; dwData carries the command
               // number and lpData the payload.
               DevExpress.Utils.Drawing.Helpers.NativeMethods.COPYDATASTRUCT COPYDATASTRUCT = (DevExpress.Utils.Drawing.Helpers.NativeMethods.COPYDATASTRUCT)Marshal.PtrToStructure(m.LParam, typeof(DevExpress.Utils.Drawing.Helpers.NativeMethods.COPYDATASTRUCT));
               int nCommandID = COPYDATASTRUCT.dwData.ToInt32();
               switch (nCommandID)
               {
                  case 247:  // request from Excel for active selection
                     // The payload is a UTF-16 file path. The reply is the short workbook name,
                     // written to that file as UTF-16 bytes with no byte-order mark.
                     string strFile = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);
                     bool bSucceed = false;
                     try
                     {
                        if (!String.IsNullOrEmpty(strFile) && Utils.GetShortWorkbookName(out strRef) && !String.IsNullOrEmpty(strRef))
                        {
                           // The name from GetShortWorkbookName, not a cell selection, is what
                           // gets written.
                           File.WriteAllBytes(strFile, Encoding.Unicode.GetBytes(strRef));

                           bSucceed = true;
                        }
                     }
                     catch
                     {
                        bSucceed = false;
                     }

                     // Result 1 tells the sender the file was written and 0 that it was not. The
                     // sender reads this as the return value of its send call.
                     m.Result = (bSucceed ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 248:  // request from Excel how the model looks
                     string strFile2 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);
                     bool bSucceed2 = false;
                     try
                     {
                        // The payload is a target file path, and the whole current document is
                        // written there as xlsx.
                        if (!String.IsNullOrEmpty(strFile2) && spreadsheetControl1.Document != null)
                        {
                           using (MemoryStream mem = new MemoryStream())
                           {
                              // The document is saved to memory first and then written in one
                              // call, so the live document's own file path is not used.
                              spreadsheetControl1.Document.SaveDocument(mem, DocumentFormat.Xlsx);
                              File.WriteAllBytes(strFile2, mem.ToArray());
                           }
                           // Success is confirmed by checking that the file exists after the
                           // write.
                           bSucceed2 = File.Exists(strFile2);

                        }
                     }
                     catch
                     {
                        bSucceed2 = false;
                     }

                     m.Result = (bSucceed2 ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 249:  // Read reporting pages info
                     IntPtr lpData = COPYDATASTRUCT.lpData;
                     // Stores the received page text on m_report before ReadReportingPagesInfo
                     // parses it.
                     m_report.m_strPagesInfo = Marshal.PtrToStringUni(lpData);

                     m.Result = (m_report.ReadReportingPagesInfo() ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 250:  // Make report
                     IntPtr lpData2 = COPYDATASTRUCT.lpData;
                     // The payload is copied into a simres_report_options struct. Its layout must
                     // match the sender's memory exactly.
                     m_report.m_report_options = Marshal.PtrToStructure<simres_report_options>(lpData2);

                     m.Result = (m_report.PrepareDoc() ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 251:  // Make report header
                     IntPtr lpData3 = COPYDATASTRUCT.lpData;
                     // Header data arrives the same way, as a marshalled simres_report_header_info
                     // struct.
                     m_report.m_report_header_info = Marshal.PtrToStructure<simres_report_header_info>(lpData3);

                     m.Result = (m_report.MakeReportHeader() ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 252:  // Summary worksheet activate
                     // No result is set, so the sender receives the default zero.
                     m_report.SummaryWorksheetActivate();

                     return;

                  case 253:  // Save report to a new workbook
                     // Uses the options stored by command 250, so that command must arrive first.
                     // Without the new-workbook flag nothing is saved.
                     if (m_report.m_report_options.m_bOptions_WorkBookNew == 1)
                     {
                        if (m_report.SaveReportAs(m_report.m_report_options.m_strReportPath))
                        {
                           // DefaultDesktopOnly shows the message box on the active desktop, even
                           // when this window is hidden.
                           MessageBox.Show("Report saved successfully.", "Report Save", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                        else
                        {
                           MessageBox.Show("Failed to save report.", "Report Save", MessageBoxButtons.OK, MessageBoxIcon.Information, MessageBoxDefaultButton.Button1, MessageBoxOptions.DefaultDesktopOnly);
                        }
                     }
                     return;

                  case 254:  // Insert histogram charts
                     string strParams = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     // Each chart command passes its UTF-16 parameter text by ref to the matching
                     // m_report method and replies 1 or 0.
                     m.Result = (m_report.InsertChart_Histogram(ref strParams) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 255:  // Insert tornado charts
                     string strParams2 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_Tornado(ref strParams2) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 256:  // Insert spider charts
                     string strParams3 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_Spider(ref strParams3) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 257:  // Insert scatter charts
                     string strParams4 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_Scatter(ref strParams4) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 258:  // Insert Trend charts
                     string strParams5 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_Trend(ref strParams5) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 259:  // Insert statistics
                     string strParams6 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_Statistics(ref strParams6) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 260:  // Insert Data listing
                     string strParams7 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertChart_DataList(ref strParams7) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 261:  // Insert embedded reports
                     string strParams8 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     // Embedded reports use the same string-parameter pattern as the other chart
                     // commands.
                     m.Result = (m_report.InsertChart_EmbeddedReports(ref strParams8) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 262:  // Insert Correlation matrix
                     string strParams9 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     m.Result = (m_report.InsertCorrmatrix(ref strParams9) ? new IntPtr(1) : IntPtr.Zero);
                     return;

                  case 263:  // Insert Distribution fits
                     string strParams10 = Marshal.PtrToStringUni(COPYDATASTRUCT.lpData);

                     // Distribution fits use the same string-parameter pattern as the other chart
                     // commands.
                     m.Result = (m_report.InsertDistributionFitReport(ref strParams10) ? new IntPtr(1) : IntPtr.Zero);
                     return;


                  default:
                     // An unknown command number replies 0 and is not passed to the base form.
                     m.Result = IntPtr.Zero;
                     return;

               }

            // Push Reporting Options
            case 2025:
            {
               // Get CyvaTra Reporting orders
               bool bChartStateModified = WorkbookHiddenPageData.InitHiddenPage_ForCommonOptions(true);
               // The hidden-page options are written to custom XML only when initialising them
               // reported a change.
               if (bChartStateModified == true)
               {
                  bool bChartOptionsSaveSucceed = WorkbookHiddenPageData.SaveChartOptionsToCustomXML();
                  if (bChartOptionsSaveSucceed == true)
                  {
                     // Marks the document as modified so the close prompt offers to save these
                     // options.
                     spreadsheetControl1.Modified = true;   // no 'modified' if host writing to file without interacting with Excel
                  }
               }
            }
            break;

            // Handle of the simulation results window
            case 2026:
            {
               // The window handle of the simulation results window arrives in lParam and is kept
               // in hWndSimulationResults.
               hWndSimulationResults = m.LParam;
            }
            break;

            // Excel sending message with Excel next worksheet, continue from this
            case 2046:
            {
               // The next worksheet value from m_report becomes the reply, and base.WndProc is
               // skipped.
               m.Result = (IntPtr)m_report.GetNextWorksheet();
            }
            return;

            case 2047:
            {
               // wParam and lParam are passed on as two integers.
               m_report.StartNextSimulationChart((Int32)m.WParam, (Int32)m.LParam);
            }
            break;

            case 2048:
            {
               // wParam is narrowed to an Int32 and passed to m_report.
               m_report.ResetReportAll_ChartIndex(((Int32)m.WParam));
            }
            break;

            case 2049:
            {
               // wParam is narrowed to an Int32 and passed to m_report, as for the reset command
               // above.
               m_report.IncrementReportAll_ChartIndex(((Int32)m.WParam));
            }
            break;

            // Optimized update mode
            case 2050:
            {
               // These two messages bracket a batch of report changes: the first calls
               // BeginOptimizedUpdate and the second EndOptimizedUpdate.
               m_report.BeginOptimizedUpdate();
            }
            break;

            case 2051:
            {
               m_report.EndOptimizedUpdate();
            }
            break;

            default:
               // Every other message goes first to the native core, together with this form's
               // handle, and then to the base form.
               CYVATRA_MainWindowProc(Handle, m.Msg, m.WParam, m.LParam);
               break;

         }
         // If your overriden WndProc doesnt do anything useful with a message
         // be sure to call the inherited WndProc!
         base.WndProc(ref m);
      }   //protected override void WndProc(ref Message m)
      #endregion



      private void spreadsheetControl1_SelectionChanged(object sender, EventArgs e)
      {
         string strSel = "";
         int Rows, Cols;
         // Array resizing is off, so the literal selection text is passed on. If the selection
         // cannot be converted to text, the core is not notified.
         if (!Program.m_MainWnd.GetActiveSelection(out strSel, false, out Rows, out Cols))
            return;

         CYVATRA_OnSheetSelectionChanged(strSel);
      }    //private void spreadsheetControl1_SelectionChanged(object sender, EventArgs e)

   }  //public partial class FormMain : RibbonForm
}  //CyvaTra namespace
