/*
 * Runs a stress simulation of the session workbook: one baseline pass, then one pass per simulated
 * distribution, each with that distribution's formula written into its owner cell. Run marks the
 * reference output cell, builds the model, discovers outputs with PrepareOutputs, sets samples and
 * seeds, and hands control to RunScenarioLoop. Each sample's output value is appended to
 * sa.StressSimulationResults at the scenario's index. Afterwards the model results are saved to a
 * temporary snapshot file. The finally block resets the context flag, ends progress, restores the
 * output formula and closes the model. Shared state lives in static Simulation and SessionOptions
 * fields.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

namespace CyvaTra
{
    public class ESASimulation : CyvaTra
    {
        /// <summary>
        /// Returns false for a missing scenario, workbook or output reference, a failed model or
        /// output setup, or an exception. It returns true even when the model run does not start,
        /// in which case the result lists stay empty.
        /// </summary>
        public static bool Run(ExtremeScenario sa)
        {
            if (sa == null)
                return false;

            IWorkbook wb = SessionOptions.m_Workbook;
            if (wb == null)
                return false;

            string refOutput = sa.RefOutput;
            if (string.IsNullOrEmpty(refOutput))
                return false;

            sa.SimulationDuration = 0;

            List<ESADistributionFormula> distributions = sa.GetSimulatedDistributions();
            // Three distributions give four simulations, and index 0 is always the baseline.
            int simulationCount = 1 + distributions.Count;

            sa.StressSimulationResults.Clear();
            for (int i = 0; i < simulationCount; i++)
            {
                ExtremeScenario.StressResult item = new ExtremeScenario.StressResult();
                // The baseline result carries a null distribution; result i is paired with
                // distributions[i − 1].
                item.Distribution = (i == 0) ? null : distributions[i - 1];
                sa.StressSimulationResults.Add(item);
            }

            string outputCellRef = refOutput;

            string originalOutputFormula = null;
            bool outputFormulaWasChanged = false;
            bool forceFirstSimulationContextSet = false;
            Simulation simCore = new Simulation();
            Stopwatch sw = Stopwatch.StartNew();

            try
            {
                // The output cell is marked before outputs are discovered in PrepareOutputs, and
                // its original formula is kept so the finally block can put it back.
                outputFormulaWasChanged = EnsureOutputFormulaMarked(wb, outputCellRef, sa.OutputName, out originalOutputFormula);

                RV_EnableRegistrySignals(1);

                if (!simCore.CreateSimulationModel(SessionOptions.m_WorkbookPath))
                    return false;

                string[] outputRefs;

                if (!PrepareOutputs(wb, out outputRefs))
                    return false;

                if (!SessionOptions.m_bUseFixedSeed)
                    RV_SetSimulationOptions(Simulation.m_ModelPtr, SessionOptions.m_Samples, simulationCount);
                else
                    RV_SetSimulationOptionsAndSeeds(Simulation.m_ModelPtr, SessionOptions.m_Samples, simulationCount,
                                                          1, SessionOptions.m_SeedMode, SessionOptions.m_seeds);

                TrySetSimulationNames(distributions, simulationCount);

                // A nonzero return starts the scenario loop; on zero, nothing is sampled.
                if (RV_RunSimulationModel(Simulation.m_ModelPtr) != 0)
                {
                    RV_SetForceFirstSimulationContext(1);
                    // Recorded so the finally block resets this flag only when it was actually
                    // set.
                    forceFirstSimulationContextSet = true;

                    ESASimProgress.Begin(simulationCount, SessionOptions.m_Samples);

                    RunScenarioLoop(sa, wb, distributions, outputRefs, outputCellRef);

                    RV_EndSimulationModel(Simulation.m_ModelPtr);
                    LantarioSID_ClearCache();

                    // Recalculates after the loop, when every scenario formula has already been
                    // restored.
                    wb.Calculate();

                    sa.LastSnapshotPath = "";
                    try
                    {
                        string snapPath = Path.Combine(Path.GetTempPath(), @"ESA_snapshot.vmrs");
                        // Any previous snapshot is removed first, so the existence check below
                        // reflects this save alone.
                        try { if (File.Exists(snapPath)) File.Delete(snapPath); } catch { }
                        try { RV_BuildEsaChartTemplate(Simulation.m_ModelPtr, sa.RefOutput ?? ""); } catch { }
                        int saveRc = RV_Model_SaveSimulationResultsToFile(Simulation.m_ModelPtr, snapPath);
                        if (File.Exists(snapPath)) sa.LastSnapshotPath = snapPath;

                        try {
                            // Appends the save return code and whether the file exists to a
                            // temporary log; failures to write the log are ignored.
                            File.AppendAllText(Path.Combine(Path.GetTempPath(), "esa_snapshot.log"),
                                string.Format("SaveResults rc={0} vmrs=[{1}] exists={2}\r\n", saveRc, snapPath, File.Exists(snapPath)));
                        } catch { }
                    }
                    catch { sa.LastSnapshotPath = ""; }

                }
            }
            catch (Exception e)
            {
                ImpactAnalysis.LogErr("ESASimulation.Run", e);
                return false;
            }
            finally
            {
                // The finally block also runs on the early returns after model creation or output
                // preparation fails.
                if (forceFirstSimulationContextSet)
                {
                    try { RV_SetForceFirstSimulationContext(0); } catch { }
                }

                ESASimProgress.End();

                if (outputFormulaWasChanged && originalOutputFormula != null)
                {
                    try
                    {
                        // Writes back only a formula that EnsureOutputFormulaMarked actually
                        // changed.
                        wb.Range[outputCellRef].FormulaInvariant = originalOutputFormula;
                    }
                    catch
                    {
                    }
                }

                try { simCore.CloseSimulationModel(); } catch { }
            }

            // Reached only when no exception occurred; the timing includes setup and snapshot
            // saving, and the duration stays 0 on a failed run.
            sw.Stop();
            sa.SimulationDuration = sw.Elapsed.TotalSeconds;
            return true;
        }

        /// <summary>
        /// The outer loop runs once per simulation the model starts, and simulationIndex selects
        /// both the result slot and distributions[simulationIndex − 1]. Each sample recalculates
        /// the workbook, saves every discovered output by position, and appends the reference
        /// output value.
        /// </summary>
        private static void RunScenarioLoop(ExtremeScenario sa, IWorkbook wb,
            List<ESADistributionFormula> distributions,
            string[] outputRefs, string outputCellRef)
        {
            int outputCount = outputRefs.Length;
            int simulationIndex = 0;

            while (RV_StartSimulation(Simulation.m_ModelPtr) != 0)
            {
                ESASimProgress.SetScenario(simulationIndex + 1);

                ESADistributionFormula activeDist = null;
                // An index with no matching distribution runs without any formula substitution.
                if (simulationIndex > 0 && (simulationIndex - 1) < distributions.Count)
                {
                    activeDist = distributions[simulationIndex - 1];
                    ApplyScenarioFormula(wb, activeDist);
                }

                int sampleIdx = 0;
                try
                {
                while (RV_StartSample(Simulation.m_ModelPtr) != 0)
                {
                    ESASimProgress.SetSample(++sampleIdx);
                    wb.Calculate();

                    for (int outNo = 0; outNo < outputCount; outNo++)
                    {
                        CellValue cv = wb.Range[outputRefs[outNo]].Value;
                        // A non-numeric cell is stored as NaN, which the report statistics later
                        // drop through FiniteArray.
                        double v = cv.IsNumeric ? cv.NumericValue : double.NaN;
                        RV_SaveVariableSample(Simulation.m_ModelPtr, outNo, v);
                    }

                    CellValue oc = wb.Range[outputCellRef].Value;
                    double outVal = oc.IsNumeric ? oc.NumericValue : double.NaN;
                    if (simulationIndex >= 0 && simulationIndex < sa.StressSimulationResults.Count)
                        sa.StressSimulationResults[simulationIndex].Outputs.Add(outVal);

                    // A zero from RV_EndSample ends sampling for the current simulation early.
                    if (RV_EndSample(Simulation.m_ModelPtr) == 0)
                        break;
                }

                }
                finally
                {
                    // Restoring in finally puts the original formula back even if a sample throws.
                    if (activeDist != null)
                        RestoreScenarioFormula(wb, activeDist);
                }

                RV_EndSimulation(Simulation.m_ModelPtr);
                simulationIndex++;
            }
        }

        /// <summary>
        /// Errors are swallowed, so a failed write leaves the scenario running with the cell's
        /// existing formula.
        /// </summary>
        private static void ApplyScenarioFormula(IWorkbook wb, ESADistributionFormula d)
        {
            if (d == null || d.OwnerRange == null) return;
            try
            {
                wb.Range[d.OwnerRange.Ref].FormulaInvariant = EnsureLeadingEqual(d.MakeOwnerFormula());
            }
            catch { }
        }

        private static void RestoreScenarioFormula(IWorkbook wb, ESADistributionFormula d)
        {
            if (d == null || d.OwnerRange == null) return;
            try
            {
                wb.Range[d.OwnerRange.Ref].FormulaInvariant = EnsureLeadingEqual(d.OwnerRange.OriginalFormula);
            }
            catch { }
        }

        /// <summary>
        /// Clears the known output references, then runs a full rebuild with g_TestOutputsMode on;
        /// that rebuild is what fills m_OutputRefsList, which is copied afterwards. A failed
        /// rebuild returns false with an empty array.
        /// </summary>
        private static bool PrepareOutputs(IWorkbook wb, out string[] outputRefs)
        {
            outputRefs = new string[0];

            Simulation.FindAllLantarioFunctions();
            // The output list is cleared between opening and closing the model's simulation data.
            RV_OpenSimulationData(Simulation.m_ModelPtr);
            Simulation.m_OutputRefsList.Clear();
            RV_CloseSimulationData(Simulation.m_ModelPtr);
            Simulation.m_OutputRefsSet.Clear();

            Simulation.g_TestOutputsMode = true;
            try
            {
                wb.CalculateFullRebuild();
            }
            catch
            {
                Simulation.g_TestOutputsMode = false;
                RV_CloseSimulationData(Simulation.m_ModelPtr);
                return false;
            }

            outputRefs = Simulation.m_OutputRefsList.ToArray();
            Simulation.g_TestOutputsMode = false;
            // Passes SessionOptions.m_Workbook by reference after the outputs have been read.
            Simulation.UnregisterVolatileSimFunction(ref SessionOptions.m_Workbook);
            return true;
        }

        /// <summary>
        /// Names the simulations "Baseline" and then each distribution's name, using an empty name
        /// for a null entry; any error is ignored.
        /// </summary>
        private static void TrySetSimulationNames(List<ESADistributionFormula> distributions, int simulationCount)
        {
            try
            {
                string[] names = new string[simulationCount];
                names[0] = @"Baseline";
                for (int i = 0; i < distributions.Count; i++)
                    names[i + 1] = (distributions[i] != null) ? distributions[i].GetName() : @"";
                RV_SetSimulationNames(Simulation.m_ModelPtr, names, simulationCount);
            }
            catch { }
        }

        /// <summary>
        /// Prepends LantarioOutput(name)+ to the cell formula. Returns true only when the cell was
        /// actually changed, and that result is what controls restoring it later.
        /// </summary>
        private static bool EnsureOutputFormulaMarked(IWorkbook wb, string cellRef, string outputName, out string originalFormula)
        {
            originalFormula = null;

            try
            {
                string formula = wb.Range[cellRef].FormulaInvariant;
                // A cell with no formula, such as a constant or a blank, is left unmarked.
                if (string.IsNullOrEmpty(formula))
                    return false;

                originalFormula = formula;

                // originalFormula is already set at this point, but Run restores it only when this
                // method returns true.
                if (HasOutputOrInputMarker(formula))
                    return false;

                string name = string.IsNullOrEmpty(outputName) ? cellRef : outputName;
                string baseFormula = RemoveLeadingEqual(formula.Trim());
                if (baseFormula.Length == 0)
                    return false;

                // For the formula "=A1*2" and the name Profit, this builds
                // =LantarioOutput("Profit")+A1*2; an empty output name falls back to the cell
                // reference.
                string newFormula = "=LantarioOutput(\"" + EscapeExcelString(name) + "\")+" + baseFormula;
                if (string.Equals(newFormula, formula, StringComparison.Ordinal))
                    return false;

                wb.Range[cellRef].FormulaInvariant = newFormula;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Case-insensitive substring check, so a formula that already uses either function
        /// anywhere is not marked again.
        /// </summary>
        private static bool HasOutputOrInputMarker(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return false;
            return formula.IndexOf("LantarioOutput(", StringComparison.OrdinalIgnoreCase) >= 0
                || formula.IndexOf("LantarioInput(", StringComparison.OrdinalIgnoreCase) >= 0;
        }
        /// <summary>
        /// Doubles quotes as Excel string literals require: a"b becomes a""b.
        /// </summary>
        private static string EscapeExcelString(string text)
        {
            if (string.IsNullOrEmpty(text)) return "";
            return text.Replace("\"", "\"\"");
        }

        /// <summary>
        /// Trims the text and drops one leading '=' with the spaces after it: "= A1" becomes "A1".
        /// </summary>
        private static string RemoveLeadingEqual(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return "";
            string f = formula.Trim();
            if (f.Length > 0 && f[0] == '=') f = f.Substring(1).TrimStart();
            return f;
        }

        /// <summary>
        /// Null gives "", "A1" gives "=A1", and "=A1" stays the same after trimming.
        /// </summary>
        private static string EnsureLeadingEqual(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return formula ?? "";
            string f = formula.Trim();
            if (f.Length > 0 && f[0] != '=') f = "=" + f;
            return f;
        }
    }
}
