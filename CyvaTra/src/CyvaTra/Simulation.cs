using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Runs the simulation of the session workbook through the native simulation model: the
    /// workbook is recalculated once per sample and the values of its output and input cells are
    /// handed to the engine. One model is open at a time; its pointer is shared by the analyses
    /// (impact analysis, target finder, extreme scenarios) and by the LantarioInput/LantarioOutput
    /// functions that register their cells in it.
    /// </summary>
    public class Simulation : CyvaTra
    {
        /// <summary>
        /// The open simulation model, 0 when none is open.
        /// </summary>
        public static ulong m_ModelPtr = 0;

        /// <summary>
        /// While set, a full recalculation registers the model's variables (LantarioOutput,
        /// LantarioInput, precision and stop functions) instead of computing them.
        /// </summary>
        public static bool g_TestOutputsMode = false;

        /// <summary>
        /// The cells registered in test-outputs mode, in registration order: the index of a cell
        /// here is its variable index in RV_SaveVariableSample. The set mirrors the list for fast
        /// lookup.
        /// </summary>
        public static List<string> m_OutputRefsList = new List<string>();
        public static HashSet<string> m_OutputRefsSet = new HashSet<string>();

        /// <summary>
        /// The function types FindAllLantarioFunctions had to register in the session workbook;
        /// UnregisterVolatileSimFunction removes them again.
        /// </summary>
        private static List<Type> m_TemporaryFunctions = new List<Type>();

        /// <summary>
        /// Progress counters of the running simulation (1-based), read by the progress window.
        /// </summary>
        public int CurrentSimulation { get; private set; }
        public int CurrentSample { get; private set; }

        /// <summary>
        /// Creates the simulation model for the workbook at WorkbookPath; false when the engine
        /// refuses.
        /// </summary>
        public bool CreateSimulationModel(string WorkbookPath)
        {
            ulong ModelPtr;
            if (RV_CreateSimulationModel(WorkbookPath ?? "", out ModelPtr) == 0 || ModelPtr == 0)
            {
                m_ModelPtr = 0;
                return false;
            }
            m_ModelPtr = ModelPtr;
            return true;
        }

        public void CloseSimulationModel()
        {
            if (m_ModelPtr != 0)
                RV_CloseSimulationModel_Safe(ref m_ModelPtr);
            m_ModelPtr = 0;
        }

        /// <summary>
        /// Frees what the engine holds for the session; called when the window closes.
        /// </summary>
        public static void Free()
        {
            RV_Free();
        }

        /// <summary>
        /// Makes sure every Lantario function is registered in the session workbook before the
        /// test-outputs recalculation, so LantarioOutput/LantarioInput and the other simulation
        /// functions of the model are found by it. The types registered here are remembered and
        /// removed by UnregisterVolatileSimFunction.
        /// </summary>
        public static void FindAllLantarioFunctions()
        {
            IWorkbook wb = SessionOptions.m_Workbook;
            if (wb == null)
                return;

            foreach (Type t in LantarioFunctionsRegistrator.m_allFunctions)
            {
                string name = ((DevExpress.Spreadsheet.Functions.IFunction)Activator.CreateInstance(t)).Name;
                if (!wb.Functions.GlobalCustomFunctions.Contains(name))
                {
                    if (LantarioFunctionsRegistrator.RegisterFunction(ref wb, t))
                        m_TemporaryFunctions.Add(t);
                }
            }
        }

        /// <summary>
        /// Removes the functions FindAllLantarioFunctions registered for the test-outputs pass.
        /// </summary>
        public static void UnregisterVolatileSimFunction(ref IWorkbook workbook)
        {
            if (workbook == null)
                return;

            foreach (Type t in m_TemporaryFunctions)
                LantarioFunctionsRegistrator.UnregisterFunction(ref workbook, t);
            m_TemporaryFunctions.Clear();
        }

        /// <summary>
        /// The kind of value the cell's number format shows, sent with the format string of a
        /// model variable: 0 general or number, 1 percentage, 2 currency, 3 date or time.
        /// </summary>
        public static int detect_custom_var_type(ref Cell cell)
        {
            string format = "";
            try
            {
                format = cell.NumberFormat ?? "";
            }
            catch
            {
                return 0;
            }

            // Quoted text and bracketed sections (colours, conditions) say nothing about the
            // kind of value, except a [$...] currency section.
            StringBuilder sb = new StringBuilder();
            bool inQuotes = false;
            for (int i = 0; i < format.Length; i++)
            {
                char ch = format[i];
                if (ch == '"') { inQuotes = !inQuotes; continue; }
                if (inQuotes) continue;
                if (ch == '[')
                {
                    int end = format.IndexOf(']', i);
                    if (end < 0) break;
                    if (i + 1 < format.Length && format[i + 1] == '$')
                        sb.Append('$');
                    i = end;
                    continue;
                }
                sb.Append(ch);
            }
            string f = sb.ToString();

            if (f.IndexOf('%') >= 0)
                return 1;
            if (f.IndexOfAny(new char[] { '$', '€', '£', '¥', '¤' }) >= 0)
                return 2;
            string lower = f.ToLowerInvariant().Replace("general", "");
            if (lower.IndexOfAny(new char[] { 'y', 'm', 'd', 'h', 's' }) >= 0)
                return 3;
            return 0;
        }

        /// <summary>
        /// The engine's text for its last error; when it gives none, a message naming the call
        /// that failed.
        /// </summary>
        private static string GetEngineError(string FailedCall)
        {
            StringBuilder buffer = new StringBuilder(1024);
            try
            {
                RV_GetSimErrorString_ToBuffer(buffer, buffer.Capacity);
            }
            catch
            {
            }
            string error = buffer.ToString().Trim();
            if (error.Length == 0)
                error = "Error: " + FailedCall + " failed";
            return error;
        }

        /// <summary>
        /// Runs Simulations x Samples recalculations of the workbook through the simulation model
        /// and saves the results. Returns false, with the engine's error text in ErrorMsg, when the
        /// model cannot be created or run. The model created by InitDocument is used when it is
        /// open; otherwise one is created for WorkbookPath.
        /// </summary>
        public bool StartSimulation(string WorkbookPath, ref IWorkbook Workbook, int Simulations, int Samples, bool bUseFixedSeed, int SeedMode, uint[] seeds, out string ErrorMsg)
        {
            ErrorMsg = "";
            CurrentSimulation = 0;
            CurrentSample = 0;

            if (Workbook == null)
            {
                ErrorMsg = "Error: no workbook is loaded";
                return false;
            }

            try
            {
                if (m_ModelPtr == 0 && !CreateSimulationModel(WorkbookPath))
                {
                    ErrorMsg = GetEngineError("RV_CreateSimulationModel");
                    return false;
                }

                // Registration pass: the model's inputs and outputs register themselves during a full
                // recalculation in test-outputs mode.
                string[] outputRefs;
                FindAllLantarioFunctions();
                RV_OpenSimulationData(m_ModelPtr);
                m_OutputRefsList.Clear();
                RV_CloseSimulationData(m_ModelPtr);
                m_OutputRefsSet.Clear();

                g_TestOutputsMode = true;
                try
                {
                    Workbook.CalculateFullRebuild();
                }
                finally
                {
                    g_TestOutputsMode = false;
                }
                outputRefs = m_OutputRefsList.ToArray();
                UnregisterVolatileSimFunction(ref Workbook);

                if (!SessionOptions.ApplySpecialEmbeddedReportsRanges())
                {
                    ErrorMsg = GetEngineError("RV_AddSpecialEmbeddedReportsRange");
                    return false;
                }

                Simulations = Math.Max(1, Simulations);
                if (!bUseFixedSeed || seeds == null)
                    RV_SetSimulationOptions(m_ModelPtr, Samples, Simulations);
                else
                    RV_SetSimulationOptionsAndSeeds(m_ModelPtr, Samples, Simulations, 1, SeedMode, seeds);

                if (RV_RunSimulationModel(m_ModelPtr) == 0)
                {
                    ErrorMsg = GetEngineError("RV_RunSimulationModel");
                    return false;
                }

                int outputCount = outputRefs.Length;
                while (RV_StartSimulation(m_ModelPtr) != 0)
                {
                    CurrentSimulation++;
                    CurrentSample = 0;

                    while (RV_StartSample(m_ModelPtr) != 0)
                    {
                        CurrentSample++;
                        // Each sample recalculates the workbook, so the sampling functions draw new
                        // values and the outputs follow them.
                        Workbook.Calculate();

                        for (int i = 0; i < outputCount; i++)
                        {
                            CellValue cv = Workbook.Range[outputRefs[i]].Value;
                            // Non-numeric results (errors, text) are saved as NaN.
                            RV_SaveVariableSample(m_ModelPtr, i, cv.IsNumeric ? cv.NumericValue : double.NaN);
                        }

                        if (RV_EndSample(m_ModelPtr) == 0)
                            break;
                    }

                    RV_EndSimulation(m_ModelPtr);
                }

                RV_EndSimulationModel(m_ModelPtr);
                LantarioSID_ClearCache();

                // The results stay in the engine's temporary results file; an options file may name
                // the file they are saved to as well.
                SessionOptions.m_ResultsPath = Marshal.PtrToStringUni(RV_Model_GetPathOfTemporarySimulationResultsFile(m_ModelPtr)) ?? "";
                if (!string.IsNullOrEmpty(SessionOptions.m_VMRS_FileName))
                {
                    if (RV_Model_SaveSimulationResultsToFile(m_ModelPtr, SessionOptions.m_VMRS_FileName) == 0)
                    {
                        ErrorMsg = GetEngineError("RV_Model_SaveSimulationResultsToFile");
                        Workbook.Calculate();
                        return false;
                    }
                }

                // The workbook shows the values of the last sample; recalculate once more.
                Workbook.Calculate();
                return true;
            }
            catch (Exception e)
            {
                // A failure of the workbook or of a native call ends the run with its message
                // instead of an exception.
                ImpactAnalysis.LogErr("Simulation.StartSimulation", e);
                ErrorMsg = e.Message;
                return false;
            }
        }
    }
}
