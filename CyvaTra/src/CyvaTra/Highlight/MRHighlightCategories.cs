/*
 * Defines the highlight categories, and classifies formula text into one of them by finding its
 * first call whose name starts with one of two prefixes. The rest of that name is then tested
 * against fixed rules. The enum's integer values are compared in the conditional-formatting rules
 * that HighlightManager writes, and the checks in ClassifyFormula run in a set order where the
 * first match wins. RegId and UiLabel map each category to a short id and to a display label.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra.Highlight {
    /// <summary>
    /// The members have no explicit values, so inserting or reordering them changes the integers
    /// that the rule formulas compare against. Count equals 10 and is not a category.
    /// </summary>
    public enum HighlightCategoryId {
        None = 0,
        Inputs,
        Outputs,
        Distributions,
        Copulas,
        TimeSeries,
        Fit,
        SimulationStatistics,
        ImpactAnalysisCells,
        ArrayFormula,
        Count,
    }

    public static class HighlightCategories {
        /// <summary>
        /// None, Count and any other value not listed return an empty string.
        /// </summary>
        public static string RegId(HighlightCategoryId cat) {
            switch (cat) {
                case HighlightCategoryId.Inputs:                return "Inputs";
                case HighlightCategoryId.Outputs:               return "Outputs";
                case HighlightCategoryId.Distributions:         return "Distr";
                case HighlightCategoryId.Copulas:               return "Copula";
                case HighlightCategoryId.TimeSeries:            return "TS";
                case HighlightCategoryId.Fit:                   return "Fit";
                case HighlightCategoryId.SimulationStatistics:  return "SimStats";
                case HighlightCategoryId.ImpactAnalysisCells:   return "ImpactCells";
                case HighlightCategoryId.ArrayFormula:          return "ArrayFormula";
                default:                                        return "";
            }
        }

        /// <summary>
        /// ImpactAnalysisCells is labelled "Top Output Drivers"; unlisted values return an empty
        /// string.
        /// </summary>
        public static string UiLabel(HighlightCategoryId cat) {
            switch (cat) {
                case HighlightCategoryId.Inputs:                return "Inputs";
                case HighlightCategoryId.Outputs:               return "Outputs";
                case HighlightCategoryId.Distributions:         return "Distributions";
                case HighlightCategoryId.Copulas:               return "Copulas";
                case HighlightCategoryId.TimeSeries:            return "Time Series";
                case HighlightCategoryId.Fit:                   return "Fit";
                case HighlightCategoryId.SimulationStatistics:  return "Simulation statistics";
                case HighlightCategoryId.ImpactAnalysisCells:   return "Top Output Drivers";
                case HighlightCategoryId.ArrayFormula:          return "Array formula";
                default:                                        return "";
            }
        }

        /// <summary>
        /// Lists every category except None and Count, in enum order; HighlightManager iterates it
        /// when adding rules.
        /// </summary>
        public static readonly HighlightCategoryId[] AllFunctionCategories = new[] {
            HighlightCategoryId.Inputs,
            HighlightCategoryId.Outputs,
            HighlightCategoryId.Distributions,
            HighlightCategoryId.Copulas,
            HighlightCategoryId.TimeSeries,
            HighlightCategoryId.Fit,
            HighlightCategoryId.SimulationStatistics,
            HighlightCategoryId.ImpactAnalysisCells,
            HighlightCategoryId.ArrayFormula,
        };

        /// <summary>
        /// Order decides ties. Example: "=LantarioSimMean(B2)" gives kind 'V' and suffix "SimMean",
        /// so SimulationStatistics; "=MRSimMean(B2)" has kind 'M', so it passes the Sim check and,
        /// matching nothing later, falls back to Distributions.
        /// </summary>
        public static HighlightCategoryId ClassifyFormula(string formula)
        {
            if (string.IsNullOrEmpty(formula)) return HighlightCategoryId.None;

            char kind;
            string suffix = FindFirstMrFunction(formula, out kind);
            // kind stays '\0' when no qualifying call is found, and the suffix is then empty.
            if (kind == '\0') return HighlightCategoryId.None;

            if (SuffixIs(suffix, "Input"))  return HighlightCategoryId.Inputs;
            if (SuffixIs(suffix, "Output")) return HighlightCategoryId.Outputs;
            if (kind == 'V' && SuffixStartsWith(suffix, "Sim")) return HighlightCategoryId.SimulationStatistics;
            if (kind == 'M' && SuffixStartsWith(suffix, "Sm"))  return HighlightCategoryId.SimulationStatistics;

            if (SuffixStartsWith(suffix, "Fit"))   return HighlightCategoryId.Fit;
            if (SuffixIs(suffix, "AIC") || SuffixIs(suffix, "SIC") || SuffixIs(suffix, "HQIC"))
                return HighlightCategoryId.Fit;
            // This catches suffixes ending in Fit, for example "NormalFit".
            if (suffix.Length >= 3 && string.Equals(suffix.Substring(suffix.Length - 3), "Fit", StringComparison.OrdinalIgnoreCase))
                return HighlightCategoryId.Fit;

            if (SuffixStartsWith(suffix, "Copula")) return HighlightCategoryId.Copulas;

            // Time Series
            string[] tsKeywords = { "Time", "TS", "GBM", "APARCH", "EGARCH", "GARCH", "ARCH",
                                    "ARMA", "AR1", "AR2", "AR", "MA1", "MA2", "MA",
                                    "Wilkie", "Yule", "Death", "Ito", "MarkovSample", "SeasonalGBM" };
            // Matching is by case-insensitive prefix, so the order within the list does not change
            // the result. Any suffix starting with "MA", "AR" or "TS", for instance "Max", is
            // classed as time series.
            foreach (var kw in tsKeywords) {
                if (SuffixStartsWith(suffix, kw)) return HighlightCategoryId.TimeSeries;
            }

            // Everything else falls back to Distributions.
            return HighlightCategoryId.Distributions;
        }

        /// <summary>
        /// The dot is counted as an identifier char, so a dotted name is treated as one word.
        /// </summary>
        private static bool IsIdentChar(char c) {
            return char.IsLetterOrDigit(c) || c == '_' || c == '.';
        }

        // Find the first whole-word occurrence (case-insensitive) of "Lantario" or "MR",
        // immediately followed by identifier chars plus optional whitespace and '('.
        // Skips over double-quoted strings and single-quoted sheet references so
        // quoted text is not classified.
        private static string FindFirstMrFunction(string formula, out char kind)
        {
            kind = '\0';
            int i = 0;
            int n = formula.Length;
            while (i < n && (formula[i] == ' ' || formula[i] == '\t' || formula[i] == '=')) i++;

            // Inside a quoted string or sheet name nothing is matched until the closing quote. A
            // doubled quote closes the quote and reopens it, which leaves the state unchanged.
            bool inDouble = false, inSingle = false;
            while (i < n) {
                char c = formula[i];
                if (inDouble) { if (c == '"')  inDouble = false; }
                else if (inSingle) { if (c == '\'') inSingle = false; }
                else {
                    if (c == '"')  { inDouble = true;  }
                    else if (c == '\'') { inSingle = true; }
                    else {
                        // This word-boundary test rejects a prefix that sits inside a longer
                        // identifier, such as the MR in "XMRFoo(".
                        bool wordBefore = (i == 0) || !IsIdentChar(formula[i - 1]);
                        if (wordBefore) {
                            char k = '\0';
                            int suffixStart = -1;
                            // The offsets 8 and 2 are the lengths of the matched prefixes, so the
                            // suffix starts right after them.
                            if (StartsWithI(formula, i, "Lantario")) { suffixStart = i + 8; k = 'V'; }
                            else if (StartsWithI(formula, i, "MR")) { suffixStart = i + 2; k = 'M'; }

                            if (suffixStart >= 0) {
                                int j = suffixStart;
                                while (j < n && IsIdentChar(formula[j])) j++;
                                // An empty suffix, as in "MR(", is not treated as a match.
                                if (j > suffixStart) {
                                    int k2 = j;
                                    while (k2 < n && (formula[k2] == ' ' || formula[k2] == '\t')) k2++;
                                    // Only spaces or tabs may separate the name from '('. Example:
                                    // "=IF(A1>0,LantarioFitNormal (B1),0)" returns "FitNormal"
                                    // with kind 'V'.
                                    if (k2 < n && formula[k2] == '(') {
                                        kind = k;
                                        return formula.Substring(suffixStart, j - suffixStart);
                                    }
                                }
                            }
                        }
                    }
                }
                // On a non-match the scan moves ahead by one char, and the word-boundary test then
                // rejects positions inside the same identifier.
                i++;
            }
            return "";
        }

        /// <summary>
        /// The bounds check comes first, so a prefix running past the end returns false instead of
        /// indexing out of range.
        /// </summary>
        private static bool StartsWithI(string s, int pos, string prefix) {
            if (pos + prefix.Length > s.Length) return false;
            for (int j = 0; j < prefix.Length; j++) {
                if (char.ToLowerInvariant(s[pos + j]) != char.ToLowerInvariant(prefix[j])) return false;
            }
            return true;
        }

        private static bool SuffixIs(string name, string match) {
            return string.Equals(name, match, StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// The length test guards the Substring call against names shorter than the prefix.
        /// </summary>
        private static bool SuffixStartsWith(string name, string pref) {
            return name.Length >= pref.Length &&
                   string.Equals(name.Substring(0, pref.Length), pref, StringComparison.OrdinalIgnoreCase);
        }
    }
}
