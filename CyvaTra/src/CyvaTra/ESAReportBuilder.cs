/*
 * Builds an Extreme Scenario report with five sheets (Summary, Boxplot, Comparisons, Histogram,
 * CDF) in the session workbook, saves it as a temporary .xlsx, rewrites some chart drawings in
 * that file, and copies the result to the study's workbook path. BuildReport opens a progress
 * session and calls BuildReportCore. BuildReportCore calls Build, which creates each sheet inside
 * BeginUpdate/EndUpdate and queues ChartReplacement entries in the thread-static s_replacements
 * list. Each queued chart carries a title marker and a deferred XML builder. After saving, the
 * core hands that list to ESAReportPostProcessor.Apply. The list must therefore be read after
 * Build and before any other Build call on the same thread replaces it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;

namespace CyvaTra
{
    /// <summary>
    /// Builds the Extreme Scenario standard report into a new Excel (.xlsx) workbook.
    /// Sheets: Summary, Boxplot, Comparisons, Histogram, CDF.
    /// </summary>
    public static class ESAReportBuilder
    {
        /// <summary>
        /// Default banner and header colour, used when the engine has no ReportingOptions; its
        /// lightened form also tints the boxplot whiskers.
        /// </summary>
        private static readonly Color THEME        = Color.FromArgb(77, 129, 183);
        private static readonly Color HEADER_TEXT  = Color.White;
        private static readonly Color TITLE_COLOR  = Color.FromArgb(89, 89, 89);
        private static readonly Color WHITE        = Color.White;
        private static readonly Color BLACK        = Color.Black;
        private const string FONT = "Arial";
        /// <summary>
        /// Point size for the statistic rows in the Summary and Comparisons tables; header cells
        /// use 9 or 12 directly.
        /// </summary>
        private const double DATA_FONT = 9;
        /// <summary>
        /// Width in characters of the Summary sheet's name column B.
        /// </summary>
        private const double NAME_COL_W = 28;

        /// <summary>
        /// Public entry point. It returns false with a short error text when the engine or the
        /// session workbook is missing, and sets no progress in that case.
        /// </summary>
        public static bool BuildReport(ExtremeScenario sa, out string error)
        {
            error = "";
            if (sa == null) { error = "no engine"; return false; }
            var wb = SessionOptions.m_Workbook;
            if (wb == null) { error = "no workbook"; return false; }
            // Eight progress steps: five sheet stages in Build plus Saving, Rendering and
            // Finalizing in BuildReportCore. Detach runs in finally even when building throws.
            ESAReportProgress.Attach(8);
            try { return BuildReportCore(sa, wb, out error); }
            finally { ESAReportProgress.Detach(); }
        }

        /// <summary>
        /// Build, save, post-process, copy, in that order. The post-processor works on the saved
        /// file, so the save must finish first. LastReportPath always ends up pointing at a
        /// complete file: the study path if the copy succeeded, otherwise the temp file.
        /// </summary>
        private static bool BuildReportCore(ExtremeScenario sa, IWorkbook wb, out string error)
        {
            error = "";
            // On failure the error text set by Build is passed back unchanged, and nothing is
            // saved.
            if (!Build(sa, wb, out error)) return false;
            // capture the chart replacements queued by Build on this thread.
            var capturedReplacements = s_replacements;

            string tempXlsx;
            try
            {
                ESAReportProgress.StageStep("Saving report");
                // The temp file name is fixed, so each run writes over the previous run's
                // temporary report.
                tempXlsx = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "ESA_Report.xlsx");
                // A failed delete is ignored because FileMode.Create below truncates an existing
                // file anyway.
                try { if (System.IO.File.Exists(tempXlsx)) System.IO.File.Delete(tempXlsx); } catch { }
                using (var fs = new System.IO.FileStream(tempXlsx, System.IO.FileMode.Create, System.IO.FileAccess.Write))
                    wb.SaveDocument(fs, DocumentFormat.Xlsx);
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("ESAReportBuilder.Save", ex); error = ex.Message; return false; }

            // post-process the saved .xlsx: embed the queued chart XML for the Boxplot / Comparisons /
            // Histogram pages.
            ESAReportProgress.StageStep("Rendering charts");
            // With no queued replacements, the saved file keeps the charts exactly as the
            // spreadsheet library drew them.
            if (capturedReplacements != null && capturedReplacements.Count > 0)
                ESAReportPostProcessor.Apply(tempXlsx, capturedReplacements);

            // finally copy the completed .xlsx to the study's own path.
            ESAReportProgress.StageStep("Finalizing");
            string origPath = "";
            // If reading the path throws, it is treated as empty, and the report then stays at the
            // temp location.
            try { origPath = SessionOptions.m_WorkbookPath; } catch { origPath = ""; }
            if (!string.IsNullOrEmpty(origPath))
            {
                try
                {
                    // Overwrites the study file with the post-processed copy. If the copy fails,
                    // the error is logged and the temp path is reported instead.
                    System.IO.File.Copy(tempXlsx, origPath, true);
                    sa.LastReportPath = origPath;
                }
                catch (Exception ex) { ImpactAnalysis.LogErr("ESAReportBuilder.CopyToOriginal", ex); sa.LastReportPath = tempXlsx; }
            }
            else
            {
                sa.LastReportPath = tempXlsx;
            }
            sa.ReportInNewWorkbook = false;   // the temp .xlsx is the data source for SaveReport
            return true;
        }

        /// <summary>
        /// Fills the given workbook and returns false when there is no engine, no results or no
        /// workbook. Any exception from a sheet builder is logged and returned as the error text.
        /// EndUpdate still runs first, so the workbook is never left in update mode.
        /// </summary>
        public static bool Build(ExtremeScenario sa, IWorkbook wb, out string error)
        {
            error = "";
            if (sa == null) { error = "no engine"; return false; }
            // Every sheet builder indexes StressSimulationResults[0] or loops over it, so at least
            // one result is required before any sheet is added.
            if (sa.StressSimulationResults == null || sa.StressSimulationResults.Count == 0) { error = "no results"; return false; }
            if (wb == null) { error = "no workbook"; return false; }

            // A fresh list per call, so only this run's charts are queued; entries from an earlier
            // run on this thread are dropped.
            s_replacements = new List<ESAReportPostProcessor.ChartReplacement>();
            // Theme and title colours come from ReportingOptions when present; otherwise the class
            // defaults are used.
            Color theme   = (sa.ReportingOptions != null) ? sa.ReportingOptions.ThemeColor : THEME;
            Color title   = (sa.ReportingOptions != null) ? sa.ReportingOptions.TitleColor : TITLE_COLOR;

            try
            {
                wb.BeginUpdate();
                try
                {
                    // One progress step is reported per sheet, and the sheets are created in the
                    // order of these calls.
                    ESAReportProgress.StageStep("Summary");    CreateSummarySheet(sa, wb, theme);
                    ESAReportProgress.StageStep("Boxplot");    CreateBoxplotSheet(sa, wb, theme, title);
                    ESAReportProgress.StageStep("Comparisons"); CreateComparisonsSheet(sa, wb, theme, title);
                    ESAReportProgress.StageStep("Histogram");  CreateHistogramSheet(sa, wb, theme, title);
                    ESAReportProgress.StageStep("CDF");        CreateCdfSheet(sa, wb, theme, title);
                    // activate the Summary sheet so the exported .xlsx opens on it.
                    try
                    {
                        // The first sheet in workbook order whose name begins with "Summary"
                        // (case-insensitive) becomes active. This also matches numbered copies
                        // such as "Summary(1)".
                        foreach (Worksheet ws in wb.Worksheets)
                            if (ws.Name.StartsWith("Summary", StringComparison.OrdinalIgnoreCase))
                            {
                                wb.Worksheets.ActiveWorksheet = ws;
                                break;
                            }
                    }
                    catch { }
                }
                finally { wb.EndUpdate(); }
                return true;
            }
            catch (Exception ex) { ImpactAnalysis.LogErr("ESAReportBuilder.Build", ex); error = ex.Message; return false; }
        }

        // Summary

        private static void CreateSummarySheet(ExtremeScenario sa, IWorkbook wb, Color theme)
        {
            // Layout: banner in rows 1-3, metadata block in rows 5-12 over columns B..M,
            // statistics header at row 15, then one row per scenario from row 16.
            var ws = AddSheet(wb, "Summary");
            Header(ws, "Summary", 12, theme);
            // Column A is the gutter, B holds labels, and C..M are 14 characters each for the
            // statistic values.
            ColW(ws, 1, 3); ColW(ws, 2, NAME_COL_W);
            for (int c = 3; c <= 13; c++) ColW(ws, c, 14);

            var summaryHeader = R(ws, 5, 2, 5, 13);
            Fill(summaryHeader, theme);
            Font(summaryHeader, FONT, 12, true, WHITE);
            Txt(ws, 5, 2, "Summary");

            // Element 0 is a placeholder. The loop starts at 1, so labels land in rows 6-12, under
            // the "Summary" title in row 5.
            var rows = new[] { "", "Name of model", "Date last modified", "Author",
                               "Number of Outputs", "Number of Inputs", "Number of Iterations", "Analysis Duration" };
            for (int i = 1; i < rows.Length; i++)
            {
                int r = 5 + i;
                Merge(ws, r, 2, r, 2);
                // Each metadata value cell spans columns C..M so long values such as file names
                // fit on one line.
                Merge(ws, r, 3, r, 13);
                CellRange cA = R(ws, r, 2, r, 2), cB = R(ws, r, 3, r, 13);
                Fill(cA, Color.FromArgb(191, 191, 191)); Fill(cB, Color.FromArgb(217, 217, 217));
                Font(cA, FONT, 9, true, BLACK); Font(cB, FONT, 9, true, BLACK);
                cA.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                cB.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                Txt(ws, r, 2, rows[i]);
            }

            // One white outer border around the whole metadata block, rows 6-12.
            var metricsBox = R(ws, 6, 2, 12, 13);
            Grid(metricsBox, WHITE);
            string modelFile = "";
            // Only the file name of the session workbook path is shown; a null path becomes an
            // empty string.
            try { modelFile = System.IO.Path.GetFileName(SessionOptions.m_WorkbookPath ?? ""); } catch { }
            Txt(ws, 6, 3, modelFile);
            Txt(ws, 8, 3, GetAuthor());
            // Number of Outputs is written as the constant 1.
            Dbl(ws, 9, 3, 1);
            // Number of Inputs is the count of simulated distributions reported by the engine.
            Dbl(ws, 10, 3, sa.GetSimulatedDistributions().Count);
            // The iteration count is taken from the first scenario's output list; Build has
            // already ensured that one exists.
            double iterationCount = sa.StressSimulationResults[0].Outputs.Count;
            Dbl(ws, 11, 3, iterationCount);
            var durCell = C(ws, 12, 3);
            durCell.NumberFormat = "h:mm:ss";
            // Duration is treated as seconds and converted to an Excel day fraction. For example,
            // 3725 / 86400 ≈ 0.04311, which displays as 1:02:05. Zero or negative durations show
            // 0:00:00.
            durCell.Value = (sa.SimulationDuration > 0) ? (sa.SimulationDuration / 86400.0) : 0.0;

            // Parallel lists indexed by scenario position: valid[i] records whether CalcStatistics
            // succeeded for stats[i].
            var stats = new List<ESAStatistics>(); var valid = new List<bool>();
            for (int i = 0; i < sa.StressSimulationResults.Count; i++)
            { ESAStatistics s; valid.Add(ESAReportStats.CalcStatistics(sa.StressSimulationResults[i].Outputs, out s)); stats.Add(s); }

            // Twelve headers for columns B..M; column c reads hdr[c - 2].
            var hdr = new[] { "Name", "Mean", "Minimum", "Maximum", "Mode", "Median", "Std. Deviation", "Variance", "Kurtosis", "Skewness", "5%", "95%" };
            var statHeaderRange = R(ws, 15, 2, 15, 13);
            Fill(statHeaderRange, theme);
            Font(statHeaderRange, FONT, 9, true, WHITE);
            statHeaderRange.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            for (int c = 2; c <= 13; c++) Txt(ws, 15, c, hdr[c - 2]);

            for (int i = 0; i < sa.StressSimulationResults.Count; i++)
            {
                // A scenario whose statistics failed keeps its slot at row 16 + i, so its row
                // stays blank and later rows do not shift.
                if (!valid[i]) continue;
                int r = 16 + i; var st = stats[i];
                Txt(ws, r, 2, sa.GetScenarioReportName(i));
                Dbl(ws, r, 3, st.Mean); Dbl(ws, r, 4, st.Min); Dbl(ws, r, 5, st.Max);
                // When the outputs have no mode, the cell shows the text N/A instead of a number.
                if (st.HasMode) Dbl(ws, r, 6, st.Mode); else Txt(ws, r, 6, "N/A");
                Dbl(ws, r, 7, st.Median); Dbl(ws, r, 8, st.StDev); Dbl(ws, r, 9, st.Variance);
                Dbl(ws, r, 10, st.Kurtosis); Dbl(ws, r, 11, st.Skewness); Dbl(ws, r, 12, st.P05); Dbl(ws, r, 13, st.P95);
                var rr = R(ws, r, 2, r, 13);
                Font(rr, FONT, DATA_FONT, false, BLACK);
                // Every second scenario row (odd index) gets a light blue band.
                if ((i % 2) == 1) Fill(rr, Color.FromArgb(217, 225, 242));
                for (int c = 3; c <= 13; c++) C(ws, r, c).NumberFormat = "#,##0.00";
            }
            // The last row counts every scenario, including skipped ones, so the border covers
            // blank rows as well.
            int lastR = 16 + sa.StressSimulationResults.Count - 1;
            Grid(R(ws, 15, 2, lastR, 13), WHITE);
        }

        // Boxplot

        private static void CreateBoxplotSheet(ExtremeScenario sa, IWorkbook wb, Color theme, Color title)
        {
            ESABoxplotData d;
            // When the boxplot data cannot be built, no Boxplot sheet is added and no chart is
            // queued.
            if (!ESAReportStats.BuildBoxplot(sa.StressSimulationResults, sa, out d)) return;

            var ws = AddSheet(wb, "Boxplot");
            // The banner covers at least three columns even when there are fewer than two labels.
            int cols = Math.Max(3, 1 + d.Labels.Count);
            Header(ws, "Boxplot", cols, theme);
            ColW(ws, 1, 3); ColW(ws, 2, 18);
            for (int c = 3; c <= 20; c++) ColW(ws, c, 12);

            // size the chart height (in rows) from the longest label, so long names below the axis fit;
            // the stats table starts below the chart.
            int longest = ESABoxplotXml.MaxLabelLength(d);
            // Chart height in rows is derived from the longest label. For example, 40 characters
            // gives ceil(280 / 15.5) = 19, then round((19 + 12) * 0.8) = 25 rows. The result never
            // drops below 16.
            int needChars = (int)Math.Ceiling(longest * 7.0 / 15.5);
            int namesW = Math.Max(16, (int)Math.Round((needChars + 12) * 0.8));

            var rows = new[] { "Mean", "Min whisker", "25%", "Median", "75%", "Max whisker",
                               "Lower whisker length", "Lower box length", "Upper box length", "Upper whisker length" };
            // The table sits below the chart with a small gap. With namesW = 25 the chart spans
            // rows 5..30 and the table header is row 34.
            int tHeaderRow = 5 + namesW + 4;

            var tHead = R(ws, tHeaderRow, 2, tHeaderRow, 2 + d.Labels.Count);
            Fill(tHead, theme);
            Font(tHead, FONT, 9, true, WHITE);
            // Column headers are the labels without the stress suffix; the chart reads its
            // categories from this row.
            for (int i = 0; i < d.Labels.Count; i++) Txt(ws, tHeaderRow, 3 + i, ExtremeScenario.StripStressSuffix(d.Labels[i]));
            WrapHeader(ws, tHeaderRow, 3, 2 + d.Labels.Count, 110);  // wrap long headers (one col per model)

            // Row order is fixed. BuildBoxplotChart reads the data by offset from the header: +2
            // is the Min whisker row, and +7..+10 are the four length rows. Reordering rows or the
            // switch would plot the wrong values.
            for (int r = 0; r < 10; r++)
            {
                int rr = tHeaderRow + 1 + r;
                var lbl = R(ws, rr, 2, rr, 2);
                Fill(lbl, Color.FromArgb(217, 217, 217));
                Font(lbl, FONT, 9, true, BLACK);
                lbl.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                Txt(ws, rr, 2, rows[r]);
                for (int i = 0; i < d.Labels.Count; i++)
                {
                    double v = 0;
                    switch (r)
                    {
                        // The whisker ends shown in the table are the 5th and 95th percentiles,
                        // P05 and P95.
                        case 0: v = d.Means[i]; break;            case 1: v = d.P05[i]; break;
                        case 2: v = d.P25[i]; break;              case 3: v = d.Medians[i]; break;
                        case 4: v = d.P75[i]; break;              case 5: v = d.P95[i]; break;
                        case 6: v = d.LowerWhiskerLen[i]; break;  case 7: v = d.LowerBoxLen[i]; break;
                        case 8: v = d.UpperBoxLen[i]; break;      case 9: v = d.UpperWhiskerLen[i]; break;
                    }
                    Dbl(ws, rr, 3 + i, v);
                    C(ws, rr, 3 + i).NumberFormat = "#,##0.00";
                }
            }
            // The border covers the header row plus the ten statistic rows.
            Grid(R(ws, tHeaderRow, 2, tHeaderRow + 10, 2 + d.Labels.Count), WHITE);

            // chart sits above the stats table.
            try { BuildBoxplotChart(ws, d, tHeaderRow, 5, namesW, theme, title); }
            catch { }

            // Local copies for the deferred builder. The lambda runs only during post-processing,
            // after this method has returned.
            var capturedData = d;
            var capTitleColor = title;
            if (s_replacements != null)
                s_replacements.Add(new ESAReportPostProcessor.ChartReplacement {
                    TitleMarker = "Extreme Scenario Analysis Boxplot",
                    BuildXml = () => ESABoxplotXml.Build(capturedData, "Extreme Scenario Analysis Boxplot", capTitleColor) });
        }

        /// <summary>Stacked-column boxplot: an invisible offset series up to the lower whisker, then the
        /// lower whisker, lower box, upper box and upper whisker segments.</summary>
        private static void BuildBoxplotChart(Worksheet ws, ESABoxplotData data, int tableRow, int chartTopRow, int chartRows, Color theme, Color title)
        {
            // The chart binds to sheet cells: categories come from the table header row, and
            // values come from table rows in columns C..(2 + n).
            int n = data.Labels.Count;
            int labelCol = 3, lastCol = 2 + n;
            var cats = R(ws, tableRow, labelCol, tableRow, lastCol);

            var chart = ws.Charts.Add(ChartType.ColumnStacked);
            // place the chart above the stats table.
            chart.TopLeftCell = ws.Cells[chartTopRow - 1, 1];
            // The chart's right edge is at least column J (zero-based index 9), or wider when
            // there are more labels.
            chart.BottomRightCell = ws.Cells[chartTopRow - 1 + chartRows, Math.Max(9, 1 + n)];
            try { chart.Legend.Visible = false; } catch { }
            try { chart.Title.SetValue("Extreme Scenario Analysis Boxplot"); } catch { }

            Color boxFill = theme;                    // lower box + upper box
            Color segmentBorder = Color.FromArgb(64, 64, 64); // segment borders
            // With the default theme (77, 129, 183) and factor 0.55, the whisker colour works out
            // to (174, 198, 222).
            Color capSeg = Lighten(theme, 0.55);      // whisker segments

            // The invisible first series lifts each column up to the Min whisker value. The four
            // visible length segments are stacked on top of it.
            AddBoxSeries(chart, "Offset", cats, R(ws, tableRow + 2, labelCol, tableRow + 2, lastCol), null, null, true);
            AddBoxSeries(chart, "LowerWhisker", cats, R(ws, tableRow + 7, labelCol, tableRow + 7, lastCol), capSeg, segmentBorder, false);
            AddBoxSeries(chart, "LowerBox", cats, R(ws, tableRow + 8, labelCol, tableRow + 8, lastCol), boxFill, segmentBorder, false);
            AddBoxSeries(chart, "UpperBox", cats, R(ws, tableRow + 9, labelCol, tableRow + 9, lastCol), boxFill, segmentBorder, false);
            AddBoxSeries(chart, "UpperWhisker", cats, R(ws, tableRow + 10, labelCol, tableRow + 10, lastCol), capSeg, segmentBorder, false);

            // bar spacing: overlap 100, gap 90.
            try
            {
                foreach (ChartView v in chart.Views)
                {
                    // Overlap 100 keeps all stacked segments of one category in a single column.
                    try { v.Overlap = 100; } catch { }
                    try { v.GapWidth = 90; } catch { }
                    try { v.VaryColors = false; } catch { }
                }
            }
            catch { }
            // value-axis (y) tick label format "#,##0.00".
            try
            {
                foreach (Axis a in chart.PrimaryAxes)
                {
                    if (a.AxisType == AxisType.Value)
                    {
                        try { a.NumberFormat.FormatCode = "#,##0.00"; } catch { }
                    }
                }
            }
            catch { }
        }

        /// <summary>One column data series for the boxplot chart: category labels + values, fill/border per params.</summary>
        private static void AddBoxSeries(Chart chart, string name, CellRange cats, CellRange vals, Color? fill, Color? border, bool transparent)
        {
            // Each series is created first; the fill and outline settings are wrapped in try
            // blocks, so a failure only leaves the library's default look.
            var s = chart.Series.Add(cats, vals);
            try { s.SeriesName.SetValue(name); } catch { }
            try
            {
                var fillF = s.Fill;
                // A transparent series has neither fill nor outline. Otherwise a missing fill
                // colour falls back to gray, and a missing border means no outline.
                if (transparent) fillF.SetNoFill();
                else fillF.SetSolidFill(fill ?? Color.Gray);
            }
            catch { }
            try
            {
                var lineF = s.Outline;
                if (transparent || border == null) lineF.SetNoFill();
                else lineF.SetSolidFill(border.Value);
            }
            catch { }
        }

        /// <summary>Blend colour c toward white by f (0 = unchanged, 1 = white); used for the boxplot's
        /// lighter theme-tinted whisker fill.</summary>
        private static Color Lighten(Color c, double f)
        {
            // Linear blend per channel toward 255, truncated to int. Clamp keeps the result in
            // 0..255 even when f lies outside 0..1.
            int r = (int)(c.R + (255 - c.R) * f);
            int g = (int)(c.G + (255 - c.G) * f);
            int b = (int)(c.B + (255 - c.B) * f);
            return Color.FromArgb(Clamp(r), Clamp(g), Clamp(b));
        }
        private static int Clamp(int v) { return v < 0 ? 0 : (v > 255 ? 255 : v); }

        // Comparisons

        private static void CreateComparisonsSheet(ExtremeScenario sa, IWorkbook wb, Color theme, Color title)
        {
            // Four pairs of bar charts fill the top of the sheet. The statistics table starts at
            // the fixed row 79, below the last chart tile.
            var ws = AddSheet(wb, "Comparisons");
            Header(ws, "Comparisons", 24, theme);
            ColW(ws, 1, 3); ColW(ws, 2, 18);
            for (int c = 3; c <= 40; c++) ColW(ws, c, 14);

            int n = sa.StressSimulationResults.Count;
            var names = new List<string>(); var stats = new List<ESAStatistics>();
            // Names are cut before any " [" part. Statistics are collected whether or not
            // CalcStatistics succeeds.
            for (int i = 0; i < n; i++) { names.Add(ShortName(sa.GetScenarioReportName(i))); ESAStatistics s; ESAReportStats.CalcStatistics(sa.StressSimulationResults[i].Outputs, out s); stats.Add(s); }

            var metrics = new[] { "Mean", "Std. Deviation", "5th Percentile", "95th Percentile" };
            // The metric index maps 0 to Mean, 1 to StDev, 2 to P05 and 3 to P95, matching the
            // order of metrics.
            System.Func<ESAStatistics, int, double> get = (st, i) => i == 0 ? st.Mean : (i == 1 ? st.StDev : (i == 2 ? st.P05 : st.P95));

            // descriptive statistics table (4 metric rows x models)
            int compHeaderRow = 79;  // group header row, then the model-name row below
            // The table is at least twelve columns wide. For example, n = 3 gives 12 and n = 5
            // gives 15, spanning columns B..(1 + nC).
            int nC = Math.Max(3 * n, 12);
            var compGroupHeader = R(ws, compHeaderRow, 2, compHeaderRow, 1 + nC);
            Fill(compGroupHeader, theme);
            Font(compGroupHeader, FONT, 9, true, WHITE);
            if (n > 0)
            {
                // Three merged group headers. Actual values take n columns from C; the change and
                // percent columns start at 3 + n and 2 + 2n. For n = 3 that is C..E, F..G and
                // H..J.
                Merge(ws, compHeaderRow, 3, compHeaderRow, 2 + n);
                Merge(ws, compHeaderRow, 3 + n, compHeaderRow, 1 + 2 * n);
                Merge(ws, compHeaderRow, 2 + 2 * n, compHeaderRow, 1 + 3 * n);
                Txt(ws, compHeaderRow, 3, "Actual Value"); Txt(ws, compHeaderRow, 3 + n, "Change from Baseline");
                Txt(ws, compHeaderRow, 2 + 2 * n, "Percent Change");
            }
            int hdrRow = compHeaderRow + 1;
            var modelHeaderRow = R(ws, hdrRow, 2, hdrRow, 1 + nC);
            Fill(modelHeaderRow, theme);
            Font(modelHeaderRow, FONT, 9, true, WHITE);
            modelHeaderRow.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            for (int i = 0; i < n; i++) Txt(ws, hdrRow, 3 + i, names[i]);
            // The baseline (scenario 0) appears only under Actual Value; the change and percent
            // groups list scenarios 1..n-1.
            for (int i = 1; i < n; i++) { Txt(ws, hdrRow, 2 + n + i, names[i]); Txt(ws, hdrRow, 1 + 2 * n + i, names[i]); }
            WrapHeader(ws, hdrRow, 3, 1 + nC, 110);  // wrap long model-name headers
            for (int r = 0; r < 4; r++)
            {
                int rr = hdrRow + 1 + r;
                var lbl = R(ws, rr, 2, rr, 2); Fill(lbl, theme); Font(lbl, FONT, 9, true, WHITE);
                Txt(ws, rr, 2, metrics[r]);
                // Scenario 0 is the baseline for every metric.
                double baseline = get(stats[0], r);
                for (int i = 0; i < n; i++)
                {
                    double v = get(stats[i], r);
                    Dbl(ws, rr, 3 + i, v);
                    if (i > 0)
                    {
                        Dbl(ws, rr, 2 + n + i, v - baseline);
                        // Percent change is stored as a fraction and shown as a percentage. For
                        // example, baseline 200 and value 230 give 0.15, shown as 15.0%. A zero
                        // baseline writes 0.
                        Dbl(ws, rr, 1 + 2 * n + i, baseline != 0 ? (v - baseline) / baseline : 0);
                        C(ws, rr, 1 + 2 * n + i).NumberFormat = "0.0%";
                    }
                }
                var row = R(ws, rr, 3, rr, 1 + nC); Font(row, FONT, DATA_FONT, false, BLACK);
            }
            // The border spans from the group header row down to the last of the four metric rows.
            Grid(R(ws, compHeaderRow, 2, hdrRow + 4, 1 + nC), WHITE);

            // bar charts live on the sheet but their drawings are re-created in post-process;
            // charts are tagged with distinct ASCII title markers.
            try
            {
                // Each chart tile is 17 rows high and placed every 18 rows, so tops are rows 5,
                // 23, 41 and 59.
                const int compH = 17;
                for (int r = 0; r < 4; r++)
                {
                    int rr = hdrRow + 1 + r;
                    int top = 5 + r * (compH + 1);
                    double baseline = get(stats[0], r);
                    var values = new double[n]; var change = new double[n];
                    // The baseline's change is always 0, so its bar in the change chart has zero
                    // height.
                    for (int i = 0; i < n; i++) { values[i] = get(stats[i], r); change[i] = (i == 0) ? 0 : get(stats[i], r) - baseline; }
                    var capNames = new List<string>(names);
                    var capTheme = theme; var capTitle = title;
                    // The Actual chart spans columns B..I and the Change chart J..Q. Both bind the
                    // Actual Value cells, but the queued XML builders receive the real values and
                    // change arrays, and the post-processor finds each chart by its marker title.
                    AddComparisonChart(ws, "__ESACMP_A" + r + "__", top, 1, 8, R(ws, hdrRow, 3, hdrRow, 2 + n), R(ws, rr, 3, rr, 2 + n));
                    string titleA = metrics[r] + " - Actual Value";
                    var capActual = values;
                    if (s_replacements != null)
                        s_replacements.Add(new ESAReportPostProcessor.ChartReplacement {
                            TitleMarker = "__ESACMP_A" + r + "__",
                            BuildXml = () => ESAComparisonsXml.Build(titleA, capNames, capActual, capTheme, capTitle) });
                    AddComparisonChart(ws, "__ESACMP_C" + r + "__", top, 9, 16, R(ws, hdrRow, 3, hdrRow, 2 + n), R(ws, rr, 3, rr, 2 + n));
                    string titleC = metrics[r] + " - Change from Baseline";
                    var capChange = change;
                    if (s_replacements != null)
                        s_replacements.Add(new ESAReportPostProcessor.ChartReplacement {
                            TitleMarker = "__ESACMP_C" + r + "__",
                            BuildXml = () => ESAComparisonsXml.Build(titleC, capNames, capChange, capTheme, capTitle) });
                }
            }
            catch { }
        }

        /// <summary>
        /// Places a clustered column chart with zero-based cell coordinates: top is a 1-based row
        /// converted here, and leftCol and rightCol are already zero-based.
        /// </summary>
        private static void AddComparisonChart(Worksheet ws, string marker, int top, int leftCol, int rightCol, CellRange cats, CellRange vals)
        {
            const int h = 17;
            var ch = ws.Charts.Add(ChartType.ColumnClustered);
            ch.TopLeftCell = ws.Cells[top - 1, leftCol];
            ch.BottomRightCell = ws.Cells[top - 1 + h, rightCol];
            try { ch.Legend.Visible = false; } catch { }
            // The marker is the chart title until post-processing replaces the drawing; it must
            // match the TitleMarker queued for the chart.
            try { ch.Title.SetValue(marker); } catch { }   // ASCII marker identifying the chart in post-process
            try { ch.Series.Add(cats, vals); } catch { }   // categories = model names
        }

        // Histogram

        private static void CreateHistogramSheet(ExtremeScenario sa, IWorkbook wb, Color theme, Color title)
        {
            // Charts are tiled at the top, 19 rows per histogram, and their x/y data sits below
            // the tiles.
            var ws = AddSheet(wb, "Histogram");
            Header(ws, "Histogram", 14, theme);
            ColW(ws, 1, 3);

            var hist = new List<ESAHistogramData>(); var names = new List<string>();
            for (int i = 0; i < sa.StressSimulationResults.Count; i++)
            {
                ESAHistogramData h;
                // The arguments are passed as they stand. Scenarios whose histogram cannot be
                // built are dropped, so positions in hist and names no longer match scenario
                // indexes.
                if (!ESAReportStats.BuildHistogram(sa.StressSimulationResults[i].Outputs, 30, 0.05, 0.95, "General", out h)) continue;
                hist.Add(h); names.Add(ExtremeScenario.StripStressSuffix(sa.GetScenarioReportName(i)));
            }
            if (hist.Count == 0) return;

            // The data block starts below all chart tiles plus two rows. For example, three
            // histograms give 5 + 57 + 2 = row 64.
            int r0 = 5 + hist.Count * 19 + 2;
            // Two columns (x, y) per histogram starting at column B; three histograms end at
            // column G.
            int totalCols = 1 + 2 * hist.Count;

            var histHeader = R(ws, r0, 2, r0 + 1, totalCols);
            Fill(histHeader, theme);
            Font(histHeader, FONT, 9, true, WHITE);
            for (int h = 0; h < hist.Count; h++)
            {
                int cs = 2 + h * 2, ce = cs + 1;
                ColW(ws, cs, 12); ColW(ws, ce, 12);
                Merge(ws, r0, cs, r0, ce);
                Txt(ws, r0, cs, names[h]);
                Txt(ws, r0 + 1, cs, "x"); Txt(ws, r0 + 1, ce, "y");
            }
            WrapHeader(ws, r0, 2, totalCols, 90);  // wrap long model-name headers
            // grow the merged header row so long wrapped names stay fully visible.
            FitMergedHeaderHeight(ws, r0, names, 22);

            // The longest outline sets how far down the data border extends.
            int maxBins = 0; foreach (var h in hist) maxBins = Math.Max(maxBins, h.outlineX.Count);
            for (int h = 0; h < hist.Count; h++)
            {
                for (int i = 0; i < hist[h].outlineX.Count; i++)
                {
                    Dbl(ws, r0 + 2 + i, 2 + h * 2, hist[h].outlineX[i]);
                    Dbl(ws, r0 + 2 + i, 3 + h * 2, hist[h].outlineY[i]);
                }
            }
            if (maxBins > 0) Grid(R(ws, r0, 2, r0 + 1 + maxBins, totalCols), WHITE);

            try
            {
                for (int h = 0; h < hist.Count; h++)
                {
                    int bins = hist[h].outlineX.Count;
                    // Outlines with fewer than two points get no chart, but their data columns
                    // remain on the sheet.
                    if (bins < 2) continue;
                    int top = 5 + h * 19;
                    var ch = ws.Charts.Add(ChartType.Line);
                    ch.TopLeftCell = ws.Cells[top - 1, 1];
                    // Each chart is 18 rows high inside its 19-row slot, columns B..J.
                    ch.BottomRightCell = ws.Cells[top - 1 + 18, 9];
                    try { ch.Legend.Visible = false; } catch { }
                    // The marker uses the position in hist, not the scenario index, so it matches
                    // the queued replacement built from hist[h].
                    string titleMarker = "__ESAHIST" + h + "__";
                    try { ch.Title.SetValue(titleMarker); } catch { }   // ASCII marker identifying the chart in post-process

                    var xRange = R(ws, r0 + 2, 2 + h * 2, r0 + 1 + bins, 2 + h * 2);
                    var yRange = R(ws, r0 + 2, 3 + h * 2, r0 + 1 + bins, 3 + h * 2);
                    var ser = ch.Series.Add(xRange, yRange);
                    try { ser.Fill.SetSolidFill(theme); } catch { }

                    var captured = hist[h];
                    string capName = names[h];
                    var capTheme = theme;
                    var capTitle = title;
                    if (s_replacements != null)
                        s_replacements.Add(new ESAReportPostProcessor.ChartReplacement {
                            TitleMarker = titleMarker,
                            BuildXml = () => ESAHistogramXml.Build(captured, capName, capTheme, capTitle) });
                }
            }
            catch { }
        }

        // CDF

        private static void CreateCdfSheet(ExtremeScenario sa, IWorkbook wb, Color theme, Color title)
        {
            // Layout: one chart tile per series every 11 rows, then a combined chart, then the x/p
            // data columns.
            var ws = AddSheet(wb, "CDF");
            Header(ws, "CDF", 14, theme);
            ColW(ws, 1, 3);
            for (int c = 2; c <= 24; c++) ColW(ws, c, 12);

            // line colour palette, cycled per model.
            var cdfColors = new Color[] {
                Color.FromArgb(77, 129, 183), Color.FromArgb(192, 80, 77), Color.FromArgb(155, 187, 89),
                Color.FromArgb(128, 100, 162), Color.FromArgb(75, 172, 198), Color.FromArgb(247, 150, 70) };
            var series = new List<ESACdfSeries>();
            for (int i = 0; i < sa.StressSimulationResults.Count; i++)
            {
                // Line colours cycle through six entries, so a seventh scenario reuses the first
                // colour.
                var s = new ESACdfSeries { Name = ExtremeScenario.StripStressSuffix(sa.GetScenarioReportName(i)), LineColor = cdfColors[i % cdfColors.Length] };
                // Only series that BuildCdf fills successfully are kept, and the 500 is passed
                // through as it stands.
                if (ESAReportStats.BuildCdf(sa.StressSimulationResults[i].Outputs, 500, s)) series.Add(s);
            }
            if (series.Count == 0) return;

            // For example, four series give 5 + 44 = row 49 for the combined chart, and the data
            // header starts 12 rows lower at row 61.
            int dataStartRow0 = 5 + series.Count * 11;  // below the per-distribution chart tiles (11 rows each)
            int r0 = dataStartRow0 + 10 + 2;
            int totalCols = 1 + 2 * series.Count;

            var cdfHeader = R(ws, r0, 2, r0 + 1, totalCols);
            Fill(cdfHeader, theme);
            Font(cdfHeader, FONT, 9, true, WHITE);
            for (int s = 0; s < series.Count; s++)
            {
                int cs = 2 + s * 2, ce = cs + 1;
                ColW(ws, cs, 12); ColW(ws, ce, 12);
                Merge(ws, r0, cs, r0, ce);
                Txt(ws, r0, cs, series[s].Name);
                Txt(ws, r0 + 1, cs, "x"); Txt(ws, r0 + 1, ce, "p");
            }
            WrapHeader(ws, r0, 2, totalCols, 90);  // wrap long model-name headers
            FitMergedHeaderHeight(ws, r0, series.ConvertAll(s => s.Name), 22);

            int maxRows = 0; foreach (var s in series) maxRows = Math.Max(maxRows, s.X.Count);
            for (int s = 0; s < series.Count; s++)
            {
                for (int i = 0; i < series[s].X.Count; i++)
                {
                    Dbl(ws, r0 + 2 + i, 2 + s * 2, series[s].X[i]);
                    Dbl(ws, r0 + 2 + i, 3 + s * 2, series[s].P[i]);
                    // p values are shown as percentages with two decimals.
                    C(ws, r0 + 2 + i, 3 + s * 2).NumberFormat = "0.00%";
                }
            }
            if (maxRows > 0) Grid(R(ws, r0, 2, r0 + 1 + maxRows, totalCols), WHITE);

            // per-distribution charts, tiled every 11 rows.
            try
            {
                for (int s = 0; s < series.Count; s++)
                {
                    int bins = series[s].X.Count;
                    // Series with fewer than two points are left out of both the tile charts and
                    // the combined chart.
                    if (bins < 2) continue;
                    int top = 5 + s * 11;
                    var ch = ws.Charts.Add(ChartType.ScatterLine);
                    ch.TopLeftCell = ws.Cells[top - 1, 1];
                    ch.BottomRightCell = ws.Cells[top - 1 + 10, 9];
                    try { ch.Legend.Visible = false; } catch { }
                    // These charts use the series name as their title and queue no replacement, so
                    // the post-processor leaves them as the spreadsheet library drew them.
                    try { ch.Title.SetValue(series[s].Name); } catch { }
                    var xRange = R(ws, r0 + 2, 2 + s * 2, r0 + 1 + bins, 2 + s * 2);
                    var yRange = R(ws, r0 + 2, 3 + s * 2, r0 + 1 + bins, 3 + s * 2);
                    var ser = ch.Series.Add(xRange, yRange);
                    try { ser.Outline.SetSolidFill(series[s].LineColor); } catch { }
                }

                // combined "All simulations" chart below the per-distribution tiles — overlays
                // every distribution's CDF in one chart, one series per simulation, named after it,
                // line colour from the CDF palette.
                var combined = ws.Charts.Add(ChartType.ScatterLine);
                // The combined chart fills the 11-row slot directly below the last tile.
                combined.TopLeftCell = ws.Cells[dataStartRow0 - 1, 1];
                combined.BottomRightCell = ws.Cells[dataStartRow0 - 1 + 10, 9];
                try { combined.Title.SetValue("All simulations"); } catch { }
                for (int s = 0; s < series.Count; s++)
                {
                    int bins = series[s].X.Count;
                    if (bins < 2) continue;
                    var xRange = R(ws, r0 + 2, 2 + s * 2, r0 + 1 + bins, 2 + s * 2);
                    var yRange = R(ws, r0 + 2, 3 + s * 2, r0 + 1 + bins, 3 + s * 2);
                    var ser = combined.Series.Add(xRange, yRange);
                    try { ser.SeriesName.SetValue(series[s].Name); } catch { }
                    try { ser.Outline.SetSolidFill(series[s].LineColor); } catch { }
                }
            }
            catch { }
        }

        // universal layout helpers

        /// <summary>Standard report header: theme-coloured banner over rows 1-3 with title, date and author in column B.</summary>
        private static void Header(Worksheet ws, string suffix, int nCols, Color theme)
        {
            // Every sheet's banner starts in column B and spans nCols columns; column A stays as
            // the gutter.
            const int HEADER_START_COL = 2;
            // Solid banner behind rows 1-3, columns B..end.
            var banner = R(ws, 1, HEADER_START_COL, 3, HEADER_START_COL + nCols - 1);
            Fill(banner, theme);
            banner.Font.Color = HEADER_TEXT;
            banner.Font.Bold = true;
            banner.Font.Name = FONT;
            banner.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
            banner.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

            Txt(ws, 1, HEADER_START_COL, "Extreme Scenario Analysis Report - " + suffix);
            var titleCell = C(ws, 1, HEADER_START_COL);
            titleCell.Font.Size = 12;

            // The timestamp is taken at build time and formatted with the current culture's day
            // and month names.
            Txt(ws, 2, HEADER_START_COL, "Date: " + DateTime.Now.ToString("dddd, MMMM dd, yyyy HH:mm:ss", CultureInfo.CurrentCulture));
            C(ws, 2, HEADER_START_COL).Font.Size = 8;
            Txt(ws, 3, HEADER_START_COL, "By: " + GetAuthor());
            C(ws, 3, HEADER_START_COL).Font.Size = 8;

            // Column A is the small left gutter.
            ColW(ws, 1, 3);
        }

        /// <summary>A column-stacked-bar series with no outline; a transparent series is drawn without fill.</summary>
        private static void AddStackSeries(Chart chart, string name, CellRange cats, CellRange vals, Color? color, bool transparent)
        {
            // Like AddBoxSeries, but the outline is always removed regardless of fill.
            var s = chart.Series.Add(cats, vals);
            try { s.SeriesName.SetValue(name); } catch { }
            try
            {
                var fill = s.Fill;
                if (transparent) fill.SetNoFill();
                else fill.SetSolidFill(color ?? Color.Gray);
            }
            catch { }
            try { s.Outline.SetNoFill(); } catch { }
        }

        /// <summary>
        /// The report author is the current OS user name; an empty or unreadable name gives an
        /// empty string.
        /// </summary>
        private static string GetAuthor() { try { string u = Environment.UserName; return (string.IsNullOrEmpty(u)) ? "" : u; } catch { return ""; } }
        /// <summary>
        /// Keeps the text before the first " [" and trims it. For example, "Base case [A]" becomes
        /// "Base case".
        /// </summary>
        private static string ShortName(string name) { if (string.IsNullOrEmpty(name)) return ""; int i = name.IndexOf(" [", StringComparison.Ordinal); if (i >= 0) name = name.Substring(0, i); return name.Trim(); }

        /// <summary>Add a worksheet; if &lt;baseName&gt; already exists, append a number so re-running the
        /// report creates "Summary(1)", "Summary(2)", ...</summary>
        private static Worksheet AddSheet(IWorkbook wb, string baseName)
        {
            // Tries the base name, then base(1), base(2) and so on. If Summary and Summary(1)
            // already exist, the new sheet is named Summary(2).
            string name = baseName;
            int suffix = 1;
            // Name matching in SheetExists ignores case, so "summary" also blocks the name
            // "Summary".
            while (SheetExists(wb, name))
                name = baseName + "(" + (suffix++).ToString() + ")";
            var ws = wb.Worksheets.Add();
            ws.Name = name;
            return ws;
        }

        private static bool SheetExists(IWorkbook wb, string name)
        {
            foreach (Worksheet ws in wb.Worksheets)
                if (string.Equals(ws.Name, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }
        /// <summary>
        /// C and R take 1-based row and column numbers and convert them to zero-based indexes;
        /// FromLTRB takes columns before rows.
        /// </summary>
        private static DevExpress.Spreadsheet.Cell C(Worksheet ws, int r, int c) { return ws.Cells[r - 1, c - 1]; }
        private static CellRange R(Worksheet ws, int r1, int c1, int r2, int c2) { return ws.Range.FromLTRB(c1 - 1, r1 - 1, c2 - 1, r2 - 1); }
        private static void Txt(Worksheet ws, int r, int c, string s) { C(ws, r, c).Value = s ?? ""; }
        private static void Dbl(Worksheet ws, int r, int c, double v) { C(ws, r, c).Value = v; }
        private static void Fill(CellRange rg, Color col) { rg.Fill.BackgroundColor = col; }
        private static void Font(CellRange rg, string name, double size, bool bold, Color col) { rg.Font.Name = name; rg.Font.Size = size; rg.Font.Bold = bold; rg.Font.Color = col; }
        /// <summary>
        /// Only the outer border is set, and any error from the library is ignored.
        /// </summary>
        private static void Grid(CellRange rg, Color col) { try { rg.Borders.SetOutsideBorders(col, BorderLineStyle.Thin); } catch { } }
        private static void Merge(Worksheet ws, int r1, int c1, int r2, int c2) { ws.MergeCells(R(ws, r1, c1, r2, c2)); }
        private static void ColW(Worksheet ws, int c, double w) { ws.Columns[c - 1].WidthInCharacters = w; }

        /// <summary>Wrap long header text onto multiple lines, centred, and auto-fit the row height so
        /// long model names are not clipped.</summary>
        private static void WrapHeader(Worksheet ws, int row, int c1, int c2, int heightPx)
        {
            // Applies wrapping and centring to the header row, then auto-fits its height; an
            // auto-fit failure is ignored.
            CellRange rg = R(ws, row, c1, row, c2);
            rg.Alignment.WrapText = true;
            rg.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
            rg.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            try { rg.AutoFitRows(); } catch { }   // grow the header row to hold the wrapped pieces
        }

        /// <summary>Grow the height of a header row holding merged, wrapped labels: estimate the number of
        /// lines of the longest label (1..6) from charsPerLine and multiply the current row height by it.</summary>
        private static void FitMergedHeaderHeight(Worksheet ws, int row, IEnumerable<string> headers, double charsPerLine)
        {
            // Estimates lines per label as ceil(length / charsPerLine). For example, a
            // 50-character name at 22 per line needs 3 lines, and the result is capped at 6.
            if (charsPerLine < 1) charsPerLine = 1;
            int maxLines = 1;
            foreach (string h in headers)
            {
                if (string.IsNullOrEmpty(h)) continue;
                int lines = (int)Math.Ceiling(h.Length / charsPerLine);
                if (lines > maxLines) maxLines = lines;
            }
            if (maxLines < 1) maxLines = 1;
            if (maxLines > 6) maxLines = 6;
            try {
                double cur = ws.Rows[row - 1].Height;
                // The current height, already auto-fitted by WrapHeader, is multiplied; a zero
                // height is left unchanged.
                if (cur > 0) ws.Rows[row - 1].Height = cur * maxLines;
            } catch { }
        }

        // chart replacements queued for the exported-xlsx post-process (per thread)
        [ThreadStatic]
        private static List<ESAReportPostProcessor.ChartReplacement> s_replacements;
    }
}
