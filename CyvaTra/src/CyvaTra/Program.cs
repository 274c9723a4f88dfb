using System;
using System.IO;
using System.Windows.Forms;
using ModelRisk_StandAlone;
using ModelRisk_StandAlone.GRPC;

namespace CyvaTra
{
    /// <summary>
    /// Entry point. The command line holds an optional /TAM switch (the program is driven by a host
    /// over gRPC) and a workbook path (.xls, .xlsx, .xlsm) or an options file written by
    /// SessionOptions.CreateOptionsFile ("[Path]...[Simulations]..." as SessionOptions.RunSimulation
    /// passes it).
    /// </summary>
    internal static class Program
    {
        public static FormMain m_MainWnd;                // main window
        public static Form m_GlobalForm;                 // form the gRPC service invokes on (UI thread)
        public static SessionOptions m_Session;          // session of the open workbook
        public static bool m_bForTam = false;            // driven by a host over gRPC
        public static string m_sOptionFile = "";         // options file given on the command line
        public static bool OptionsInAFile = false;       // the options come from m_sOptionFile
        public static bool m_bSpinBlock = false;         // the host holds the window open

        [STAThread]
        static void Main(string[] args)
        {
            // native libraries folder
            if (ConfigUtils.UseExternalPathToDll)
                CMRLibPath.SetDllPath(ConfigUtils.ApplicationFolderPath);
            else
                CMRLibPath.LoadPath();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            foreach (string arg in args)
            {
                if (string.Equals(arg, "/TAM", StringComparison.OrdinalIgnoreCase))
                {
                    m_bForTam = true;
                    continue;
                }
                string ext = Path.GetExtension(arg).ToLowerInvariant();
                if (ext == ".xls" || ext == ".xlsx" || ext == ".xlsm")
                {
                    SessionOptions.m_WorkbookPath = arg;
                }
                else
                {
                    m_sOptionFile = arg;
                    OptionsInAFile = true;
                }
            }

            // In host mode the options file is read when the window is shown (FormMain_VisibleChanged).
            if (OptionsInAFile && !m_bForTam)
                SessionOptions.ReadOptionsFile(m_sOptionFile);

            m_Session = new SessionOptions();

            GoalSeekBridge.RegisterDelegates();
            ImpactAnalysisBridge.RegisterDelegates();
            ExtremeScenarioBridge.RegisterDelegates();

            m_MainWnd = new FormMain();

            if (m_bForTam)
            {
                // The window stays hidden until the host calls WindowOpen; the calls come on
                // gRPC threads and are invoked on this form, whose handle is made here.
                m_GlobalForm = new Form();
                IntPtr hWnd = m_GlobalForm.Handle;
                SpreadsheetServiceHelper.GRPCServerStart();
                Application.Run();
            }
            else
            {
                m_GlobalForm = m_MainWnd;
                try
                {
                    Application.Run(m_MainWnd);
                }
                catch (ObjectDisposedException) when (m_MainWnd.IsDisposed)
                {
                    // Auto-run: Form1_Load ends the program (Application.Exit) while the window is
                    // being shown, and Mono goes on showing the disposed window.
                }
            }
        }
    }
}
