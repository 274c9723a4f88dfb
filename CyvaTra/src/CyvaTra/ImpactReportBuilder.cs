/*
 * Builds an impact-analysis report inside the session workbook: a new, uniquely named worksheet
 * receives a title bar, a summary block, a navigation block, and then one chart-plus-table block
 * per output, optionally followed by two input detail tables. CreateTornadoReport fixes the order
 * of work. The header formats the navigation rows before any block exists, each block records its
 * top row as a navigation target, and WriteReportNavigation turns those targets into hyperlinks at
 * the end. The charts take their numbers from a hidden worksheet shared by every report. Each
 * chart appends rows there and returns the next free row, which the caller passes on to the next
 * chart. Progress goes through ImpactReportProgress against a step total computed before any work
 * starts, so the Step calls in the writers must add up to that total.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Text;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Charts;

namespace CyvaTra
{
    public static class ImpactReportBuilder
    {
        /// <summary>
        /// Width of every table in columns, counted from col0 (1, column B) through column K. It
        /// also sizes the value arrays, and it is the number of ranked inputs shown when the caller
        /// passes bars &lt;= 0.
        /// </summary>
        private const int TABLE_COLS = 10;
        /// <summary>
        /// Fixed header rows at the top of a tornado table: title, subtitle, group row and two
        /// caption rows. Data row j therefore lands at row0 + 5 + j.
        /// </summary>
        private const int HEADER_ROWS = 5;
        /// <summary>
        /// Rows reserved above each table for its chart. The chart starts at row + 1 and covers 25
        /// rows (anchorRow0 .. anchorRow0 + 24), so a table starting at row + 26 never sits under
        /// it.
        /// </summary>
        private const int CHART_BLOCK_ROWS = 26;

        // Hidden worksheet holding the stacked-bar data the chart objects read.
        private const string CHART_DATA_SHEET = "_ImpactChartData";

        /// <summary>
        /// Returns false when ia or the session workbook is null, when the report sheet cannot be
        /// added, or when any exception escapes the build. bars caps how many ranked inputs each
        /// table and chart shows. The colours go to table titles, chart fills, header fills, and
        /// the left-hand bar segments.
        /// </summary>
        public static bool CreateTornadoReport(ImpactAnalysis ia, string reportSheetName,
            int bars, Color titleColor, Color chartBkColor, Color barsColor, Color leftBarsColor)
        {
            if (ia == null) return false;
            IWorkbook wb = SessionOptions.m_Workbook;
            if (wb == null) return false;

            // Each output produces one navigation target, one chart and one table, so this count
            // drives both the progress total and the navigation size.
            int outputsCount = ia.Outputs.Count;

            // Total operations, computed up front so the progress bar has a real
            // denominator:
            //   connect, open, create, formats, header  = 5
            //   per output: table steps (7) + chart (2) = 9
            //   navigation links + activate             = 2
            int opsTotal = 5 + outputsCount * 9 + 2;
            // Detach sits in the outer finally, so the progress display is released on every exit
            // path, including the early "return false" inside the try.
            ImpactReportProgress.Attach(opsTotal);

            try
            {
                // BeginUpdate batches the many cell and format writes. The inner finally pairs it
                // with EndUpdate even when a writer throws or the method returns early.
                wb.BeginUpdate();
                try
                {
                    // The two stages below only advance the counter; no work happens here. They
                    // stay so that the five pre-output steps in opsTotal are all consumed.
                    ImpactReportProgress.SetStageName("Connecting to Excel");
                    ImpactReportProgress.Step();

                    ImpactReportProgress.SetStageName("Opening active workbook");
                    ImpactReportProgress.Step();

                    ImpactReportProgress.SetStageName("Creating report sheet");
                    // Report worksheet in the same workbook, under a unique name.
                    Worksheet ws = AddWorksheetUnique(wb, reportSheetName);
                    // Returning here still runs both finally blocks, so EndUpdate and Detach
                    // happen before the false reaches the caller.
                    if (ws == null) return false;
                    ImpactReportProgress.Step();

                    // Another counter-only step that keeps the running count aligned with
                    // opsTotal.
                    ImpactReportProgress.SetStageName("Preparing number formats");
                    // (number formats are resolved inline with each write: output
                    // format from ia.OutputFormats / cell NumberFormat, input format
                    // from the input cell's NumberFormat.)
                    ImpactReportProgress.Step();

                    // navTotalRows must equal the number of entries later added to navTargets.
                    // With 3 outputs and both detail options on, 3 + 1 + 1 = 5 rows are formatted
                    // now and five links are written at the end.
                    ImpactReportProgress.SetStageName("Building summary and navigation");
                    // Report header + summary + navigation. The complete navigation
                    // target list (one per output + optional detail tables) is known
                    // up front, so the header formats the whole navigation block.
                    int navTotalRows = outputsCount
                        + (ia.ReportingOptions.InputDetails ? 1 : 0)
                        + (ia.ReportingOptions.InputImpactDetails ? 1 : 0);
                    // row is the 0-based anchor row for the first block, just below the navigation
                    // area; see WriteReportHeader for how it is derived.
                    int row = WriteReportHeader(ws, ia, barsColor, navTotalRows);
                    ImpactReportProgress.Step();
                    // Each entry pairs the link text with the 0-based row the link should jump to.
                    // List order equals the order of the rows in the navigation block.
                    var navTargets = new List<KeyValuePair<string, int>>();

                    // Hidden data sheet shared by all chart blocks (created once).
                    Worksheet helper = GetOrCreateChartDataSheet(wb);
                    // Each chart claims its own rows on the shared helper sheet; the returned
                    // value is the next free row. Rows left by earlier reports are kept (their
                    // charts still read them): a used sheet is continued one blank row below.
                    CellRange helperUsed = helper.GetUsedRange();
                    // An existing sheet is continued one blank row below its used range. For
                    // example, data ending at row 12 makes this report start at row 14. A bottom
                    // index of 0 is treated as an empty sheet, and writing starts at row 0.
                    int helperRow = helperUsed.BottomRowIndex > 0 ? helperUsed.BottomRowIndex + 2 : 0;

                    for (int ii = 0; ii < outputsCount; ii++)
                    {
                        // The target row is the block's own row, the row just above its chart. The
                        // caption shows the output's name and its address without sheet prefix or
                        // '$' signs, through ExtractA1.
                        navTargets.Add(new KeyValuePair<string, int>(
                            "Impact Analysis for " + OutputName(ia, ii)
                            + " (" + ExtractA1(ii < ia.Outputs.Count ? ia.Outputs[ii] : "") + ")", row));

                        // The table starts CHART_BLOCK_ROWS below the block row, which leaves the
                        // chart's 25 anchored rows clear.
                        int blockRow = row + CHART_BLOCK_ROWS;

                        // table
                        int tableRows = WriteTornadoDataTable(ia, ws, blockRow, 1, ii, bars,
                            titleColor, chartBkColor, barsColor);

                        // Chart block.
                        ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(OutputName(ia, ii), ii, "Preparing chart"));
                        // This and the Step after the chart are the two chart steps counted per
                        // output in opsTotal. The other seven come from WriteTornadoDataTable.
                        ImpactReportProgress.Step();   // "preparing" sub-step

                        ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(OutputName(ia, ii), ii, "Creating chart"));
                        // A chart exception is swallowed so that the remaining blocks still get
                        // built. helperRow then keeps its previous value, and the next chart
                        // writes from that same helper row.
                        try
                        {
                            helperRow = WriteTornadoChart(ia, ws, helper, helperRow, ii, row + 1,
                                1, bars, titleColor, chartBkColor, barsColor, leftBarsColor);
                        }
                        catch { /* chart failure must not abort report */ }
                        ImpactReportProgress.Step();   // "chart created" sub-step

                        // Advances past the table plus two blank rows. For example, row 21 with a
                        // 15-row table gives blockRow 47, the table fills rows 47..61, and the
                        // next block starts at 64.
                        row = blockRow + tableRows + 2;
                    }

                    // The detail tables follow the last block, each registered as a navigation
                    // target at its first row and followed by two blank rows.
                    if (ia.ReportingOptions.InputDetails)
                    {
                        navTargets.Add(new KeyValuePair<string, int>("Input Deviation Details", row));
                        int detailRows = WriteInputDetailsTable(ia, ws, row, 1, titleColor, barsColor);
                        row += detailRows + 2;
                    }

                    if (ia.ReportingOptions.InputImpactDetails)
                    {
                        navTargets.Add(new KeyValuePair<string, int>("Input Impact Details", row));
                        int impactRows = WriteInputImpactDetailsTable(ia, ws, row, 1, titleColor, barsColor);
                        row += impactRows + 2;
                    }

                    ImpactReportProgress.SetStageName("Navigation - creating links");
                    // The links can only be written now, because every target row is known only
                    // after all blocks and detail tables are placed.
                    WriteReportNavigation(ws, navTargets, barsColor);
                    ImpactReportProgress.Step();    // "nav links done" sub-step

                    ImpactReportProgress.SetStageName("Navigation - activating worksheet");
                    // Makes the new report the visible sheet once the workbook update ends.
                    wb.Worksheets.ActiveWorksheet = ws;
                    ImpactReportProgress.Step();    // "worksheet activated" sub-step

                    // The inner finally runs EndUpdate before this true reaches the caller; the
                    // outer finally then detaches progress.
                    return true;
                }
                finally
                {
                    wb.EndUpdate();
                }
            }
            catch { return false; }
            finally { ImpactReportProgress.Detach(); }
        }

        // ------------------------------------------------------------ header

        private static int WriteReportHeader(Worksheet ws, ImpactAnalysis ia, Color theme, int navTotalRows)
        {
            // Layout, as 0-based rows: rows 0-2 title bar, row 4 "Summary" header, rows 5-14
            // label/value pairs, row 16 "Navigation" header, and rows 17 onward the navigation
            // links. Columns run from 1 (B) to 10 (K).
            int c0 = 1;
            int cLast = TABLE_COLS;
            // Value cells start at column index 3 (D), so each label spans B:C and each value
            // spans D:K.
            int vbStartCol = 3;   // vb column D
            Color grey = Color.FromArgb(191, 191, 191);
            Color greyLight = Color.FromArgb(217, 217, 217);

            int oc = ia.Outputs.Count;
            int ic = ia.Inputs.Count;
            // Sum of the step counts of all inputs, shown as "Number of Iterations". An input
            // whose GetSteps throws contributes nothing instead of stopping the header.
            int total = 0;
            for (int i = 0; i < ic; i++)
            {
                try { total += ia.Inputs[i].Vary.GetSteps(); } catch { }
            }

            // With no path the model name is empty. The last-modified date falls back to now when
            // the path is empty, the file does not exist, or the file lookup throws.
            string wbName = "";
            DateTime lastMod = DateTime.Now;
            try
            {
                string p = SessionOptions.m_WorkbookPath ?? "";
                wbName = Path.GetFileName(p);
                if (!string.IsNullOrEmpty(p) && File.Exists(p)) lastMod = File.GetLastWriteTime(p);
            }
            catch { }
            // The current OS user name is shown both in the title bar and in the summary's Author
            // row.
            string author = Environment.UserName;

            // Title bar (vb rows 1-3 -> B1:K3)
            CellRange title = ws.Range.FromLTRB(c0, 0, cLast, 2);
            // The fill, font and alignment are set on the whole title block, B1:K3 in A1 terms.
            // Only column B then receives text in each of its three rows.
            title.Fill.BackgroundColor = theme;
            title.Font.Color = Color.White;
            title.Font.Bold = true;
            title.Font.Name = "Arial";
            title.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            ws.Cells[0, 1].Value = "Impact Analysis Report";
            ws.Cells[0, 1].Font.Size = 14;
            // The date line uses the current culture for day and month names, with a 24-hour time.
            ws.Cells[1, 1].Value = "Date: " + DateTime.Now.ToString("dddd, MMMM dd, yyyy HH:mm:ss");
            ws.Cells[1, 1].Font.Size = 10;
            ws.Cells[2, 1].Value = string.Format("By: {0}", author);
            ws.Cells[2, 1].Font.Size = 10;

            // The section header goes to row 4, which leaves row 3 as a blank spacer under the
            // title bar.
            StyleSectionHeader(ws, c0, cLast, 4, "Summary", theme);

            // The order of these labels must match the value writes below: label i sits at row 5 +
            // i, and its value is written to row 5 + i, column D.
            string[] labels = new string[]
            {
                "Name of model",
                "Date last modified",
                "Author",
                "Number of Outputs",
                "Number of Inputs",
                "Number of Iterations",
                "Default Distribution",
                "Default Limits",
                "Steps per Input",
                "Analysis Duration"
            };

            // Every summary row gets the same pair of merged and styled cells; the values are
            // filled in afterwards.
            for (int i = 0; i < labels.Length; i++)
            {
                int r = 5 + i;
                // label cell spans c0..2
                ws.MergeCells(ws.Range.FromLTRB(c0, r, 2, r));
                CellRange labelCell = ws.Range.FromLTRB(c0, r, 2, r);
                labelCell.Value = labels[i];
                labelCell.Fill.BackgroundColor = grey;
                labelCell.Font.Bold = true;
                labelCell.Font.Size = 10;
                labelCell.Font.Name = "Arial";
                labelCell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

                // value cell spans vbStartCol..cLast
                ws.MergeCells(ws.Range.FromLTRB(vbStartCol, r, cLast, r));
                CellRange valueCell = ws.Range.FromLTRB(vbStartCol, r, cLast, r);
                valueCell.Fill.BackgroundColor = greyLight;
                valueCell.Font.Bold = true;
                valueCell.Font.Size = 10;
                valueCell.Font.Name = "Arial";
                valueCell.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            }

            // Each value goes into the top-left cell of its merged range, which is the cell a
            // merge displays.
            ws.Cells[5, vbStartCol].Value = wbName;
            // Only the date part is kept, shown as mm-dd-yy.
            ws.Cells[6, vbStartCol].Value = lastMod.Date;
            ws.Cells[6, vbStartCol].NumberFormat = "mm-dd-yy";
            ws.Cells[7, vbStartCol].Value = author;
            // The counts are stored as doubles so that they become numeric cells rather than text.
            ws.Cells[8, vbStartCol].Value = (double)oc;
            ws.Cells[9, vbStartCol].Value = (double)ic;
            ws.Cells[10, vbStartCol].Value = (double)total;
            ws.Cells[11, vbStartCol].Value = VaryTypeName(ia.DefaultVaryOptions.VaryType);
            ws.Cells[12, vbStartCol].Value = DefaultLimitsText(ia.DefaultVaryOptions);
            ws.Cells[13, vbStartCol].Value = (double)ia.DefaultVaryOptions.Steps;
            // Seconds are rounded and divided by 86400, giving a fraction of a day that "h:mm:ss"
            // displays. For example, 3725 s becomes 0.04311..., shown as 1:02:05.
            ws.Cells[14, vbStartCol].Value = Math.Round(ia.AnalysisDurationSec) / 86400.0;
            ws.Cells[14, vbStartCol].NumberFormat = "h:mm:ss";

            // Outline only the summary block, not every cell inside.
            ws.Range.FromLTRB(c0, 5, cLast, 14).Borders.SetOutsideBorders(Color.White, BorderLineStyle.Thin);

            // Navigation header (vb 16)
            StyleSectionHeader(ws, c0, cLast, 16, "Navigation", theme);

            // The full navigation block area (rows 17..16+navTotalRows) is
            // formatted here; WriteReportNavigation fills in the links once the
            // target rows are known.
            for (int c = 0; c < navTotalRows; c++)
            {
                // Navigation row c sits at 17 + c. WriteReportNavigation uses the same 17 + i
                // mapping, so the two methods must agree on this base.
                int rr = 17 + c;
                ws.MergeCells(ws.Range.FromLTRB(c0, rr, cLast, rr));
                CellRange target = ws.Range.FromLTRB(c0, rr, cLast, rr);
                target.Fill.BackgroundColor = greyLight;
                target.Font.Color = theme;
                target.Font.UnderlineType = UnderlineType.Single;
                target.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            }
            // The outline is skipped when there are no targets, because the range would then end
            // above its start. The return value is max(22, 19 + navTotalRows) - 1. With up to 3
            // targets it is 21; with 5 targets (rows 17..21) it is 23, which keeps one blank row
            // after the links.
            if (navTotalRows > 0)
                ws.Range.FromLTRB(c0, 17, cLast, 17 + navTotalRows - 1).Borders.SetOutsideBorders(Color.White, BorderLineStyle.Thin);

            // First chart/table anchor row, below the navigation block.
            return Math.Max(22, 18 + navTotalRows + 1) - 1;
        }

        /// <summary>
        /// Merges one row across the given columns and applies the shared white-on-theme, bold,
        /// 12-point Arial section style.
        /// </summary>
        private static void StyleSectionHeader(Worksheet ws, int col0, int colLast, int row0, string text, Color theme)
        {
            CellRange cr = ws.Range.FromLTRB(col0, row0, colLast, row0);
            ws.MergeCells(cr);
            cr.Value = text;
            cr.Fill.BackgroundColor = theme;
            cr.Font.Bold = true;
            cr.Font.Color = Color.White;
            cr.Font.Size = 12;
            cr.Font.Name = "Arial";
            cr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
        }

        /// <summary>
        /// Describes the analysis-wide default limits. PDelta is shown as signed percentages,
        /// XDelta as signed offsets, and any other limit type as plain low and high values. For
        /// example, PDelta with Left -10 and Right 10 gives "Input −10% .. +10%".
        /// </summary>
        private static string DefaultLimitsText(IAVaryOptions o)
        {
            double lo = o.Left;
            double hi = o.Right;
            if (o.LimitType == IAVaryLimitsType.PDelta)
                return string.Format("Input {0}% .. {1}%", FmtSigned(lo), FmtSigned(hi));
            if (o.LimitType == IAVaryLimitsType.XDelta)
                return string.Format("Input {0} .. {1}", FmtSigned(lo), FmtSigned(hi));
            return string.Format("{0} .. {1}", G(lo), G(hi));
        }

        /// <summary>
        /// Fills the navigation rows formatted by WriteReportHeader: target i goes into column B of
        /// row 17 + i. The caller supplies exactly navTotalRows targets, so every link lands on a
        /// formatted row.
        /// </summary>
        private static void WriteReportNavigation(Worksheet ws, List<KeyValuePair<string, int>> targets, Color theme)
        {
            string sheetName = ws.Name;
            for (int i = 0; i < targets.Count; i++)
            {
                int tr = 17 + i; // navtable row number (vb)
                Cell linkCell = ws.Cells[tr, 1];
                try
                {
                    // An internal link to column B of the target row. The 0-based row becomes a
                    // 1-based A1 row, so target row 21 links to B22. The sheet name is quoted so
                    // that names with spaces still resolve. A failed hyperlink is ignored and the
                    // caption text is still written.
                    ws.Hyperlinks.Add(linkCell, string.Format("'{0}'!{1}{2}", sheetName, "B", (targets[i].Value + 1)), false);
                }
                catch { }
                linkCell.Value = (i + 1) + ". " + targets[i].Key;
            }
        }

        // ------------------------------------------------------ tornado table

        public static int WriteTornadoDataTable(ImpactAnalysis ia, Worksheet ws, int row0, int col0,
            int idOutput, int bars, Color titleColor, Color chartBkColor, Color barsColor)
        {
            // Writes one output's table at row0/col0 and returns its height (5 + n). It returns 0,
            // writing nothing and taking none of its seven progress steps, when idOutput is out of
            // range or BaseOutputs has fewer entries than there are outputs.
            int outputsCount = ia.Outputs.Count;
            int inputsCount = ia.Inputs.Count;
            if (idOutput < 0 || idOutput >= outputsCount) return 0;

            if (ia.BaseOutputs == null || ia.BaseOutputs.Length < outputsCount) return 0;

            double baseOut = ia.BaseOutputs[idOutput];
            string outName = OutputName(ia, idOutput);

            // Resolve the (output-vs-input) ranking first, with the stage label
            // naming the concrete output.
            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Ranking inputs"));
            // The same ranking is computed again in WriteTornadoChart, so the table rows and the
            // chart bars list the inputs in the same order.
            List<int> bestIdx = RankInputs(ia, idOutput, baseOut);
            ImpactReportProgress.Step();   // "ranked" sub-step

            // bars <= 0 means the default of TABLE_COLS inputs. n is further limited by how many
            // inputs exist.
            int topN = bars > 0 ? bars : TABLE_COLS;
            int n = Math.Min(topN, bestIdx.Count); // actual data rows written/styled

            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Building table data"));

            // Table rows: 5 fixed header rows then one row per ranked input.
            int tableRows = HEADER_ROWS + n;

            // Build the full r-by-10 value block first, then write it.
            object[,] vals = new object[tableRows, TABLE_COLS];
            // Row 2 holds the group captions "Minimum" (column 3) and "Maximum" (column 6), which
            // are merged later over columns 3..5 and 6..8. Rows 3 and 4 form two-line column
            // captions.
            vals[0, 0] = string.Format("Impact Analysis Summary for Output {0}", outName);
            vals[1, 0] = string.Format("Top {0} Inputs Ranked By Change in Actual Value", n);
            vals[2, 3] = "Minimum";
            vals[2, 6] = "Maximum";
            vals[3, 3] = "Output";
            vals[3, 5] = "Input";
            vals[3, 6] = "Output";
            vals[3, 8] = "Input";
            vals[3, 9] = "Input";
            vals[4, 0] = "Input";
            vals[4, 1] = " ";
            vals[4, 2] = "Cell";
            vals[4, 3] = "Value";
            vals[4, 4] = "Change (%)";
            vals[4, 5] = "Value";
            vals[4, 6] = "Value";
            vals[4, 7] = "Change (%)";
            vals[4, 8] = "Value";
            vals[4, 9] = "Base Value";

            int k = 0;
            for (int j = 0; j < n; j++)
            {
                int inputIdx = bestIdx[j];
                IAInput pIn = ia.Inputs[inputIdx];
                IAInputResults res = ia.Results[inputIdx, idOutput];

                // When an input has no results, the minimum and maximum both fall back to the base
                // output and the input's base value, so both changes come out as 0.
                double minOut = baseOut, maxOut = baseOut;
                double minX = pIn.Vary.Base, maxX = pIn.Vary.Base;
                int idxMin, idxMax;
                // The X value at the index of the extreme Y is the input value that produced it.
                // If X is missing or shorter than Y, the input's base value is kept.
                if (FindMinMaxIdx(res != null ? res.Y : null, out idxMin, out idxMax))
                {
                    minOut = res.Y[idxMin];
                    maxOut = res.Y[idxMax];
                    if (res.X != null && idxMin < res.X.Length) minX = res.X[idxMin];
                    if (res.X != null && idxMax < res.X.Length) maxX = res.X[idxMax];
                }

                // The change is a fraction of the base output, displayed by the "0.00%" format.
                // For example, base 200 with a minimum of 150 gives -0.25, shown as -25.00%. A
                // zero base yields 0 to avoid a division by zero.
                double changeMin = (baseOut != 0) ? (minOut - baseOut) / baseOut : 0;
                double changeMax = (baseOut != 0) ? (maxOut - baseOut) / baseOut : 0;

                string cellRef = ExtractA1(pIn.CellRef);
                string inputName = pIn.Name ?? "";
                // Same rule as InputNameNormalized: the cell address is appended in parentheses
                // unless the name already contains a parenthesis.
                if (!string.IsNullOrEmpty(cellRef) && inputName.IndexOf('(') < 0 && inputName.IndexOf(')') < 0)
                    inputName = string.Format("{0} ({1})", inputName, cellRef);

                int dataRow = HEADER_ROWS + k;
                vals[dataRow, 0] = string.Format("{0}. {1}", k + 1, inputName);
                vals[dataRow, 1] = " ";
                vals[dataRow, 2] = cellRef;
                vals[dataRow, 3] = minOut;
                vals[dataRow, 4] = changeMin;
                vals[dataRow, 5] = minX;
                vals[dataRow, 6] = maxOut;
                vals[dataRow, 7] = changeMax;
                vals[dataRow, 8] = maxX;
                vals[dataRow, 9] = pIn.Vary.Base;
                k++;
            }
            ImpactReportProgress.Step();   // "table data built" sub-step

            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Writing table"));
            // Null entries are skipped, so the unset header slots stay empty cells. Doubles become
            // numeric cells; anything else is written as its string form.
            for (int rIdx = 0; rIdx < tableRows; rIdx++)
            {
                for (int cIdx = 0; cIdx < TABLE_COLS; cIdx++)
                {
                    object v = vals[rIdx, cIdx];
                    if (v == null) continue;
                    Cell c = ws.Cells[row0 + rIdx, col0 + cIdx];
                    if (v is double) { c.Value = (double)v; }
                    else c.Value = v.ToString();
                }
            }

            ImpactReportProgress.Step();   // "table written" sub-step

            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Styling table"));

            // Column widths on the 10 output cols
            double[] colWidth = new double[] { 17, 17, 3.54296875, 7.0, 8.1328125, 5.7265625, 7.40625, 8.1328125, 5.7265625, 8.1328125 };
            // Columns 0 and 1 are only widened, never narrowed, while columns 2..9 are always set.
            // Column widths are sheet-wide, so later tables on the same sheet, such as the detail
            // tables, override these values.
            for (int cIdx = 0; cIdx < TABLE_COLS; cIdx++)
            {
                Column col = ws.Columns[col0 + cIdx];
                if (col.WidthInCharacters < colWidth[cIdx] || cIdx >= 2)
                    col.WidthInCharacters = colWidth[cIdx];
            }

            // Merges over the 10 output columns
            ws.MergeCells(ws.Range.FromLTRB(col0, row0, col0 + 9, row0));
            // Title and subtitle span all ten columns, and the group captions span 3..5 and 6..8.
            // Rows row0+3 merge the two-line captions over columns 3..4 and 6..7.
            ws.MergeCells(ws.Range.FromLTRB(col0, row0 + 1, col0 + 9, row0 + 1));
            ws.MergeCells(ws.Range.FromLTRB(col0 + 3, row0 + 2, col0 + 5, row0 + 2));
            ws.MergeCells(ws.Range.FromLTRB(col0 + 6, row0 + 2, col0 + 8, row0 + 2));
            ws.MergeCells(ws.Range.FromLTRB(col0 + 3, row0 + 3, col0 + 4, row0 + 3));
            ws.MergeCells(ws.Range.FromLTRB(col0 + 6, row0 + 3, col0 + 7, row0 + 3));

            // Row r1 (title)
            CellRange r1 = ws.Range.FromLTRB(col0, row0, col0 + 9, row0);
            // The title row is bold in titleColor on light grey; the subtitle row below it gets a
            // lighter grey.
            r1.Font.Bold = true;
            r1.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            r1.Font.Color = titleColor;
            r1.Fill.BackgroundColor = Color.FromArgb(230, 230, 230);

            // Row r2
            CellRange r2 = ws.Range.FromLTRB(col0, row0 + 1, col0 + 9, row0 + 1);
            r2.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            r2.Fill.BackgroundColor = Color.FromArgb(245, 245, 245);

            // Row r3:r5: bold header on BARSCOLOR starting at row0+2
            CellRange hdr = ws.Range.FromLTRB(col0, row0 + 2, col0 + 9, row0 + 4);
            // The three caption rows (row0+2 .. row0+4) are bold white on barsColor.
            hdr.Font.Bold = true;
            hdr.Fill.BackgroundColor = barsColor;
            hdr.Font.Color = Color.White;

            // Table data font 8
            CellRange tdata = ws.Range.FromLTRB(col0, row0 + 2, col0 + 9, row0 + tableRows - 1);
            // The 8-point font runs from the captions to the last data row. With n = 0 it covers
            // the caption rows only.
            tdata.Font.Size = 8;

            ImpactReportProgress.Step();   // "styled" sub-step

            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Formatting table values"));

            // Number formats / alignment over the data rows.
            if (n > 0)
            {
                // The data rows run from row0 + 5 to row0 + 4 + n. This block is skipped entirely
                // when no input was ranked.
                int firstDataRow = row0 + HEADER_ROWS;  // hRow
                int lastDataRow = firstDataRow + n - 1; // fRow

                // input label column col0
                CellRange inputLabel = ws.Range.FromLTRB(col0, firstDataRow, col0, lastDataRow);
                inputLabel.Alignment.WrapText = true;
                inputLabel.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

                // cell mapping col0+2
                ws.Range.FromLTRB(col0 + 2, firstDataRow, col0 + 2, lastDataRow).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

                // value columns col0+3..col0+9
                ws.Range.FromLTRB(col0 + 3, firstDataRow, col0 + 9, lastDataRow).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;

                // minOut / maxOut: per-output number format (cell 3 = col0+3, 6 = col0+6)
                string outFmt = OutputNumberFormat(ia, idOutput);
                // The minimum and maximum output columns take the output's format, either captured
                // earlier or read from its cell. They stay unformatted when neither source yields
                // one.
                if (!string.IsNullOrEmpty(outFmt))
                {
                    ws.Range.FromLTRB(col0 + 3, firstDataRow, col0 + 3, lastDataRow).NumberFormat = outFmt;
                    ws.Range.FromLTRB(col0 + 6, firstDataRow, col0 + 6, lastDataRow).NumberFormat = outFmt;
                }

                // change (% 0.00) and input X value (per-input format)
                ws.Range.FromLTRB(col0 + 4, firstDataRow, col0 + 4, lastDataRow).NumberFormat = "0.00%";
                ws.Range.FromLTRB(col0 + 7, firstDataRow, col0 + 7, lastDataRow).NumberFormat = "0.00%";
                for (int j = 0; j < n; j++)
                {
                    // Each data row's input columns (min X, max X, base) take the number format of
                    // that input's own workbook cell, so different inputs can show different
                    // formats.
                    string fmt = InputNumberFormat(ia, bestIdx[j]);
                    if (!string.IsNullOrEmpty(fmt))
                    {
                        ws.Cells[firstDataRow + j, col0 + 5].NumberFormat = fmt;
                        ws.Cells[firstDataRow + j, col0 + 8].NumberFormat = fmt;
                        ws.Cells[firstDataRow + j, col0 + 9].NumberFormat = fmt; // baseValue = minX format
                    }
                }
            }

            ImpactReportProgress.Step();   // "values formatted" sub-step

            ImpactReportProgress.SetStageName(ImpactReportProgress.MakeOutputStageCaption(outName, idOutput, "Finalizing table"));

            // Outline only the outer edges of the table.
            CellRange tableRange = ws.Range.FromLTRB(col0, row0, col0 + TABLE_COLS - 1, row0 + tableRows - 1);
            // Only the table's outer edge gets a border, so interior gridlines are not drawn.
            tableRange.Borders.SetOutsideBorders(Color.Black, BorderLineStyle.Thin);

            ImpactReportProgress.Step();   // "borders done" sub-step

            // Col-A single-cell-per-row merge for input labels
            for (int j = 0; j < n; j++)
            {
                // Columns 0 and 1 are merged per data row so that a long input label can wrap over
                // both. The " " written into column 1 is covered by the merge.
                ws.MergeCells(ws.Range.FromLTRB(col0, row0 + HEADER_ROWS + j, col0 + 1, row0 + HEADER_ROWS + j));
            }

            ImpactReportProgress.Step();   // "col-A merges done" sub-step

            // The caller advances by this count plus two blank rows.
            return tableRows;
        }

        // ---------------------------------------------------- input details

        public static int WriteInputDetailsTable(ImpactAnalysis ia, Worksheet ws, int row0, int col0, Color titleColor, Color barsColor)
        {
            // Returns 0 without writing anything when there are no inputs; otherwise it returns 2
            // + inputs rows: a title, a caption row and one row per input.
            int inputsCount = ia.Inputs.Count;
            if (inputsCount <= 0) return 0;

            int r = 2 + inputsCount;
            object[,] vals = new object[r, TABLE_COLS];
            vals[0, 0] = "Input Deviation Details";
            vals[1, 0] = "Input";
            vals[1, 1] = " ";
            vals[1, 2] = "Cell";
            vals[1, 3] = "Base Value";
            vals[1, 4] = "Distribution";
            vals[1, 5] = "Limits";
            vals[1, 6] = " ";
            vals[1, 7] = "Low";
            vals[1, 8] = "High";
            vals[1, 9] = "Steps";

            for (int i = 0; i < inputsCount; i++)
            {
                IAInput pIn = ia.Inputs[i];
                IAVary v = pIn.Vary;
                int rr = 2 + i;
                vals[rr, 0] = string.Format("{0}. {1}", i + 1, InputNameNormalized(pIn));
                vals[rr, 1] = " ";
                vals[rr, 2] = ExtractA1(pIn.CellRef);
                vals[rr, 3] = v.Base;
                vals[rr, 4] = VaryTypeName(v.GetVaryType());
                vals[rr, 5] = LimitsDescription(v);
                vals[rr, 6] = " ";
                // Table-driven inputs have no low or high limits and show dashes instead. Steps is
                // the table's length, or a dash when GetTable fails.
                if (v.GetVaryType() == IAVaryType.Table)
                {
                    vals[rr, 7] = "—";
                    vals[rr, 8] = "—";
                    List<double> tab;
                    vals[rr, 9] = v.GetTable(out tab) ? (object)(double)tab.Count : "—";
                }
                else
                {
                    // Limits are turned into absolute input values. PDelta with base 50, lo -20
                    // and hi 20 gives 50 * 0.8 = 40 and 50 * 1.2 = 60. XDelta with base 50 and lo
                    // -5 gives 45. Any other limit type uses GetMin and GetMax unchanged.
                    double lo = v.GetMin();
                    double hi = v.GetMax();
                    double baseV = v.Base;
                    double low = lo;
                    double high = hi;
                    if (v.Options.LimitType == IAVaryLimitsType.PDelta)
                    {
                        low = baseV * (1.0 + lo / 100.0);
                        high = baseV * (1.0 + hi / 100.0);
                    }
                    else if (v.Options.LimitType == IAVaryLimitsType.XDelta)
                    {
                        low = baseV + lo;
                        high = baseV + hi;
                    }
                    vals[rr, 7] = low;
                    vals[rr, 8] = high;
                    vals[rr, 9] = (double)v.GetSteps();
                }
            }

            // Doubles become numeric cells and strings become text; null slots are left empty.
            WriteGrid(ws, row0, col0, vals, r, TABLE_COLS);

            // formatting
            double[] colW = new double[] { 14, 14, 6, 10, 12, 12, 12, 10, 10, 6 };
            // These widths are set unconditionally and replace whatever the tornado tables set for
            // the same columns.
            for (int c = 0; c < TABLE_COLS; c++)
                ws.Columns[col0 + c].WidthInCharacters = colW[c];

            ws.MergeCells(ws.Range.FromLTRB(col0, row0, col0 + TABLE_COLS - 1, row0));
            CellRange hdr = ws.Range.FromLTRB(col0, row0, col0 + TABLE_COLS - 1, row0);
            hdr.Font.Bold = true; hdr.Font.Name = "Arial"; hdr.Font.Size = 11;
            hdr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            hdr.Font.Color = Color.White;
            hdr.Fill.BackgroundColor = barsColor;

            CellRange sub = ws.Range.FromLTRB(col0, row0 + 1, col0 + TABLE_COLS - 1, row0 + 1);
            sub.Font.Bold = true; sub.Font.Name = "Arial"; sub.Font.Size = 9;
            sub.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
            sub.Fill.BackgroundColor = Color.FromArgb(191, 191, 191);

            // Alternate data rows are shaded, starting with the lighter grey on the first input.
            for (int i = 0; i < inputsCount; i++)
            {
                int rr = row0 + 2 + i;
                CellRange rowRange = ws.Range.FromLTRB(col0, rr, col0 + TABLE_COLS - 1, rr);
                rowRange.Font.Name = "Arial"; rowRange.Font.Size = 9;
                rowRange.Fill.BackgroundColor = (i % 2 == 0)
                    ? Color.FromArgb(245, 245, 245) : Color.FromArgb(232, 232, 232);
            }

            int firstDataRow = row0 + 2;
            int lastDataRow = firstDataRow + inputsCount - 1;

            CellRange inputLabel = ws.Range.FromLTRB(col0, firstDataRow, col0, lastDataRow);
            inputLabel.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            inputLabel.Alignment.WrapText = true;

            // number cells (3,7,8) right-aligned, text cols 2, 4 and 9 centered
            int[] numberCols = new int[] { col0 + 3, col0 + 7, col0 + 8 };
            foreach (int c in numberCols)
                ws.Range.FromLTRB(c, firstDataRow, c, lastDataRow).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
            int[] textCols = new int[] { col0 + 2, col0 + 4, col0 + 9 };
            foreach (int c in textCols)
                ws.Range.FromLTRB(c, firstDataRow, c, lastDataRow).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

            // outline borders
            ws.Range.FromLTRB(col0, row0 + 1, col0 + TABLE_COLS - 1, row0 + r - 1).Borders.SetOutsideBorders(Color.White, BorderLineStyle.Thin);

            // col-A merges
            for (int i = 0; i < inputsCount; i++)
            {
                // Each data row merges its label over columns 0..1 and its limits text over
                // columns 5..6. The " " placeholders in columns 1 and 6 are covered by these
                // merges.
                int rr = row0 + 2 + i;
                ws.MergeCells(ws.Range.FromLTRB(col0, rr, col0 + 1, rr));
                ws.MergeCells(ws.Range.FromLTRB(col0 + 5, rr, col0 + 6, rr));
            }

            // The caller advances by this count plus two blank rows.
            return r;
        }

        // -------------------------------------------------- input impact

        public static int WriteInputImpactDetailsTable(ImpactAnalysis ia, Worksheet ws, int row0, int col0, Color titleColor, Color barsColor)
        {
            // Returns 0 when there are no inputs, no outputs, or too few base outputs. Otherwise
            // the height is 1 + inputs * (2 + outputs); for example, 3 inputs and 2 outputs give
            // 13 rows.
            int inputsCount = ia.Inputs.Count;
            int outputsCount = ia.Outputs.Count;
            if (inputsCount <= 0 || outputsCount <= 0) return 0;
            if (ia.BaseOutputs == null || ia.BaseOutputs.Length < outputsCount) return 0;

            int linesPerInput = 2 + outputsCount;
            int r = 1 + inputsCount * linesPerInput;
            object[,] vals = new object[r, TABLE_COLS];
            vals[0, 0] = "Input Impact Details";

            int rIdx = 1;
            for (int i = 0; i < inputsCount; i++)
            {
                IAInput pIn = ia.Inputs[i];
                IAVary v = pIn.Vary;
                string headerString;
                // Table inputs show only their base value. Other inputs also show distribution,
                // limits and step count, formatted through G, VaryTypeName and LimitsDescription.
                if (v.GetVaryType() == IAVaryType.Table)
                    headerString = string.Format("Base: {0}, Distribution: Table", G(v.Base));
                else
                    headerString = string.Format("Base: {0}, {1}, {2}, Steps: {3}",
                        G(v.Base), VaryTypeName(v.GetVaryType()), LimitsDescription(v), v.GetSteps());
                // One block per input: a header row with the input's description, a column-caption
                // row, then one row per output.
                vals[rIdx, 0] = string.Format("{0}  —  {1}", InputNameNormalized(pIn), headerString);
                rIdx++;
                vals[rIdx, 0] = "Output Name";
                vals[rIdx, 1] = " ";
                vals[rIdx, 2] = "Cell";
                vals[rIdx, 3] = "Base Output";
                vals[rIdx, 4] = "Min Output";
                vals[rIdx, 5] = "Change (%)";
                vals[rIdx, 6] = "Input Value";
                vals[rIdx, 7] = "Max Output";
                vals[rIdx, 8] = "Change (%)";
                vals[rIdx, 9] = "Input Value";
                rIdx++;
                for (int j = 0; j < outputsCount; j++)
                {
                    double baseOut = ia.BaseOutputs[j];
                    // The minimum and maximum come from the same FindMinMaxIdx lookup as in the
                    // tornado table. Missing results fall back to the base output and the input's
                    // base value, with 0 change.
                    IAInputResults res = ia.Results[i, j];
                    double minOut = baseOut, maxOut = baseOut, minX = v.Base, maxX = v.Base;
                    int idxMin, idxMax;
                    if (FindMinMaxIdx(res != null ? res.Y : null, out idxMin, out idxMax))
                    {
                        minOut = res.Y[idxMin];
                        maxOut = res.Y[idxMax];
                        if (res.X != null && idxMin < res.X.Length) minX = res.X[idxMin];
                        if (res.X != null && idxMax < res.X.Length) maxX = res.X[idxMax];
                    }
                    double changeMin = (baseOut != 0) ? (minOut - baseOut) / baseOut : 0;
                    double changeMax = (baseOut != 0) ? (maxOut - baseOut) / baseOut : 0;

                    // The output's address is shown with the sheet prefix and '$' signs removed.
                    vals[rIdx, 0] = OutputName(ia, j);
                    vals[rIdx, 1] = " ";
                    vals[rIdx, 2] = ExtractA1(j < ia.Outputs.Count ? ia.Outputs[j] : "");
                    vals[rIdx, 3] = baseOut;
                    vals[rIdx, 4] = minOut;
                    vals[rIdx, 5] = changeMin;
                    vals[rIdx, 6] = minX;
                    vals[rIdx, 7] = maxOut;
                    vals[rIdx, 8] = changeMax;
                    vals[rIdx, 9] = maxX;
                    rIdx++;
                }
            }

            WriteGrid(ws, row0, col0, vals, r, TABLE_COLS);

            // Set unconditionally, so these widths are the final ones when this table is written
            // last.
            double[] colW = new double[] { 12, 12, 6, 10, 10, 8.5, 10, 10, 8.5, 10 };
            for (int c = 0; c < TABLE_COLS; c++)
                ws.Columns[col0 + c].WidthInCharacters = colW[c];

            ws.MergeCells(ws.Range.FromLTRB(col0, row0, col0 + TABLE_COLS - 1, row0));
            CellRange hdr = ws.Range.FromLTRB(col0, row0, col0 + TABLE_COLS - 1, row0);
            hdr.Font.Bold = true; hdr.Font.Name = "Arial"; hdr.Font.Size = 11;
            hdr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
            hdr.Font.Color = Color.White;
            hdr.Fill.BackgroundColor = barsColor;

            // writeR walks the rows in the same order the value loop used (input header, caption
            // row, output rows), so the styling lines up with the written values.
            int writeR = row0 + 1;
            for (int i = 0; i < inputsCount; i++)
            {
                // Input header row (bold Arial size 9, fill 208)
                ws.MergeCells(ws.Range.FromLTRB(col0, writeR, col0 + TABLE_COLS - 1, writeR));
                CellRange ihdr = ws.Range.FromLTRB(col0, writeR, col0 + TABLE_COLS - 1, writeR);
                ihdr.Font.Bold = true; ihdr.Font.Name = "Arial"; ihdr.Font.Size = 9;
                ihdr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                ihdr.Fill.BackgroundColor = Color.FromArgb(208, 208, 208);
                // dataSR is the caption row. The label merges further down start here, so the
                // caption "Output Name" also spans columns 0..1.
                int dataSR = writeR + 1; // first row past the input header
                writeR++;
                CellRange colHdr = ws.Range.FromLTRB(col0, writeR, col0 + TABLE_COLS - 1, writeR);
                colHdr.Font.Bold = true; colHdr.Font.Name = "Arial"; colHdr.Font.Size = 8;
                colHdr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                colHdr.Fill.BackgroundColor = Color.FromArgb(191, 191, 191);
                writeR++;
                int dataSR2 = writeR; // first data row of the per-output block
                for (int j = 0; j < outputsCount; j++)
                {
                    CellRange dr = ws.Range.FromLTRB(col0, writeR, col0 + TABLE_COLS - 1, writeR);
                    dr.Font.Name = "Arial"; dr.Font.Size = 9;
                    dr.Fill.BackgroundColor = (j % 2 == 0)
                        ? Color.FromArgb(245, 245, 245) : Color.FromArgb(232, 232, 232);
                    writeR++;
                }
                // dataRows is the index of the last output row in this input's block, not a count.
                int dataRows = dataSR2 + outputsCount - 1;
                int[] cols5to8 = new int[] { col0 + 5, col0 + 8 };
                // Columns 5 and 8 hold the change fractions and are shown as percentages.
                foreach (int c in cols5to8)
                {
                    CellRange cr = ws.Range.FromLTRB(c, dataSR2, c, dataRows);
                    cr.NumberFormat = "0.00%";
                    cr.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                }
                int[] numCols = new int[] { col0 + 3, col0 + 4, col0 + 6, col0 + 7, col0 + 9 };
                foreach (int c in numCols)
                    ws.Range.FromLTRB(c, dataSR2, c, dataRows).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                int[] centerCol = new int[] { col0 + 2 };
                foreach (int c in centerCol)
                    ws.Range.FromLTRB(c, dataSR2, c, dataRows).Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;

                // col-A merges from the column header row through the last data row
                for (int rr = dataSR; rr <= dataRows; rr++)
                    ws.MergeCells(ws.Range.FromLTRB(col0, rr, col0 + 1, rr));
            }

            // One white outline around everything below the title row.
            ws.Range.FromLTRB(col0, row0 + 1, col0 + TABLE_COLS - 1, row0 + r - 1).Borders.SetOutsideBorders(Color.White, BorderLineStyle.Thin);

            return r;
        }

        // ---------------------------------------------------------- chart

        // Emits a stacked-bar chart over 6 helper series on the hidden data sheet.
        //
        // Helper-sheet layout (at helperRow):
        //   A = input name (category)
        //   B = NegOffset
        //   C = NegBlue
        //   D = NegRed
        //   E = PosOffset
        //   F = PosRed
        //   G = Input
        //   H = base output (first two rows)
        //   I = base marker 0 / 1 (first two rows)
        //
        // The chart is anchored over the block's 10 columns, from anchorRow0 to
        // anchorRow0 + 24.
        private static int WriteTornadoChart(ImpactAnalysis ia, Worksheet ws, Worksheet hs, int hRow,
            int idOutput, int anchorRow0, int col0, int bars, Color titleColor, Color chartBkColor,
            Color barsColor, Color leftBarsColor)
        {
            // Returns hRow unchanged, with no chart added, when idOutput is out of range, when no
            // base output exists for it, or when no input is ranked. Otherwise it returns the next
            // free helper row.
            int outputsCount = ia.Outputs.Count;
            if (idOutput < 0 || idOutput >= outputsCount) return hRow;
            if (ia.BaseOutputs == null || idOutput >= ia.BaseOutputs.Length) return hRow;

            double baseOut = ia.BaseOutputs[idOutput];

            List<int> bestIdx = RankInputs(ia, idOutput, baseOut);

            int topN = bars > 0 ? bars : TABLE_COLS;
            int n = Math.Min(topN, bestIdx.Count);
            // Without any ranked input there is nothing to plot, so no chart is created and no
            // helper rows are claimed.
            if (n <= 0) return hRow;

            // Category names plus the low/high output value of each ranked input.
            string[] cats = new string[n];
            double[] yLow = new double[n];
            double[] yHigh = new double[n];

            // Starting the extremes at the base output guarantees that the axis range covers the
            // base value even when every bar lies on one side of it.
            double allMin = baseOut, allMax = baseOut;
            for (int j = 0; j < n; j++)
            {
                int inputIdx = bestIdx[j];
                IAInput pIn = ia.Inputs[inputIdx];
                IAInputResults res = ia.Results[inputIdx, idOutput];
                double vMin = baseOut, vMax = baseOut;
                int idxMin, idxMax;
                if (FindMinMaxIdx(res != null ? res.Y : null, out idxMin, out idxMax))
                {
                    vMin = res.Y[idxMin];
                    vMax = res.Y[idxMax];
                }

                // Ordering the pair makes low <= high, which the segment logic below relies on.
                double low = Math.Min(vMin, vMax);
                double high = Math.Max(vMin, vMax);
                yLow[j] = low;
                yHigh[j] = high;

                cats[j] = InputNameNormalized(pIn);

                if (low < allMin) allMin = low;
                if (high > allMax) allMax = high;
            }

            double axisMin, axisMax, majorUnit;
            // Seven target ticks feed the automatic tick spacing; the value axis is then pinned to
            // these bounds.
            NiceAxisBounds(allMin, allMax, 7, out axisMin, out axisMax, out majorUnit);

            // At least two rows are claimed, because the base-output and marker values occupy rows
            // hRow and hRow + 1 even when only one input is plotted.
            int helperRows = Math.Max(n, 2);

            int firstRow = hRow;
            int lastRow = hRow + n - 1;
            // Rows are written in reverse so the top-ranked input is drawn at the top.
            for (int j = 0; j < n; j++)
            {
                // Helper row hRow receives the lowest-ranked input. For example, with n = 3 the
                // top-ranked input goes to row hRow + 2, and the bar chart draws it at the top.
                int src = n - 1 - j;
                double low = yLow[src];
                double high = yHigh[src];

                // Default all columns to 0:
                double negOffset = 0, negBlue = 0, negRed = 0;
                double posOffset = 0, posRed = 0, posInput = 0;

                // In a stacked bar, positive values stack to the right of zero and negative values
                // to the left, in series order. For example, low 80, high 130 and base 100 give a
                // transparent segment from 0 to 80, a left-colour segment from 80 to 100, and a
                // barsColor segment from 100 to 130. Low -130, high -80 and base -100 give a
                // transparent segment to -80, barsColor from -80 to -100, and left colour from
                // -100 to -130.
                if (low >= 0)
                {
                    // whole range at or above zero
                    posOffset = low;
                    posRed = baseOut - low;
                    posInput = high - baseOut;
                }
                else if (high <= 0)
                {
                    // whole range at or below zero
                    negOffset = high;
                    negBlue = baseOut - high;
                    negRed = low - baseOut;
                }
                else if (baseOut >= 0)
                {
                    // range crosses zero, base output not negative
                    negRed = low;
                    posRed = baseOut;
                    posInput = high - baseOut;
                }
                else
                {
                    // range crosses zero, base output negative
                    negBlue = baseOut;
                    negRed = low - baseOut;
                    posInput = high;
                }

                int rr = hRow + j;
                ((CellRange)hs.Cells)[rr, 0].Value = cats[src];
                ((CellRange)hs.Cells)[rr, 1].Value = negOffset; // NegOffset
                ((CellRange)hs.Cells)[rr, 2].Value = negBlue;   // NegBlue
                ((CellRange)hs.Cells)[rr, 3].Value = negRed;    // NegRed
                ((CellRange)hs.Cells)[rr, 4].Value = posOffset; // PosOffset
                ((CellRange)hs.Cells)[rr, 5].Value = posRed;    // PosRed
                ((CellRange)hs.Cells)[rr, 6].Value = posInput;  // Input
            }
            // base output / base marker rows at hRow, hRow+1
            ((CellRange)hs.Cells)[hRow, 7].Value = baseOut;
            ((CellRange)hs.Cells)[hRow, 8].Value = 0.0;
            ((CellRange)hs.Cells)[hRow + 1, 7].Value = baseOut;
            ((CellRange)hs.Cells)[hRow + 1, 8].Value = 1.0;

            // Category labels come from helper column A over this chart's rows only.
            CellRange cats0 = hs.Range.FromLTRB(0, firstRow, 0, lastRow);

            // The chart lives on the report sheet while every series reads helper-sheet ranges, so
            // the helper rows must outlive the chart.
            Chart chart = ws.Charts.Add(ChartType.BarStacked);
            chart.TopLeftCell = ws.Cells[anchorRow0, col0];
            // The chart is anchored over 25 rows and all ten table columns, which stays inside the
            // CHART_BLOCK_ROWS gap above the table.
            chart.BottomRightCell = ws.Cells[anchorRow0 + 24, col0 + TABLE_COLS - 1];

            try { chart.Legend.Visible = false; } catch { }

            // Title text, word-wrapped to ~55 chars/line.
            string outNameCS = OutputName(ia, idOutput);
            try
            {
                // The title is wrapped at spaces to about 55 characters per line.
                chart.Title.SetValue(WrapTitle(string.Format("Tornado plot for {0}", outNameCS), 55));
            }
            catch { }
            // The base output is formatted with the current culture, grouping separators and up to
            // six decimals. This text becomes the value axis title.
            string txt = "Expected Output Value = $"
                + baseOut.ToString("#,##0.######", CultureInfo.CurrentCulture);

            // Exactly 6 stacked-bar series; the offset series are transparent.
            AddBar(chart, "NegOffset", cats0, hs.Range.FromLTRB(1, firstRow, 1, lastRow), null, true);
            AddBar(chart, "NegBlue", cats0, hs.Range.FromLTRB(2, firstRow, 2, lastRow), barsColor, false);
            AddBar(chart, "NegRed", cats0, hs.Range.FromLTRB(3, firstRow, 3, lastRow), leftBarsColor, false);
            AddBar(chart, "PosOffset", cats0, hs.Range.FromLTRB(4, firstRow, 4, lastRow), null, true);
            AddBar(chart, "PosRed", cats0, hs.Range.FromLTRB(5, firstRow, 5, lastRow), leftBarsColor, false);
            AddBar(chart, "Input", cats0, hs.Range.FromLTRB(6, firstRow, 6, lastRow), barsColor, false);

            // Gap width=30 (spacing between categories) + Overlap=100.
            try
            {
                // Overlap 100 with a gap width of 30 keeps each category's segments in a single
                // bar. VaryColors off keeps one colour per series instead of one per point.
                foreach (ChartView cv in chart.Views)
                {
                    try { cv.GapWidth = 30; } catch { }
                    try { cv.Overlap = 100; } catch { }
                    try { cv.VaryColors = false; } catch { }
                }
            }
            catch { }

            string valFormat = OutputNumberFormat(ia, idOutput);
            try
            {
                // The value axis is pinned to the computed bounds and major unit, so every chart
                // uses round tick values rather than automatic scaling.
                foreach (Axis ax in chart.PrimaryAxes)
                {
                    if (ax.AxisType == AxisType.Value)
                    {
                        ax.Scaling.AutoMin = false; ax.Scaling.Min = axisMin;
                        ax.Scaling.AutoMax = false; ax.Scaling.Max = axisMax;
                        ax.MajorUnit = majorUnit;
                        if (!string.IsNullOrEmpty(valFormat))
                        {
                            try { ax.NumberFormat.FormatCode = valFormat; } catch { }
                        }
                        // The rotation and axis title are set in separate try blocks, so a failure
                        // there still leaves the axis scaling in place.
                        try { ((ShapeTextFormat)ax).TextRotation = -90; } catch { }
                        try
                        {
                            ax.Title.Visible = true;
                            ax.Title.SetValue(txt);
                            ((ShapeTextFormat)ax.Title).Font.Size = 9;
                            ((ShapeTextFormat)ax.Title).Font.Bold = false;
                        }
                        catch { }
                    }
                }
            }
            catch { }

            // The next chart starts one blank row below this chart's rows. For example, n = 4 at
            // hRow 0 uses rows 0..3 and returns 5.
            return hRow + helperRows + 1;
        }

        // ----------------------------------------------------- chart helpers

        // Word-wrap a title to roughly maxChars/line by inserting '\n'
        private static string WrapTitle(string text, int maxChars)
        {
            // Words are split on single spaces and packed greedily. With maxChars 10, "aaaa bbbb
            // cccc" becomes "aaaa bbbb\ncccc", because 9 + 1 + 4 exceeds 10. A single word longer
            // than maxChars stays whole on its own line.
            if (string.IsNullOrEmpty(text) || text.Length <= maxChars) return text;
            StringBuilder sb = new StringBuilder();
            int lineLen = 0;
            string[] words = text.Split(' ');
            for (int i = 0; i < words.Length; i++)
            {
                if (lineLen > 0 && lineLen + 1 + words[i].Length > maxChars)
                {
                    sb.Append('\n'); lineLen = 0;
                }
                else if (lineLen > 0) { sb.Append(' '); lineLen++; }
                sb.Append(words[i]);
                lineLen += words[i].Length;
            }
            return sb.ToString();
        }

        // Adds one named series; transparent series get no fill, the others a
        // solid fill (gray when no color is given). Outlines are removed.
        private static void AddBar(Chart chart, string name, CellRange cats, CellRange vals,
                                   Color? color, bool transparent)
        {
            // Each series pairs the shared category range with one helper column. Every styling
            // call is wrapped separately, so a failure leaves the series plotted in its default
            // look.
            Series s = chart.Series.Add(cats, vals);
            try { s.SeriesName.SetValue(name); } catch { }
            try
            {
                if (transparent) s.Fill.SetNoFill();
                else s.Fill.SetSolidFill(color ?? Color.Gray);
            }
            catch { }
            try { s.Outline.SetNoFill(); } catch { }
        }

        // Ranked input indices: the analysis' own best-input order when available,
        // otherwise all inputs sorted by descending impact score.
        private static List<int> RankInputs(ImpactAnalysis ia, int idOutput, double baseOut)
        {
            List<int> best;
            // Falls back to scoring when GetBestInputs fails, returns null, or returns an empty
            // list. The comparator swaps a and b to sort by descending score and recomputes scores
            // on each comparison. List.Sort is not stable, so inputs with equal scores can come
            // out in any order.
            if (!(ia.GetBestInputs(idOutput, out best) && best != null) || best.Count == 0)
            {
                best = new List<int>();
                for (int i = 0; i < ia.Inputs.Count; i++) best.Add(i);
                best.Sort((a, b) => ScoreInput(ia, b, idOutput, baseOut).CompareTo(ScoreInput(ia, a, idOutput, baseOut)));
            }
            return best;
        }

        // Auto-computes axis min/max/major unit from the data range: the major
        // unit is span / targetTicks rounded up to 1, 2, 2.5, 5 or 10 times a power
        // of ten, and the bounds are snapped outward to multiples of it.
        private static void NiceAxisBounds(double dmin, double dmax, int targetTicks,
                                            out double axisMin, out double axisMax, out double major)
        {
            // An empty or inverted range is padded by 10% of |dmax| on each side, or by 1 when
            // dmax is 0. For example, 100..100 becomes 90..110.
            if (!(dmax > dmin))
            {
                double pad = dmax == 0.0 ? 1.0 : Math.Abs(dmax) * 0.1;
                dmin -= pad; dmax += pad;
            }
            double span = dmax - dmin;
            if (targetTicks < 1) targetTicks = 1;
            // For example, 80..130 with 7 ticks gives raw 7.14, power 1 and fraction 7.14, which
            // rounds up to 10; the bounds are 80..130. For -23..47, raw is 10, the power is 10 and
            // the fraction is 1, so the major unit is 10 and the bounds are -30..50.
            double raw = span / targetTicks;
            double expn = Math.Pow(10.0, Math.Floor(Math.Log10(raw)));
            double frac = raw / expn;
            double niceMajor = frac <= 1.0 ? 1.0 : frac <= 2.0 ? 2.0 : frac <= 2.5 ? 2.5 : frac <= 5.0 ? 5.0 : 10.0;
            major = niceMajor * expn;
            if (major <= 0) major = 1.0;
            axisMin = Math.Floor(dmin / major) * major;
            axisMax = Math.Ceiling(dmax / major) * major;
            // Guards against a zero-width axis when both bounds snap to the same multiple.
            if (axisMin == axisMax) axisMax = axisMin + major;
        }

        // ----------------------------------------------------- helpers

        // Hidden data sheet shared by all chart blocks (created once, kept hidden).
        private static Worksheet GetOrCreateChartDataSheet(IWorkbook wb)
        {
            // The match ignores case. An existing sheet is returned as it is, without changing its
            // visibility or clearing its rows, so earlier reports' charts keep their data.
            foreach (Worksheet w in wb.Worksheets)
                if (string.Equals(w.Name, CHART_DATA_SHEET, StringComparison.OrdinalIgnoreCase)) return w;
            Worksheet h = wb.Worksheets.Add();
            h.Name = CHART_DATA_SHEET;
            try { h.Visible = false; } catch { }
            return h;
        }

        // Score = max(|impactMin - base|, |impactMax - base|).
        private static double ScoreInput(ImpactAnalysis ia, int inputIdx, int idOutput, double baseOut)
        {
            // Inputs without results score 0, so they sort last. For example, base 100 with
            // results ranging from 70 to 110 scores max(30, 10) = 30.
            IAInputResults res = ia.Results[inputIdx, idOutput];
            int idxMin, idxMax;
            if (!FindMinMaxIdx(res != null ? res.Y : null, out idxMin, out idxMax)) return 0;
            return Math.Max(Math.Abs(res.Y[idxMin] - baseOut), Math.Abs(res.Y[idxMax] - baseOut));
        }

        // returns idxMin/idxMax over result Y[]
        private static bool FindMinMaxIdx(double[] y, out int idxMin, out int idxMax)
        {
            // The strict comparisons keep the first index when values tie. A null or empty array
            // returns false with both indices at -1, and callers then fall back to base values.
            idxMin = -1; idxMax = -1;
            if (y == null || y.Length == 0) return false;
            idxMin = 0; idxMax = 0;
            for (int i = 1; i < y.Length; i++)
            {
                if (y[i] < y[idxMin]) idxMin = i;
                if (y[i] > y[idxMax]) idxMax = i;
            }
            return true;
        }

        private static string OutputName(ImpactAnalysis ia, int idOutput)
        {
            // Prefers a non-empty display name, then the output's address string, then "Output_"
            // with a 1-based number.
            if (idOutput >= 0 && idOutput < ia.OutputNames.Count && !string.IsNullOrEmpty(ia.OutputNames[idOutput]))
                return ia.OutputNames[idOutput];
            if (idOutput >= 0 && idOutput < ia.Outputs.Count) return ia.Outputs[idOutput];
            return "Output_" + (idOutput + 1);
        }

        private static string ExtractA1(string cellRef)
        {
            if (string.IsNullOrEmpty(cellRef)) return "";
            // Keeps the text after the last '!' and drops '$' signs, so "'Sheet 1'!$B$4" becomes
            // "B4". Null or empty input yields "".
            int lastBang = cellRef.LastIndexOf('!');
            string a1 = lastBang >= 0 ? cellRef.Substring(lastBang + 1) : cellRef;
            return a1.Replace("$", "");
        }

        private static void WriteGrid(Worksheet ws, int row0, int col0, object[,] vals, int rows, int cols)
        {
            // Same write rule as the tornado table: null slots are skipped, doubles are written as
            // numbers, and anything else as its string form.
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    object v = vals[r, c];
                    if (v == null) continue;
                    Cell cell = ws.Cells[row0 + r, col0 + c];
                    if (v is double) { cell.Value = (double)v; }
                    else cell.Value = v.ToString();
                }
            }
        }

        private static string VaryTypeName(IAVaryType t)
        {
            // Any value not listed here is shown as "Uniform".
            switch (t)
            {
                case IAVaryType.Uniform: return "Uniform";
                case IAVaryType.Triangle: return "Triangle";
                case IAVaryType.Beta: return "Beta";
                case IAVaryType.PERT: return "PERT";
                case IAVaryType.ModPERT: return "ModPERT";
                case IAVaryType.Table: return "Table";
                default: return "Uniform";
            }
        }

        private static string G(double v)
        {
            // Invariant culture with up to six decimals and no grouping; 0.1234567 becomes
            // "0.123457" and 5.0 becomes "5".
            return v.ToString("0.######", CultureInfo.InvariantCulture);
        }

        private static string FmtSigned(double v)
        {
            // Zero counts as non-negative and gets "+". Negative values get a minus sign plus the
            // magnitude.
            return v >= 0 ? "+" + G(v) : "−" + G(-v);
        }

        private static string LimitsDescription(IAVary v)
        {
            // Table inputs report "Table". Otherwise the input's own GetMin and GetMax are shown,
            // as signed deltas for PDelta and XDelta or as plain bounds for other limit types.
            if (v.GetVaryType() == IAVaryType.Table) return "Table";
            double lo = v.GetMin(), hi = v.GetMax();
            switch (v.Options.LimitType)
            {
                case IAVaryLimitsType.PDelta: return string.Format("Input {0}% .. {1}%", FmtSigned(lo), FmtSigned(hi));
                case IAVaryLimitsType.XDelta: return string.Format("Input {0} .. {1}", FmtSigned(lo), FmtSigned(hi));
                default: return string.Format("{0} .. {1}", G(lo), G(hi));
            }
        }

        private static string InputNameNormalized(IAInput pIn)
        {
            // Appends the cell address in parentheses unless the name already
            // carries parentheses.
            string cellRef = ExtractA1(pIn.CellRef);
            // For example, name "Price" with reference "Sheet1!$C$5" gives "Price (C5)". A name
            // already containing '(' or ')' is left as it is, and a null name becomes "" before
            // the check.
            string name = pIn.Name ?? "";
            if (!string.IsNullOrEmpty(cellRef) && name.IndexOf('(') < 0 && name.IndexOf(')') < 0)
                name = string.Format("{0} ({1})", name, cellRef);
            return name;
        }

        // OutputNumberFormat falls back to the workbook output cell's NumberFormat
        // when the per-output format was never captured.
        private static string OutputNumberFormat(ImpactAnalysis ia, int idOutput)
        {
            try
            {
                // A captured per-output format takes priority. Otherwise the format is read from
                // the output's cell in the session workbook. Any exception, such as an address
                // that cannot be resolved, gives "", which callers treat as no format.
                if (idOutput >= 0 && idOutput < ia.OutputFormats.Count
                    && !string.IsNullOrEmpty(ia.OutputFormats[idOutput]))
                    return ia.OutputFormats[idOutput];

                IWorkbook wb = SessionOptions.m_Workbook;
                if (wb != null && idOutput >= 0 && idOutput < ia.Outputs.Count)
                    return wb.Range[ia.Outputs[idOutput]].NumberFormat ?? "";
            }
            catch { }
            return "";
        }

        // InputNumberFormat resolves an input's value format from its workbook cell.
        private static string InputNumberFormat(ImpactAnalysis ia, int inputIdx)
        {
            try
            {
                IWorkbook wb = SessionOptions.m_Workbook;
                // Reads the format of the input's own cell. A missing workbook, an out-of-range
                // index or a lookup that throws all give "".
                if (wb == null || inputIdx < 0 || inputIdx >= ia.Inputs.Count) return "";
                return wb.Range[ia.Inputs[inputIdx].CellRef].NumberFormat ?? "";
            }
            catch { }
            return "";
        }

        private static bool SheetExists(IWorkbook wb, string name)
        {
            // Sheet names are compared without regard to case, because spreadsheet sheet names are
            // case-insensitive.
            foreach (Worksheet w in wb.Worksheets)
                if (string.Equals(w.Name, name, StringComparison.OrdinalIgnoreCase)) return true;
            return false;
        }

        private static Worksheet AddWorksheetUnique(IWorkbook wb, string requestedName)
        {
            // An empty request falls back to "Impact Analysis", and names are cut to the
            // 31-character sheet-name limit.
            string baseName = string.IsNullOrEmpty(requestedName) ? "Impact Analysis" : requestedName;
            if (baseName.Length > 31) baseName = baseName.Substring(0, 31);
            string candidate = baseName;
            // The first clash tries " (2)", then " (3)", and so on. The base is shortened so that
            // base plus label still fits in 31 characters; a 31-character name with " (2)" keeps
            // its first 27 characters.
            for (int suffix = 1; SheetExists(wb, candidate); suffix++)
            {
                string label = " (" + (suffix + 1) + ")";
                int maxBase = 31 - label.Length;
                string stripped = (baseName.Length > maxBase ? baseName.Substring(0, maxBase) : baseName);
                candidate = stripped + label;
            }
            // The sheet is named after it is added; the loop above has already made sure the name
            // is free.
            Worksheet ws = wb.Worksheets.Add();
            ws.Name = candidate;
            return ws;
        }
    }
}
