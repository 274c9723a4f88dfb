/*
 * Exposes managed callbacks to a native library so native code can create goal-seek objects,
 * configure them, run them and read back results and per-run records. RegisterDelegates hands each
 * static delegate to the native side, and every later native call lands in a trampoline that finds
 * its GoalSeek by integer handle in a lock-guarded dictionary. Handles come from Create and are
 * dropped by Destroy; the other handle-taking calls return early, with 0 or without writing, when
 * the handle is unknown. Each trampoline catches exceptions, either logging or discarding them,
 * and results leave only through return values or caller-supplied pointers.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    // Routes native goal-seek calls to GoalSeek objects looked up by handle.
    // All strings cross the boundary as Unicode; out-params are written via Marshal.

    public static class GoalSeekBridge
    {
        /// <summary>
        /// Shared by every delegate type below, so the callbacks use the same stdcall convention
        /// that the imports declare.
        /// </summary>
        private const CallingConvention CC = CallingConvention.StdCall;

        #region delegate signatures

        /// <summary>
        /// Create returns the new handle, or 0 when creation fails.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate int GS_Create_Del();
        [UnmanagedFunctionPointer(CC)] public delegate void GS_Destroy_Del(int h);

        /// <summary>
        /// Unicode CharSet makes the two reference strings arrive as UTF-16; the int flags useMin,
        /// useMax and generateComplete are read as true when non-zero.
        /// </summary>
        [UnmanagedFunctionPointer(CC, CharSet = CharSet.Unicode)]
        public delegate void GS_SetProblem_Del(
            int h,
            string targetRef, string inputRef,
            int metric, int percentile,
            double targetValue, double probValue,
            int useMin, double minValue,
            int useMax, double maxValue,
            int maxSimulations, int precisionType, double precisionValue,
            int generateComplete);

        [UnmanagedFunctionPointer(CC)] public delegate int  GS_Start_Del(int h);
        /// <summary>
        /// Each pointer is caller-owned storage: solved and simCount receive 4-byte ints, the other
        /// four receive 8-byte doubles, and a zero pointer is simply skipped.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate void GS_GetSolution_Del(
            int h,
            IntPtr solved, IntPtr bestInput, IntPtr bestMetric, IntPtr bestError,
            IntPtr simCount, IntPtr originalInput);

        [UnmanagedFunctionPointer(CC)] public delegate int  GS_GetRecordCount_Del(int h);
        /// <summary>
        /// nameBuf must hold nameLenChars UTF-16 characters, one of which is used for the
        /// terminator.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate void GS_GetRecord_Del(
            int h, int idx,
            IntPtr nameBuf, int nameLenChars,
            IntPtr inputValue, IntPtr metricValue,
            IntPtr isFinalRun, IntPtr valid);
        /// <summary>
        /// Returns the record's full sample count whatever bufLen is, so a caller can size a buffer
        /// and call again.
        /// </summary>
        [UnmanagedFunctionPointer(CC)] public delegate int GS_GetRecordSamples_Del(
            int h, int idx, IntPtr buf, int bufLen);

        [UnmanagedFunctionPointer(CC)] public delegate int  GS_ApplyInputValue_Del(int h, double value);
        [UnmanagedFunctionPointer(CC)] public delegate void GS_SetScreenUpdating_Del(int enable);

        #endregion

        #region imports

        /// <summary>
        /// Each import passes one delegate to the native library, which keeps it as a function
        /// pointer for later calls.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_Create(GS_Create_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_Destroy(GS_Destroy_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_SetProblem(GS_SetProblem_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_Start(GS_Start_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_GetSolution(GS_GetSolution_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_GetRecordCount(GS_GetRecordCount_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_GetRecord(GS_GetRecord_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_GetRecordSamples(GS_GetRecordSamples_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_ApplyInputValue(GS_ApplyInputValue_Del f);
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern void LantarioSetDelegate_GS_SetScreenUpdating(GS_SetScreenUpdating_Del f);

        #endregion

        #region registry

        /// <summary>
        /// s_lock guards both s_map and s_nextHandle.
        /// </summary>
        private static readonly object s_lock = new object();
        private static readonly Dictionary<int, GoalSeek> s_map = new Dictionary<int, GoalSeek>();
        /// <summary>
        /// Pre-incremented before use, so the first handle is 1 and 0 stays free as Create's
        /// failure value.
        /// </summary>
        private static int s_nextHandle = 0;

        // GC root for the marshalled function pointers
        private static readonly GS_Create_Del         d_Create     = Create;
        private static readonly GS_Destroy_Del        d_Destroy    = Destroy;
        private static readonly GS_SetProblem_Del     d_SetProblem = SetProblem;
        private static readonly GS_Start_Del          d_Start      = Start;
        private static readonly GS_GetSolution_Del    d_GetSolution= GetSolution;
        private static readonly GS_GetRecordCount_Del d_GetRecCount= GetRecordCount;
        private static readonly GS_GetRecord_Del      d_GetRecord  = GetRecord;
        private static readonly GS_GetRecordSamples_Del d_GetRecSamples = GetRecordSamples;
        private static readonly GS_ApplyInputValue_Del d_ApplyInput= ApplyInputValue;
        private static readonly GS_SetScreenUpdating_Del d_Screen  = SetScreenUpdating;

        /// <summary>
        /// Returns null for an unknown or destroyed handle; the lock covers only the lookup, so the
        /// GoalSeek itself is used outside it.
        /// </summary>
        private static GoalSeek Get(int handle)
        {
            lock (s_lock)
                return s_map.TryGetValue(handle, out var gs) ? gs : null;
        }

        /// <summary>
        /// Native code can reach the trampolines only after this runs; calling it again
        /// re-registers the same delegate instances.
        /// </summary>
        public static void RegisterDelegates()
        {
            LantarioSetDelegate_GS_Create(d_Create);
            LantarioSetDelegate_GS_Destroy(d_Destroy);
            LantarioSetDelegate_GS_SetProblem(d_SetProblem);
            LantarioSetDelegate_GS_Start(d_Start);
            LantarioSetDelegate_GS_GetSolution(d_GetSolution);
            LantarioSetDelegate_GS_GetRecordCount(d_GetRecCount);
            LantarioSetDelegate_GS_GetRecord(d_GetRecord);
            LantarioSetDelegate_GS_GetRecordSamples(d_GetRecSamples);
            LantarioSetDelegate_GS_ApplyInputValue(d_ApplyInput);
            LantarioSetDelegate_GS_SetScreenUpdating(d_Screen);
        }

        #endregion

        #region trampolines

        private static int Create()
        {
            try
            {
                lock (s_lock)
                {
                    // First call yields 1, the next 2, and so on; the counter only grows, so a
                    // destroyed handle is not handed out again.
                    int handle = ++s_nextHandle;
                    s_map[handle] = new GoalSeek();
                    return handle;
                }
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.Create", ex); return 0; }
        }

        private static void Destroy(int h)
        {
            // Removing an unknown handle is a no-op, and any exception here is discarded without
            // logging.
            try { lock (s_lock) { s_map.Remove(h); } }
            catch { }
        }

        private static void SetProblem(
            int h,
            string targetRef, string inputRef,
            int metric, int percentile,
            double targetValue, double probValue,
            int useMin, double minValue,
            int useMax, double maxValue,
            int maxSimulations, int precisionType, double precisionValue,
            int generateComplete)
        {
            try
            {
                // A stale handle leaves everything untouched; otherwise the values are copied
                // without validation.
                var gs = Get(h);
                if (gs == null) return;
                // Null references become empty strings, which ApplyInputValue treats as having no
                // input cell.
                gs.OutputRef           = targetRef ?? "";
                gs.InputRef            = inputRef  ?? "";
                // Both metric and precisionType are cast straight to their enum types with no
                // range check.
                gs.Metric              = (GSMetric)metric;
                gs.Percentile          = percentile;
                gs.TargetValue         = targetValue;
                gs.ProbValue           = probValue;
                gs.UseMin              = useMin      != 0;
                gs.MinValue            = minValue;
                gs.UseMax              = useMax      != 0;
                gs.MaxValue            = maxValue;
                gs.MaxSimulations      = maxSimulations;
                gs.PrecisionType       = (GSPrecisionType)precisionType;
                gs.PrecisionValue      = precisionValue;
                gs.GenerateCompleteResults = generateComplete != 0;
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.SetProblem", ex); }
        }

        private static int Start(int h)
        {
            try
            {
                var gs = Get(h);
                if (gs == null) return 0;

                // One extra step is counted for the complete-results pass, e.g. MaxSimulations 10
                // with complete results gives 11 progress steps.
                int total = gs.MaxSimulations + (gs.GenerateCompleteResults ? 1 : 0);
                Program.m_MainWnd?.GsSimProgressShow(total, SessionOptions.m_Samples);
                bool ok;
                // The finally closes the progress window even if StartGoalSeek throws; the
                // exception then reaches the outer catch, is logged, and 0 is returned.
                try { ok = gs.StartGoalSeek(); }
                finally { Program.m_MainWnd?.EsaProgressClose(); }
                return ok ? 1 : 0;
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.Start", ex); return 0; }
        }

        private static void GetSolution(
            int h,
            IntPtr solved, IntPtr bestInput, IntPtr bestMetric, IntPtr bestError,
            IntPtr simCount, IntPtr originalInput)
        {
            try
            {
                var gs = Get(h);
                if (gs == null) return;
                // Each Marshal.Copy of a one-element array writes exactly one 8-byte double to its
                // pointer.
                if (solved        != IntPtr.Zero) Marshal.WriteInt32(solved,        gs.Solved               ? 1 : 0);
                if (bestInput     != IntPtr.Zero) Marshal.Copy(new[] { gs.BestInputValue  }, 0, bestInput,     1);
                if (bestMetric    != IntPtr.Zero) Marshal.Copy(new[] { gs.BestMetricValue }, 0, bestMetric,    1);
                if (bestError     != IntPtr.Zero) Marshal.Copy(new[] { gs.BestError       }, 0, bestError,     1);
                if (simCount      != IntPtr.Zero) Marshal.WriteInt32(simCount,      gs.ActualSimulationCount);
                if (originalInput != IntPtr.Zero) Marshal.Copy(new[] { gs.OriginalInputValue }, 0, originalInput, 1);
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.GetSolution", ex); }
        }

        private static int GetRecordCount(int h)
        {
            // An unknown handle and an empty record list both report 0.
            try { var gs = Get(h); return gs != null ? gs.SimulationRecords.Count : 0; }
            catch { return 0; }
        }

        private static void GetRecord(
            int h, int idx,
            IntPtr nameBuf, int nameLenChars,
            IntPtr inputValue, IntPtr metricValue,
            IntPtr isFinalRun, IntPtr valid)
        {
            try
            {
                var gs = Get(h);
                // A bad handle or index writes nothing, so the caller's buffers keep their
                // previous contents.
                if (gs == null || idx < 0 || idx >= gs.SimulationRecords.Count) return;
                var rec = gs.SimulationRecords[idx];
                // WriteStr copes with a zero or empty name buffer by writing nothing.
                WriteStr(rec.Name, nameBuf, nameLenChars);
                if (inputValue  != IntPtr.Zero) Marshal.Copy(new[] { rec.InputValue   }, 0, inputValue,  1);
                if (metricValue != IntPtr.Zero) Marshal.Copy(new[] { rec.MetricValue  }, 0, metricValue, 1);
                if (isFinalRun  != IntPtr.Zero) Marshal.WriteInt32(isFinalRun, rec.IsFinalRun ? 1 : 0);
                if (valid       != IntPtr.Zero) Marshal.WriteInt32(valid,      rec.Valid      ? 1 : 0);
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.GetRecord", ex); }
        }

        private static int GetRecordSamples(int h, int idx, IntPtr buf, int bufLen)
        {
            try
            {
                var gs = Get(h);
                if (gs == null || idx < 0 || idx >= gs.SimulationRecords.Count) return 0;
                var rec = gs.SimulationRecords[idx];
                var outs = rec.OutputSamples;
                // A null sample list counts as zero samples, so nothing is copied and 0 is
                // returned.
                int total = outs != null ? outs.Count : 0;
                if (buf != IntPtr.Zero && bufLen > 0 && total > 0)
                {
                    // Truncates to the buffer, e.g. 500 samples with bufLen 100 copies the first
                    // 100 and still returns 500.
                    int n = Math.Min(total, bufLen);
                    Marshal.Copy(outs.GetRange(0, n).ToArray(), 0, buf, n);
                }
                return total;
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.GetRecordSamples", ex); return 0; }
        }

        private static int ApplyInputValue(int h, double value)
        {
            try
            {
                var gs = Get(h);
                // Returns 0 without touching the workbook when the handle is unknown or no input
                // reference was set.
                if (gs == null || string.IsNullOrEmpty(gs.InputRef)) return 0;
                var wb = SessionOptions.m_Workbook;
                if (wb == null) return 0;
                // Writes the value into the input cell of the session workbook, then recalculates
                // so dependent formulas reflect it.
                wb.Range[gs.InputRef].Value = value;
                // A recalculation failure is ignored and the call still reports 1, because the
                // value has already been written.
                try { wb.Calculate(); } catch { }
                return 1;
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("GSBridge.ApplyInputValue", ex); return 0; }
        }

        private static void SetScreenUpdating(int enable)
        {
            // Non-zero turns spreadsheet redraw on, zero turns it off; this call takes no handle.
            try { Program.m_MainWnd?.SetSpreadsheetRedraw(enable != 0); }
            catch { }
        }

        // --- marshalling helpers ---
        private static int WriteStr(string s, IntPtr buf, int capacityChars)
        {
            // Returns the full string length even when truncated, so a caller comparing it with
            // capacity can detect truncation; a null string counts as empty.
            if (s == null) s = "";
            if (buf == IntPtr.Zero || capacityChars <= 0) return s.Length;
            // One character is reserved for the terminator, e.g. "Run 12" (length 6) with capacity
            // 4 writes "Run" plus terminator and returns 6.
            int n = Math.Min(s.Length, capacityChars - 1);
            for (int i = 0; i < n; i++)
                Marshal.WriteInt16(buf, i * 2, (short)s[i]);
            Marshal.WriteInt16(buf, n * 2, 0); // null terminator (2-byte UTF-16)
            return s.Length;
        }

        #endregion
    }
}
