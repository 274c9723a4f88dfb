/*
 * Runs a Monte Carlo goal seek on a spreadsheet. It repeatedly sets a workbook input cell,
 * recalculates the workbook once per sample inside a native simulation model, and reduces the
 * tracked output's samples to one metric. GoalSeekOptimizer then picks the next input, until it
 * reports a solution or the trial budget runs out. Run checks the request, marks the output
 * formula, builds the model, collects the registered output cells through PrepareOutputs, and
 * hands control to RunGoalSeekLoop. Its finally block clears the cache context, writes back the
 * input and output formula, recalculates and closes the model, and results reach the caller
 * through the GoalSeek object's records and best values.
 */
#pragma warning disable IDE1006 // Naming Styles

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;

using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class GSSimulation : CyvaTra
    {
        #region Main Run entry

        /// <summary>
        /// Returns false for a null GoalSeek, no open workbook, a missing input or output
        /// reference, an unreadable input, a failed model build or output scan, or an exception.
        /// Otherwise it returns true even when no solution was found, and gs.Solved carries that
        /// outcome.
        /// </summary>
        public static bool Run(GoalSeek gs)
        {
            if (gs == null)
                return false;

            IWorkbook wb = SessionOptions.m_Workbook;
            if (wb == null)
                return false;

            if (string.IsNullOrEmpty(gs.OutputRef) || string.IsNullOrEmpty(gs.InputRef))
                return false;

            gs.Clear();
            // The duration is zeroed before the later checks, so a run that returns false early
            // does not report an earlier run's duration.
            gs.SimulationDuration = 0.0;

            try
            {
                // The temp-folder debug log is truncated at the start of each run, and any I/O
                // failure is swallowed so it cannot stop the run.
                string debugFile = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "gs_debug.log");
                System.IO.File.WriteAllText(debugFile, "");
            }
            catch { }

            // The pre-run input value is kept for two uses: the finally block writes it back, and
            // the optimizer starts its search from it.
            if (!gs.ReadCurrentInputValue(out double originalInput))
                return false;

            gs.OriginalInputValue = originalInput;

            // Prepare optimizer
            GoalSeekOptimizer optimizer = new GoalSeekOptimizer();
            optimizer.SetTarget(gs.TargetValue, gs.GetAllowedDeviationAbs());
            optimizer.SetBounds(gs.MinValue, gs.UseMin, gs.MaxValue, gs.UseMax);
            optimizer.SetInitialGuess(originalInput);

            // The output formula may be temporarily prefixed with a LantarioOutput marker
            // for the duration of the run; the original formula is restored afterwards.
            string outputCellRef = gs.OutputRef;
            string originalOutputFormula = null;
            // These flags record which changes were actually made, so the finally block undoes
            // only those.
            bool temporaryOutputFormulaModified = false;
            bool forceFirstContextSet = false;

            bool simOpened = false;
            Simulation simCore = new Simulation();
            // The stopwatch runs until the end of Run, so SimulationDuration includes model setup
            // and the restore steps, not only the trials.
            Stopwatch simulationStopwatch = Stopwatch.StartNew();

            try
            {
                // Marking happens inside the try, so if anything later fails, the finally block
                // puts the original formula back.
                temporaryOutputFormulaModified = EnsureOutputFormulaMarked(
                    wb, outputCellRef, gs.OutputName, out originalOutputFormula);

                CyvaTra.RV_EnableRegistrySignals(1);

                // The model must exist before PrepareOutputs, which opens and clears the model's
                // output list through Simulation.m_ModelPtr.
                if (!simCore.CreateSimulationModel(SessionOptions.m_WorkbookPath))
                    return false;

                // Collect the output cells registered during a full recalculation.
                if (!PrepareOutputs(wb, out string[] outputRefs))
                    return false;

                // One extra simulation is reserved for the final validation run
                // when complete results are requested.
                int maxSimulations = gs.MaxSimulations + (gs.GenerateCompleteResults ? 1 : 0);
                // Keeps the native simulation count positive. For example, MaxSimulations 0
                // without complete results would give 0 and becomes 1.
                if (maxSimulations < 1)
                    maxSimulations = 1;

                // The seeded variant also passes SessionOptions' seed mode and seed values,
                // alongside the sample and simulation counts.
                if (!SessionOptions.m_bUseFixedSeed)
                    CyvaTra.RV_SetSimulationOptions(Simulation.m_ModelPtr, SessionOptions.m_Samples, maxSimulations);
                else
                    CyvaTra.RV_SetSimulationOptionsAndSeeds(Simulation.m_ModelPtr, SessionOptions.m_Samples, maxSimulations, 1, SessionOptions.m_SeedMode, SessionOptions.m_seeds);

                if (CyvaTra.RV_RunSimulationModel(Simulation.m_ModelPtr) != 0)
                {
                    // Goal Seek trial and validation simulations are C#-driven.
                    // This context allows the project-wide sample caches to be reused
                    // across those iterations instead of being cleared at every simulation.
                    CyvaTra.RV_SetForceFirstSimulationContext(1);
                    // Recorded so that the finally block resets the context to 0 only when it was
                    // set here.
                    forceFirstContextSet = true;

                    GSSimProgress.Begin(maxSimulations, SessionOptions.m_Samples);

                    RunGoalSeekLoop(gs, wb, optimizer, outputRefs, outputCellRef);

                      // These two calls run only when the loop returns normally. If it throws,
                      // control goes straight to catch and then finally.
                      CyvaTra.RV_EndSimulationModel(Simulation.m_ModelPtr);
                      CyvaTra.LantarioSID_ClearCache();
                }
            }
            catch (Exception err)
            {
                // The finally block still runs before this false is returned.
                ImpactAnalysis.LogErr("GSSimulation.Run", err);
                return false;
            }
            finally
            {
                if (forceFirstContextSet)
                {
                    try
                    {
                        CyvaTra.RV_SetForceFirstSimulationContext(0);
                    }
                    catch
                    {
                        // ignore
                    }
                }

                try
                {
                    // The input is written back before the formula restore and the final
                    // Calculate, so the recalculated workbook shows the pre-run state.
                    wb.Range[gs.InputRef].Value = originalInput;
                }
                catch
                {
                    // ignore
                }

                if (temporaryOutputFormulaModified && originalOutputFormula != null)
                {
                    try
                    {
                        wb.Range[outputCellRef].FormulaInvariant = originalOutputFormula;
                    }
                    catch
                    {
                        // ignore
                    }
                }

                try
                {
                    wb.Calculate();
                }
                catch
                {
                    // ignore
                }

                try
                {
                    simCore.CloseSimulationModel();
                }
                catch
                {
                    // ignore
                }

                GSSimProgress.End();
            }

            // Reached only when the try block finishes without returning. The best values come
            // from every trial the optimizer accepted; validation runs are not among them.
            gs.Solved = optimizer.HasSolution();

            gs.BestInputValue = optimizer.BestInput;
            gs.BestMetricValue = optimizer.BestMetric;
            gs.BestError = optimizer.BestError;
            // Counts every record, including a Solution Validation run, so it can exceed the
            // number of target-finder trials by one.
            gs.ActualSimulationCount = gs.SimulationRecords.Count;

            simulationStopwatch.Stop();
            gs.SimulationDuration = simulationStopwatch.Elapsed.TotalSeconds;

            return true;
        }

        #endregion

        #region Main loop: search + final Solution Validation (one simulation model)

        /// <summary>
        /// Runs the target-finder trials and the optional final validation run inside
        /// one simulation model, so they share the same simulation cache and seeds.
        /// </summary>
        private static void RunGoalSeekLoop(GoalSeek gs, IWorkbook wb, GoalSeekOptimizer optimizer, string[] outputRefs, string outputCellRef)
        {
            int outCount = outputRefs.Length;

            // This counts only target-finder simulations.
            int sim = 0;
            bool finalInputRunStarted = false;
            bool finalInputRunCompleted = false;
            bool validationStarted = false;

            // Each pass is one native simulation, whose count was set in Run. The loop ends when
            // the native side refuses another simulation or one of the returns below is reached.
            while (CyvaTra.RV_StartSimulation(Simulation.m_ModelPtr) != 0)
            {
                // A validation pass is flagged by the pass before it, and it reuses the
                // optimizer's best input instead of asking for a new one.
                bool isValidationStart = finalInputRunStarted;

                double input;

                if (!isValidationStart)
                {
                    input = optimizer.SuggestNextValue();
                }
                else
                {
                    // Re-run the best input found by the optimizer.
                    input = optimizer.BestInput;
                }

                // During validation, sim already equals the trial count, so progress shows one
                // past the last trial. For example, after three trials it shows trial 4.
                GSSimProgress.SetTrial(sim + 1);

                try
                {
                    // A failed write is ignored, and the trial then runs with whatever value the
                    // cell already held.
                    wb.Range[gs.InputRef].Value = input;
                }
                catch
                {
                    // ignore
                }

                // The capacity is at least 16, so a zero or tiny sample setting still gives a
                // usable list.
                List<double> outputSamples = new List<double>(Math.Max(16, SessionOptions.m_Samples));

                int sampleCount = 0;

                while (CyvaTra.RV_StartSample(Simulation.m_ModelPtr) != 0)
                {
                    GSSimProgress.SetSample(++sampleCount);

                    // The workbook is recalculated before any output is read, so every value saved
                    // belongs to this sample.
                    wb.Calculate();

                    CellValue cv;

                    for (int i = 0; i < outCount; ++i)
                    {
                        cv = wb.Range[outputRefs[i]].Value;

                        // Text, error or blank results are saved as NaN, so each output index
                        // still gets exactly one value per sample.
                        double val = cv.IsNumeric ? cv.NumericValue : double.NaN;

                        CyvaTra.RV_SaveVariableSample(Simulation.m_ModelPtr, i, val);
                    }

                    // The tracked output is read on its own because only its samples feed the
                    // metric. The outputRefs values go to the native model.
                    CellValue outputCv = wb.Range[outputCellRef].Value;

                    outputSamples.Add(outputCv.IsNumeric ? outputCv.NumericValue : double.NaN);

                    // A zero result ends the sample loop early, and the samples gathered so far
                    // are still used for the metric.
                    if (CyvaTra.RV_EndSample(Simulation.m_ModelPtr) == 0)
                    {
                        break;
                    }
                }

                CyvaTra.RV_EndSimulation(Simulation.m_ModelPtr);

                // A NaN metric marks the record invalid, but for a target-finder trial it is still
                // passed to the optimizer.
                double metricValue = GoalSeekStats.CalcMetric(outputSamples, gs.Metric, gs.PercentileFraction, gs.ProbValue);

                GoalSeek.GSRecord rec = new GoalSeek.GSRecord
                {
                    InputValue = input,
                    MetricValue = metricValue,
                    IsFinalRun = isValidationStart,
                    Valid = !double.IsNaN(metricValue),
                    OutputSamples = outputSamples,
                    Name = isValidationStart ? "Solution Validation" : "Target Finder " + (sim + 1).ToString()
                };

                gs.SimulationRecords.Add(rec);

                // The validation record is never added as a trial, so it cannot change the
                // optimizer's best values.
                if (isValidationStart)
                {
                    finalInputRunStarted = false;
                    finalInputRunCompleted = true;

                    return;
                }

                optimizer.AddTrial(input, metricValue);

                sim = sim + 1;

                if (optimizer.HasSolution())
                {
                    // When complete results are requested, the loop goes round once more, and the
                    // next RV_StartSimulation uses the extra simulation reserved in Run.
                    if (gs.GenerateCompleteResults && !finalInputRunCompleted)
                    {
                        // Run the best input once more inside the same simulation model
                        // as the Solution Validation record.
                        finalInputRunStarted = true;

                        continue;
                    }

                    return;
                }

                // For example, MaxSimulations 3 with no solution stops after records Target Finder
                // 1, 2 and 3.
                if (sim >= gs.MaxSimulations)
                    return;
            }
        }

        #endregion Main loop


        #region Prepare outputs (test which cells are outputs)

        /// <summary>
        /// Finds the output cells by fully rebuilding the workbook in test-outputs mode, during
        /// which outputs register themselves in Simulation.m_OutputRefsList. If that rebuild
        /// throws, it returns false with an empty array.
        /// </summary>
        private static bool PrepareOutputs(IWorkbook wb, out string[] outputRefs)
        {
            // The out value is set first, so the failure path returns an empty array.
            outputRefs = new string[0];

            Simulation.FindAllLantarioFunctions();

            // Clear existing output refs
            CyvaTra.RV_OpenSimulationData(Simulation.m_ModelPtr);
            // The list is cleared between RV_OpenSimulationData and RV_CloseSimulationData.
            Simulation.m_OutputRefsList.Clear();
            CyvaTra.RV_CloseSimulationData(Simulation.m_ModelPtr);

            Simulation.m_OutputRefsSet.Clear();

            // The mode flag must be on during CalculateFullRebuild and is turned off on both the
            // success and failure paths.
            Simulation.g_TestOutputsMode = true;
            try
            {
                wb.CalculateFullRebuild();
            }
            catch
            {
                Simulation.g_TestOutputsMode = false;
                CyvaTra.RV_CloseSimulationData(Simulation.m_ModelPtr);

                return false;
            }

            // Array position becomes the variable index passed to RV_SaveVariableSample in
            // RunGoalSeekLoop, so the order must not change between here and the loop.
            outputRefs = Simulation.m_OutputRefsList.ToArray();
            Simulation.g_TestOutputsMode = false;

            // Unregister temporary LantarioSimFunction registered by FindAllLantarioFunctions
            Simulation.UnregisterVolatileSimFunction(ref SessionOptions.m_Workbook);

            return true;
        }

        #endregion Prepare outputs


        #region Output marker / formula probe

        /// <summary>
        /// Prefixes the output cell's formula with a LantarioOutput marker unless it already
        /// contains an output or input marker. Returns true if the formula was changed;
        /// the original formula is returned so it can be restored.
        /// </summary>
        private static bool EnsureOutputFormulaMarked(
            IWorkbook wb,
            string cellRef,
            string outputName,
            out string originalFormula)
        {
            // A null value here tells Run there is nothing to restore.
            originalFormula = null;

            try
            {
                string formula = wb.Range[cellRef].FormulaInvariant;

                if (string.IsNullOrEmpty(formula))
                    return false;

                originalFormula = formula;

                // An already-marked formula is left as written. originalFormula is set, but the
                // false return means Run restores nothing.
                if (HasOutputOrInputMarker(formula))
                    return false;

                // Without an output name, the cell reference itself, such as B7, becomes the
                // marker's label.
                string name = string.IsNullOrEmpty(outputName) ? cellRef : outputName;
                string normalizedReference = RemoveLeadingEqual(formula.Trim());

                if (normalizedReference.Length == 0)
                    return false;

                // Example: a cell holding "=A1*2" with the name Profit becomes
                // =LantarioOutput("Profit")+A1*2. Without parentheses, the original text is added
                // as written.
                string markedFormula = "=LantarioOutput(\"" + EscapeExcelString(name) + "\")+" + normalizedReference;

                if (string.Equals(markedFormula, formula, StringComparison.Ordinal))
                    return false;

                wb.Range[cellRef].FormulaInvariant = markedFormula;

                return true;
            }
            catch
            {
                // Any exception reports "not changed", even if originalFormula was already set.
                return false;
            }
        }

        private static bool HasOutputOrInputMarker(string formula)
        {
            if (string.IsNullOrEmpty(formula))
                return false;

            // The match is a case-insensitive substring search, so the marker text found anywhere
            // in the formula counts.
            return formula.IndexOf("LantarioOutput(", StringComparison.OrdinalIgnoreCase) >= 0 ||
                   formula.IndexOf("LantarioInput(", StringComparison.OrdinalIgnoreCase) >= 0;
        }

        private static string EscapeExcelString(string text)
        {
            if (string.IsNullOrEmpty(text))
                return "";

            // Quotes are doubled for a formula string literal. For example, Q"1 becomes Q""1.
            return text.Replace("\"", "\"\"");
        }

        private static string RemoveLeadingEqual(string formula)
        {
            if (string.IsNullOrEmpty(formula))
                return "";

            string result = formula.Trim();

            // For example, "=  A1*2" becomes "A1*2".
            if (result.Length > 0 && result[0] == '=')
                result = result.Substring(1).TrimStart();

            return result;
        }

        #endregion Output marker / formula probe
    }
}
