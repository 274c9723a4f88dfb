/*
 * A DevExpress ribbon window hosting a spreadsheet control. The constructor sets up dialogs and
 * report state and reads a caption from the native library. It replaces the control's command
 * factory with a CustomService wrapper and initializes session options and culture. It then builds
 * the ribbon under the user's locale and either loads the workbook named in SessionOptions or
 * prepares an empty document. Under auto-run without a visible window, the form is shrunk and
 * hidden before its components are created.
 */
using Microsoft.Extensions.Logging;
using Microsoft.Office.Interop.Excel;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.ComponentModel;
using System.Windows.Forms;
using DevExpress.Office.Services.Implementation;
using DevExpress.Spreadsheet;
using DevExpress.XtraBars;
using DevExpress.XtraBars.Ribbon;
using DevExpress.XtraSpreadsheet;
using System.Linq;


namespace CyvaTra
{
    public partial class FormMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        /// <summary>
        /// Wraps the control's current command factory in CustomService so the original stays
        /// reachable through the wrapper, installs the wrapper, then gives it the control; it reads
        /// spreadsheetControl1, so the constructor calls it after InitializeComponent.
        /// </summary>
        private void SubstituteService()
        {
            DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService service =
                (DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService)
                spreadsheetControl1.GetService(typeof(DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService));

            // Create a custom service (the service that will replace the original one) //
            CustomService ourService = new CustomService(service);

            // Replace the original service with a custom one //
            spreadsheetControl1.ReplaceService<DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService>(ourService);

            // Pass the Spreadsheet control instance to the replacing service //
            ourService.Control = spreadsheetControl1;
        }

        /// <summary>
        /// Each FormMain constructor replaces both static instances with new ones.
        /// </summary>
        public static ExpressionEvaluatorForGUI m_EvaluatorOptions;     // Evaluator options - static so it's available throughout the session (e.g. embedded reports and simulation printing)
        public static WorkbookPathReaderGUI m_WorkbookPathReader;        // cell path that is currently being processed

        /// <summary>
        /// Both option file paths start as empty strings in the constructor.
        /// </summary>
        public string m_ChartOptionsFile; // used when opening from file the chart options
        public string m_EmbeddedReportsOptionsFile;

        
        private MRReport m_report;
        private IntPtr hWndSimulationResults;
        private System.Windows.Forms.OpenFileDialog openFileDialog;
        /// <summary>
        /// Starts at zero in the constructor.
        /// </summary>
        private int _dynIconSeq; // used when creating left icons in taskbar
        Dictionary<string, string> m_WBs_to_Results;    // temp variable used for DLLCallbacks extra reports
        public string m_strCurrReportRange_Ref;    // temp variable used for DLLCallbacks extra reports
        public string m_strCurrReportRange_Name;    // temp variable used for DLLCallbacks extra reports
        private SpreadsheetControl spreadsheetControl1;
        private NotifyIcon notifyIcon;
        private FolderBrowserDialog dlgSelFolder;
        private bool UseProgressWindow;
        private string m_VFCaption;

        /// <summary>
        /// Returns a pointer to a UTF-16 string, read once in the constructor with
        /// Marshal.PtrToStringUni.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, EntryPoint = "CYVATRA_GetFormulaViewCaption", CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_GetFormulaViewCaption();

        public FormMain()
        {
            m_ChartOptionsFile = "";
            m_EmbeddedReportsOptionsFile = "";
            m_report = new MRReport();
            hWndSimulationResults = IntPtr.Zero;
            openFileDialog = new OpenFileDialog()
            {
                FileName = "",
                Filter = ModelRisk_StandAlone.Localization.FormMain_ExcelFiles + " |*.xls;*.xlsx;*.xlsm;",
                Title = ModelRisk_StandAlone.Localization.FormMain_OpenExcelFileWithSimulationModel
            };
            _dynIconSeq = 0;
            m_WBs_to_Results = new Dictionary<string, string>();
            m_strCurrReportRange_Ref = "";
            m_strCurrReportRange_Name = "";
            dlgSelFolder = new FolderBrowserDialog();
            UseProgressWindow = false;

            // PtrToStringUni copies the native characters into a managed string stored in
            // m_VFCaption.
            m_VFCaption = Marshal.PtrToStringUni(CYVATRA_GetFormulaViewCaption());

            components = default;
            m_EvaluatorOptions = new ExpressionEvaluatorForGUI();
            m_WorkbookPathReader = new WorkbookPathReaderGUI();
            // Runs before InitializeComponent, so the zero size and hidden state are set before
            // the designer code executes.
            Hide_For_AutoRunMode();
            InitializeComponent();
            SubstituteService();

            notifyIcon.Visible = false;

            if (Program.m_bForTam)
            {
                
            }

            Utils.EnableSparklinesByDefault(true);
            SessionOptions.Init(spreadsheetControl1.Document);
            SessionOptions.InitDescriptions_ForPasteFnWindow(spreadsheetControl1.Document);
            // The session culture is fixed to en-US regardless of the UI language chosen for the
            // ribbon below.
            SessionOptions.InitCulture("en-US");

            // The title and ribbon captions are read while the user's locale is active, then the
            // UI language is switched back to English for the rest of the session.
            LangUI_Handler.SwitchToLocale();
            this.Text = ModelRisk_StandAlone.Localization.FormMain_ModelRisk;
            CreateRibbon();
            LangUI_Handler.SwitchToEnglish();
            
            // A non-empty workbook path is loaded; otherwise session options are initialized again
            // on the current document before the session prepares it.
            if (SessionOptions.m_WorkbookPath.Length > 0)
                LoadFile(SessionOptions.m_WorkbookPath);
            else
            {
                SessionOptions.Init(spreadsheetControl1.Document);
                Program.m_Session.InitDocument();
            }

            // In this mode the title set above is replaced by the localized spreadsheet caption,
            // using the same locale switch pattern.
            if (Program.m_bForTam)
            {
                LangUI_Handler.SwitchToLocale();
                this.Text = ModelRisk_StandAlone.Localization.Spreadsheet;
                LangUI_Handler.SwitchToEnglish();
            }

            // Clears the modified flag so the load or initialization above is not treated as an
            // unsaved user edit.
            spreadsheetControl1.Modified = false;

        }

        /// <summary>
        /// Hides the form only when auto-run is on and showing the window is off; any other
        /// combination leaves size and visibility untouched.
        /// </summary>
        void Hide_For_AutoRunMode()
        {
            if (SessionOptions.m_bAutoRun)
            {
                if (SessionOptions.m_bShowWindow == false)
                {
                    this.Size = new Size(0, 0);
                    this.Visible = false;
                }
            }
        }
   }
}
