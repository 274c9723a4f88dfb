using System;
using System.Collections.Generic;
using DevExpress.Data.Filtering;
using CyvaTra.MyForms;

namespace CyvaTra
{
    /// <summary>
    /// Holds the configuration and results of a 1-D "Goal Seek About Cell" analysis.
    /// </summary>
    /// <remarks>
    /// Similar in shape to <see cref="ExtremeScenario"/>: it is a per-model
    /// singleton created via <see cref="CreateFromModel"/> and cleared with
    /// <see cref="Clear"/>.
    /// </remarks>
    public class GoalSeek
    {
        /// <summary>One simulation run of the goal-seek iteration.</summary>
        public class GSRecord
        {
            public double InputValue;
            public double MetricValue;
            public bool IsFinalRun;
            public string Name = "";
            public List<double> OutputSamples = new List<double>();
            public bool Valid = true;
        }

        //------------------------------------------------------------------
        // Output (target) cell
        //------------------------------------------------------------------
        public string OutputRef = "";
        public string OutputName = "";

        //------------------------------------------------------------------
        // Input (constant) cell whose value we iterate on
        //------------------------------------------------------------------
        public string InputRef = "";

        //------------------------------------------------------------------
        // Target statistic definition
        //------------------------------------------------------------------
        public GSMetric Metric = GSMetric.Mean;

        /// <summary>1..100 when <see cref="Metric"/> is <see cref="GSMetric.Percentile"/>.</summary>
        public int Percentile = 50;

        /// <summary><see cref="Percentile"/> expressed as a fraction (0..1).</summary>
        public double PercentileFraction
        {
            // Integer percentile divided by 100.0 in floating point, so 25 gives 0.25 and not 0
            // from integer division.
            get { return Percentile / 100.0; }
        }

        /// <summary>Target output value we are trying to hit.</summary>
        public double TargetValue = 0.0;

        /// <summary>
        /// Reference value for <see cref="GSMetric.ProbBelowEqualValue"/> /
        /// <see cref="GSMetric.ProbAboveValue"/>: the LantarioDataProbability(var,
        /// data) / LantarioDataProbability(data, var) constant.
        /// </summary>
        public double ProbValue = 0.0;

        //------------------------------------------------------------------
        // Bounds on the searched input
        //------------------------------------------------------------------
        public bool UseMin = false;
        public bool UseMax = false;
        public double MinValue = 0.0;
        public double MaxValue = 0.0;

        //------------------------------------------------------------------
        // Stopping criteria
        //------------------------------------------------------------------
        public int MaxSimulations = 100;
        public GSPrecisionType PrecisionType = GSPrecisionType.Percent;
        public double PrecisionValue = 1.0;

        //------------------------------------------------------------------
        // Behaviour
        //------------------------------------------------------------------
        public bool GenerateCompleteResults = true;

        //------------------------------------------------------------------
        // Results
        //------------------------------------------------------------------
        public List<GSRecord> SimulationRecords = new List<GSRecord>();
        public bool Solved = false;
        public int ActualSimulationCount = 0;
        public double BestInputValue = 0.0;
        public double BestMetricValue = 0.0;
        public double BestError = double.PositiveInfinity;
        public double OriginalInputValue = 0.0;
        public double SimulationDuration = 0.0;

        //------------------------------------------------------------------
        // Per-model instance cache, identical pattern to ExtremeScenario.
        //------------------------------------------------------------------
        private static readonly Dictionary<string, GoalSeek> s_InstancesByModel =
            new Dictionary<string, GoalSeek>(StringComparer.OrdinalIgnoreCase);

        public static GoalSeek CreateFromModel()
        {
            // Key rule: same path, ignoring case, gives the same instance. Unsaved workbooks all
            // share the "default" instance.
            string modelName = GetModelName();
            GoalSeek instance;
            if (s_InstancesByModel.TryGetValue(modelName, out instance) && instance != null)
                return instance;

            instance = new GoalSeek();
            s_InstancesByModel[modelName] = instance;
            return instance;
        }

        public static void ClearCache()
        {
            s_InstancesByModel.Clear();
        }

        private static string GetModelName()
        {
            try
            {
                string path = SessionOptions.m_WorkbookPath;
                return string.IsNullOrEmpty(path) ? "default" : path;
            }
            catch
            {
                return "default";
            }
        }

        /// <summary>Resets run state (but keeps the configured refs and settings).</summary>
        public void Clear()
        {
            // BestInputValue, BestMetricValue and OriginalInputValue are not reset here. They keep
            // the last run's values until the runner overwrites them.
            SimulationRecords.Clear();
            Solved = false;
            ActualSimulationCount = 0;
            BestError = double.PositiveInfinity;
            SimulationDuration = 0.0;
        }

        //------------------------------------------------------------------
        // Validation of the configured refs.
        //------------------------------------------------------------------

        /// <summary>
        /// Validates and stores the output (target) cell reference. Returns
        /// false if the ref is empty, does not resolve to a single formula cell.
        /// </summary>
        public bool SetOutputRef(string strRef)
        {
            // Cleared first, so any failure leaves OutputRef empty.
            OutputRef = "";
            if (string.IsNullOrEmpty(strRef))
                return false;

            try
            {
                var doc = SessionOptions.m_Workbook;
                if (doc == null)
                    return false;
                DevExpress.Spreadsheet.CellRange cr = doc.Range[strRef];
                if (cr == null || cr.RowCount != 1 || cr.ColumnCount != 1)
                    return false;

                DevExpress.Spreadsheet.Cell cell = cr.Worksheet.Cells[cr.TopRowIndex, cr.LeftColumnIndex];
                if (string.IsNullOrEmpty(cell.Formula))
                    return false; // target must be a formula cell

                OutputRef = strRef;
                return true;
            }
            catch
            {
                OutputRef = "";
                return false;
            }
        }

        /// <summary>
        /// Validates and stores the input (constant) cell reference. Returns
        /// false if the ref is empty, does not resolve to a single cell, is a
        /// formula cell, or is not numeric.
        /// </summary>
        public bool SetInputRef(string strRef)
        {
            // Cleared first, so any failure leaves InputRef empty.
            InputRef = "";
            if (string.IsNullOrEmpty(strRef))
                return false;

            try
            {
                var doc = SessionOptions.m_Workbook;
                if (doc == null)
                    return false;
                DevExpress.Spreadsheet.CellRange cr = doc.Range[strRef];
                if (cr == null || cr.RowCount != 1 || cr.ColumnCount != 1)
                    return false;

                DevExpress.Spreadsheet.Cell cell = cr.Worksheet.Cells[cr.TopRowIndex, cr.LeftColumnIndex];
                if (!string.IsNullOrEmpty(cell.Formula))
                    return false; // the iterated cell must be a constant, not a formula

                // Blank and text cells are rejected, because the search needs a starting number to
                // iterate from.
                if (!cell.Value.IsNumeric)
                    return false;

                InputRef = strRef;
                return true;
            }
            catch
            {
                InputRef = "";
                return false;
            }
        }

        /// <summary>
        /// Final check performed just before running the analysis. Makes sure
        /// the target, input, bounds and settings are mutually consistent.
        /// </summary>
        public bool ValidateBeforeRun(out string error)
        {
            error = "";
            var doc = SessionOptions.m_Workbook;
            if (doc == null)
            {
                error = "No workbook.";
                return false;
            }

            if (string.IsNullOrEmpty(OutputRef))
            {
                error = "Please select a target (output) cell that contains a formula.";
                return false;
            }
            if (string.IsNullOrEmpty(InputRef))
            {
                error = "Please select an input cell that contains a constant value.";
                return false;
            }
            // This is a plain string comparison, so the same cell written two different ways (for
            // example with and without a sheet prefix) is not detected.
            if (string.Equals(OutputRef, InputRef, StringComparison.OrdinalIgnoreCase))
            {
                error = "The input and target cells must be different.";
                return false;
            }

            // Bounds are checked only when both are enabled. A single bound can take any value.
            if (UseMin && UseMax && MinValue > MaxValue)
            {
                error = "The minimum bound must not exceed the maximum bound.";
                return false;
            }

            // This silently corrects MaxSimulations rather than failing, so at least one
            // simulation always runs.
            if (MaxSimulations < 1)
                MaxSimulations = 1;

            return true;
        }

        //------------------------------------------------------------------
        // The following helpers are used by the simulation runner. They are
        // pure data/IO functions with no solver logic.
        //------------------------------------------------------------------

        /// <summary>
        /// Allowed absolute deviation of the metric from the target, derived
        /// from <see cref="PrecisionType"/> and <see cref="PrecisionValue"/>.
        /// For percent precision the limit is a percentage of the *target*
        /// magnitude; when the target is zero the precision value is
        /// treated as absolute.
        /// </summary>
        public double GetAllowedDeviationAbs()
        {
            // Example: Percent with PrecisionValue 1 and target -200 gives 2. With target 0 it
            // gives 1, taken as an absolute value.
            double absPrec = Math.Abs(PrecisionValue);
            if (PrecisionType == GSPrecisionType.Percent)
            {
                double t = Math.Abs(TargetValue);
                if (t > 0.0)
                    return t * absPrec / 100.0;
            }
            return absPrec;
        }

        /// <summary>
        /// Reads the current numeric value of the input (constant) cell.
        /// </summary>
        public bool ReadCurrentInputValue(out double value)
        {
            value = 0.0;
            try
            {
                var doc = SessionOptions.m_Workbook;
                if (doc == null || string.IsNullOrEmpty(InputRef))
                    return false;
                // Range[...].Value reads the range's value directly; SetInputRef already checked
                // it is a single cell.
                DevExpress.Spreadsheet.CellValue cv = doc.Range[InputRef].Value;
                if (!cv.IsNumeric)
                    return false;
                value = cv.NumericValue;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Validates configuration and runs the goal-seek simulation.
        /// </summary>
        public bool StartGoalSeek()
        {
            string err;
            // The validation message is discarded, so callers only see false. To show the reason,
            // call ValidateBeforeRun directly.
            if (!ValidateBeforeRun(out err))
                return false;

            return GSSimulation.Run(this);
        }
    }
}
