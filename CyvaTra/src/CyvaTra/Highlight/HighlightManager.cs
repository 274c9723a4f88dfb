/*
 * Adds and removes conditional-formatting rules that shade worksheet cells by category, where the
 * category of each cell is computed by a custom spreadsheet function. InstallRules registers the
 * two custom functions, then adds one formula rule per enabled category over each eligible sheet's
 * used range. IsHighlighted and RemoveRules recognise these rules only by finding either function
 * name inside a rule's expression. ToggleActiveWorkbook and UpdateRules are built on that
 * detection. All edits are wrapped in BeginUpdate/EndUpdate, with EndUpdate in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra.Highlight {
    public static class HighlightManager {
        /// <summary>
        /// These names serve both for the Contains checks on the global custom functions and as the
        /// markers searched for in rule expressions.
        /// </summary>
        const string SigCategories = "MRHighlightsCategories";
        const string SigCells      = "MRHighlightCells";

        public static void EnsureFunctionsRegistered(IWorkbook wb) {
            if (wb == null) return;

            CustomFunctionCollection gcf = wb.Functions.GlobalCustomFunctions;
            // The Contains checks keep repeated calls from adding a second copy of either
            // function.
            if (!gcf.Contains(SigCategories)) gcf.Add(new MRHighlightsCategories());
            if (!gcf.Contains(SigCells))      gcf.Add(new MRHighlightCells());
        }

        /// <summary>
        /// The search is a case-insensitive substring match over every sheet, hidden ones included,
        /// so any formula rule whose text merely mentions either name also counts as highlighting.
        /// </summary>
        public static bool IsHighlighted(IWorkbook wb) {
            if (wb == null) return false;
            foreach (Worksheet ws in wb.Worksheets) {
                ConditionalFormattingCollection cfc = ws.ConditionalFormattings;
                foreach (ConditionalFormatting cf in cfc) {
                    string formula = GetRuleFormula(cf);
                    if (formula == null) continue;
                    if (formula.IndexOf(SigCategories, StringComparison.OrdinalIgnoreCase) >= 0 ||
                        formula.IndexOf(SigCells,      StringComparison.OrdinalIgnoreCase) >= 0) return true;
                }
            }
            return false;
        }

        public static void ToggleActiveWorkbook(IWorkbook wb) {
            if (wb == null) return;
            // If no rule was added on install, for example because every category is disabled, the
            // workbook still reads as not highlighted and each toggle installs again.
            if (IsHighlighted(wb)) RemoveRules(wb);
            else                   InstallRules(wb);
        }

        public static void InstallRules(IWorkbook wb) {
            if (wb == null) return;
            EnsureFunctionsRegistered(wb);

            wb.BeginUpdate();
            try {
                foreach (Worksheet ws in wb.Worksheets) {
                    // Hidden sheets get no rules here, though RemoveRules still clears them.
                    if (!ws.Visible) continue;
                    // Do not shade internal ModelRisk sheets.
                    if (ws.Name != null && ws.Name.StartsWith("ModelRisk", StringComparison.OrdinalIgnoreCase)) continue;

                    CellRange used;
                    // A sheet whose used range cannot be read is skipped rather than aborting the
                    // whole install.
                    try { used = ws.GetUsedRange(); }
                    catch { continue; }
                    if (used == null) continue;

                    // The rule refers to the top-left cell by a relative address, so it is
                    // evaluated for each cell of the used range.
                    string relFrom = RelativeA1(used.TopRowIndex, used.LeftColumnIndex);

                    foreach (HighlightCategoryId cat in HighlightCategories.AllFunctionCategories) {
                        // Top Output Drivers cells are never shaded by these rules, even when
                        // their style is enabled.
                        if (cat == HighlightCategoryId.ImpactAnalysisCells) continue;

                        var style = HighlightSettings.GetStyle(cat);
                        if (!style.Enabled) continue;

                        // Example: a used range starting at B3 with the Outputs category (2) gives
                        // "=MRHighlightsCategories(B3)=2".
                        string expr = $"={SigCategories}({relFrom})={(int)cat}";
                        // Each call adds a new rule, so installing twice stacks duplicate rules;
                        // UpdateRules removes before it installs.
                        FormulaExpressionConditionalFormatting fcf = ws.ConditionalFormattings.AddFormulaExpressionConditionalFormatting(used, expr);
                        fcf.Formatting.Fill.BackgroundColor = style.BgColor;
                        fcf.Formatting.Font.Color           = style.TextColor;
                        fcf.Formatting.Font.Bold            = style.Bold;
                    }
                }
            } finally { wb.EndUpdate(); }
        }

        public static void RemoveRules(IWorkbook wb) {
            if (wb == null) return;
            wb.BeginUpdate();
            try {
                foreach (Worksheet ws in wb.Worksheets) {
                    ConditionalFormattingCollection cfc = ws.ConditionalFormattings;
                    // Matches are collected first and removed after the scan, so the collection is
                    // not changed while it is being enumerated.
                    var toRemove = new List<ConditionalFormatting>();
                    foreach (ConditionalFormatting cf in cfc) {
                        string f = GetRuleFormula(cf);
                        if (f == null) continue;
                        if (f.IndexOf(SigCategories, StringComparison.OrdinalIgnoreCase) >= 0 ||
                            f.IndexOf(SigCells,      StringComparison.OrdinalIgnoreCase) >= 0)
                            toRemove.Add(cf);
                    }
                    foreach (var cf in toRemove) cfc.Remove(cf);
                }
            } finally { wb.EndUpdate(); }
        }

        /// <summary>
        /// Reapplies current styles: rules are always cleared, and reinstalled only if the workbook
        /// was highlighted beforehand.
        /// </summary>
        public static void UpdateRules(IWorkbook wb) {
            if (wb == null) return;
            bool on = IsHighlighted(wb);
            RemoveRules(wb);
            if (on) InstallRules(wb);
        }

        /// <summary>
        /// Returns null for rules that are not formula expressions or whose expression cannot be
        /// read, so callers skip them.
        /// </summary>
        static string GetRuleFormula(ConditionalFormatting cf) {
            try {
                if (cf is FormulaExpressionConditionalFormatting exp) return exp.Expression;
            } catch { }
            return null;
        }

        /// <summary>
        /// Builds an A1 address with no $ signs from zero-based indexes. Example: column 27 gives
        /// 'B' (27 % 26 = 1), then c = 27 / 26 - 1 = 0 gives 'A', so with row 0 the result is
        /// "AB1".
        /// </summary>
        static string RelativeA1(int row, int col) {
            string colName = "";
            int c = col;
            do {
                colName = (char)('A' + (c % 26)) + colName;
                c = (c / 26) - 1;
            } while (c >= 0);
            return colName + (row + 1).ToString(CultureInfo.InvariantCulture);
        }
    }
}
