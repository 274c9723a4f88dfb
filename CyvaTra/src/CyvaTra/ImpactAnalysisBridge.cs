/*
 * Hosts ImpactAnalysis engines in managed code and lets the native ModelRisk_StandAlone.dll drive
 * them through callbacks. RegisterDelegates hands one managed function pointer per operation to
 * the DLL's setter exports. From then on the native side calls in with the integer handle that
 * Create issued. Handle-based callbacks resolve it through Get, and an unknown handle yields 0,
 * NaN or no action. Progress events from ImpactAnalysis and ImpactReportProgress are forwarded
 * back to two DLL exports, and each callback catches exceptions so that failures come back as
 * return values.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Runtime.InteropServices;
using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Экспорт ImpactAnalysis + отчёт в C++. Каждый инстанс на стороне C++ = свой «движок» (хэндл).
    /// P/Invoke через client-set delegate shim'ы.
    /// </summary>
    public static class ImpactAnalysisBridge
    {
        /// <summary>
        /// Stdcall is shared by the imports and the delegates below; the native declarations must
        /// use the same convention, or the stack is left unbalanced on 32-bit builds.
        /// </summary>
        private const CallingConvention CC = CallingConvention.StdCall;
        private const string DllName = "ModelRisk_StandAlone.dll";

        /// <summary>
        /// Each setter export receives one callback pointer that the native code keeps and invokes
        /// later; the delegate passed in must stay reachable for as long as the DLL may call it.
        /// </summary>
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_Create(IA_Create_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_Destroy(IA_Destroy_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_Clear(IA_Clear_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_SetDefaultOptions(IA_SetDefaultOptions_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_AddInput(IA_AddInput_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_AddInputVarySimple(IA_AddInputVarySimple_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_AddInputVaryTable(IA_AddInputVaryTable_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_RemoveInput(IA_RemoveInput_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_StartAnalysis(IA_StartAnalysis_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetOutputsCount(IA_GetOutputsCount_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetInputsCount(IA_GetInputsCount_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetOutputRef(IA_GetOutputRef_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetInputName(IA_GetInputName_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetBaseOutput(IA_GetBaseOutput_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetStepsCount(IA_GetStepsCount_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetResultX(IA_GetResultX_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetResultY(IA_GetResultY_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetAnalysisDuration(IA_GetAnalysisDuration_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_GetBestInputs(IA_GetBestInputs_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_FindInputsFromRange(IA_FindInputsFromRange_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_CreateTornadoReport(IA_CreateTornadoReport_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_SaveActiveWorkbookCopy(IA_SaveActiveWorkbookCopy_Del f);
        [DllImport(DllName, CallingConvention = CC)] private static extern void LantarioSetDelegate_IA_SetScreenUpdating(IA_SetScreenUpdating_Del f);

        /// <summary>
        /// Unicode CharSet marshals the caption as a null-terminated UTF-16 string, matching the
        /// wide-char buffers used elsewhere in this bridge.
        /// </summary>
        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CC)]
        private static extern void MRImpact_AnalysisProgress(int done, int total, string caption);

        [DllImport(DllName, CharSet = CharSet.Unicode, CallingConvention = CC)]
        private static extern void MRImpact_ReportProgress(int stageNumber, int totalStages, string stageName);

        /// <summary>
        /// In these signatures h is the handle returned by IA_Create; most int results are 1/0
        /// success flags, while counts, handles and string lengths are returned as plain numbers.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate int IA_Create_Del();
        [UnmanagedFunctionPointer(CC)] public delegate void IA_Destroy_Del(int h);
        [UnmanagedFunctionPointer(CC)] public delegate void IA_Clear_Del(int h);
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate void IA_SetDefaultOptions_Del(int h, double left, double right, int limitType, int varyType, int steps);
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_AddInput_Del(int h, string cellRef, string name, double bas);
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_AddInputVarySimple_Del(int h, string cellRef, string name, double bas, double left, double right, int limitType, int varyType, int steps);
        /// <summary>
        /// values points to count doubles owned by the native caller; AddInputVaryTable copies them
        /// into a managed array before returning, so the buffer need not outlive the call.
        /// </summary>
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_AddInputVaryTable_Del(int h, string cellRef, string name, double bas, IntPtr values, int count);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_RemoveInput_Del(int h, int idx);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_StartAnalysis_Del(int h);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetOutputsCount_Del(int h);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetInputsCount_Del(int h);
        /// <summary>
        /// buf is a caller-owned UTF-16 buffer whose size is given in characters, not bytes; the
        /// return value follows WriteStr's length convention.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetOutputRef_Del(int h, int idx, IntPtr buf, int bufLenChars);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetInputName_Del(int h, int idx, IntPtr buf, int bufLenChars);
        [UnmanagedFunctionPointer(CC)] public delegate double IA_GetBaseOutput_Del(int h, int outputIdx);
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetStepsCount_Del(int h, int inputIdx);
        [UnmanagedFunctionPointer(CC)] public delegate double IA_GetResultX_Del(int h, int inputIdx, int outputIdx, int step);
        [UnmanagedFunctionPointer(CC)] public delegate double IA_GetResultY_Del(int h, int inputIdx, int outputIdx, int step);
        [UnmanagedFunctionPointer(CC)] public delegate double IA_GetAnalysisDuration_Del(int h);
        /// <summary>
        /// outArr receives up to maxCount 32-bit input indices; the return value is how many were
        /// written.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate int IA_GetBestInputs_Del(int h, int outputIdx, IntPtr outArr, int maxCount);
        /// <summary>
        /// Both output buffers receive newline-separated lists, cell references in cellsBuf and
        /// names in namesBuf; skipNames is a 0/1 flag.
        /// </summary>
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_FindInputsFromRange_Del(int h, string range, IntPtr cellsBuf, int cellsLen, IntPtr namesBuf, int namesLen, int skipNames);
        /// <summary>
        /// Colors arrive as Win32 COLORREF integers and are converted with ColorFromWin32.
        /// </summary>
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_CreateTornadoReport_Del(int h, string reportSheetName, int bars, int titleColor, int chartBkColor, int barsColor, int leftBarsColor);
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)] public delegate int IA_SaveActiveWorkbookCopy_Del(string xlsxPath);
        [UnmanagedFunctionPointer(CC)] public delegate void IA_SetScreenUpdating_Del(int enable);

        /// <summary>
        /// s_lock guards both s_map and s_nextHandle; all reads and writes of them go through it.
        /// </summary>
        private static readonly object s_lock = new object();
        private static readonly Dictionary<int, ImpactAnalysis> s_map = new Dictionary<int, ImpactAnalysis>();
        /// <summary>
        /// Starts at 0 and is pre-incremented, so the first handle is 1 and a 0 returned from
        /// Create can only mean failure.
        /// </summary>
        private static int s_nextHandle = 0;

        /// <summary>
        /// Returns null for handles never issued or already destroyed. The lock covers only the
        /// lookup; the instance is used after the lock is released, so calls on one handle from
        /// several threads are not serialized here.
        /// </summary>
        private static ImpactAnalysis Get(int h) { lock (s_lock) { ImpactAnalysis x; return s_map.TryGetValue(h, out x) ? x : null; } }

        /// <summary>
        /// Must run before native code invokes any IA_ callback, because until then the DLL has no
        /// pointers to call.
        /// </summary>
        public static void RegisterDelegates()
        {
            LantarioSetDelegate_IA_Create(d_Create);
            LantarioSetDelegate_IA_Destroy(d_Destroy);
            LantarioSetDelegate_IA_Clear(d_Clear);
            LantarioSetDelegate_IA_SetDefaultOptions(d_SetDefaultOptions);
            LantarioSetDelegate_IA_AddInput(d_AddInput);
            LantarioSetDelegate_IA_AddInputVarySimple(d_AddInputVarySimple);
            LantarioSetDelegate_IA_AddInputVaryTable(d_AddInputVaryTable);
            LantarioSetDelegate_IA_RemoveInput(d_RemoveInput);
            LantarioSetDelegate_IA_StartAnalysis(d_StartAnalysis);
            LantarioSetDelegate_IA_GetOutputsCount(d_GetOutputsCount);
            LantarioSetDelegate_IA_GetInputsCount(d_GetInputsCount);
            LantarioSetDelegate_IA_GetOutputRef(d_GetOutputRef);
            LantarioSetDelegate_IA_GetInputName(d_GetInputName);
            LantarioSetDelegate_IA_GetBaseOutput(d_GetBaseOutput);
            LantarioSetDelegate_IA_GetStepsCount(d_GetStepsCount);
            LantarioSetDelegate_IA_GetResultX(d_GetResultX);
            LantarioSetDelegate_IA_GetResultY(d_GetResultY);
            LantarioSetDelegate_IA_GetAnalysisDuration(d_GetAnalysisDuration);
            LantarioSetDelegate_IA_GetBestInputs(d_GetBestInputs);
            LantarioSetDelegate_IA_FindInputsFromRange(d_FindInputsFromRange);
            LantarioSetDelegate_IA_CreateTornadoReport(d_CreateTornadoReport);
            LantarioSetDelegate_IA_SaveActiveWorkbookCopy(d_SaveWorkbookCopy);
            LantarioSetDelegate_IA_SetScreenUpdating(d_SetScreenUpdating);
            // Removing before adding keeps exactly one subscription, so calling RegisterDelegates
            // again does not forward each progress event twice.
            ImpactAnalysis.OnAnalysisProgress -= d_AnalysisProgress;
            ImpactAnalysis.OnAnalysisProgress += d_AnalysisProgress;
            ImpactReportProgress.OnProgress -= d_ReportProgress;
            ImpactReportProgress.OnProgress += d_ReportProgress;
        }

        /// <summary>
        /// Delegates are kept in static readonly fields so the garbage collector cannot reclaim
        /// them while native code still holds their function pointers. A delegate made from a
        /// method group at the call site would become collectable right after the setter returns.
        /// </summary>
        private static readonly IA_CreateTornadoReport_Del d_CreateTornadoReport = CreateTornadoReport;
        private static readonly IA_SaveActiveWorkbookCopy_Del d_SaveWorkbookCopy = SaveActiveWorkbookCopy;
        private static readonly IA_SetScreenUpdating_Del d_SetScreenUpdating = SetScreenUpdating;

        /// <summary>
        /// COLORREF stores red in the low byte, then green, then blue (0x00BBGGRR). Example:
        /// 0x0000FF gives R=255, G=0, B=0, which is red, and 0xFF0000 gives blue. The top byte is
        /// ignored and the result is fully opaque.
        /// </summary>
        private static Color ColorFromWin32(int colorref)
        {
            int R = (colorref & 0xFF);
            int G = (colorref >> 8) & 0xFF;
            int B = (colorref >> 16) & 0xFF;
            return Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// Returns 1 only when ImpactReportBuilder reports success; it returns 0 for an unknown
        /// handle and for any exception thrown while building the report.
        /// </summary>
        private static int CreateTornadoReport(int h, string reportSheetName, int bars, int titleColor, int chartBkColor, int barsColor, int leftBarsColor)
        {
            try
            {
                var x = Get(h);
                if (x == null) return 0;
                return ImpactReportBuilder.CreateTornadoReport(x, reportSheetName, bars, ColorFromWin32(titleColor), ColorFromWin32(chartBkColor), ColorFromWin32(barsColor), ColorFromWin32(leftBarsColor)) ? 1 : 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Writes the workbook currently held in SessionOptions.m_Workbook as an .xlsx file.
        /// FileMode.Create replaces an existing file at the path. Returns 0 when there is no
        /// workbook, the path is null or empty, or opening or saving throws.
        /// </summary>
        private static int SaveActiveWorkbookCopy(string xlsxPath)
        {
            try
            {
                var wb = SessionOptions.m_Workbook;
                if (wb == null || string.IsNullOrEmpty(xlsxPath)) return 0;
                using (var fs = new FileStream(xlsxPath, FileMode.Create, FileAccess.Write))
                    wb.SaveDocument(fs, DevExpress.Spreadsheet.DocumentFormat.Xlsx);
                return 1;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Any nonzero value turns spreadsheet redraw on and zero turns it off; the call does
        /// nothing while Program.m_MainWnd is null.
        /// </summary>
        private static void SetScreenUpdating(int enable)
        {
            try { Program.m_MainWnd?.SetSpreadsheetRedraw(enable != 0); } catch { }
        }

        /// <summary>
        /// These handlers are also held in fields, so the same delegate instance is removed and
        /// added in RegisterDelegates.
        /// </summary>
        private static readonly ImpactAnalysis.AnalysisProgressHandler d_AnalysisProgress = OnAnalysisProgress;
        private static readonly ImpactReportProgress.Handler d_ReportProgress = OnReportProgress;

        /// <summary>
        /// A null caption is sent as an empty string, so the native side always receives a valid
        /// pointer.
        /// </summary>
        private static void OnAnalysisProgress(int done, int total, string caption)
        {
            try { MRImpact_AnalysisProgress(done, total, caption ?? ""); } catch { }
        }

        /// <summary>
        /// The report event supplies only the stage number and name; the total is read from
        /// ImpactReportProgress.Total at the moment each event fires.
        /// </summary>
        private static void OnReportProgress(int stageNumber, string stageName)
        {
            try { MRImpact_ReportProgress(stageNumber, ImpactReportProgress.Total, stageName ?? ""); } catch { }
        }

        // ---------------- Lifecycle ----------------
        private static readonly IA_Create_Del d_Create = Create;
        private static readonly IA_Destroy_Del d_Destroy = Destroy;
        private static readonly IA_Clear_Del d_Clear = ClearEngine;
        private static readonly IA_SetDefaultOptions_Del d_SetDefaultOptions = SetDefaultOptions;
        private static readonly IA_AddInput_Del d_AddInput = AddInput;
        private static readonly IA_AddInputVarySimple_Del d_AddInputVarySimple = AddInputVarySimple;
        private static readonly IA_AddInputVaryTable_Del d_AddInputVaryTable = AddInputVaryTable;
        private static readonly IA_RemoveInput_Del d_RemoveInput = RemoveInput;
        private static readonly IA_StartAnalysis_Del d_StartAnalysis = StartAnalysis;
        private static readonly IA_GetOutputsCount_Del d_GetOutputsCount = GetOutputsCount;
        private static readonly IA_GetInputsCount_Del d_GetInputsCount = GetInputsCount;
        private static readonly IA_GetOutputRef_Del d_GetOutputRef = GetOutputRef;
        private static readonly IA_GetInputName_Del d_GetInputName = GetInputName;
        private static readonly IA_GetBaseOutput_Del d_GetBaseOutput = GetBaseOutput;
        private static readonly IA_GetStepsCount_Del d_GetStepsCount = GetStepsCount;
        private static readonly IA_GetResultX_Del d_GetResultX = GetResultX;
        private static readonly IA_GetResultY_Del d_GetResultY = GetResultY;
        private static readonly IA_GetAnalysisDuration_Del d_GetAnalysisDuration = GetAnalysisDuration;
        private static readonly IA_GetBestInputs_Del d_GetBestInputs = GetBestInputs;
        private static readonly IA_FindInputsFromRange_Del d_FindInputsFromRange = FindInputsFromRange;

        /// <summary>
        /// Issues a new handle under the lock and stores a fresh engine under it; handles are not
        /// reused after Destroy, because the counter only grows.
        /// </summary>
        private static int Create()
        {
            try
            {
                lock (s_lock)
                {
                    int h = ++s_nextHandle;
                    s_map[h] = new ImpactAnalysis();
                    return h;
                }
            }
            catch { return 0; }
        }
        /// <summary>
        /// Destroy only drops the map entry. Later calls with the same handle find nothing and take
        /// the unknown-handle path; destroying an unknown handle is a no-op.
        /// </summary>
        private static void Destroy(int h) { try { lock (s_lock) s_map.Remove(h); } catch { } }
        private static void ClearEngine(int h) { try { var x = Get(h); if (x != null) x.Clear(); } catch { } }
        /// <summary>
        /// limitType and varyType are cast straight to IAVaryLimitsType and IAVaryType, so the
        /// native side must pass those enums' numeric values.
        /// </summary>
        private static void SetDefaultOptions(int h, double left, double right, int limitType, int varyType, int steps)
        {
            try { var x = Get(h); if (x != null) x.SetDefaultOptions(left, right, (IAVaryLimitsType)limitType, (IAVaryType)varyType, steps); } catch { }
        }
        /// <summary>
        /// Returns 1 only if the handle exists and ImpactAnalysis.AddInput accepts the input;
        /// validating cellRef and name is left to the engine.
        /// </summary>
        private static int AddInput(int h, string cellRef, string name, double bas)
        {
            try { var x = Get(h); return x != null && x.AddInput(cellRef, name, bas) ? 1 : 0; } catch { return 0; }
        }
        private static int AddInputVarySimple(int h, string cellRef, string name, double bas, double left, double right, int limitType, int varyType, int steps)
        {
            try { var x = Get(h); return x != null && x.AddInputVarySimple(cellRef, name, bas, left, right, (IAVaryLimitsType)limitType, (IAVaryType)varyType, steps) ? 1 : 0; } catch { return 0; }
        }
        /// <summary>
        /// A negative count is rejected. A count of 0 passes an empty table. A null values pointer
        /// with a positive count passes an array of zeros; for example, count 3 gives {0, 0, 0}.
        /// </summary>
        private static int AddInputVaryTable(int h, string cellRef, string name, double bas, IntPtr values, int count)
        {
            try
            {
                var x = Get(h);
                if (x == null || count < 0) return 0;
                double[] arr = new double[count];
                if (count > 0 && values != IntPtr.Zero) Marshal.Copy(values, arr, 0, count);
                return x.AddInputVaryTable(cellRef, name, bas, arr) ? 1 : 0;
            }
            catch { return 0; }
        }
        private static int RemoveInput(int h, int idx) { try { var x = Get(h); return x != null && x.RemoveInput(idx) ? 1 : 0; } catch { return 0; } }
        /// <summary>
        /// Returns the numeric AnalysisStartError taken from LastStartError after the run. An
        /// unknown handle or a thrown exception is reported as SpreadsheetNotFound, so the caller
        /// cannot tell those apart from a genuinely missing sheet; exceptions are also logged.
        /// </summary>
        private static int StartAnalysis(int h)
        {
            try
            {
                var x = Get(h);
                if (x == null) return (int)AnalysisStartError.SpreadsheetNotFound;
                x.StartAnalysis();
                return (int)x.LastStartError;
            }
            catch (Exception ex)
            {
                ImpactAnalysis.LogErr("Bridge.StartAnalysis", ex);
                return (int)AnalysisStartError.SpreadsheetNotFound;
            }
        }
        /// <summary>
        /// Both counts are 0 for an unknown handle, the same value as an engine with no outputs or
        /// inputs.
        /// </summary>
        private static int GetOutputsCount(int h) { try { var x = Get(h); return x != null ? x.Outputs.Count : 0; } catch { return 0; } }
        private static int GetInputsCount(int h) { try { var x = Get(h); return x != null ? x.Inputs.Count : 0; } catch { return 0; } }

        /// <summary>
        /// An out-of-range index returns 0, which matches the length of an empty string, so the
        /// caller cannot tell a bad index from an empty reference.
        /// </summary>
        private static int GetOutputRef(int h, int idx, IntPtr buf, int bufLenChars)
        {
            try { var x = Get(h); if (x == null || idx < 0 || idx >= x.Outputs.Count) return 0; return WriteStr(x.Outputs[idx], buf, bufLenChars); }
            catch { return 0; }
        }
        private static int GetInputName(int h, int idx, IntPtr buf, int bufLenChars)
        {
            try { var x = Get(h); if (x == null || idx < 0 || idx >= x.Inputs.Count) return 0; return WriteStr(x.Inputs[idx].Name ?? "", buf, bufLenChars); }
            catch { return 0; }
        }
        /// <summary>
        /// NaN serves as the "no value" marker: it is returned for an unknown handle, before an
        /// analysis has filled BaseOutputs, and for an out-of-range index.
        /// </summary>
        private static double GetBaseOutput(int h, int outputIdx)
        {
            try { var x = Get(h); if (x == null || x.BaseOutputs == null || outputIdx < 0 || outputIdx >= x.BaseOutputs.Length) return double.NaN; return x.BaseOutputs[outputIdx]; }
            catch { return double.NaN; }
        }

        /// <summary>
        /// After an analysis, the step count comes from the X array of the result for this input
        /// and output 0. Before an analysis, or when that result is missing, it falls back to the
        /// input's configured Vary steps. Example: with a 7-point result, 7 is returned even if the
        /// options now say 5.
        /// </summary>
        private static int GetStepsCount(int h, int inputIdx)
        {
            try
            {
                var x = Get(h);
                if (x == null) return 0;
                if (x.Results != null && inputIdx >= 0 && inputIdx < x.Results.GetLength(0))
                {
                    var ir = x.Results[inputIdx, 0];
                    if (ir != null && ir.X != null) return ir.X.Length;
                }
                if (inputIdx >= 0 && inputIdx < x.Inputs.Count) return x.Inputs[inputIdx].Vary.GetSteps();
                return 0;
            }
            catch { return 0; }
        }
        /// <summary>
        /// X and Y use the same bounds rules; any invalid handle, index or step gives NaN rather
        /// than an error code.
        /// </summary>
        private static double GetResultX(int h, int inputIdx, int outputIdx, int step)
        {
            try { var R = GetResult(h, inputIdx, outputIdx); return (R != null && R.X != null && step >= 0 && step < R.X.Length) ? R.X[step] : double.NaN; }
            catch { return double.NaN; }
        }
        private static double GetResultY(int h, int inputIdx, int outputIdx, int step)
        {
            try { var R = GetResult(h, inputIdx, outputIdx); return (R != null && R.Y != null && step >= 0 && step < R.Y.Length) ? R.Y[step] : double.NaN; }
            catch { return double.NaN; }
        }
        /// <summary>
        /// Results is indexed [input, output], and both dimensions are bounds-checked. This helper
        /// has no try block and relies on its callers to catch exceptions.
        /// </summary>
        private static IAInputResults GetResult(int h, int inputIdx, int outputIdx)
        {
            var x = Get(h); if (x == null || x.Results == null) return null;
            if (inputIdx < 0 || inputIdx >= x.Results.GetLength(0)) return null;
            if (outputIdx < 0 || outputIdx >= x.Results.GetLength(1)) return null;
            return x.Results[inputIdx, outputIdx];
        }
        /// <summary>
        /// Returns 0.0 seconds for an unknown handle, which looks the same as an analysis that has
        /// not run.
        /// </summary>
        private static double GetAnalysisDuration(int h) { try { var x = Get(h); return x != null ? x.AnalysisDurationSec : 0.0; } catch { return 0.0; } }

        /// <summary>
        /// Copies at most maxCount indices and returns the number copied, not the full list length.
        /// Example: with 5 best inputs and maxCount 3, the first 3 are written and 3 is returned.
        /// With a null outArr nothing is written but that count is still returned.
        /// </summary>
        private static int GetBestInputs(int h, int outputIdx, IntPtr outArr, int maxCount)
        {
            try
            {
                var x = Get(h); if (x == null) return 0;
                List<int> list;
                if (!x.GetBestInputs(outputIdx, out list) || list == null) return 0;
                int n = Math.Min(list.Count, maxCount);
                if (n > 0 && outArr != IntPtr.Zero)
                    Marshal.Copy(list.ToArray(), 0, outArr, n);
                return n;
            }
            catch { return 0; }
        }
        /// <summary>
        /// The lists are joined with "\n" and truncated to each buffer's capacity. The lengths
        /// WriteStr reports are discarded, so the return value is only the number of cell
        /// references found, whether or not both lists fit.
        /// </summary>
        private static int FindInputsFromRange(int h, string range, IntPtr cellsBuf, int cellsLen, IntPtr namesBuf, int namesLen, int skipNames)
        {
            try
            {
                var x = Get(h); if (x == null) return 0;
                List<string> cellRefs, names;
                if (!x.FindInputsFromRange(range, out cellRefs, out names, skipNames != 0)) return 0;
                WriteStr(string.Join("\n", cellRefs), cellsBuf, cellsLen);
                WriteStr(string.Join("\n", names), namesBuf, namesLen);
                return cellRefs.Count;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Writes at most capacityChars-1 UTF-16 code units plus a terminating zero, and always
        /// returns the full length of s. Example: "A1:B2" into capacity 4 writes "A1:" and the
        /// terminator, then returns 5, which tells the caller it needs 6 chars. A null buffer or
        /// non-positive capacity writes nothing and just returns the length.
        /// </summary>
        private static int WriteStr(string s, IntPtr buf, int capacityChars)
        {
            if (s == null) s = "";
            if (buf == IntPtr.Zero || capacityChars <= 0) return s.Length;
            int n = Math.Min(s.Length, capacityChars - 1);
            for (int i = 0; i < n; i++)
                Marshal.WriteInt16(buf, i * 2, (short)s[i]);
            // The terminator goes at index n, and n is at most capacityChars-1, so it stays inside
            // the buffer even when the string is truncated.
            Marshal.WriteInt16(buf, n * 2, 0);
            return s.Length;
        }
    }
}
