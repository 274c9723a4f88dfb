using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Data.Filtering;
using CyvaTra.MyForms;

namespace CyvaTra
{
    /// <summary>
    /// Stress settings for one distribution. Equals compares all four fields, with AltFormula
    /// ignoring case, and GetHashCode uses only the first three, so equal objects still hash alike.
    /// </summary>
    public class ESAStressOptions
    {
        public ESAStressType StressType = ESAStressType.PBounds;
        public double Min = 0.0;
        public double Max = 1.0;
        public string AltFormula = "";
        /// <summary>
        /// xBounds selects bounds on values (XBounds), otherwise on probabilities (PBounds). Min
        /// and Max are stored exactly as given, with no order check.
        /// </summary>
        public void SetLimits(double min, double max, bool xBounds)
        {
            Min = min;
            Max = max;
            StressType = xBounds ? ESAStressType.XBounds : ESAStressType.PBounds;
        }
        /// <summary>
        /// This only switches the type to AltFormula; Min and Max keep their last values, so they
        /// still take part in Equals.
        /// </summary>
        public void SetAltFormula(string altFormula)
        {
            StressType = ESAStressType.AltFormula;
            AltFormula = altFormula ?? "";
        }
        public ESAStressOptions Clone()
        {
            return new ESAStressOptions { Min = Min, Max = Max, StressType = StressType, AltFormula = AltFormula };
        }
        public override bool Equals(object obj)
        {
            ESAStressOptions other = obj as ESAStressOptions;
            if (other == null) return false;
            return StressType == other.StressType &&
                Min == other.Min &&
                Max == other.Max &&
                string.Equals(AltFormula ?? "", other.AltFormula ?? "", StringComparison.OrdinalIgnoreCase);
        }

        public override int GetHashCode()
        {
            // AltFormula is left out of the hash because Equals compares it case-insensitively. An
            // ordinal hash of the text would break the hash contract for formulas that differ only
            // in case.
            return StressType.GetHashCode() ^ Min.GetHashCode() ^ Max.GetHashCode();
        }
        public string ToText()
        {
            // PBounds values are fractions shown as percentages, for example Min=0.05 gives
            // "min=5%". Any type other than PBounds or XBounds falls through to the replacement
            // text.
            switch (StressType)
            {
                case ESAStressType.PBounds:
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        " min={0}% max={1}%", G(Min * 100.0), G(Max * 100.0));

                case ESAStressType.XBounds:
                    return string.Format(
                        CultureInfo.InvariantCulture,
                        " min={0} max={1}", G(Min), G(Max));
            }

            return "Replace with : " + AltFormula;
        }

        private static string G(double v)
        {
            // Up to 15 optional decimals with the invariant culture, so 0.1 prints as "0.1" and
            // not in exponent form, and the decimal separator does not depend on locale.
            return v.ToString("0.###############", CultureInfo.InvariantCulture);
        }
    }


    /// <summary>
    /// Holder for extreme scenario analysis state (singleton per model).
    /// </summary>
    public class ExtremeScenario
    {
        //------------------------------------------------------------------
        // Per-model instance cache. Each open model gets its own independent
        // ExtremeScenario so re-selecting an output cell within the same
        // model updates that model's analysis, while a different model gets
        // its own separate analysis session.
        //------------------------------------------------------------------
        private static readonly Dictionary<string, ExtremeScenario> s_InstancesByModel =
            new Dictionary<string, ExtremeScenario>(StringComparer.OrdinalIgnoreCase);

        /// <summary>
        /// Returns the ExtremeScenario instance for the model that is currently open.
        /// Creates a new instance the first time a model is seen; reuses the same
        /// instance for subsequent calls while that model is open.
        /// </summary>
        public static ExtremeScenario CreateFromModel()
        {
            // Instances are keyed by workbook path, ignoring case. Every unsaved workbook maps to
            // the key "default" and so shares one instance.
            string modelName = GetModelName();
            ExtremeScenario instance;
            if (s_InstancesByModel.TryGetValue(modelName, out instance) && instance != null)
                return instance;

            instance = new ExtremeScenario();
            s_InstancesByModel[modelName] = instance;
            return instance;
        }

        /// <summary>
        /// Clears the cache of all per-model ExtremeScenario instances so stale
        /// state from a previous model session cannot leak into a new one.
        /// </summary>
        public static void ClearCache()
        {
            s_InstancesByModel.Clear();
        }

        /// <summary>
        /// Derives a stable key for the currently open model.
        /// </summary>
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

        /// <summary>
        /// Clears all analysis state so that a new analysis can be run.
        /// The DefaultStressOptions are preserved - they persist
        /// between analyses unless the user explicitly changes them.
        /// </summary>
        public void Clear()
        {
            // Cells is cleared here, so a later FindInputsFromRange starts empty. That method
            // clears results but not Cells, so calling it twice would append duplicates.
            StressSimulationResults.Clear();
            SimulationDuration = 0.0;
            // ReportingOptions are intentionally NOT reset - user's column selections persist.

            Cells.Clear();
        }

        /// <summary>
        /// Outputs of one stress run. Distribution is null for the baseline entry at index 0 (see
        /// GetScenarioReportName).
        /// </summary>
        public class StressResult
        {
            public ESADistributionFormula Distribution;
            public List<double> Outputs = new List<double>();
        }


        // The input cells and list of distributions along with their stress test settings
        public List<ESARangeFormula> Cells = new List<ESARangeFormula>();
        public List<StressResult> StressSimulationResults = new List<StressResult>();
        public ESAStressOptions DefaultStressOptions = new ESAStressOptions();
        public ESAReportingOptions ReportingOptions = new ESAReportingOptions();


        public string RefOutput = "";
        public string OutputName = "";
        public double SimulationDuration = 0.0;

        public string  LastSnapshotPath = ""; // where the model was saved before last simulation
        public string  LastReportPath = ""; // where the report was saved after last simulation
        public bool ReportInNewWorkbook = false; // if true, report goes to a new workbook; if false, report is inserted into the current model workbook; generated from "create report" button


        //------------------------------------------------------------------
        // Outputs
        //------------------------------------------------------------------
        /// <summary>
        /// Returns a flat list of all ESADistributionFormula objects across all cells.
        /// Useful for iterating for stress generation, reporting, and tornado analysis.
        /// </summary>
        public List<ESADistributionFormula> GetAllDistributions()
        {
            var list = new List<ESADistributionFormula>();
            foreach (ESARangeFormula range in Cells)
            {
                foreach (ESADistributionFormula d in range.Distributions)
                    list.Add(d);
            }
            return list;
        }

        /// <summary>
        /// Returns a flat list of all ESADistributionFormula objects which have stress tests enabled.
        /// Useful for determining which distribution to varry in next sim loop.
        /// </summary>
        public List<ESADistributionFormula> GetSimulatedDistributions()
        {
            var list = new List<ESADistributionFormula>();
            foreach (ESARangeFormula range in Cells)
            {
                foreach (ESADistributionFormula d in range.Distributions)
                    if (d.UseStressTesting)
                        list.Add(d);
            }
            return list;
        }


        public void SetOutputRef(string strRef)
        {
            // Both fields are reset first, so any rejected or failing reference leaves RefOutput
            // empty rather than keeping the old value. OutputName is never set here.
            RefOutput = "";
            OutputName = "";

            if (string.IsNullOrEmpty(strRef))
                return;

            try
            {
                var doc = SessionOptions.m_Workbook;
                if (doc == null)
                    return;

                DevExpress.Spreadsheet.CellRange cr = doc.Range[strRef];
                if (cr == null)
                    return;

                // Only a single cell is accepted. Multi-cell ranges are rejected silently.
                if (cr.RowCount != 1 || cr.ColumnCount != 1)
                    return;

                DevExpress.Spreadsheet.Cell cell = cr.Worksheet.Cells[cr.TopRowIndex, cr.LeftColumnIndex];
                // The output must hold a formula, because a constant cell cannot respond to
                // changes in the inputs.
                if (string.IsNullOrEmpty(cell.Formula))
                    return;

                RefOutput = strRef;
            }
            catch
            {
                RefOutput = "";
            }
        }

        /// <summary>
        /// Adds each formula cell in the range whose formula parses into at least one distribution.
        /// It returns true if Cells is non-empty afterwards, which counts entries left from earlier
        /// calls.
        /// </summary>
        public bool FindInputsFromRange(string strRef)
        {
            StressSimulationResults.Clear();

            if (string.IsNullOrEmpty(strRef))
                return false;

            var doc = SessionOptions.m_Workbook;
            if (doc == null)
                return false;

            try
            {
                DevExpress.Spreadsheet.CellRange cr = doc.Range[strRef];
                DevExpress.Spreadsheet.Worksheet ws = cr.Worksheet;

                int r1 = cr.TopRowIndex;
                int r2 = cr.BottomRowIndex;
                int c1 = cr.LeftColumnIndex;
                int c2 = cr.RightColumnIndex;

                var seenRefs = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

                for (int r = r1; r <= r2; r++)
                {
                    for (int c = c1; c <= c2; c++)
                    {
                        DevExpress.Spreadsheet.Cell cell = ws.Cells[r, c];
                        // The invariant formula is used so parsing does not depend on the workbook
                        // culture.
                        string formula = cell.FormulaInvariant;

                        if (string.IsNullOrEmpty(formula))
                            continue;

                        formula = formula.Trim();
                        if (formula.Length == 0)
                            continue;

                        // The key is the quoted sheet name plus the A1 reference, so identical
                        // addresses on different sheets do not collide.
                        string refA1 = "'" + ws.Name + "'!" + cell.GetReferenceA1();
                        if (seenRefs.Contains(refA1))
                            continue;

                        var rf = new ESARangeFormula
                        {
                            Ref = refA1,
                            OriginalFormula = formula,
                            NameGeneral = GenerateInputName(ws, r, c)
                        };

                        if (!rf.ParseCell() || rf.Distributions.Count == 0)
                            continue;

                        // A reference is marked as seen only after parsing succeeds, so a cell
                        // that fails to parse is not recorded.
                        seenRefs.Add(refA1);
                        Cells.Add(rf);
                    }
                }

                return Cells.Count > 0;
            }
            catch
            {
                return false;
            }
        }

        public string GetScenarioString(ESADistributionFormula pDistr)
        {
            if (pDistr == null)
                return "";

            // Options equal to the defaults are shown as "Default" rather than spelled out.
            if (DefaultStressOptions.Equals(pDistr.StressOptions))
                return "Default";

            return pDistr.StressOptions.ToText();
        }

        /// <summary>
        /// Returns a report/display name for the scenario at the given index
        /// (<c>Baseline</c> for index 0, otherwise <c>Name [options]</c>).
        /// </summary>
        public string GetScenarioReportName(int index)
        {
            if (index < 0 || index >= StressSimulationResults.Count)
                return "";

            if (index == 0)
                return "Baseline";

            // Index 0 is always the baseline. Later entries are labelled by their distribution,
            // and fall back to a 1-based "Scenario n" label when no distribution is set.
            ESADistributionFormula d = StressSimulationResults[index].Distribution;
            if (d == null)
                return "Scenario " + (index + 1).ToString(CultureInfo.InvariantCulture);

            string namePart = d.GetName();
            string opts = (GetScenarioString(d) ?? "").Trim();
            if (opts.Length > 0)
                namePart = namePart + " [" + opts + "]";

            return namePart;
        }

        /// <summary>
        /// Strips a trailing <c> [options]</c> segment (same logic as the Limits tab list).
        /// </summary>
        public static string StripStressSuffix(string name)
        {
            string text = (name ?? "").Trim();
            int closeBracket = text.LastIndexOf(']');
            // A bracket is stripped only when the text ends with ']' and '[' appears after
            // position 0. So "[x]" is kept whole, and "A [x]" becomes "A".
            if (closeBracket == text.Length - 1 && closeBracket >= 0)
            {
                int openBracket = text.LastIndexOf('[');
                if (openBracket > 0)
                    text = text.Substring(0, openBracket).TrimEnd();
            }
            return text;
        }

        public bool StartAnalysis()
        {
            return Start_StressAnalysisSimulation(this);
        }
        public static bool Start_StressAnalysisSimulation(ExtremeScenario sa)
        {
            if (sa == null)
                return false;
            return ESASimulation.Run(sa);
        }
        public bool CreateReport()
        {
            string spreadsheetPath;
            return ESAReportBuilder.BuildReport(this, out spreadsheetPath);
        }
        private static string GenerateInputName(DevExpress.Spreadsheet.Worksheet ws, int row, int col)
        {
            // Combines the nearest text label to the left with the nearest text label above as
            // "left/above". It returns whichever one exists, or an empty string if neither does.
            string left = FindLabel(ws, row, col, 0, -1);
            string above = FindLabel(ws, row, col, -1, 0);

            if (!string.IsNullOrEmpty(left) && !string.IsNullOrEmpty(above))
                return left + "/" + above;

            if (!string.IsNullOrEmpty(left))
                return left;

            return above;
        }

        private static string FindLabel(DevExpress.Spreadsheet.Worksheet ws, int row, int col, int dRow, int dCol)
        {
            int r = row + dRow;
            int c = col + dCol;

            // The search walks outward until it leaves the sheet. Empty cells are skipped, and the
            // first non-empty cell that is not text ends the search with no label.
            while (r >= 0 && c >= 0)
            {
                DevExpress.Spreadsheet.Cell cell = ws.Cells[r, c];
                DevExpress.Spreadsheet.CellValue v = cell.Value;

                if (v.IsText)
                    return v.TextValue;

                if (!v.IsEmpty)
                    return "";

                r += dRow;
                c += dCol;
            }

            return "";
        }
    }
}
