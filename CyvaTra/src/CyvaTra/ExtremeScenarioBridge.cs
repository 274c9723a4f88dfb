/*
 * Exposes ExtremeScenario objects to the native engine through integer handles, so the engine
 * never holds a managed reference. RegisterDelegates hands the engine a function pointer for each
 * callback and hooks the progress event; it must run before the engine can call anything here.
 * After that the engine calls Create to get a handle, passes that handle to the other callbacks,
 * and calls Destroy to drop it. Handles map to instances in s_map under s_lock, and lookups go
 * through Get and Dists. String results are copied into engine-owned buffers by WriteStr, and
 * every callback catches exceptions and falls back to 0, an empty string or no effect.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using SpreadsheetClr;

using BraveRo;
namespace CyvaTra
{
    public static class ExtremeScenarioBridge
    {
        /// <summary>
        /// Guards both s_map and s_nextHandle, so allocating a handle and inserting its instance
        /// happen as one step relative to lookups and removals.
        /// </summary>
        private static readonly object s_lock = new();
        /// <summary>
        /// Maps handle to instance. An entry lives until Destroy removes it; no other code here
        /// removes entries.
        /// </summary>
        private static readonly Dictionary<int, ExtremeScenario> s_map = new();
        /// <summary>
        /// Pre-incremented in Create, so the first handle is 1 and 0 is never issued while the
        /// counter stays positive; this is what lets 0 mean failure from Create.
        /// </summary>
        private static int s_nextHandle = 0;
        /// <summary>
        /// Returns null for an unknown or destroyed handle, and callers treat null as "no such
        /// analysis". Only the dictionary lookup runs under s_lock; whatever the caller then does
        /// with the instance runs outside it.
        /// </summary>
        private static ExtremeScenario Get(int handle)
        {
            lock (s_lock) { return s_map.TryGetValue(handle, out var esa) ? esa : null; }
        }
        /// <summary>
        /// An unknown handle yields a fresh empty list, so the index checks in the callers fail and
        /// they return their default without a separate null test. The list is fetched again on
        /// every call rather than cached.
        /// </summary>
        private static List<ESADistributionFormula> Dists(int handle)
        {
            var esa = Get(handle);
            return esa != null ? esa.GetAllDistributions() : new List<ESADistributionFormula>();
        }

        // ---- Stage-progress forwarding (app -> DLL) ----
        // ESAReportProgress.OnProgress is forwarded to the engine's MRStress_ReportProgress export.
        // Declared with explicit CharSet.Unicode so the string crosses the boundary as wide chars,
        // and CallingConvention.StdCall to match the engine's calling convention.
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode,
                   CallingConvention = CallingConvention.StdCall)]
        private static extern void MRStress_ReportProgress(int stageNumber, int totalStages, string stageName);

        /// <summary>
        /// A null stage name is sent as an empty string, so the engine always receives a valid wide
        /// string.
        /// </summary>
        private static void OnEsaReportProgress(int stageNumber, int totalStages, string stageName)
        {
            try { MRStress_ReportProgress(stageNumber, totalStages, stageName ?? ""); }
            catch { /* never let managed exceptions cross back into the engine */ }
        }

        // Anchor the delegates so the GC can't collect them
        private static readonly ESA_Create_Del d_Create = Create;
        /// <summary>
        /// Static readonly fields stay reachable for as long as the class is loaded, which matches
        /// the lifetime of the pointers handed to the engine in RegisterDelegates.
        /// </summary>
        private static readonly ESA_Destroy_Del d_Destroy = Destroy;
        private static readonly ESA_Clear_Del d_Clear = ClearEngine;
        private static readonly ESA_FindInputsFromRange_Del d_Find = FindInputsFromRange;
        private static readonly ESA_SetOutputRef_Del d_SetOutput = SetOutputRef;
        private static readonly ESA_GetOutputRef_Del d_GetOutput = GetOutputRef;
        private static readonly ESA_GetDistributionCount_Del d_Count = GetDistributionCount;
        private static readonly ESA_GetDistributionName_Del d_Name = GetDistributionName;
        private static readonly ESA_GetDistributionRef_Del d_Ref = GetDistributionRef;
        private static readonly ESA_GetDistributionFormula_Del d_Formula = GetDistributionFormula;
        private static readonly ESA_GetScenarioString_Del d_Scenario = GetScenarioString;
        private static readonly ESA_GetUseStress_Del d_GetUse = GetUseStress;
        private static readonly ESA_SetUseStress_Del d_SetUse = SetUseStress;
        private static readonly ESA_GetStressOptions_Del d_GetOpts = GetStressOptions;
        private static readonly ESA_SetStressOptions_Del d_SetOpts = SetStressOptions;
        private static readonly ESA_SetDefaultStressOptions_Del d_SetDefOpts = SetDefaultStressOptions;
        private static readonly ESA_StartAnalysis_Del d_Start = StartAnalysis;
        private static readonly ESA_CreateReport_Del d_Report = CreateReport;
        private static readonly ESA_SetScreenUpdating_Del d_Screen = SetScreenUpdating;
        private static readonly ESA_SetReportingOptions_Del d_SetReporting = SetReportingOptions;
        private static readonly ESA_GetSnapshotPath_Del d_GetSnapshot = GetSnapshotPath;


        // Subscribe a static, anchored handler so progress reaches MRStress_ReportProgress. We
        // unsubscribe first so a repeated RegisterDelegates() call doesn't stack up duplicate handlers.
        public static void RegisterDelegates()
        {
            ESAReportProgress.OnProgress -= d_ReportProgress;
            ESAReportProgress.OnProgress += d_ReportProgress;

            // Each call hands one anchored field to its matching import; passing a new delegate
            // here instead would give the engine a pointer whose delegate nothing keeps alive.
            LantarioSetDelegate_ESA_Create(d_Create);
            LantarioSetDelegate_ESA_Destroy(d_Destroy);
            LantarioSetDelegate_ESA_Clear(d_Clear);
            LantarioSetDelegate_ESA_FindInputsFromRange(d_Find);
            LantarioSetDelegate_ESA_SetOutputRef(d_SetOutput);
            LantarioSetDelegate_ESA_GetOutputRef(d_GetOutput);
            LantarioSetDelegate_ESA_GetDistributionCount(d_Count);
            LantarioSetDelegate_ESA_GetDistributionName(d_Name);
            LantarioSetDelegate_ESA_GetDistributionRef(d_Ref);
            LantarioSetDelegate_ESA_GetDistributionFormula(d_Formula);
            LantarioSetDelegate_ESA_GetScenarioString(d_Scenario);
            LantarioSetDelegate_ESA_GetUseStress(d_GetUse);
            LantarioSetDelegate_ESA_SetUseStress(d_SetUse);
            LantarioSetDelegate_ESA_GetStressOptions(d_GetOpts);
            LantarioSetDelegate_ESA_SetStressOptions(d_SetOpts);
            LantarioSetDelegate_ESA_SetDefaultStressOptions(d_SetDefOpts);
            LantarioSetDelegate_ESA_StartAnalysis(d_Start);
            LantarioSetDelegate_ESA_CreateReport(d_Report);
            LantarioSetDelegate_ESA_SetScreenUpdating(d_Screen);
            LantarioSetDelegate_ESA_SetReportingOptions(d_SetReporting);
            // The snapshot-path import sits outside the imports region but is registered the same
            // way.
            LantarioSetDelegate_ESA_GetSnapshotPath(d_GetSnapshot);
        }

        /// <summary>
        /// A single field instance is used for both -= and +=. Delegate removal compares target and
        /// method, so a later RegisterDelegates call removes the handler added by an earlier one.
        /// </summary>
        private static readonly ESAReportProgress.Handler d_ReportProgress = OnEsaReportProgress;

        // ---------------- callbacks ----------------
        private static int Create()
        {
            try
            {
                // Example: two Create calls give handles 1 and 2; Destroy(1) then the next Create
                // gives 3, so a destroyed handle is not handed out again. On any failure the
                // result is 0, which no successful call returns.
                lock (s_lock)
                {
                    int h = ++s_nextHandle;
                    s_map[h] = new ExtremeScenario();
                    return h;
                }
            }
            catch { return 0; }
        }

        private static void Destroy(int h)
        {
            // Removing an unknown handle, 0, or an already destroyed handle leaves the map
            // unchanged.
            try { lock (s_lock) { s_map.Remove(h); } }
            catch { }
        }

        private static void ClearEngine(int h)
        {
            // The null-conditional call makes an unknown handle a no-op.
            try { Get(h)?.Clear(); }
            catch { }
        }

        /// <summary>
        /// Returns the number of distributions found. 0 is returned for an unknown handle, a failed
        /// scan, an exception (which is logged), or a scan that finds nothing, and the engine
        /// cannot tell these cases apart.
        /// </summary>
        private static int FindInputsFromRange(int h, string range)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return 0;
                // Clearing first means a second scan replaces the earlier inputs rather than
                // adding to them.
                esa.Clear();
                if (!esa.FindInputsFromRange(range)) return 0;
                return esa.GetAllDistributions().Count;
            }
            catch (Exception ex)
            {
                ImpactAnalysis.LogErr("ESABridge.Find", ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns 1 only when RefOutput is non-empty after the call, so the result reflects the
        /// instance's stored value rather than the argument passed.
        /// </summary>
        private static int SetOutputRef(int h, string r)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return 0;
                esa.SetOutputRef(r);
                return string.IsNullOrEmpty(esa.RefOutput) ? 0 : 1;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Returns the full length from WriteStr, so the engine can pass a zero buffer to get the
        /// size, then call again with length+1 characters. An unknown handle reports length 0.
        /// </summary>
        private static int GetOutputRef(int h, IntPtr buf, int len)
        {
            try { var esa = Get(h); return WriteStr(esa != null ? esa.RefOutput : "", buf, len); }
            catch { return 0; }
        }

        private static int GetDistributionCount(int h)
        {
            try { return Dists(h).Count; }
            catch { return 0; }
        }

        /// <summary>
        /// idx must be in 0..Count-1. An out-of-range index returns 0 without touching the buffer,
        /// the same result as an empty name.
        /// </summary>
        private static int GetDistributionName(int h, int idx, IntPtr buf, int len)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count) return 0;
                return WriteStr(ds[idx].GetName(), buf, len);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Also returns 0 when the distribution has no owning range, so a 0 here does not always
        /// mean a bad index.
        /// </summary>
        private static int GetDistributionRef(int h, int idx, IntPtr buf, int len)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count || ds[idx].OwnerRange == null) return 0;
                return WriteStr(ds[idx].OwnerRange.Ref, buf, len);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Same index rules and return convention as GetDistributionName, applied to the
        /// distribution's formula text.
        /// </summary>
        private static int GetDistributionFormula(int h, int idx, IntPtr buf, int len)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count) return 0;
                return WriteStr(ds[idx].GetDistributionFormula(), buf, len);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Uses Get rather than Dists because the scenario text comes from the instance itself,
        /// which takes the distribution object as its argument.
        /// </summary>
        private static int GetScenarioString(int h, int idx, IntPtr buf, int len)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return 0;
                var ds = esa.GetAllDistributions();
                if (idx < 0 || idx >= ds.Count) return 0;
                return WriteStr(esa.GetScenarioString(ds[idx]), buf, len);
            }
            catch { return 0; }
        }

        /// <summary>
        /// Returns the flag as 1 or 0. A bad index or unknown handle also yields 0, which reads the
        /// same as "not stressed".
        /// </summary>
        private static int GetUseStress(int h, int idx)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count) return 0;
                return ds[idx].UseStressTesting ? 1 : 0;
            }
            catch { return 0; }
        }

        /// <summary>
        /// Any non-zero int enables the flag; for example, both 2 and -1 set it to true. A bad
        /// index is ignored without any signal.
        /// </summary>
        private static void SetUseStress(int h, int idx, int use)
        {
            try
            {
                var ds = Dists(h);
                if (idx >= 0 && idx < ds.Count) ds[idx].UseStressTesting = (use != 0);
            }
            catch { }
        }

        /// <summary>
        /// Each out pointer is optional, and IntPtr.Zero skips that field. Min and Max are each
        /// written as one 8-byte double, the type as a 32-bit int, and the alt formula through
        /// WriteStr, whose length result is dropped here. With a bad index nothing is written, so
        /// the engine's buffers keep their prior contents.
        /// </summary>
        private static void GetStressOptions(int h, int idx,
            IntPtr outMin, IntPtr outMax, IntPtr outType, IntPtr altBuf, int altLen)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count) return;
                var so = ds[idx].StressOptions;
                if (outMin != IntPtr.Zero) { var d = new double[] { so.Min }; Marshal.Copy(d, 0, outMin, 1); }
                if (outMax != IntPtr.Zero) { var d = new double[] { so.Max }; Marshal.Copy(d, 0, outMax, 1); }
                // The enum is written as its underlying int value, the same encoding that
                // SetStressOptions casts back from.
                if (outType != IntPtr.Zero) Marshal.WriteInt32(outType, (int)so.StressType);
                WriteStr(so.AltFormula ?? "", altBuf, altLen);
            }
            catch { }
        }

        /// <summary>
        /// The type int is cast to ESAStressType with no range check. A null alt formula is stored
        /// as an empty string, so readers never see null from this path.
        /// </summary>
        private static void SetStressOptions(int h, int idx, double minV, double maxV, int type, string altFormula)
        {
            try
            {
                var ds = Dists(h);
                if (idx < 0 || idx >= ds.Count) return;
                var so = ds[idx].StressOptions;
                so.StressType = (ESAStressType)type;
                so.Min = minV;
                so.Max = maxV;
                so.AltFormula = altFormula ?? "";
            }
            catch { }
        }

        /// <summary>
        /// Sets only type, min and max on the instance defaults. There is no alternative formula
        /// parameter, so any default alt formula is left as it was.
        /// </summary>
        private static void SetDefaultStressOptions(int h, double minV, double maxV, int type)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return;
                esa.DefaultStressOptions.StressType = (ESAStressType)type;
                esa.DefaultStressOptions.Min = minV;
                esa.DefaultStressOptions.Max = maxV;
            }
            catch { }
        }

        private static int StartAnalysis(int h)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return 0;

                // One stage per simulated distribution, plus one.
                int stages = 1 + esa.GetSimulatedDistributions().Count;
                // Example: with three simulated distributions, stages is 4. The sample count comes
                // from the session options, and nothing is shown when there is no main window.
                Program.m_MainWnd?.EsaSimProgressShow(stages, SessionOptions.m_Samples);
                bool ok;
                // The finally block closes the progress window even when the analysis throws. The
                // exception then reaches the outer catch, is logged, and 0 is returned.
                try { ok = esa.StartAnalysis(); }
                finally { Program.m_MainWnd?.EsaProgressClose(); }
                return ok ? 1 : 0;
            }
            catch (Exception ex)
            {
                ImpactAnalysis.LogErr("ESABridge.Start", ex);
                return 0;
            }
        }

        /// <summary>
        /// Returns 0 if report creation fails, and nothing is opened in that case. On success it
        /// returns 1 even when there is no report path to open.
        /// </summary>
        private static int CreateReport(int h)
        {
            try
            {
                var esa = Get(h);
                if (esa == null) return 0;
                if (!esa.CreateReport()) return 0;
                if (!string.IsNullOrEmpty(esa.LastReportPath))
                {
                    // The instance decides the destination: a new application instance, or
                    // replacing the document in the current window with the report file.
                    if (esa.ReportInNewWorkbook)
                        Program.m_MainWnd?.OpenReportInNewInstance(esa.LastReportPath);
                    else
                        Program.m_MainWnd?.ReloadDocumentFromFile(esa.LastReportPath);
                }
                return 1;
            }
            catch (Exception ex)
            {
                ImpactAnalysis.LogErr("ESABridge.Report", ex);
                return 0;
            }
        }

        /// <summary>
        /// Takes no handle and acts on the main window's spreadsheet; non-zero turns redraw on.
        /// With no main window it does nothing.
        /// </summary>
        private static void SetScreenUpdating(int enable)
        {
            try { Program.m_MainWnd?.SetSpreadsheetRedraw(enable != 0); }
            catch { }
        }

        /// <summary>
        /// The colours arrive as packed ints decoded by FromColorRef. An unknown handle or missing
        /// ReportingOptions returns silently; exceptions are logged.
        /// </summary>
        private static void SetReportingOptions(int h, int titleColor, int chartBkColor, int themeColor, int newWorkbook)
        {
            try
            {
                var esa = Get(h);
                if (esa == null || esa.ReportingOptions == null) return;
                esa.ReportingOptions.TitleColor = FromColorRef(titleColor);
                esa.ReportingOptions.ChartBkColor = FromColorRef(chartBkColor);
                esa.ReportingOptions.ThemeColor = FromColorRef(themeColor);
                esa.ReportingOptions.NewWorkbook = (newWorkbook != 0);
            }
            catch (Exception ex)
            {
                ImpactAnalysis.LogErr("ESABridge.SetReportingOptions", ex);
            }
        }

        /// <summary>
        /// Reads the Windows COLORREF layout 0x00BBGGRR, with red in the low byte. Example:
        /// 0x00FF8000 gives r=0x00, g=0x80, b=0xFF, that is (0,128,255). The top byte is ignored,
        /// and FromArgb with three arguments makes the colour fully opaque.
        /// </summary>
        private static System.Drawing.Color FromColorRef(int c)
        {
            int r = (c) & 0xFF;
            int g = (c >> 8) & 0xFF;
            int b = (c >> 16) & 0xFF;
            return System.Drawing.Color.FromArgb(r, g, b);
        }

        /// <summary>
        /// On an exception it still writes an empty terminated string and returns 0, so the buffer
        /// always holds a defined string when one is supplied.
        /// </summary>
        private static int GetSnapshotPath(int h, IntPtr buf, int bufLenChars)
        {
            try
            {
                var esa = Get(h);
                return WriteStr(esa != null ? esa.LastSnapshotPath : "", buf, bufLenChars);
            }
            catch { return WriteStr("", buf, bufLenChars); }
        }

        // Writes s as a null-terminated UTF-16 string into buf, bounded by capacityChars
        // (characters, including the null terminator). Returns the FULL length of s excluding
        // null, so truncated or empty strings still yield a defined value.
        private static int WriteStr(string s, IntPtr buf, int capacityChars)
        {
            // Null is treated as empty, so callers may pass properties that can be null.
            if (s == null) s = "";
            // Size query: with no buffer or no capacity nothing is written, and the caller can
            // allocate Length+1 characters and call again.
            if (buf == IntPtr.Zero || capacityChars <= 0) return s.Length;

            // Example: s="ABCDE" with capacity 4 gives n=3, writes A, B, C and then a terminator
            // at byte offset 6, and returns 5. Because 5 >= 4, the caller knows the text was cut.
            // With capacity 1 only the terminator is written.
            int n = Math.Min(s.Length, capacityChars - 1);   // leave one slot for the null terminator
            // Writes UTF-16 code units at 2-byte offsets, so buf must hold at least
            // capacityChars*2 bytes.
            for (int i = 0; i < n; i++) Marshal.WriteInt16(buf, i * 2, (short)s[i]);
            Marshal.WriteInt16(buf, n * 2, (short)0);
            return s.Length;
        }

        // All imports from ModelRisk_StandAlone.dll use CallingConvention.StdCall explicitly.
        private const CallingConvention CC = CallingConvention.StdCall;

        #region DLL imports
        /// <summary>
        /// Each import passes one delegate to the engine as a native function pointer. That pointer
        /// stays valid only while the delegate is reachable, which is why the static fields are
        /// passed.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_Create(ESA_Create_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_Destroy(ESA_Destroy_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_Clear(ESA_Clear_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_FindInputsFromRange(ESA_FindInputsFromRange_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetOutputRef(ESA_SetOutputRef_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetOutputRef(ESA_GetOutputRef_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetDistributionCount(ESA_GetDistributionCount_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetDistributionName(ESA_GetDistributionName_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetDistributionRef(ESA_GetDistributionRef_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetDistributionFormula(ESA_GetDistributionFormula_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetScenarioString(ESA_GetScenarioString_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetUseStress(ESA_GetUseStress_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetUseStress(ESA_SetUseStress_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetStressOptions(ESA_GetStressOptions_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetStressOptions(ESA_SetStressOptions_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetDefaultStressOptions(ESA_SetDefaultStressOptions_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_StartAnalysis(ESA_StartAnalysis_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_CreateReport(ESA_CreateReport_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetScreenUpdating(ESA_SetScreenUpdating_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_SetReportingOptions(ESA_SetReportingOptions_Del f);

        #endregion

        #region Callback delegate definitions

        /// <summary>
        /// Each delegate signature has to line up with what the engine calls through. Flags and
        /// results travel as ints, and out strings as a buffer pointer plus a character capacity.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_Create_Del();

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_Destroy_Del(int h);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_Clear_Del(int h);

        /// <summary>
        /// CharSet.Unicode here makes the incoming range text marshal as a wide string; delegates
        /// without string parameters leave the charset unset.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int ESA_FindInputsFromRange_Del(int h, string range);

        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int ESA_SetOutputRef_Del(int h, string r);

        /// <summary>
        /// bufLenChars counts characters, including the terminator, not bytes; this is the unit
        /// WriteStr expects.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetOutputRef_Del(int h, IntPtr buf, int bufLenChars);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetDistributionCount_Del(int h);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetDistributionName_Del(int h, int idx, IntPtr buf, int bufLenChars);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetDistributionRef_Del(int h, int idx, IntPtr buf, int bufLenChars);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetDistributionFormula_Del(int h, int idx, IntPtr buf, int bufLenChars);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetScenarioString_Del(int h, int idx, IntPtr buf, int bufLenChars);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetUseStress_Del(int h, int idx);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_SetUseStress_Del(int h, int idx, int use);

        /// <summary>
        /// The engine may pass IntPtr.Zero for any of the out pointers to skip that value.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_GetStressOptions_Del(
            int h, int idx,
            IntPtr outMin, IntPtr outMax, IntPtr outType,
            IntPtr altBuf, int altLenChars);

        /// <summary>
        /// The alt formula arrives as a wide string and may be null, which SetStressOptions stores
        /// as empty.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate void ESA_SetStressOptions_Del(
            int h, int idx, double minV, double maxV, int type, string altFormula);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_SetDefaultStressOptions_Del(int h, double minV, double maxV, int type);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_StartAnalysis_Del(int h);

        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_CreateReport_Del(int h);

        /// <summary>
        /// The only callback with no handle, since redraw applies to the whole spreadsheet rather
        /// than to one analysis.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_SetScreenUpdating_Del(int enable);

        /// <summary>
        /// The three colours are COLORREF-packed ints, and newWorkbook is treated as a flag where
        /// any non-zero value means true.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate void ESA_SetReportingOptions_Del(int h, int titleColor, int chartBkColor, int themeColor, int newWorkbook);

        /// <summary>
        /// Registers the snapshot-path callback in the same way as the imports in the region above.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_ESA_GetSnapshotPath(ESA_GetSnapshotPath_Del f);

        /// <summary>
        /// Follows the same buffer convention as the other string getters: the return value is the
        /// full length, not the number of characters copied.
        /// </summary>
        [UnmanagedFunctionPointer(CallingConvention.StdCall)]
        public delegate int ESA_GetSnapshotPath_Del(int h, IntPtr buf, int bufLenChars);
        #endregion
    }


}
