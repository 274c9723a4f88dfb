/*
 * Declares the P/Invoke entry points of the native library that the main window calls:
 * argumentless dialog launchers, XLOPER helpers that pass values across as raw pointers, the
 * simulation progress dialog, parent-window registration, and two user32 functions. Each method is
 * a static extern declaration with no managed body, so each call goes straight to native code. The
 * library is loaded on the first call into it. A missing DLL throws DllNotFoundException there,
 * and a missing export throws EntryPointNotFoundException at the call that names it.
 */
using System;
using System.Runtime.InteropServices;

namespace ModelRisk_StandAlone
{
    /// <summary>
    /// The native dialogs and window helpers of ModelRisk_StandAlone.dll that the main window calls
    /// (imported with "using static ModelRisk_StandAlone.LibForm" in FormMain.RibbonCommands.cs).
    /// </summary>
    public static class LibForm
    {
        /// <summary>
        /// Every import in this class points at this one constant, so the file name is resolved in
        /// one place. Windows finds the file by its usual DLL search order, not by a path.
        /// </summary>
        const string DllName = "ModelRisk_StandAlone.dll";

        #region Dialogs (each opens its native dialog on the current selection)
        /// <summary>
        /// Each dialog import takes no arguments and returns void, so nothing the user does in the
        /// dialog comes back through the call.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAllDistributions();
        /// <summary>
        /// StdCall matters only for a 32-bit process; on x64 Windows there is a single calling
        /// convention and the setting is ignored.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowSpliceDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowCombined();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowRiskEventDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowDeduct();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowOgive();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowMultivariateCorr();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowBivariateCorr();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowCorrelation();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAggregateDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowFFTDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowMultiFFTDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAggregateMCDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAggregateMultiMCDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowDePrilDlg();
        /// <summary>
        /// The name is used exactly as the DLL exports it. Renaming this method without adding an
        /// EntryPoint would make the call fail with EntryPointNotFoundException.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioAggrDiscreteDialog();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowSumProduct();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowStopSum();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowTimeSeriesGBM();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void DlgTSMultiGBM();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowTimeSMEDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowInterpolate();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowDistributionFitDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowMultivariateFitDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowBivariateFitDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowEmpiricalCopulaDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowTimeSeriesFit();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowMultivariateTimeSeriesFit();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowFuncsDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowFuncsDlgCumul();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowFuncsXDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowExpertDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowExtremeVals();
        /// <summary>
        /// Another export whose managed name must match the native symbol spelling.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioDataObjectDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowDADlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioODEDialog();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowPortfolioDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowRuinDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowDepletionDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowCorrmatrix();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowIntegrate();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowFind();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioPKPDLoad();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioPKPDCreate();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioPKPDConverter();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioModelTool();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioShowAddOutput();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioRemoveOutput();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowImpactAnalysis();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowStressAnalysis();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowTargetFinder();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRHighlightSettings();
        /// <summary>
        /// This is the last of the dialog launchers; the imports from here on take arguments or
        /// return values.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowLibraryDlg();
        #endregion

        #region Formula view, help search
        /// <summary>
        /// CharSet.Unicode passes strRef as a pointer to a UTF-16, null-terminated copy that stays
        /// valid only for the duration of the call.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void CYVATRA_LantarioFormulaView(string strRef);

        /// <summary>
        /// The returned IntPtr is opaque to the CLR, and the garbage collector never frees what it
        /// points to.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CPPXloperCreateString_LIBCore(string str);

        /// <summary>
        /// A double is blittable, so the value is passed directly with no marshalling copy.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CPPXloper_CreateDbl_LIBCore(double val);

        /// <summary>
        /// This takes a pointer of the kind returned by the two create functions above, judging by
        /// its parameter name, and returns a different raw pointer.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CPPXloper_GetXloperPtr(IntPtr pCPPXloper);

        /// <summary>
        /// This only releases the native object. The IntPtr the caller holds keeps its value, and
        /// using it afterwards points at freed memory.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void CPPXloperFree_LIBCore(IntPtr pCPPXloper);

        /// <summary>
        /// Both arguments and the result are raw pointers, so the caller has to build the inputs
        /// with the XLOPER helpers above.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr MRFindInHelp12(IntPtr pxSearch, IntPtr pxSeed);
        #endregion

        #region Simulation progress dialog
        /// <summary>Returns 1 when the progress dialog's counters are set up.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern int MRLIBGUI_CPDlg_Init(int nSimulations, int nSamples, int nFlags);

        /// <summary>
        /// The status text is marshalled as UTF-16. The native side gets a temporary copy, not the
        /// managed string.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRLIBGUI_CPDlg_SetStatusText(string strText);

        /// <summary>
        /// Takes no arguments; it only changes the view the progress dialog shows.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRLIBGUI_CPDlg_SwitchToProgressView();

        /// <summary>
        /// The counter values are plain ints passed by value. Whether they count from 0 or 1 is
        /// decided by the caller and the native dialog, not here.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRLIBGUI_CPDlg_SetSimulationsCounter(int nSimulation);

        /// <summary>
        /// This is called per sample, so it crosses into native code once for every update.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRLIBGUI_CPDlg_SetSamplesCounter(int nSample);

        /// <summary>
        /// This is separate from MRLIBGUI_CPDlg_Init, so the dialog stays up until this is called.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRLIBGUI_CloseCPDlg();
        #endregion

        #region Main window
        /// <summary>Messages the main window doesn't handle itself go to the library.</summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern IntPtr CYVATRA_MainWindowProc(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        /// <summary>
        /// Hands a window handle to the library, by value, as a raw HWND.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void SetParentWndHandle_LIBCore(IntPtr hWnd);

        /// <summary>
        /// Takes no handle, so the library has to clear whichever parent handle it last stored.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void DetachParentWndHandle_LIBCore();

        /// <summary>
        /// The default bool marshalling matches the 4-byte Win32 BOOL that IsWindow returns.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern bool IsWindow(IntPtr hWnd);

        /// <summary>
        /// No CharSet is set, so the default Ansi applies. With ExactSpelling off, the marshaller
        /// binds to SendMessageA. The call blocks until the target window's procedure has handled
        /// the message, and its LRESULT comes back as the IntPtr.
        /// </summary>
        [DllImport("user32.dll")]
        public static extern IntPtr SendMessage(IntPtr hWnd, int msg, int wParam, int lParam);
        #endregion
    }
}
