/*
 * Runs a one-at-a-time sensitivity analysis on the session workbook. Registered input cells each
 * carry vary settings, and outputs are found by recalculating with a capture flag and reading the
 * native model's output variables. StartAnalysis calls Prepare, records base input and output
 * values, then for each formula-free input writes every step value into its cell, recalculates,
 * reads all outputs and restores the base. Results holds one IAInputResults per input/output pair,
 * and GetBestInputs ranks inputs by how far they move a chosen output. State is shared through
 * SessionOptions.m_Workbook and static Simulation fields, so Prepare must succeed before any cell
 * is read or written.
 */
#nullable enable
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using DevExpress.Spreadsheet;
using CyvaTra;


namespace CyvaTra
{
    public class ImpactAnalysis
    {
        /// <summary>
        /// Outputs, OutputNames and OutputFormats are parallel lists: every add path appends to all
        /// three together, so index i describes the same output in each.
        /// </summary>
        public List<string> Outputs = [];
        public List<string> OutputNames = [];
        public List<string> OutputFormats = [];
        public List<IAInput> Inputs = [];
        /// <summary>
        /// Case-insensitive mirror of Inputs' cell refs, used to reject duplicates; it compares the
        /// text only, so "'Data'!A1" and "Data!A1" count as different cells.
        /// </summary>
        private readonly HashSet<string> m_InputsSet = new(StringComparer.OrdinalIgnoreCase);
        public double[]? BaseOutputs;
        /// <summary>
        /// Indexed [input, output]; stays null until StartAnalysis allocates it, and entries for
        /// inputs with no steps stay null.
        /// </summary>
        public IAInputResults[,]? Results;
        /// <summary>
        /// Captured by Prepare; ReadDouble, WriteDouble and IsConstantCell dereference it without a
        /// null check, so they rely on Prepare having succeeded.
        /// </summary>
        private IWorkbook? m_wb;

        public double AnalysisDurationSec = 0.0;
        public IAStartError LastStartError = IAStartError.OK;

        public IAVaryOptions DefaultVaryOptions = new();
        public IAReportingOptions ReportingOptions = new();

        public delegate void AnalysisProgressHandler(int done, int total, string caption);
        /// <summary>
        /// Static, so every ImpactAnalysis instance raises progress to the same subscribers.
        /// </summary>
        public static event AnalysisProgressHandler? OnAnalysisProgress;

        private static void RaiseProgress(int done, int total, string caption)
        {
            // Handler exceptions are swallowed so a failing subscriber cannot abort a running
            // analysis.
            try { OnAnalysisProgress?.Invoke(done, total, caption); } catch { }
        }

        public bool SetDefaultOptions(double left, double right, IAVaryLimitsType limitType, IAVaryType varyType, int steps)
        {
            return DefaultVaryOptions.SetOptions(left, right, limitType, varyType, steps);
        }

        public void Clear()
        {
            Outputs.Clear();
            OutputNames.Clear();
            OutputFormats.Clear();
            Inputs.Clear();
            m_InputsSet.Clear();
            BaseOutputs = null;
            Results = null;
            AnalysisDurationSec = 0.0;
            LastStartError = IAStartError.OK;
        }

        /// <summary>
        /// Returns false for an empty or already registered ref; a NaN baseVal leaves the IAInput's
        /// own Base untouched, and StartAnalysis later overwrites Base with the cell's current
        /// value anyway.
        /// </summary>
        public bool AddInput(string cellRef, string inputName, double baseVal = double.NaN)
        {
            if (string.IsNullOrEmpty(cellRef)) return false;
            if (m_InputsSet.Contains(cellRef)) return false;

            var ip = new IAInput(cellRef, inputName);

            if (!double.IsNaN(baseVal))
                ip.Vary.Base = baseVal;

            // Driven by DefaultVaryOptions
            ip.Vary.SetVary(DefaultVaryOptions.VaryType);
            // Each input gets the result of Clone rather than the DefaultVaryOptions instance
            // itself.
            ip.Vary.Options = DefaultVaryOptions.Clone();

            Inputs.Add(ip);
            m_InputsSet.Add(cellRef);
            return true;
        }

        public bool AddInputVarySimple(string cellRef, string inputName, double baseVal,
                                        double left, double right,
                                        IAVaryLimitsType limitType,
                                        IAVaryType varyType, int steps)
        {
            if (string.IsNullOrEmpty(cellRef)) return false;
            if (m_InputsSet.Contains(cellRef)) return false;

            var ip = new IAInput(cellRef, inputName);

            // Unlike AddInput, the options are validated here, and on failure nothing is
            // registered in Inputs or m_InputsSet.
            if (!ip.Vary.SetOptions(baseVal, left, right, limitType, varyType, steps))
                return false;


            Inputs.Add(ip);
            m_InputsSet.Add(cellRef);
            return true;
        }

        public bool AddInputVaryTable(string cellRef, string inputName, double baseVal, IEnumerable<double> values)
        {
            if (string.IsNullOrEmpty(cellRef)) return false;
            if (m_InputsSet.Contains(cellRef)) return false;

            var ip = new IAInput(cellRef, inputName);
            // The result of SetTable is not checked, so the input is registered whatever the table
            // holds.
            ip.Vary.SetTable(baseVal, values);

            Inputs.Add(ip);
            m_InputsSet.Add(cellRef);
            return true;
        }

        public bool RemoveInput(int idx)
        {
            if (idx < 0 || idx >= Inputs.Count) return false;
            // The set entry is removed first, while Inputs[idx] still refers to the input being
            // dropped.
            m_InputsSet.Remove(Inputs[idx].CellRef);
            Inputs.RemoveAt(idx);
            return true;
        }

        /// <summary>
        /// Scans the range row by row and collects numeric cells without a formula, producing
        /// parallel lists of sheet-quoted refs and generated names; returns false when there is no
        /// workbook or the ref is empty.
        /// </summary>
        public bool FindInputsFromRange(string rangeRef, out List<string> inputCells, out List<string> inputNames,
                                        bool skipNameGenerating = false)
        {
            inputCells = [];
            inputNames = [];

            var wb = SessionOptions.m_Workbook;
            if (wb is null || string.IsNullOrEmpty(rangeRef)) return false;

            try
            {
                // Any exception here returns false, and the lists may already hold the cells added
                // before the failure.
                var rng = wb.Range[rangeRef];
                Worksheet ws = rng.Worksheet;
                int r1 = rng.TopRowIndex, r2 = rng.BottomRowIndex;
                int c1 = rng.LeftColumnIndex, c2 = rng.RightColumnIndex;

                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        Cell cell = ws.Cells[r, c];
                        if (!cell.Value.IsNumeric) continue;

                        if (!string.IsNullOrEmpty(cell.Formula)) continue;

                        inputCells.Add("'" + ws.Name + "'!" + cell.GetReferenceA1());
                        // With skipNameGenerating each name is an empty string, which keeps
                        // inputNames the same length as inputCells.
                        inputNames.Add(skipNameGenerating ? "" : GenerateInputName(ws, r, c));
                    }
                }
                return true;
            }
            catch { return false; }
        }

        // ---- input-name heuristic ---------
        private static string GenerateInputName(Worksheet ws, int row, int col)
        {
            // When both labels exist they are joined as left/above, e.g. a row label "Price" and a
            // column header "Q1" give "Price/Q1".
            var vert = FindLabel(ws, row, col, 0, -1);   // left in same row
            var horz = FindLabel(ws, row, col, -1, 0);   // above in same column
            if (!string.IsNullOrEmpty(vert) && !string.IsNullOrEmpty(horz)) return vert + "/" + horz;
            return !string.IsNullOrEmpty(vert) ? vert : horz;
        }

        private static string FindLabel(Worksheet ws, int row, int col, int dRow, int dCol)
        {
            // Callers pass one negative step and one zero, so the walk moves toward row or column
            // 0, skipping empty cells and stopping at the first text, any other value, or the
            // sheet edge.
            int r = row + dRow, c = col + dCol;
            while (r >= 0 && c >= 0)
            {
                Cell cell = ws.Cells[r, c];
                CellValue v = cell.Value;
                if (v.IsText) return v.TextValue;
                if (!v.IsEmpty) break;                 // numeric/bool/date blocks the chain
                r += dRow; c += dCol;
            }
            return "";
        }

        public IAStartError Prepare()
        {
            // Output lists are rebuilt from scratch on every call, so stale outputs from an
            // earlier run are dropped.
            m_wb = SessionOptions.m_Workbook;
            if (m_wb is null) return IAStartError.PrepareFailed;

            Outputs.Clear();
            OutputNames.Clear();
            OutputFormats.Clear();

            try
            {
                Simulation.FindAllLantarioFunctions();

                Simulation.m_OutputRefsSet.Clear();
                Simulation.m_OutputRefsList.Clear();

                // Recalculate with the test-mode flag set so that output refs are captured.
                Simulation.g_TestOutputsMode = true;
                m_wb.CalculateFullRebuild();
                Simulation.g_TestOutputsMode = false;

                // Outputs are read while the capture lists from the rebuild are still populated,
                // since ReadOutputsFromModel may fall back to them.
                ReadOutputsFromModel();
                Simulation.UnregisterVolatileSimFunction(ref SessionOptions.m_Workbook);
            }
            catch (Exception ex)
            {
                // Cleared on the failure path too, otherwise later recalculations would keep
                // capturing output refs.
                Simulation.g_TestOutputsMode = false;   // make sure flag is always cleared
                LogErr("Prepare", ex);
                return IAStartError.PrepareFailed;
            }

            // NoOutputs means neither the native model nor the capture pass produced any output.
            return Outputs.Count > 0 ? IAStartError.OK : IAStartError.NoOutputs;
        }

        private void ReadOutputsFromModel()
        {
            // A zero pointer means no native model is loaded.
            ulong modelPtr = Simulation.m_ModelPtr;

            if (modelPtr == 0)
            {
                // Model not loaded - fall back to captured names
                foreach (var name in Simulation.m_OutputRefsList)
                {
                    Outputs.Add(name);
                    OutputNames.Add(name);
                    OutputFormats.Add("");
                }
                return;
            }

            // Use the model's variable list, keeping only outputs.
            int varsCount = CyvaTra.RV_Model_GetVarsCount(modelPtr);
            for (int i = 0; i < varsCount; ++i)
            {
                ulong varPtr;
                // A variable is skipped unless the call returns 1 and yields a nonzero pointer.
                if (CyvaTra.RV_GetModelVar(modelPtr, i, out varPtr) != 1 || varPtr == 0)
                    continue;
                if (CyvaTra.RV_ModelVar_IsOutput(varPtr) != 1)
                    continue;

                ulong ptrLoc;
                CyvaTra.RV_ModelVar_GetLocation(varPtr, out ptrLoc);
                string strLoc = CMRString.PtrToString(ptrLoc);
                StripBookName(ref strLoc);

                ulong ptrName;
                CyvaTra.RV_ModelVar_GetName(varPtr, out ptrName);
                string name = CMRString.PtrToString(ptrName);

                ulong ptrFmt;
                CyvaTra.RV_ModelVar_GetCustomFormatString(varPtr, out ptrFmt);
                var cfs = CMRString.PtrToString(ptrFmt);
                // Keeps only the text after the first "&&", e.g. "x&&0.00" becomes "0.00"; a
                // string without "&&" is kept whole.
                int sep = cfs.IndexOf("&&", StringComparison.Ordinal);
                if (sep >= 0) cfs = cfs.Substring(sep + 2);

                Outputs.Add(strLoc);
                // An unnamed output is labelled by its location.
                OutputNames.Add(string.IsNullOrEmpty(name) ? strLoc : name);
                OutputFormats.Add(cfs);
            }

            // Fallback: if model returned nothing, use captured refs
            if (Outputs.Count == 0)
            {
                foreach (var posRef in Simulation.m_OutputRefsList)
                {
                    Outputs.Add(posRef);
                    OutputNames.Add(posRef);
                    OutputFormats.Add("");
                }
            }
        }

        /// <summary>
        /// Appends the exception type, message and stack trace to ia_error.log in the temp folder;
        /// any failure to write is ignored.
        /// </summary>
        public static void LogErr(string where, Exception ex)
        {
            try
            {
                string p = Path.Combine(Path.GetTempPath(), "ia_error.log");
                File.AppendAllText(p, "[" + where + "] " + (ex is null ? "(null)" : ex.GetType().Name + ": " + ex.Message + "\r\n" + ex.StackTrace) + "\r\n\r\n");
            }
            catch { }
        }

        private static void StripBookName(ref string strRef)
        {
            if (string.IsNullOrEmpty(strRef)) return;
            int l = strRef.IndexOf('[');
            int r = strRef.IndexOf(']');
            // Removes only the first bracketed part, e.g. "[Book1.xlsx]Sheet1!A1" becomes
            // "Sheet1!A1".
            if (l >= 0 && r > l) strRef = strRef.Remove(l, r - l + 1);
        }

        public bool StartAnalysis()
        {
            LastStartError = IAStartError.OK;
            AnalysisDurationSec = 0.0;

            if (!(Inputs.Count > 0))
            {
                LastStartError = IAStartError.NoInputs;
                return false;
            }

            // Timing starts before Prepare, so AnalysisDurationSec includes output discovery.
            var sw = Stopwatch.StartNew();

            var err = Prepare();
            if (err != IAStartError.OK)
            {
                LastStartError = err;
                return false;
            }

            int nI = Inputs.Count;
            int nO = Outputs.Count;

            // Which input cells are constants (no formula) that can safely be overwritten per step
            bool[] isConst = new bool[nI];
            // Checked once up front; a cell with a formula is never overwritten during the run.
            for (int i = 0; i < nI; i++)
                isConst[i] = IsConstantCell(Inputs[i].CellRef);

            // ---- base run --------------------------------------------------
            m_wb!.Calculate();

            BaseOutputs = new double[nO];
            for (int a = 0; a < nI; a++)
                Inputs[a].Vary.Base = ReadDouble(Inputs[a].CellRef);
            for (int b = 0; b < nO; b++)
                BaseOutputs[b] = ReadDouble(Outputs[b]);

            // Build the Distr for each input from its Options.
            // Use Options.VaryType when no Distr is set yet.
            for (int c = 0; c < nI; c++)
            {
                if (Inputs[c].Vary.Distr is null)
                    Inputs[c].Vary.SetVary(Inputs[c].Vary.Options.VaryType);
                // On failure LastStartError is PrepareFailed, BaseOutputs is already set and
                // Results still holds whatever it held before.
                if (!Inputs[c].Vary.ApplyOptions())
                {
                    LastStartError = IAStartError.PrepareFailed;
                    return false;
                }
            }

            Results = new IAInputResults[nI, nO];

            // ---- per-input OAT loop ----------------------------------------
            for (int d = 0; d < nI; d++)
            {
                // Progress is reported before each input, numbered from 1.
                RaiseProgress(d + 1, nI, "Impact Analysis: input " + (d + 1).ToString() + " of " + nI.ToString()
                              + (string.IsNullOrEmpty(Inputs[d].Name) ? "" : " - " + Inputs[d].Name));
                var vo = Inputs[d].Vary;
                double baseD = vo.Base;

                int totalSteps = vo.GetSteps();
                // An input with no steps keeps null Results entries, which GetBestInputs skips.
                if (totalSteps <= 0) continue;

                double[] xs = new double[totalSteps];
                for (int i = 0; i < totalSteps; i++)
                {
                    // A step whose value cannot be computed falls back to the base value.
                    if (!vo.Distr!.CalculateStepX(out double xi, i)) xi = baseD;
                    xs[i] = xi;
                }

                // The step matching the base value reuses BaseOutputs instead of recalculating; -1
                // when no step matches, so every step is recalculated.
                int baseIdx = FindIndexClose(xs, baseD);

                for (int j = 0; j < nO; j++)
                {
                    var r = new IAInputResults
                    {
                        X = (double[])xs.Clone(),
                        Y = new double[totalSteps]
                    };
                    if (baseIdx >= 0) r.Y[baseIdx] = BaseOutputs[j];
                    Results[d, j] = r;
                }

                bool constant = isConst[d];

                for (int i = 0; i < totalSteps; i++)
                {
                    if (i == baseIdx) continue;

                    // A formula cell cannot be varied, so every step gets the base outputs; the
                    // flat curve is then dropped by GetBestInputs.
                    if (!constant)
                    {
                        for (int j = 0; j < nO; j++)
                            Results[d, j].Y[i] = BaseOutputs[j];
                        continue;
                    }

                    WriteDouble(Inputs[d].CellRef, xs[i]);
                    m_wb.Calculate();
                    for (int j = 0; j < nO; j++)
                        Results[d, j].Y[i] = ReadDouble(Outputs[j]);
                }

                if (constant)
                {
                    // Restores the base value and recalculates so the next input is varied from
                    // the base state.
                    WriteDouble(Inputs[d].CellRef, baseD);
                    m_wb.Calculate();
                }
            }

            sw.Stop();
            AnalysisDurationSec = sw.Elapsed.TotalSeconds;
            return true;
        }

        /// <summary>
        /// Returns input indices sorted by output range, largest first, leaving out inputs whose
        /// range is negligible.
        /// </summary>
        public bool GetBestInputs(int idOutput, out List<int> idInputs)
        {
            idInputs = [];

            int nO = Outputs.Count;
            int nI = Inputs.Count;
            if (idOutput < 0 || idOutput >= nO) return false;
            if (nO <= 0 || nI <= 0) return false;
            // Results must match the current counts, so adding or removing inputs after a run
            // makes this return false until the next run.
            if (Results is null || Results.GetLength(0) != nI || Results.GetLength(1) != nO) return false;

            var list = new List<KeyValuePair<int, double>>();
            for (int idI = 0; idI < nI; idI++)
            {
                var rr = Results[idI, idOutput];
                if (rr is null || rr.Y is null || rr.Y.Length == 0) continue;

                double minY = rr.Y[0], maxY = rr.Y[0];
                for (int k = 1; k < rr.Y.Length; k++)
                {
                    if (rr.Y[k] < minY) minY = rr.Y[k];
                    if (rr.Y[k] > maxY) maxY = rr.Y[k];
                }

                double delta = maxY - minY;
                double scale = Math.Max(1.0, Math.Max(Math.Abs(maxY), Math.Abs(minY)));
                // Tolerance scales with magnitude, e.g. Y from 100 to 100+1e-11 gives scale 100,
                // eps 1e-10 and delta 1e-11, so the input is skipped.
                double eps = 1e-12 * scale;

                if (delta <= eps) continue; // constant output: skip
                list.Add(new KeyValuePair<int, double>(idI, delta));
            }

            // Ties keep the lower input index first, e.g. ranges {0:5, 1:8, 2:5} give 1, 0, 2.
            list.Sort((a, b) =>
            {
                if (a.Value != b.Value) return b.Value.CompareTo(a.Value);
                return a.Key.CompareTo(b.Key);
            });

            foreach (var kv in list)
                idInputs.Add(kv.Key);

            return true;
        }

        private double ReadDouble(string cellRef)
        {
            try
            {
                var cv = m_wb!.Range[cellRef].Value;
                // Non-numeric values and failed lookups both read as NaN.
                return cv.IsNumeric ? cv.NumericValue : double.NaN;
            }
            catch { return double.NaN; }
        }

        private void WriteDouble(string cellRef, double x) =>
            m_wb!.Range[cellRef].Value = x;

        private bool IsConstantCell(string cellRef)
        {
            try
            {
                // A failed lookup counts as not constant, so that cell is never written.
                return string.IsNullOrEmpty(m_wb!.Range[cellRef].Formula);
            }
            catch { return false; }
        }

        // Find index of element close to target within tolerance.
        // Uses relative+absolute epsilon. Returns -1 if not found.
        private static int FindIndexClose(double[] v, double target, double relEps = 1e-12, double absEps = 1e-12)
        {
            for (int i = 0; i < v.Length; i++)
            {
                double diff = Math.Abs(v[i] - target);
                // Returns the first match, e.g. target 2.0 and v 2.0+1e-12 give eps of about
                // 3e-12, so it matches.
                double eps = absEps + relEps * Math.Max(Math.Abs(v[i]), Math.Abs(target));
                if (diff <= eps) return i;
            }
            return -1;
        }
    }
}
