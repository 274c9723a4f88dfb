/*
 * Builds simulation report workbooks with the DevExpress Spreadsheet API. The output is a summary
 * sheet with header data and a hyperlinked page list, then one sheet per report page holding a
 * chart image and optional tables of the chart's data, plus a separate distribution-fit sheet of
 * values, formulas and conditional highlights. PrepareDoc obtains the workbook, adds the sheets,
 * starts a batch update with manual calculation and sets m_nCurrentSheetIndex, so it must run
 * before MakeReportHeader and the InsertChart_* methods, and its batch update has to be closed
 * with EndOptimizedUpdate. GetNextWorksheet, StartNextSimulationChart and the ReportAll counters
 * steer where each insert method writes. Most steps swallow spreadsheet exceptions and signal
 * trouble only through a false return, so partly filled sheets can remain.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using DevExpress.Spreadsheet;
using System.Drawing;
using System.IO;
using System.Drawing.Imaging;
using System.Xml.Linq;

namespace CyvaTra
{
    public class MRReport
    {
        /// <summary>
        /// Fill colour for captions and table-header cells on every report sheet. The insert
        /// methods apply it together with bold text, so changing it restyles all headers at once.
        /// </summary>
        public System.Drawing.Color m_BkCaption = System.Drawing.Color.FromArgb(204, 204, 255);
        /// <summary>
        /// Zero-based simulation index of the chart being written. StartNextSimulationChart sets
        /// it, and the Tornado, Spider, Trend and embedded-report inserts multiply it by their
        /// block width so that each simulation's block sits to the right of the previous one on the
        /// same sheet.
        /// </summary>
        public int m_nMultipleSims_idSimul = 0;

        #region REPORT ALL FUNCTIONS

        /// <summary>
        /// Advances the ReportAll chart counter. Once it is above zero, Histogram and Trend start
        /// at m_nReportAll_ChartStartCol_Next instead of their default column, so charts of one
        /// group line up left to right. The advanced-info value is only stored here.
        /// </summary>
        public void IncrementReportAll_ChartIndex(int advancedInfo)
        {
            m_nReportAll_ChartIndex++;
            m_nReportAll_ChartIndex_AdvancedInfo = advancedInfo;
        }
        /// <summary>
        /// Starts a new ReportAll group: with the index and next start column back at zero, the
        /// next Histogram chart goes to column 2 and the next Trend chart to column 1 again.
        /// </summary>
        public void ResetReportAll_ChartIndex(int advancedInfo)
        {
            m_nReportAll_ChartIndex = 0;
            m_nReportAll_ChartStartCol_Next = 0;
            m_nReportAll_ChartIndex_AdvancedInfo = advancedInfo;
        }
        #endregion

        /// <summary>
        /// Integer page-type codes compared with the types parsed by ReadReportingPagesInfo and
        /// with the chart data's PageType. Because LIST_PAGE is fixed at 1 and the rest count up,
        /// HISTOGRAM_PAGE is 2, BOXPLOT_PAGE 5, TORNADO_PAGE 8 and PARETO_PAGE 11.
        /// </summary>
        private enum MRPageType { UNDEFINED_PAGE = 0, LIST_PAGE = 1, HISTOGRAM_PAGE, CUMULA_PAGE, CUMULD_PAGE, BOXPLOT_PAGE,
            SCATTER_PAGE, SPIDER_PAGE, TORNADO_PAGE, TREND_PAGE, STATISTICS_PAGE, PARETO_PAGE, STATREPORTS_PAGE, COUNTER_PAGE};

        /// <summary>
        /// Largest number of sampled values placed on one sheet. CalcSampledVals_PagesNumber
        /// divides the sample count by this to get the number of sampled-value pages.
        /// </summary>
        public const int m_nSampledVals_PerPage_Max = 1040000;
        /// <summary>
        /// Must be non-empty before PrepareDoc, which returns false otherwise, even in ReportAll
        /// mode where the parsed list is not read. ReadReportingPagesInfo parses it into
        /// m_ReportingPages.
        /// </summary>
        public string m_strPagesInfo;                 //XML information about pages in report, its count and its types
        public simres_report_options m_report_options;		
        public simres_report_header_info m_report_header_info;  
        
        /// <summary>
        /// The workbook all methods write to. PrepareDoc creates a new one or takes the session
        /// workbook, and InsertDistributionFitReport always switches it to the session workbook.
        /// </summary>
        public IWorkbook m_wb;
        /// <summary>
        /// Zero-based index of the summary sheet. Links, the header, logo placement and activation
        /// all find the summary only through this index, so sheets must not be inserted or moved
        /// before it after PrepareDoc.
        /// </summary>
        public int m_summary_worksheet_index;
        /// <summary>
        /// Sheet that the next InsertChart_*, InsertCorrmatrix or InsertChart_EmbeddedReports call
        /// fills. PrepareDoc sets it to the sheet after the summary and GetNextWorksheet advances
        /// it.
        /// </summary>
        public int m_nCurrentSheetIndex; // номер текущего рабочего листа для заполнения
        /// <summary>
        /// Calculation mode saved by BeginOptimizedUpdate so EndOptimizedUpdate can restore it; a
        /// second Begin without an End would overwrite the saved mode with Manual.
        /// </summary>
        CalculationMode _oldCalcMode;
        
        //report all specific
        int m_nReportAll_ChartIndex = 0;                      //идентификатор графика в случае ReportAll репорта
        /// <summary>
        /// Stored by the ReportAll increment and reset calls; no layout in this class reads it.
        /// </summary>
        int m_nReportAll_ChartIndex_AdvancedInfo = 0;      //advanced info from last passed chart in ReportAll mode, used to detect passage from one VSE to another
        /// <summary>
        /// Column at which the next ReportAll chart starts. Histogram sets it to its own start
        /// column plus 2 plus its width, while Trend adds 2 plus its width to the current value.
        /// </summary>
        int m_nReportAll_ChartStartCol_Next = 0;              //следующая стартовая колонка для вывода очередного ReportAll-a
        
        //report specific
        public List<(string name, int type)> m_ReportingPages {get; private set;}            //parsed pages information

        /// <summary>
        /// Fills option defaults, an empty page list and zeroed ReportAll counters. m_wb stays null
        /// until PrepareDoc or InsertDistributionFitReport assigns it, so the sheet methods cannot
        /// be used before that.
        /// </summary>
        public MRReport()
        {
            m_report_options = new simres_report_options();
            m_report_options.SetDefaultValues();
            m_ReportingPages = new List<(string, int)>();
            m_nReportAll_ChartIndex = 0;
            m_nReportAll_ChartIndex_AdvancedInfo = 0;
            m_nReportAll_ChartStartCol_Next = 0;
        }

        #region REPORTING STUFF
        /// <summary>
        /// Gets the workbook, creates the summary sheet and then one sheet per report page with a
        /// summary hyperlink for each. It returns false if the workbook or summary cannot be
        /// obtained or the pages information is empty. BeginOptimizedUpdate runs before the later
        /// checks, so even a false return after it leaves the workbook in update mode until
        /// EndOptimizedUpdate is called.
        /// </summary>
        public  bool PrepareDoc()
        {
            //defined sheets names
            try
            {
                // Nonzero option means a fresh workbook; otherwise the report is appended to the
                // workbook held in SessionOptions.
                if (m_report_options.m_bOptions_WorkBookNew != 0)
                {
                    m_wb = new Workbook();
                }
                else
                {
                    m_wb = SessionOptions.m_Workbook;
                }
            }
            catch
            {
                return false;
            }

            // Suspends recalculation and change notifications while many cells are written; this
            // class never ends the update itself, so the caller has to call EndOptimizedUpdate
            // afterwards.
            BeginOptimizedUpdate();
            //insert new worksheet
            try
            {
                // A new workbook already contains its first sheet, which is renamed and reused as
                // the summary, whereas an existing workbook gets a new summary sheet appended so
                // that its own sheets keep their positions.
                var bCreateWb = m_report_options.m_bOptions_WorkBookNew != 0;
                var summary_name = this.MakeSheetName(LangUI.StoLC("Summary"));
                if (bCreateWb)
                {
                    // Новый документ — первый лист уже есть; берём его
                    m_summary_worksheet_index = 0;
                    m_wb.Worksheets[m_summary_worksheet_index].Name = summary_name;
                }
                else
                {
                    // Документ существующий — добавляем summary в конец без remove/move
                    var workbook = m_wb;
                    // Insert takes a position, and passing Count appends; for an existing workbook
                    // with three sheets the summary goes to index 3. The index is read back from
                    // the new sheet rather than assumed.
                    int endIdx = workbook.Worksheets.Count;              // если Count=3, то endIdx=3 (конец)
                    var ws = workbook.Worksheets.Insert(endIdx, summary_name); // Insert ожидает индекс!
                    m_summary_worksheet_index = ws.Index;                // обычно 3 для исходных 0,1,2
                }
            }
            catch
            {
                return false;
            }

            // Checked only after the summary sheet exists, so a false return here leaves that
            // sheet in the workbook.
            if (m_strPagesInfo.Length == 0) return false; //pages information is corrupted!

            // ReportAll mode creates one sheet per enabled chart kind, always in the order
            // histogram, cumulative ascending, cumulative descending, Pareto, box-plot,
            // statistics, trend, correlation matrix and sampled values. id_sheet numbers the sheet
            // names from 1, and id_page_in_sim, advanced by the add methods, chooses the summary
            // row of each link.
            if (m_report_options.m_bReportAll != 0)
            { // если надо репортить все графики
              //global
                int id_sheet = 1;
                //simulations
                int id_page_in_sim = 0;
                // Current simulation only: sheets are named like "1.Histogram", "2.Statistics" and
                // their links go into the summary column chosen from m_idSimul.
                if (m_report_options.m_bOptions_SimulCurrent != 0)
                {
                    //add sheets and navigation links for the pages of current simulation
                    if (m_report_options.m_bReportAll_Histogram != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Histogram"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_CumulA != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Cumulative Ascending"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_CumulD != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Cumulative Descending"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_Pareto != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Pareto"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_Boxplot != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Box-plot"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_Stats != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Statistics"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_Trend != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Trend"), ref id_page_in_sim);
                    if (m_report_options.m_bReportAll_Corrmat != 0) this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Correlation matrix"), ref id_page_in_sim);
                    // Sampled values may need several sheets. With pages_number 3, three sheets
                    // named "1 part-sampled values" to "3 part-sampled values" (localized text)
                    // are added, each with its own numbered prefix and link row.
                    if (m_report_options.m_bReportAll_SampledValues != 0) //if we must keep sampled values
                    {
                        var pages_number = m_report_options.m_nSampledVals_PagesNumber; //for large mass of values
                        if (pages_number == 1)
                        {
                            this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, LangUI.StoLC("Sampled values"), ref id_page_in_sim);
                        }
                        else
                        {
                            for (int p = 0; p < pages_number; p++)
                            {
                                String csMidName = String.Format("{0} ", p + 1) + LangUI.StoLC("part-sampled values");
                                this.ADD_REPORT_PAGE_REPORT_ALL(id_sheet++, csMidName, ref id_page_in_sim);
                            }
                        }
                    }
                }
                else
                {
                    //all simulations in loop
                    int x = m_report_options.m_nTotalSimulations;
                    // All simulations: both counters restart for every simulation, so each
                    // simulation's links use the same summary rows in its own column, and names
                    // carry the simulation number first, for example "2.1.Histogram" for the first
                    // chart of simulation 2.
                    for (int s = 0; s < x; s++)
                    {
                        id_sheet = 1;
                        id_page_in_sim = 0;
                        string csSimulName = LangUI.StoLC("Simulation") + String.Format(" #{0}", s + 1);

                        //add sheets and navigation links for the pages of current simulation
                        if (m_report_options.m_bReportAll_Histogram != 0) this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Histogram"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_CumulA != 0) ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Cumulative Ascending"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_CumulD != 0) ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Cumulative Descending"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_Pareto != 0) ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Pareto"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_Boxplot != 0) ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Box-plot"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_Stats != 0) this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Statistics"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_Trend != 0) this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Trend"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_Corrmat != 0) this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Correlation matrix"), s, ref id_page_in_sim);
                        if (m_report_options.m_bReportAll_SampledValues != 0) //if we must keep sampled values
                        {
                            int pages_number = m_report_options.m_nSampledVals_PagesNumber; //for large mass of values
                            if (pages_number == 1)
                            {
                                this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, LangUI.StoLC("Sampled values"), s, ref id_page_in_sim);
                            }
                            else
                            {
                                for (int p = 0; p < pages_number; p++)
                                {
                                    String csMidName = String.Format("{0}", p + 1) + LangUI.StoLC("part -sampled values");
                                    this.ADD_REPORT_PAGE_REPORT_ALL_SIMULS(id_sheet++, csSimulName, csMidName, s, ref id_page_in_sim);
                                }
                            }
                        }
                        //next simulation
                    }
                }
                //END of REPORT ALL
            }
            else
            {//usual graphs reporting
                // Usual mode follows the parsed page list. pages_cnt counts only sheets actually
                // created and so gives consecutive link rows, while the name prefix uses the list
                // position i+1; if the list page at position 0 is skipped, the first sheet is "2.
                // Histogram" with its link in row 19.
                int pages_cnt = 0;
                for (int i = 0; i < m_ReportingPages.Count; i++)
                {
                    var (page_name, page_type) = m_ReportingPages[i];
                    // Если нужно удалить страницу распределений
                    if (m_report_options.m_nCreatedInFreeVersion != 0 && page_type == (int)MRPageType.LIST_PAGE)
                    {
                        continue;
                    }
                    // A list page is split into m_nSampledVals_PagesNumber sheets when that number
                    // is not 1, named like "3. 2 part Values" for the second part of the third
                    // page.
                    if (page_type == (int)MRPageType.LIST_PAGE)
                    {
                        int pages_num = m_report_options.m_nSampledVals_PagesNumber;
                        if (pages_num == 1)
                        {
                            string new_sheet_name = $"{i + 1}. {page_name}";
                            new_sheet_name = MakeSheetName(new_sheet_name);
                            // Add appends at the end, so page sheets follow the summary in the
                            // order they are created.
                            Worksheet new_sheet = m_wb.Worksheets.Add();
                            new_sheet.Name = new_sheet_name;
                            make_link_to_Sheet(new_sheet_name, pages_cnt, -1);
                            pages_cnt++;
                        }
                        else
                        {
                            for (int p = 0; p < pages_num; p++)
                            {
                                string new_sheet_name = $"{i + 1}. {p + 1} part {page_name}";
                                new_sheet_name = MakeSheetName(new_sheet_name);
                                Worksheet new_sheet = m_wb.Worksheets.Add();
                                new_sheet.Name = new_sheet_name;
                                make_link_to_Sheet(new_sheet_name, pages_cnt, -1);
                                pages_cnt++;
                            }
                        }
                    }
                    else
                    {
                        string new_sheet_name = $"{i + 1}. {page_name}";
                        new_sheet_name = MakeSheetName(new_sheet_name);
                        Worksheet new_sheet = m_wb.Worksheets.Add();
                        new_sheet.Name = new_sheet_name;
                        make_link_to_Sheet(new_sheet_name, pages_cnt, -1);
                        pages_cnt++;
                    }
                }
            }

            // The first page sheet sits directly after the summary; GetNextWorksheet increments
            // before it returns, so the caller moves on from there.
            m_nCurrentSheetIndex = m_summary_worksheet_index + 1;
            return true;
        }
        /// <summary>
        /// Reads page names and type codes from m_strPagesInfo by text search rather than an XML
        /// parser, so each Page element must be on its own line with its name in single quotes. A
        /// line such as &lt;Page name='Histogram' type=1 /&gt; yields ("Histogram", 1). Lines
        /// without both parts, or with a non-integer type, are skipped. Returns true only if at
        /// least one page was read; any exception gives false.
        /// </summary>
        public  bool ReadReportingPagesInfo()
        {
            // Format of string is:
            // <Report>
            //  <Page name='Statistics' type=0 />
            //  <Page name='Histogram' type=1 />
            //  <Page name='Cumulative Ascending' type=2 />
            // </Report>

            try
            {
                // читаем информацию о страницах отчета
                    m_ReportingPages = new List<(string, int)>();
                    // The list is rebuilt on every call, so repeated calls do not accumulate
                    // pages.
                    if (string.IsNullOrEmpty(m_strPagesInfo)) return false;
                    // Carriage returns and line feeds both split lines and empty lines are
                    // dropped, so CRLF and LF text parse the same way.
                    var lines = m_strPagesInfo.Split(new[] { '\r', '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
                    foreach (var line in lines)
                    {
                        int nName_start = line.IndexOf("name='", System.StringComparison.OrdinalIgnoreCase);
                        // The name ends at the first quote after the six characters of name=', so
                        // a name cannot contain a single quote.
                        int nName_end = nName_start >= 0 ? line.IndexOf("'", nName_start + 6) : -1;
                        int nType_start = line.IndexOf("type=", System.StringComparison.OrdinalIgnoreCase);
                        // The type must come after some text on the line; a line that begins with
                        // type= is not accepted.
                        if (nName_start >= 0 && nName_end > nName_start && nType_start > 0)
                        {
                            string strName = line.Substring(nName_start + 6, nName_end - (nName_start + 6));
                            int nType = 0;
                            int tstart = nType_start + 5; // после "type="
                            // The type value runs up to the next space, slash or closing bracket;
                            // "type=12/>" gives "12". With no such delimiter the rest of the line
                            // is taken with trailing delimiters trimmed.
                            int tend = line.IndexOfAny(new[] { ' ', '/', '>' }, tstart);
                            string tval;
                            if(tend > tstart)  tval = line.Substring(tstart, tend - tstart);
                            else tval = line.Substring(tstart).TrimEnd(' ', '/', '>'); 
                            // A type that is not an integer, such as "type='1'", fails TryParse
                            // and drops the whole page.
                            if (int.TryParse(tval, out nType))
                            {
                                m_ReportingPages.Add((strName, nType));
                            }
                        }
                    }
                    return m_ReportingPages.Count > 0;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Adds one ReportAll sheet named "page_num.page_name", for example "3.Pareto", and links
        /// it from the summary. The list entry stores the row counter in the type slot, not a
        /// page-type code. The link column comes from m_idSimul minus 1, which make_link_to_Sheet
        /// turns into column 2 plus m_idSimul.
        /// </summary>
        public void ADD_REPORT_PAGE_REPORT_ALL(int page_num, string page_name, ref int id_sheet)
        {
            string label = $"{page_num}.{page_name}";
            label = MakeSheetName(label);
            Worksheet sheet_ref = m_wb.Worksheets.Add();
            sheet_ref.Name = label;
            m_ReportingPages.Add((label, id_sheet));
            make_link_to_Sheet(label, id_sheet, m_report_options.m_idSimul - 1);
            id_sheet++;
        }
        /// <summary>
        /// Same as ADD_REPORT_PAGE_REPORT_ALL with a simulation prefix in the sheet name. The link
        /// column is s minus 1, which becomes column s plus 2, so simulation 0 links in column C
        /// and simulation 1 in column D. The simulation name goes into A1 of the new sheet, and
        /// failures there are ignored.
        /// </summary>
        public void ADD_REPORT_PAGE_REPORT_ALL_SIMULS(int page_num, string csSimulName, string page_name, int s, ref int id_sheet)
        {
            string label = $"{s + 1}.{page_num}.{page_name}";
            label = MakeSheetName(label);
            Worksheet sheet_ref = m_wb.Worksheets.Add();
            sheet_ref.Name = label;
            m_ReportingPages.Add((label, id_sheet));
            make_link_to_Sheet(label, id_sheet, s - 1);

            try
            {
                sheet_ref.Cells[0, 0].Value = csSimulName ?? String.Empty;
            }
            catch { }

            id_sheet++;
        }

        /// <summary>
        /// Applies Excel's sheet-name rules: the seven characters Excel forbids become underscores
        /// and names longer than 31 characters are cut. "Q1/Q2 [a]" becomes "Q1_Q2 _a_".
        /// </summary>
        private string CorrectSheetName(string name)
        {
            // 1) Запрещённые символы
            char[] invalid = { ':', '\\', '/', '?', '*', '[', ']' };
            foreach (var ch in invalid) name = name.Replace(ch, '_');

            // 2) Длина ≤ 31
            if (name.Length > 31) name = name.Substring(0, 31);

            return name;
        }

        /// <summary>
        /// Puts a hyperlink to cell A1 of the named sheet into the summary at row 19 plus idSheet
        /// and column 3 plus idSimul. idSheet 0 with idSimul -1 gives row 19, column 2, which is
        /// C20 in A1 terms. The sheet name is quoted in the anchor so names with spaces or dots
        /// still resolve. If adding the hyperlink fails, only the plain name is written, and a
        /// second failure is ignored.
        /// </summary>
        private void make_link_to_Sheet(string sheetName, int idSheet, long idSimul)
        {
            try
            {
                // Лист-оглавление
                Worksheet toc = m_wb.Worksheets[m_summary_worksheet_index];
                int row = 19 + idSheet;
                int col = (int)(3 + idSimul);

                Cell tocCell = toc.Cells[row, col];

                // Якорь: переход на лист sheetName, ячейку A1
                string anchor = "'" + sheetName + "'!A1";

                // Добавляем гиперссылку на ячейку TOC-листа
                toc.Hyperlinks.Add(tocCell, anchor, false);

                // The displayed text is the sheet name itself, so the summary list reads the same
                // as the sheet tabs.
                tocCell.Value = sheetName;
            }
            catch
            {
                //legacy behavior
                try
                {
                    Worksheet summary_Worksheet = m_wb.Worksheets[m_summary_worksheet_index];
                    summary_Worksheet.Cells[19 + idSheet, (int)(3 + idSimul)].Value = sheetName;
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Fills the summary sheet. Rows 0 to 2 hold the logo and title band, rows 5 to 14 label
        /// and value pairs in columns B and C, rows 15 to 17 the per-simulation table, and row 18
        /// the Pages title above the links that PrepareDoc placed from row 19. Any exception stops
        /// the method and returns false, leaving whatever was already written.
        /// </summary>
        public bool MakeReportHeader()
        {
            //--------IMPORTANT--------
            //for now always identifying summary sheet by its index=m_summary_worksheet_index
            //index starts at 0
            try
            {
                insert_Logo_to_worksheet(m_summary_worksheet_index);
                Worksheet worksheet = m_wb.Worksheets[m_summary_worksheet_index];
                string ref_sheet1 = worksheet.Name;
                //report's title
                var area_caption = worksheet.Range["A1:Z3"];
                // Fills and outlines A1:Z3 so the title band spans the sheet width behind the logo
                // and the three title lines.
                area_caption.FillColor = m_BkCaption;
                Borders caption_borders = area_caption.Borders;
                caption_borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
                worksheet.Cells["B1"].Value = LangUI.StoLC("ModelRisk") + " " + LangUI.StoLC("Simulation Report");
                worksheet.Cells["B1"].Font.Bold = true;                                          
                worksheet.Cells["B1"].Font.Size = 14.0d;
                // The report date is the moment the header is written, not a simulation time; the
                // simulation start and end are written further down.
                string dateStr = LangUI.StoLC("Date: ") + DateTime.Now.ToString("dddd, MMMM dd, yyyy HH:mm:ss");
                worksheet.Cells["B2"].Value = dateStr;
                worksheet.Cells["B2"].Font.Size = 8.0d;
                string authorStr = LangUI.StoLC("By: ") + m_report_header_info.m_strAuthor;
                worksheet.Cells["B3"].Value = authorStr;
                worksheet.Cells["B3"].Font.Size = 8.0d;

                //----------
                worksheet.Cells[5, 1].Value = LangUI.StoLC("Name of model");
                worksheet.Cells[5, 2].Value = m_report_header_info.m_strWorkbook;
                worksheet.Cells[6, 1].Value = LangUI.StoLC("Date last modified");
                worksheet.Cells[6, 2].Value = m_report_header_info.m_strModified;
                worksheet.Cells[7, 1].Value = LangUI.StoLC("Author");
                //for sure
                string auth = m_report_header_info.m_strAuthor;
                if (string.IsNullOrWhiteSpace(auth))
                {
                    try
                    {
                        var props = m_wb.DocumentProperties;
                        auth = (props != null && !string.IsNullOrWhiteSpace(props.Author)) ? props.Author : "";
                    }
                    catch { auth = ""; }
                }
                worksheet.Cells[7, 2].Value = auth;
                worksheet.Cells[8, 1].Value = LangUI.StoLC("# of simulations");
                worksheet.Cells[8, 2].Value = m_report_options.m_nTotalSimulations;
                worksheet.Cells[8, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                worksheet.Cells[9, 1].Value = LangUI.StoLC("# of sheets in the report");
                worksheet.Cells[9, 2].Value = m_report_header_info.m_Number_of_sheets_in_reports;
                worksheet.Cells[9, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                //report might be generated in case if Inputs cannot be updated
                worksheet.Cells[10, 1].Value = LangUI.StoLC("Number of Inputs");
                worksheet.Cells[10, 2].Value = m_report_header_info.m_nInputs;
                worksheet.Cells[10, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;
                worksheet.Cells[11, 1].Value = LangUI.StoLC("Number of Outputs");
                worksheet.Cells[11, 2].Value = m_report_header_info.m_nOutputs;
                worksheet.Cells[11, 2].Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

                // time related info
                worksheet.Cells[12, 1].Value = LangUI.StoLC("Simulations Start Time");
                // Start and end arrive as OLE Automation date numbers. The duration is their
                // difference formatted as hours, minutes and seconds, which shows only the hour
                // part within a day.
                worksheet.Cells[12, 2].Value = DateTime.FromOADate(m_report_header_info.m_dtStart).ToString("yyyy-MM-dd HH:mm:ss");
                worksheet.Cells[13, 1].Value = LangUI.StoLC("Simulations End Time");
                worksheet.Cells[13, 2].Value = DateTime.FromOADate(m_report_header_info.m_dtEnd).ToString("yyyy-MM-dd HH:mm:ss");
                var duration = DateTime.FromOADate(m_report_header_info.m_dtEnd) -
                    DateTime.FromOADate(m_report_header_info.m_dtStart);
                worksheet.Cells[14, 1].Value = LangUI.StoLC("Simulations Duration");
                worksheet.Cells[14, 2].Value = duration.ToString("hh\\:mm\\:ss");

                //---------SIMULATIONS INFO
                int beg_row_sims = 15;
                worksheet.Cells[beg_row_sims, 1].Value = LangUI.StoLC("Simulation Name");
                worksheet.Cells[beg_row_sims + 1, 1].Value = LangUI.StoLC("Number of samples");
                worksheet.Cells[beg_row_sims + 2, 1].Value = LangUI.StoLC("Seed");
                int nSims = m_report_options.m_nTotalSimulations;
                // The simulation table spans column 1 for labels plus one column per simulation;
                // with three simulations it covers columns 1 to 4, that is B to E.
                int last_col_of_current_simuls_table = 1 + nSims; //starts from simulation #1
                // A native helper builds the address text of the rectangle rows 15 to 17, columns
                // 1 to the last simulation column, and the returned pointer is turned into a
                // string before it is used as a range address.
                IntPtr strTmp = Utils.makeStringReference_LIBCore(beg_row_sims, 1, beg_row_sims + 2, last_col_of_current_simuls_table, 1, ""); // строим ссылку (IntPtr)
                string csRef = CMRString.IntPtrToString(strTmp); // преобразуем в строку
                                                                 // получаем диапазон в листе и рисуем обводку
                CellRange rangeSims = worksheet.Range[csRef];
                // Only the outer border of the simulation table is drawn; the cells inside get no
                // grid.
                rangeSims.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
                //fill all simulations
                for (int nSim = 0; nSim < m_report_options.m_nTotalSimulations; nSim++)
                {
                    // Prefer the per-simulation name
                    string simName = GetSimNameByIndex(m_report_header_info, nSim);

                    //fallback: if for some reason the name wasn't passed —temporarily use legacy format
                    if (string.IsNullOrWhiteSpace(simName))
                    {
                        // GetSimNameByIndex knows only ten slots, so the eleventh simulation, or
                        // any simulation with a blank name, is shown as "Simulation #11" and so
                        // on.
                        simName = $"{LangUI.StoLC("Simulation")} #{nSim + 1}";
                    }

                    // Simulation nSim goes to column 2 plus nSim, right of the label column,
                    // matching the table outline drawn above.
                    worksheet.Cells[beg_row_sims, 2 + nSim].Value = simName;
                    worksheet.Cells[beg_row_sims, 2 + nSim].Font.Bold = true;

                    // Number of samples
                    if (m_report_header_info.m_SimSamples != null && nSim < m_report_header_info.m_SimSamples.Length)
                    {
                        // Sample counts and seeds are optional arrays; when one is null or shorter
                        // than the simulation count, the missing cells are left blank instead of
                        // failing.
                        worksheet.Cells[beg_row_sims + 1, 2 + nSim].Value = m_report_header_info.m_SimSamples[nSim];
                    }
                    else
                    {
                        worksheet.Cells[beg_row_sims + 1, 2 + nSim].Value = string.Empty;
                    }

                    // Seed
                    if (m_report_header_info.m_SimSeeds != null && nSim < m_report_header_info.m_SimSeeds.Length)
                    {
                        // The seed is written as a number with a digits-only format, so it shows
                        // as a whole number without decimals or digit grouping.
                        worksheet.Cells[beg_row_sims + 2, 2 + nSim].Value = (double)m_report_header_info.m_SimSeeds[nSim];
                        worksheet.Cells[beg_row_sims + 2, 2 + nSim]
                            .NumberFormat = "##########";
                    }
                    else
                    {
                        worksheet.Cells[beg_row_sims + 2, 2 + nSim].Value = string.Empty;
                    }
                }
                //-------------------------------------------
                int nTable_Col_Value = m_report_options.m_bReportAll == 0 ? 2 : 1;  // в ReportAll - column B else C
                //itemized list of reporting pages
                worksheet.Cells[18, nTable_Col_Value].Value = LangUI.StoLC("Pages");
                // The Pages title sits in row 18 above the links that start at row 19, in column C
                // normally and in column B in ReportAll mode, where column B carries chart-kind
                // names and the links lie to the right.
                worksheet.Cells[18, nTable_Col_Value].Font.Bold = true;
                worksheet.Cells[18, nTable_Col_Value].Font.Size = 12.0d;
                //Report header: bold top-left captions
                for (int i = 5; i <= beg_row_sims - 1; i++)
                    worksheet.Cells[i, 1].Font.Bold = true;
                // Bolds every label in column B of the info rows 5 to 14 and of the simulation
                // table rows 15 to 17.
                for (int i = beg_row_sims; i <= beg_row_sims + 2; i++)
                    worksheet.Cells[i, 1].Font.Bold = true;

                //any table autofit
                worksheet.Columns["A:Z"].AutoFit();
                // Autofit runs after all header text is written, because widths depend on the
                // content present at that moment.
                worksheet.Columns["B"].AutoFit();
                worksheet.Columns["C"].AutoFit();

                // In ReportAll mode the enabled chart kinds are listed from row 19 in column B in
                // the same order PrepareDoc adds their sheets, so each name shares a row with its
                // links. Sampled values spread over several pages appear as one line such as
                // "Sampled values: 3 pages".
                if (m_report_options.m_bReportAll != 0)
                {//listing all reporting pages under Pages title
                    int nStartRow_reportingPages = beg_row_sims + 4;
                    int nCol = nTable_Col_Value;
                    if (m_report_options.m_bReportAll_Histogram != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Histogram");
                    if (m_report_options.m_bReportAll_CumulA != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Cumulative Ascending");
                    if (m_report_options.m_bReportAll_CumulD != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Cumulative Descending");
                    if (m_report_options.m_bReportAll_Pareto != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Pareto");
                    if (m_report_options.m_bReportAll_Boxplot != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Box-plot");
                    if (m_report_options.m_bReportAll_Stats != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Statistics");
                    if (m_report_options.m_bReportAll_Trend != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Trend");
                    if (m_report_options.m_bReportAll_Corrmat != 0) worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Correlation matrix");
                    if (m_report_options.m_bReportAll_SampledValues != 0)
                    {
                        if (m_report_options.m_nSampledVals_PagesNumber == 1)
                            worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Sampled values");
                        else
                            worksheet.Cells[nStartRow_reportingPages++, nCol].Value = LangUI.StoLC("Sampled values") + ": " + m_report_options.m_nSampledVals_PagesNumber + " " + LangUI.StoLC("pages");
                    }
                }

                //same stuff for multy-simul cxslsx report
                if (m_report_options.m_nTotalSimulations > 1)
                {                    
                    // With more than one simulation, columns D onward, one per simulation, are
                    // autofitted again so the per-simulation link columns fit their sheet names.
                    for (int i = 3; i < 3+m_report_options.m_nTotalSimulations; i++)
                    {
                        worksheet.Columns[i].AutoFit();
                    }
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        /// <summary>
        /// Maps a zero-based simulation index to one of the ten name fields of the header info;
        /// indices outside 0 to 9 return null, and the callers then fall back to a numbered title.
        /// </summary>
        private static string GetSimNameByIndex(simres_report_header_info info, int idx)
        {
            switch (idx)
            {
                case 0: return info.m_strSimName0;
                case 1: return info.m_strSimName1;
                case 2: return info.m_strSimName2;
                case 3: return info.m_strSimName3;
                case 4: return info.m_strSimName4;
                case 5: return info.m_strSimName5;
                case 6: return info.m_strSimName6;
                case 7: return info.m_strSimName7;
                case 8: return info.m_strSimName8;
                case 9: return info.m_strSimName9;
                default: return null;
            }
        }
        /// <summary>
        /// Places the logo file at the top of a sheet. Without a logo path nothing happens, and any
        /// failure is ignored so a missing or unreadable image never stops the report.
        /// </summary>
        private  void insert_Logo_to_worksheet(int SheetIndex)
        {
            if (string.IsNullOrEmpty(m_report_header_info.m_strLogoFileNamePNG)) return; // файл лого не указан
            try
            {
                Worksheet sheet = m_wb.Worksheets[SheetIndex];
                int row = 0;                                              // куда ставим лого — верх
                // The logo is anchored in column 6 (G) on the summary and column 8 (I) elsewhere,
                // keeping it right of the title or chart area.
                int rightCol = m_summary_worksheet_index==SheetIndex?6:8;   // куда ставим лого — справа
                float rangeHeightP = 0;
                float rangeWidthP;
                // высота заголовка = сумма высот трёх рядов
                for (int i = 0; i < 3; i++)
                {
                    // The logo height equals the combined height of rows 0 to 2, so it fills the
                    // title band.
                    rangeHeightP += (float)sheet.Rows[i].Height;
                }
                rangeWidthP = 0;
                // Left is set explicitly to the summed widths of the columns before the anchor
                // column, which places the picture at that column's left edge.
                for (int i = 0; i < rightCol; i++)
                {
                    rangeWidthP += (float)sheet.Columns[i].Width;
                }

                Picture pic = sheet.Pictures.AddPicture(m_report_header_info.m_strLogoFileNamePNG, sheet.Cells[row,rightCol]);
                pic.Top = 5;
                pic.Left = rangeWidthP;
                // With the aspect ratio locked, setting the height also scales the width, so the
                // logo keeps its proportions.
                pic.LockAspectRatio = true;
                pic.Height = rangeHeightP;
            }
            catch
            {

            }
        }
        #endregion

        /// <summary>
        /// Makes the summary the active sheet so a saved or opened report starts there; failures
        /// are ignored.
        /// </summary>
        public void SummaryWorksheetActivate()
        {
            try
            {
                m_wb.Worksheets.ActiveWorksheet = m_wb.Worksheets[m_summary_worksheet_index];
            }
            catch
            {
            }
        }

        //--------------SAVE WORKBOOK--------------
        public bool SaveReportAs(string strFilePath)
        {
            try
            {
                // Application type 3 exports the workbook as PDF; every other value saves it
                // through SaveDocument. Any exception returns false.
                switch (m_report_options.m_nSimResAppType)
                {
                    default:
                        m_wb.SaveDocument(strFilePath);
                        break;
                    case 3:
                        m_wb.ExportToPdf(strFilePath); // save as pdf
                        break;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        //---------------------------------------
  
        int CalcSampledVals_PagesNumber()
        {
            // Ceiling division of the sample count by the per-page maximum. 2,500,000 samples give
            // 2.40 and so 3 pages, 2,080,000 give exactly 2 pages, and any count up to 1,040,000
            // stays at 1 page.
            int nSamples = m_report_options.m_nSamples;
            int nPagesForSampledValues = 1;
            if (nSamples > m_nSampledVals_PerPage_Max)
            {
                double rem = (double)nSamples / ((double)m_nSampledVals_PerPage_Max);
                // Only a fractional quotient is rounded up, so an exact multiple of the page
                // maximum does not add an empty page.
                if (rem != Math.Truncate(rem)) //not integer
                {
                    rem = Math.Truncate(rem) + 1; //get nearest larger integer
                }
                nPagesForSampledValues = (int)(rem);
            }
            return nPagesForSampledValues;
        }

        #region INSERT CHART FUNCTIONS
        /// <summary>
        /// Writes a histogram-style page on the current sheet: parsed data, logo, optional chart
        /// image, then, if underlying data is requested, a table with the X values in one column
        /// and one Y column per variable. The same method also formats box-plot data and adds a
        /// cumulative table for Pareto pages. Returns false only when the data cannot be parsed.
        /// </summary>
        public bool InsertChart_Histogram(ref string strChartData)
        {
            ReportChartData_Histogram data = new ReportChartData_Histogram();
            if(!data.ParseIncomingData(strChartData)) return false;
            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            //-----CHART TABLE START + IMAGE --------
            int table_R = 4;
            int table_C = 2;

            // In ReportAll mode charts of one group sit side by side. The first one starts at
            // column 2 and sets the next start to 2 + 2 + 9 = 13; with underlying data and 12
            // variables the width becomes max(13, 9) = 13 and the next start 17.
            if (m_report_options.m_bReportAll != 0)
            {
                table_C = m_nReportAll_ChartIndex > 0 ? m_nReportAll_ChartStartCol_Next : 2; //if firts chart in pool
                //shift col grid for next chart in group
                int chart_col_cnt = 9;                 //5-3+1 - 14.05.2018
                if (m_report_options.m_bUnderlyingChartData != 0)
                {
                    chart_col_cnt = Math.Max(data.Variables.Count + 1, chart_col_cnt);
                }
                m_nReportAll_ChartStartCol_Next = table_C + 2 + chart_col_cnt;
            }
            //Add the image of the chart if it exists
            if (!string.IsNullOrEmpty(data.ImagePath) && File.Exists(data.ImagePath))
            {
                try
                {
                    Picture chart_image = worksheet.Pictures.AddPicture(data.ImagePath, worksheet.Cells[table_R, table_C]); // вставляет картинку (требует версию DevExpress 17.2.12 или выше, т.к. раньше не сохранялась в файле!)

                    int nImageSize = 18;//30;
                    // Row offset measured in rows, not pixels: the table is pushed below where the
                    // image is expected to end.
                    table_R += nImageSize + 2;
                }
                catch (Exception)
                {
                }
            }
            //-----END CHART TABLE START + IMAGE --------

            if (m_report_options.m_bUnderlyingChartData == 0) // not "false", but 0
            {
                //no need to add chart date
                return true;
            }

            // Column headings above X column
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name");              // 0 index
            worksheet.Cells[table_R + 1, table_C].Value = LangUI.StoLC("Location");               // 1 index
            worksheet.Cells[table_R + 2, table_C].Value = LangUI.StoLC("Variable Type");          // 2 index
            //new for multisim
            bool anyMultipleSims = false;

            // Variables from more than one simulation add a Simulation header row, so the data
            // starts one row lower: at table_R + 5 instead of table_R + 4.
            if (data.Variables != null && data.Variables.Count > 0)
            {
                var distinctSims = data.Variables.Select(v => v.idSimul).Distinct();
                anyMultipleSims = distinctSims.Count() > 1;
            }
            int dataStartRow = anyMultipleSims ? 3 + 2 : 3 + 1;

            // The X and Y column captions always occupy the last header row, which is why their
            // row depends on whether the Simulation row exists.
            if (anyMultipleSims)
            {
                //give additional row
                worksheet.Cells[table_R + 3, table_C].Value = LangUI.StoLC("Simulation");          // #3
                // Column headings above Y column
                worksheet.Cells[table_R + 4, table_C].Value = LangUI.StoLC("Bar begins at");         // 4 index
                worksheet.Cells[table_R + 4, table_C + 1].Value = LangUI.StoLC("Fraction of samples"); // 5 index               
            }
            else
            {
                // Column headings above Y column
                worksheet.Cells[table_R + 3, table_C].Value = LangUI.StoLC("Bar begins at");         // 3
                worksheet.Cells[table_R + 3, table_C + 1].Value = LangUI.StoLC("Fraction of samples"); // 4
            }
            

            // One column per variable right of the X column, headed like "1. Profit", with
            // location and localized type below it.
            for (int nSeries = 0; nSeries < data.Variables.Count; ++nSeries)
            {
                worksheet.Cells[table_R, table_C + 1 + nSeries].Value = $"{nSeries+1}. {data.Variables[nSeries].Name}";
                worksheet.Cells[table_R + 1, table_C + 1 + nSeries].Value = data.Variables[nSeries].Ref;
                worksheet.Cells[table_R + 2, table_C + 1 + nSeries].Value = LangUI.StoLC(data.Variables[nSeries].Type);
                if (anyMultipleSims)
                {
                    // Simulation ids are stored zero-based and shown one-based.
                    int idSimul = data.Variables[nSeries].idSimul+1;
                    worksheet.Cells[table_R + 3, table_C + 1 + nSeries].SetValue(idSimul);
                }
            }

            // First data row, directly below the last header row.
            int nDataStart_Row = table_R + dataStartRow;

            // X values fill column table_C and each variable's Y list fills its own column; the
            // lists are written at their own lengths, so a shorter Y list just leaves cells empty.
            for (int row = 0; row < data.X.Count; row++)
            {
                worksheet.Cells[nDataStart_Row + row, table_C].SetValue(data.X[row]);
            }

            // Y values are written as given by the parsed data, without any conversion.
            for (int col = 0; col < data.Variables.Count; col++)
            {
                var y = data.Variables[col].Y;
                int xcol = table_C + 1 + col;
                for (int row = 0; row < y.Count; row++)
                {
                    worksheet.Cells[nDataStart_Row + row, xcol].SetValue(y[row]);
                }
            }

            // Make the column headings bold
            for (int row = table_R; row <= table_R + dataStartRow - 1; row++)
            {
                for (int col = table_C; col <= table_C + data.Variables.Count; col++)
                {
                    Cell cell = worksheet.Cells[row, col];
                    Formatting formatting = cell.BeginUpdateFormatting();
                    formatting.Font.Bold = true;
                    formatting.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(formatting);
                }
            }

            // fraction data as a percentage
            if (data.PageType == (int)MRPageType.BOXPLOT_PAGE)
            {
                // For box-plot pages the X column holds fractions and is shown as percentages;
                // 0.25 appears as 25.00%.
                for (int row = 0; row < data.X.Count; row++)
                {
                    Cell cell = worksheet.Cells[nDataStart_Row + row, table_C];
                    Formatting formatting = cell.BeginUpdateFormatting();
                    formatting.NumberFormat = "0.00%";
                    cell.EndUpdateFormatting(formatting);
                }
            }
            // add working area for pareto cumulative sales
            if (data.PageType == (int)MRPageType.PARETO_PAGE)
            {
                // The Pareto cumulative table starts two rows below the last X row, with a bold
                // caption row before it.
                int nParetoCumul_table_R = nDataStart_Row + data.X.Count+2;
                Cell cell = worksheet.Cells[nParetoCumul_table_R, table_C];
                cell.Value = LangUI.StoLC("Cumulative Points :");
                var fmt = cell.BeginUpdateFormatting();
                fmt.Font.Bold = true;
                cell.EndUpdateFormatting(fmt);

                // The cumulative table begins one row under its caption and uses the same start
                // column as the main table.
                ReportParetoCumulativeValues(nParetoCumul_table_R+1, table_C, ref data);
            }


            // autofit columns
            for (int xcol = table_C; xcol <= table_C + data.Variables.Count; xcol++)
            {
                // Autofit covers the X column and one column per variable.
                worksheet.Columns[xcol].AutoFit();
            }

           // set the borders for the whole block
            int nRows = data.X.Count;                //сколько строк в выводимой таблице
            // The outline spans the header rows plus one row per X value; a Y list longer than X
            // extends past the outlined block.
            int nCols = 1 + data.Variables.Count;
            CellRange range = worksheet.Range.FromLTRB(table_C, table_R,                                 //values block
                                                       table_C + nCols - 1, table_R + dataStartRow + nRows - 1);
            range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);

            // A second outline around the last header row sets the column captions apart from the
            // values.
            CellRange range2 = worksheet.Range.FromLTRB(table_C, table_R+ dataStartRow -1,          //variable headering block
                                                                 table_C + nCols - 1, table_R + dataStartRow - 1);
            range2.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            return true;
        }
        /// <summary>
        /// Writes a table of running totals for each variable's Y values under the same headers as
        /// the main table, for example 0.2, 0.3, 0.5 becoming 0.2, 0.5, 1.0. Values that cannot be
        /// converted count as 0. Any spreadsheet exception abandons the table silently.
        /// </summary>
        void ReportParetoCumulativeValues(int nStartRow, int nStartCol, ref ReportChartData_Histogram data)
        {
            try
            {
                Worksheet ws = m_wb.Worksheets[m_nCurrentSheetIndex];
                // Print table Header
                ws.Cells[nStartRow, nStartCol].Value = LangUI.StoLC("Variable Name");
                ws.Cells[nStartRow + 1, nStartCol].Value = LangUI.StoLC("Location");
                ws.Cells[nStartRow + 2, nStartCol].Value = LangUI.StoLC("Variable Type");
                // Row nStartRow + 3 is the x/y caption row; the values begin on the row below.
                ws.Cells[nStartRow + 3, nStartCol].Value = LangUI.StoLC("x");
                ws.Cells[nStartRow + 3, nStartCol + 1].Value = LangUI.StoLC("y");

                for (int i =0;i < data.Variables.Count;++i)
                {
                    ws.Cells[nStartRow, nStartCol + 1 + i].Value = $"{i+1}. {data.Variables[i].Name}";
                    ws.Cells[nStartRow + 1, nStartCol + 1 + i].Value = data.Variables[i].Ref;
                    ws.Cells[nStartRow + 2, nStartCol + 1 + i].Value = LangUI.StoLC( data.Variables[i].Type);                    
                }
                // Print x
                int nXstart_row = nStartRow + 4;

                for (int j = 0; j < data.X.Count; j++)
                {
                    ws.Cells[nXstart_row + j, nStartCol].SetValue(data.X[j]);
                }
                // PRINT CUMULATIVE_Y
                for (int i = 0; i < data.Variables.Count; i++)
                {
                    // The accumulator restarts for each variable, so every column sums only its
                    // own series.
                    var y = data.Variables[i].Y;
                    double accumulator = 0.0;
                    int currentCol = nStartCol +1 + i;
                    for (int j = 0; j < y.Count; j++)
                    {
                        double yj = 0.0;
                        try
                        {
                            yj = Convert.ToDouble(y[j]);
                        }
                        catch 
                        {
                            yj = 0.0;
                        }
                        accumulator += yj;
                        ws.Cells[nXstart_row + j, currentCol].SetValue(accumulator);
                    }
                }
                // Header for x-column and yi-columns
                for (int row = nStartRow; row <= (nStartRow +3); row++)
                {
                    for (int col = nStartCol; col <= (nStartCol + data.Variables.Count); col++)
                    {
                        Cell cell = ws.Cells[row, col];
                        Formatting formatting = cell.BeginUpdateFormatting();
                        formatting.Font.Bold = true;
                        formatting.Fill.BackgroundColor = m_BkCaption;
                        cell.EndUpdateFormatting(formatting);
                    }
                }
                //fit in bounded range
                int nRows = 4 + data.X.Count;
                // Width is the X column plus one column per variable; height is the four header
                // rows plus one row per X value.
                int nCols = 1 + data.Variables.Count;
                // The outline covers the headers and X rows.
                CellRange table_range = ws.Range.FromLTRB(nStartCol, nStartRow,
                                                           nStartCol + nCols - 1, nStartRow + nRows - 1);
                table_range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);

                // Separately outlines the x/y caption row, as in the main table.
                CellRange headering_range = ws.Range.FromLTRB(nStartCol, nStartRow + 3,
                                                                      nStartCol + nCols - 1, nStartRow + 3);
                headering_range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
                //autofit
                for (int icol = nStartCol; icol <= nStartCol + data.Variables.Count; ++icol) ws.Columns[icol].AutoFit();
            }
            catch
            { }
        }
        /// <summary>
        /// Advances to the next sheet and returns its index; PrepareDoc left m_nCurrentSheetIndex
        /// on the first page sheet.
        /// </summary>
        public int GetNextWorksheet()
        {
            m_nCurrentSheetIndex++; //reporting serial number
            return m_nCurrentSheetIndex;
        }

        /// <summary>
        /// Writes a tornado page: optional simulation title and image, then the output reference
        /// and a five-column table of index, name, location, minimum and maximum per input. Returns
        /// false only on parse failure.
        /// </summary>
        public bool InsertChart_Tornado(ref string strChartData)
        {
            ReportChartData_Tornado data = new ReportChartData_Tornado();
            if (!data.ParseIncomingData(strChartData)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);
            // Chart table intro lines
            int table_R = 4;
            int table_C = 1;
            
            // With several simulations, each gets a 9-column block, so simulation 2 starts at
            // column 1 + 2 × 9 = 19, and its title goes above the block in row 3.
            if (m_report_options.m_nTotalSimulations > 1)
            {
                int delta_cols = 9;
                Print_SimulationTitle(m_nMultipleSims_idSimul, delta_cols);
                table_C = 1 + m_nMultipleSims_idSimul * delta_cols;
            }
            
            // As in the histogram, an existing image pushes the table 20 rows down; a missing file
            // leaves it at row 4.
            if (!string.IsNullOrEmpty(data.ImagePath) && File.Exists(data.ImagePath))
            {
                try
                {
                    Picture chart_image = worksheet.Pictures.AddPicture(data.ImagePath, worksheet.Cells[table_R, table_C]);
                    int nImagesSize = 18;//30;
                    table_R += nImagesSize + 2;
                }
                catch (Exception)
                {
                }
            }

            if (m_report_options.m_bUnderlyingChartData == 0) // not "false", but 0
            {
                // Don't need to include date
                return true;
            }
            // A missing output reference prints as an empty text after the label instead of
            // failing.
            string csOutputRef = data.OutputRef?.Trim() ?? "";
            string csOutputPrefix = LangUI.StoLC("Output Variable:");
            //---------output line-------
            worksheet.Cells[table_R, table_C].Value = csOutputPrefix + " " + csOutputRef;
            worksheet.Cells[table_R, table_C].Font.Bold = true;
            // Two rows down leave a blank line between the output line and the inputs block.
            table_R += 2;
            //---------inputs line------------
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Inputs statistics:");
            table_R += 1;
            int delta_col = table_C;
            // Columns from table_C: 0 holds the index, 1 the name, 2 the location, 3 and 4 the two
            // values.
            worksheet.Cells[table_R, delta_col + 0].Value = "#";
            worksheet.Cells[table_R, delta_col + 1].Value = LangUI.StoLC("Variable Name");
            worksheet.Cells[table_R, delta_col+ 2].Value = LangUI.StoLC("Location");
            worksheet.Cells[table_R, delta_col + 3].Value = LangUI.StoLC("Minimum");
            worksheet.Cells[table_R, delta_col + 4].Value = LangUI.StoLC("Maximum");
            // Make the column headings bold
            for (int c = delta_col; c <= delta_col+4; c++)
            {
                    Cell cell = worksheet.Cells[table_R, c];
                    Formatting formatting = cell.BeginUpdateFormatting();
                    formatting.Font.Bold = true;
                    formatting.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(formatting);
                }

            // Variable rows start directly below the caption row.
            int nData_TableRow = table_R + 1;

            //PRINT TORNADO DATA
            for (int nVar = 0; nVar < data.Variables.Count; nVar++)
            {
                TornadoVar tvar = data.Variables[nVar];
                int the_row = nData_TableRow + nVar;
                worksheet.Cells[the_row, delta_col + 0].SetValue(tvar.Index);
                worksheet.Cells[the_row, delta_col + 1].SetValue(tvar.Name);
                worksheet.Cells[the_row, delta_col + 2].SetValue(tvar.Ref);
                // Plot types above 3 carry a minimum and maximum per variable; the others carry
                // one Y value, which goes into the Minimum column while Maximum stays blank.
                if (data.PlotType > 3)
                {
                    worksheet.Cells[the_row, delta_col + 3].SetValue(tvar.YMin);
                    worksheet.Cells[the_row, delta_col + 4].SetValue(tvar.YMax);
                }
                else
                {
                    worksheet.Cells[the_row, delta_col + 3].SetValue(tvar.Y);
                    worksheet.Cells[the_row, delta_col + 4].Value = "";
                }
            }

            // autofit columns
            for (int xcol = delta_col+1; xcol <= delta_col + 4; xcol++)
            {
                worksheet.Columns[xcol].AutoFit();
            }

            // The outline covers the caption row down to the last variable row, across all five
            // columns.
            CellRange range = worksheet.Range.FromLTRB(table_C, table_R,
                                                                   table_C + 4, nData_TableRow + data.Variables.Count-1);
            range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            return true;
        }

        /// <summary>
        /// Writes a spider page: optional simulation title and image, the output reference, then
        /// one row per input with its name, location and one column per tranche value. Returns
        /// false only on parse failure.
        /// </summary>
        public bool InsertChart_Spider(ref string strChartData)
        {
            ReportChartData_Spider data = new ReportChartData_Spider();
            if (!data.ParseIncomingData(strChartData)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Chart table intro lines
            int table_R = 4;
            int table_C = 1;
            // The number of tranche columns comes from the first variable alone; other variables
            // are padded with zeros or cut to that count.
            int nYPoints = data.Variables.Count > 0 ? data.Variables[0].YValues.Count : 0;
            if (m_report_options.m_nTotalSimulations > 1)
            {
                // Each simulation block is the tranche count plus 5 columns wide; with 5 tranches
                // simulation 1 starts at column 1 + 1 × 10 = 11.
                int delta_cols = 5 + nYPoints;
                Print_SimulationTitle(m_nMultipleSims_idSimul, delta_cols);
                table_C = 1 + m_nMultipleSims_idSimul * delta_cols;
            }

            if (!string.IsNullOrEmpty(data.ImagePath) && File.Exists(data.ImagePath))
            {
                try
                {
                    Picture chart_image = worksheet.Pictures.AddPicture(data.ImagePath, worksheet.Cells[table_R, table_C]);
                    int nImagesSize = 20;//30;
                    table_R += nImagesSize + 2;
                }
                catch (Exception)
                {
                }
            }

            if (m_report_options.m_bUnderlyingChartData == 0) // not "false", but 0
            {
                // Don't need to include date
                return true;
            }
            string csOutputRef = data.OutputRef?.Trim() ?? "";
            string csOutputPrefix = LangUI.StoLC("Output Variable:");
            //---------output line-------
            worksheet.Cells[table_R, table_C].Value = csOutputPrefix + " " + csOutputRef;
            worksheet.Cells[table_R, table_C].Font.Bold = true;
            table_R += 2;
            //---------inputs line------------
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Inputs statistics:");
            table_R += 1;
            int delta_col = table_C;
            worksheet.Cells[table_R, delta_col + 0].Value = "#";
            worksheet.Cells[table_R, delta_col + 1].Value = LangUI.StoLC("Variable Name");
            worksheet.Cells[table_R, delta_col + 2].Value = LangUI.StoLC("Location");
            // Tranche captions are numbered from 1 and are not localized.
            for (int i = 0; i < nYPoints; i++)
            {
                worksheet.Cells[table_R, delta_col + 3 + i].Value = $"Tranche {i + 1}";
            }
            int zi_start_col = delta_col + (2 + 1) + nYPoints + 1 -1;

            // Make the column headings bold
            for (int c = delta_col; c <= delta_col + 2 + nYPoints; c++)
            {
                Cell cell = worksheet.Cells[table_R, c];
                Formatting formatting = cell.BeginUpdateFormatting();
                formatting.Font.Bold = true;
                formatting.Fill.BackgroundColor = m_BkCaption;
                cell.EndUpdateFormatting(formatting);
            }

            // Variable rows start directly below the caption row.
            int nData_TableRow = table_R + 1;

            //PRINT SPIDER DATA
            for (int nVar = 0; nVar < data.Variables.Count; nVar++)
            {
                SpiderVar tvar = data.Variables[nVar];
                int the_row = nData_TableRow + nVar;
                worksheet.Cells[the_row, delta_col + 0].SetValue(nVar + 1);
                worksheet.Cells[the_row, delta_col + 1].SetValue(tvar.Name);
                worksheet.Cells[the_row, delta_col + 2].SetValue(tvar.Ref);
                // A missing or unconvertible tranche value is written as 0, so every row has the
                // full number of numeric cells.
                for(int nY = 0; nY < nYPoints; nY++)
                {
                    double yval = 0;
                    if(nY < tvar.YValues.Count)
                    {
                        try { yval = Convert.ToDouble(tvar.YValues[nY]); }
                        catch { yval = 0d; }
                    }
                    worksheet.Cells[the_row, delta_col + 3 + nY].SetValue(yval);
                }
            }

            // With no variables this is the caption row itself, so the outline then wraps only the
            // captions.
            int nData_TableRow_last = nData_TableRow + data.Variables.Count - 1;
            // autofit columns
            int last_printed_column = delta_col + 2 + nYPoints;
            for (int xcol = delta_col + 1; xcol <= last_printed_column; xcol++)
            {
                worksheet.Columns[xcol].AutoFit();
            }

            // Border failures are ignored so a drawn table is still reported as success.
            try
            {
                CellRange range = worksheet.Range.FromLTRB(table_C, table_R,
                                                                       last_printed_column, nData_TableRow_last);
                range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            }
            catch{}//to manage in case if data.Variables.Count>0 but variables approach for some reason not working

            return true;
        }

        /// <summary>
        /// Returns the column shift between simulation blocks; the tornado case and the default
        /// both give 7.
        /// </summary>
        int GetMultipleSims_ColsDelta(int PageType)
        {
            int nShift = 7; //default - 1 col data + 6 col gaps
            switch (PageType)
            {
                case (int)MRPageType.TORNADO_PAGE:
                    {
                        //tornado
                        nShift = 1 + 6;
                        break;
                    }
            }
            return nShift;
        }

        /// <summary>
        /// Only records which simulation the next chart belongs to; PageType is not used. The
        /// insert methods read the index to offset their blocks.
        /// </summary>
        public void StartNextSimulationChart(int idSimul, int PageType)
        {
            m_nMultipleSims_idSimul = idSimul;
        }

        /// <summary>
        /// Writes a bold 14-point title in row 3 above a simulation's block, at column 1 + idSimul
        /// × delta_cols; for idSimul 1 and delta 9 that is column 10. Failures are ignored so a
        /// missing title never stops a chart.
        /// </summary>
        public void Print_SimulationTitle(int idSimul, int delta_cols)
        {
            try
            {
                // A named simulation appears as "Plot for Simulation 'Base'"; without a name the
                // number is used, like "Plot for Simulation #2".
                string simName = GetSimNameByIndex(m_report_header_info, idSimul) ?? "";
                Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
                //-----TABLE START  --------
                int table_R = 3;
                int table_C = 1 + idSimul * delta_cols;
                string simInfo;
                if (string.IsNullOrWhiteSpace(simName))
                {
                    simInfo = string.Format("{0}", LangUI.StoLC("Plot for Simulation") + ($" #{idSimul + 1}"));
                }
                else
                {
                    simInfo = string.Format("{0} '{1}'", LangUI.StoLC("Plot for Simulation"), simName);
                }
                worksheet.Cells[table_R, table_C].Value = simInfo;
                worksheet.Cells[table_R, table_C].Font.Bold = true;
                worksheet.Cells[table_R, table_C].Font.Size = 14.0d;
            }
            catch
            {

            }
        }

        /// <summary>
        /// Writes a scatter page: optional image, then, if underlying data is requested, a
        /// row-number column and two columns per scatter pair holding the X and Y series. Returns
        /// false only on parse failure.
        /// </summary>
        public bool InsertChart_Scatter(ref string strChartData)
        {
            ReportChartData_Scatter data = new ReportChartData_Scatter();
            if (!data.ParseIncomingData(strChartData)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Chart table intro lines
            int table_R = 4;
            int table_C = 2;

            //-----CHART TABLE START + IMAGE --------
            if (!string.IsNullOrEmpty(data.ImagePath) && File.Exists(data.ImagePath))
            {
                try
                {
                    Picture chart_image = worksheet.Pictures.AddPicture(data.ImagePath, worksheet.Cells[table_R, table_C]); // вставляет картинку (требует версию DevExpress 17.2.12 или выше, т.к. раньше не сохранялась в файле!)

                    int nImageSize = 18;//30;

                    table_R += nImageSize + 2;
                }
                catch (Exception)
                {
                }
            }
            //-----END CHART TABLE START + IMAGE --------

            if (m_report_options.m_bUnderlyingChartData == 0) // not "false", but 0
            {
                // Don't need to include data
                return true;
            }

            // Column headings above X column
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name");
            worksheet.Cells[table_R + 1, table_C].Value = LangUI.StoLC("Location");
            worksheet.Cells[table_R + 2, table_C].Value = LangUI.StoLC("Variable Type");

            //new for multisim
            bool anyMultipleSims = false;
            // Pairs from more than one simulation add a Simulation header row, moving the data
            // start from table_R + 3 to table_R + 4.
            if (data.m_scatters != null && data.m_scatters.Count > 0)
            {
                var distinctSims = data.m_scatters.Select(s => s.m_idSimul).Distinct();
                anyMultipleSims = distinctSims.Count() > 1;
            }
            int dataStartRow = anyMultipleSims ? 3 + 1 : 3;

            if (anyMultipleSims)
            {
                //give additional row
                worksheet.Cells[table_R + 3, table_C].Value = LangUI.StoLC("Simulation");
            }

            // --- Print variables ---
            int pairsCount = (data.m_scatters != null) ? data.m_scatters.Count : 0;
            int VarCol = table_C + 1;
            // Each pair uses two adjacent columns: X labelled "1. name" and Y labelled "2. name",
            // so the third pair starts at table_C + 5.
            for (int pair = 0; pair < pairsCount; pair++)
            {
                var p = data.m_scatters[pair];

                // X
                string nameX = p.X?.Name ?? "";
                string refX = p.X?.Ref ?? "";
                string typeX = p.X?.Type ?? "";

                worksheet.Cells[table_R, VarCol].Value = "1. " + nameX;
                worksheet.Cells[table_R + 1, VarCol].Value = refX;
                worksheet.Cells[table_R + 2, VarCol].Value = typeX;

                if (anyMultipleSims)
                {
                    int sim = p.m_idSimul+1;
                    worksheet.Cells[table_R + 3, VarCol].SetValue(sim);
                }

                // Y
                worksheet.Cells[table_R, VarCol + 1].Value = "2. " + p.Y?.Name;
                // A null Y variable leaves empty location and type; its name cell then reads just
                // "2. ".
                worksheet.Cells[table_R + 1, VarCol + 1].Value = p.Y?.Ref ?? "" ; // возможно, ref бывает = NULL
                worksheet.Cells[table_R + 2, VarCol + 1].Value = p.Y?.Type ?? "";

                if(anyMultipleSims)
                {
                    int sim = p.m_idSimul+1;
                    worksheet.Cells[table_R + 3, VarCol + 1].SetValue(sim);
                }
                VarCol += 2; // next pair of columns
            }

            // --- Print values ---

            // determine maximal number of data values in a series
            int NDataRows = 0;
            // The row count is the longest X or Y series over all pairs, so every column is padded
            // to the same height.
            for (int pair = 0; pair < pairsCount; pair++)
            {
                int xcount = data.m_scatters[pair].X?.YValues?.Count ?? 0;
                int ycount = data.m_scatters[pair].Y?.YValues?.Count ?? 0;
                NDataRows = Math.Max(NDataRows, Math.Max(xcount, ycount));
            }

            // First value row, directly below the last header row.
            int nDataStart_Row = table_R + dataStartRow;
            // 1) first column = row numbers
            object[,] xGrid = new object[NDataRows, 1];
            // The first column numbers the rows from 1, giving the point index for every pair.
            for (int i = 0; i < NDataRows; i++) xGrid[i, 0] = i + 1;

            // The whole column is imported in one call, and only if that throws is it written cell
            // by cell.
            try
            {
                worksheet.Import(xGrid, nDataStart_Row, table_C);
            }
            catch
            {
                // Calc/фоллбек: построчно
                for (int i = 0; i < NDataRows; i++)
                    worksheet.Cells[nDataStart_Row + i, table_C].SetValue(i + 1);
            }

            // 2) X and Y values for each pair in separate columns
            int VarColValues = table_C + 1;
            for (int pair = 0; pair < pairsCount; pair++)
            {
                var pr = data.m_scatters[pair];
                // A missing series is treated as empty, so its column is filled with blanks.
                var xs = pr.X?.YValues ?? new List<double>();
                var ys = pr.Y?.YValues ?? new List<double>();

                // X block
                var xCol = new object[NDataRows, 1];
                var yCol = new object[NDataRows, 1];

                for (int i = 0; i < NDataRows; i++)
                {
                    // Positions past the end of a series are blank strings rather than zeros, so
                    // shorter series do not show fake points.
                    if (i < xs.Count) xCol[i, 0] = xs[i]; else xCol[i, 0] = "";
                    if (i < ys.Count) yCol[i, 0] = ys[i]; else yCol[i, 0] = "";
                }
                // The X and Y columns are imported separately, each with its own cell-by-cell
                // fallback.
                try { worksheet.Import(xCol, nDataStart_Row, VarColValues); }
                catch
                {
                    for (int i = 0; i < NDataRows; i++) worksheet.Cells[nDataStart_Row + i, VarColValues].SetValue(xCol[i, 0]);
                }

                try { worksheet.Import(yCol, nDataStart_Row, VarColValues + 1); }
                catch
                {
                    for (int i = 0; i < NDataRows; i++) worksheet.Cells[nDataStart_Row + i, VarColValues + 1].SetValue(yCol[i, 0]);
                }


                VarColValues += 2;
            }

            // Make the column headings bold
            for (int row = table_R; row <= table_R + dataStartRow - 1; row++)
            {
                // Captions cover the row-number column and two columns per pair across every
                // header row.
                for (int col = table_C; col <= table_C +  pairsCount*2; col++)
                {
                    Cell cell = worksheet.Cells[row, col];
                    Formatting formatting = cell.BeginUpdateFormatting();
                    formatting.Font.Bold = true;
                    formatting.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(formatting);
                }
            }

            // autofit columns
            for (int col = table_C; col <= table_C + pairsCount * 2; ++col)
            {
                worksheet.Columns[col].AutoFit();
            }

            // set the borders for the whole block
            try
            {
                // The outline spans the header rows plus the longest series; border errors are
                // ignored.
                int nRows = NDataRows;                //сколько строк в выводимой таблице
                int nCols = 1 + pairsCount * 2;
                CellRange range = worksheet.Range.FromLTRB(table_C, table_R,                                 //values block
                                                            table_C + nCols - 1, table_R + dataStartRow + nRows - 1);
                range.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);

                CellRange range2 = worksheet.Range.FromLTRB(table_C, table_R + dataStartRow - 1,          //variable headering block
                                                                     table_C + nCols - 1, table_R + dataStartRow - 1);
                range2.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            }
            catch{}
            return true;
        }
        /// <summary>
        /// Writes a trend page: a table with one row per variable holding its name, location and
        /// type, followed by one column per percentile. It can share a sheet per simulation or per
        /// ReportAll group. Returns false only on parse failure.
        /// </summary>
        public bool InsertChart_Trend(ref string strChartData)
        {
            ReportChartData_Trend data = new ReportChartData_Trend();
            if (!data.ParseIncomingData(strChartData)) return false;

            // Without percentile definitions, five percentile columns are assumed, captioned P1 to
            // P5.
            int nPercentiles = (data.Percentiles != null && data.Percentiles.Count > 0) ? data.Percentiles.Count : 5;
            // Three descriptive columns plus the percentiles; with 5 percentiles the table is 8
            // columns wide.
            int nCols = 3 + nPercentiles; // variable name + location + distribution + percentiles

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Chart table intro lines
            int table_R = 4;
            int table_C = 1;
            // A block is the table width plus two gap columns; with 8 columns each simulation
            // block takes 10.
            int delta_colsC = 2 + nCols;
            
            // Outside ReportAll, each simulation gets its own block, and the title is printed only
            // when there is more than one simulation. With a block width of 10, simulation 2
            // starts at column 21.
            if (m_report_options.m_bReportAll == 0)
            {
                if (m_report_options.m_nTotalSimulations > 1)
                {
                    Print_SimulationTitle(m_nMultipleSims_idSimul, delta_colsC);
                }
                table_C = 1 + m_nMultipleSims_idSimul * delta_colsC;
            }
            
            // In ReportAll mode the first chart of a group starts at column 1. The next start then
            // grows by 2 plus the block width, or by 2 plus the variable count when that is larger
            // and underlying data is requested: after a reset and a 10-column block the second
            // chart starts at column 12.
            if (m_report_options.m_bReportAll != 0)
            {
                table_C = m_nReportAll_ChartIndex > 0 ? m_nReportAll_ChartStartCol_Next : 1; //if firts chart in pool
                //shift col grid for next chart in group
                int chart_col_cnt = delta_colsC;
                if (m_report_options.m_bUnderlyingChartData != 0)
                {
                    chart_col_cnt = Math.Max(data.Variables.Count, chart_col_cnt);
                }
                m_nReportAll_ChartStartCol_Next += 2 + chart_col_cnt;
            }
            // Add the image of the chart if it exists
            if (!string.IsNullOrEmpty(data.ImagePath) && File.Exists(data.ImagePath))
            {
                try
                {
                    // An existing image pushes the table 20 rows down, as in the other charts.
                    Picture chart_image = worksheet.Pictures.AddPicture(data.ImagePath, worksheet.Cells[table_R, table_C]); // вставляет картинку (требует версию DevExpress 17.2.12 или выше, т.к. раньше не сохранялась в файле!)
                    int nImageSize = 18;//30;
                    table_R += nImageSize + 2;
                }
                catch (Exception)
                {
                }
            }

            // Placement and the start-column update above happen even when no table follows, so
            // later ReportAll charts still move over.
            if (m_report_options.m_bUnderlyingChartData == 0) // not "false", but 0
            {
                // Don't need to include data
                return true;
            }

            // Column headings above X column
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name"); 
            worksheet.Cells[table_R, table_C+1].Value = LangUI.StoLC("Location");
            worksheet.Cells[table_R, table_C+2].Value = LangUI.StoLC("Variable Type");
            // New trend export: columns correspond directly to percentile set (no X or other stats)
            int table_R_HeadRow = table_R;
            int table_R_NameCol = table_C;
            int table_R_RefCol = table_C + 1;
            int table_R_TypeCol = table_C + 2;
            // Percentile columns start right after the three descriptive columns.
            int table_R_PercentilesStartCol = table_C + 3;
            // Header: print percentile columns (NaN is shown as 'Mean')
            for (int pc = 0; pc < nPercentiles; pc++)
            {
                int col = table_R_PercentilesStartCol + pc;
                Cell cell = worksheet.Cells[table_R_HeadRow, col];

                // A NaN in the percentile list stands for the mean and is captioned "Mean" instead
                // of a number.
                if (data.Percentiles != null && pc < data.Percentiles.Count && double.IsNaN(data.Percentiles[pc]))
                {
                    cell.Value = LangUI.StoLC("Mean");
                }
                else if (data.Percentiles != null && pc < data.Percentiles.Count)
                {
                    // Real percentiles are written as numbers, with a text fallback if the typed
                    // write fails.
                    double percentile = data.Percentiles[pc];
                   
                    try
                    {
                        cell.SetValue( percentile);
                    }
                    catch
                    {
                        cell.Value = percentile.ToString(System.Globalization.CultureInfo.InvariantCulture); // fallback текстом
                    }
                }
                else
                {
                    // Positions without a definition get a placeholder caption like P4.
                    cell.Value = $"P{pc + 1}";
                }

                // формат процентов; на некорректных типах не падать
                if (data.Percentiles != null && pc < data.Percentiles.Count && !double.IsNaN(data.Percentiles[pc]))
                {
                    // Only numeric percentile captions get the percent format, so 0.05 shows as
                    // 5.00%.
                    try
                    {
                        cell.NumberFormat = "0.00%";
                    }
                    catch { /* оставить как есть */ }
                }
            }

            // --- TABLE CONTENT ---
            if (data.Variables != null)
            {
                for (int nVar = 0; nVar < data.Variables.Count; nVar++)
                {
                    var trendVar = data.Variables[nVar];
                    // Variable rows start directly below the caption row.
                    int the_row = table_R_HeadRow + 1 + nVar;

                    Cell cellVarHrefName = worksheet.Cells[the_row, table_R_NameCol];
                    string varHrefName = $"{nVar + 1}. {trendVar.Name ?? string.Empty}";                    
                    cellVarHrefName.Value = varHrefName;

                    worksheet.Cells[the_row, table_R_RefCol].Value = (trendVar.Ref ?? string.Empty);

                    worksheet.Cells[the_row, table_R_TypeCol].Value = LangUI.StoLC(trendVar.Type ?? string.Empty);

                    // Пишем численные значения percentile для данной строки (по одному на колонку)
                    for (int pc = 0; pc < nPercentiles; pc++)
                    {
                        Cell cell = worksheet.Cells[the_row, table_R_PercentilesStartCol + pc];
                        // Each variable's Y list is read by position, one value per percentile
                        // column; missing positions stay empty.
                        if (trendVar.YValues != null && pc < trendVar.YValues.Count)
                        {
                            double val = trendVar.YValues[pc];
                            try
                            {
                                cell.SetValue( val);
                            }
                            catch
                            {
                                cell.Value = val.ToString(System.Globalization.CultureInfo.InvariantCulture); 
                            }
                        }
                        else
                        {
                            cell.Value = string.Empty;
                        }
                    }
                }
            }

            // Make the column headings bold
            for (int c = table_C; c < table_C + nCols; c++)
            {
                // Only the caption row is bold and filled; the variable rows keep the default look
                // apart from the font change below.
                Cell cell = worksheet.Cells[table_R_HeadRow, c];
                Formatting formatting = cell.BeginUpdateFormatting();
                formatting.Font.Bold = true;
                formatting.Fill.BackgroundColor = m_BkCaption;
                cell.EndUpdateFormatting(formatting);
            }

            // Font size ~8 for readability
            try
            {
                // Captions and variable rows all get 8-point Arial; failures are ignored.
                CellRange contentRange = worksheet.Range.FromLTRB(table_C, table_R,
                                                                  table_C + nCols - 1, table_R + (data.Variables?.Count ?? 0));
                Formatting contentFormatting = contentRange.BeginUpdateFormatting();
                contentFormatting.Font.Name = "Arial";
                contentFormatting.Font.Size = 8.0d;
                contentRange.EndUpdateFormatting(contentFormatting);
            }
            catch 
            {
                // ignore formatting failures
            }

            // autofit columns
            for (int xcol = table_C; xcol < table_C + nCols; xcol++)
            {
                try { worksheet.Columns[xcol].AutoFit(); }
                catch 
                {
                }
            }

            try
            {
                // The outline covers the caption row plus one row per variable.
                int nRows = data.Variables != null ? data.Variables.Count : 0;
                CellRange tableRange = worksheet.Range.FromLTRB(table_C, table_R,
                                                                table_C + nCols - 1, table_R + nRows);
                tableRange.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            }
            catch 
            {
            }
            return true;
        }

        /// <summary>
        /// Reads a whole file as UTF-8 text. Any failure returns false and leaves content empty, so
        /// callers can test the result without catching.
        /// </summary>
        public static bool ReadUTF8File(string filepath, out string content)
        {
            content = "";
            try
            {
                using (var reader = new StreamReader(filepath, Encoding.UTF8))
                {
                    content = reader.ReadToEnd();
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Writes a statistics page. Column B lists the statistic names and percentile labels under
        /// four header rows, and each variable fills one column to the right with header,
        /// statistics and percentile values. Only the labels are written when there are no
        /// variables. Returns false only on parse failure.
        /// </summary>
        public bool InsertChart_Statistics(ref string strChartData)
        {
            ReportChartData_Statistics data = new ReportChartData_Statistics();
            if (!data.ParseIncomingData(strChartData)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Chart table intro lines (like heatmap)
            int table_R = 4;
            int table_C = 1;

            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name");
            worksheet.Cells[table_R+ 1, table_C].Value = LangUI.StoLC("Location");
            worksheet.Cells[table_R + 2, table_C].Value = LangUI.StoLC("Variable Type");
            worksheet.Cells[table_R + 3, table_C].Value = LangUI.StoLC("Simulation");

            // Statistics rows metadata
            var statNames = new List<string> { "Mean", "Minimum", "Maximum", "# of Errors", "# of Filtered", "Spread", "St. dev.", "Variance", "Risk ratio", "CofV", "Shape", "Skewness", "Kurtosis", "Percentiles" };
            // A positive percentile count wins; otherwise the number of percentile definitions is
            // used, and a negative result is clamped to zero.
            int nPercentiles = data.PercentilesCount > 0 ? data.PercentilesCount : data.PercentilesDefinition.Count;
            if (nPercentiles < 0) nPercentiles = 0;

            int statsCount = statNames.Count;
            // The four header rows are name, location, type and simulation, so the statistics
            // labels start at row 8.
            int fixedHeaderRows = 4; // Variable Name, Location, Variable Type, Simulation
            int statRowsStart = table_R + fixedHeaderRows;

            // Fill every statistic row once (label in the first column)
            for (int stat = 0; stat < statsCount; stat++)
            {
                worksheet.Cells[statRowsStart + stat, table_C].Value = LangUI.StoLC(statNames[stat]);
            }

            // Percentile rows follow the 14 statistic rows, from row 22. Labels show the
            // definitions as whole percents, 0.05 as "5%" and 0.5 as "50%". If fewer definitions
            // than rows exist, the labels fall back to P1, P2 and so on.
            int pStart = statRowsStart + statsCount;
            if (nPercentiles > 0 && data.PercentilesDefinition != null && data.PercentilesDefinition.Count >= nPercentiles)
            {
                for (int p = 0; p < nPercentiles; p++)
                {
                    double pctVal = data.PercentilesDefinition[p];
                    string label = string.Format(System.Globalization.CultureInfo.InvariantCulture, "{0}%", (int)System.Math.Round(pctVal * 100));
                    worksheet.Cells[pStart + p, table_C].Value = label;
                }
            }
            else
            {
                for (int p = 0; p < nPercentiles; p++)
                {
                    worksheet.Cells[pStart + p, table_C].Value = $"P{p + 1}";
                }
            }

            // Without variables the label column alone is left on the sheet and the method still
            // reports success.
            if (data.Variables == null || data.Variables.Count == 0) return true;

            int nColsTotal = data.Variables.Count;
            int baseDataStartCol = table_C + 1; // first variable column (skip label column)

            for (int var = 0; var < nColsTotal; var++)
            {
                var stat = data.Variables[var];
                int outCol = baseDataStartCol + var;

                // Headers
                Cell headCell = worksheet.Cells[table_R, outCol];
                headCell.Value = $"{var + 1}. {stat.Name ?? ""}";
                worksheet.Cells[table_R + 1, outCol].Value = stat.Ref ?? "";
                worksheet.Cells[table_R + 2, outCol].Value = LangUI.StoLC( stat.Type ?? "" );
                // The simulation id is written as one-based text, not as a number.
                worksheet.Cells[table_R + 3, outCol].Value = (stat.IdSimul+ 1).ToString();

                // ===== Blocks =====
                int blockStartRow = table_R + fixedHeaderRows;

                // Mean / Min / Max (текст)
                worksheet.Cells[blockStartRow, outCol].Value = stat.MeanText ?? "";
                // Each value lands on the row of its label: offsets 0 to 2 mean, minimum and
                // maximum, 3 and 4 the error and filtered counts, 5 to 12 the rest. Spread and
                // Shape are always blank, and offset 13, the "Percentiles" label, gets no value.
                // Texts are written exactly as received.
                worksheet.Cells[blockStartRow + 1, outCol].Value = stat.MinText ?? "";
                worksheet.Cells[blockStartRow + 2, outCol].Value = stat.MaxText ?? "";

                // Errors / Filtered (числа)
                worksheet.Cells[blockStartRow + 3, outCol].SetValue(stat.Errors);
                worksheet.Cells[blockStartRow + 4, outCol].SetValue(stat.Filtered);

                // Некоторые статистики оставляем пустыми
                worksheet.Cells[blockStartRow + 5, outCol].Value = ""; // Spread
                worksheet.Cells[blockStartRow + 6, outCol].Value = stat.StDevText ?? "";
                worksheet.Cells[blockStartRow + 7, outCol].Value = stat.VarianceText ?? "";
                worksheet.Cells[blockStartRow + 8, outCol].Value = stat.RiskRatioText ?? "";
                worksheet.Cells[blockStartRow + 9, outCol].Value = stat.CofVText ?? "";
                worksheet.Cells[blockStartRow + 10, outCol].Value = ""; // Shape
                worksheet.Cells[blockStartRow + 11, outCol].Value = stat.SkewnessText ?? "";
                worksheet.Cells[blockStartRow + 12, outCol].Value = stat.KurtosisText ?? "";

                // Percentiles: try to write as numbers
                for (int p = 0; p < nPercentiles; p++)
                {
                    // Percentile values start below the 14 statistic rows. Text that parses as an
                    // invariant-culture number is stored as a number; anything else, including
                    // "N/A" for missing values, stays text.
                    int row = (blockStartRow + statsCount) + p;
                    string pctText = p < stat.PercentilesText.Count ? stat.PercentilesText[p] : "N/A";
                    double pctNum;
                    if (double.TryParse(pctText, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out pctNum))
                    {
                        worksheet.Cells[row, outCol].SetValue(pctNum);
                    }
                    else
                    {
                        worksheet.Cells[row, outCol].Value = pctText;
                    }
                }
            }

            // Borders / header formatting / autofit (like heatmap)
            try
            {
                // With 3 variables the last column is 4. With 3 percentiles the last row is 4 + 3
                // + 4 + 14 - 1 = 24, the final percentile row.
                int lastStatCol = baseDataStartCol + (nColsTotal - 1);
                int lastRow = table_R + nPercentiles + fixedHeaderRows + statsCount - 1;

                // Formatting headers (first four rows)
                for (int r = 0; r < 4; r++)
                {
                    // The four header rows are bold and filled across the label and variable
                    // columns.
                    for (int c = table_C; c <= lastStatCol; c++)
                    {
                        Cell cell = worksheet.Cells[table_R + r, c];
                        Formatting form = cell.BeginUpdateFormatting();
                        form.Font.Bold = true;
                        form.Fill.BackgroundColor = m_BkCaption;
                        cell.EndUpdateFormatting(form);
                    }
                }

                // Formatting row-headers (first column)
                for (int r = table_R; r <= lastRow; r++)
                {
                    // The label column is styled over the full table height.
                    Cell cell = worksheet.Cells[r, table_C];
                    Formatting form = cell.BeginUpdateFormatting();
                    form.Font.Bold = true;
                    form.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(form);
                }

                // Font size ~8 for readability
                CellRange contentRange = worksheet.Range.FromLTRB(table_C, table_R,
                                                                  lastStatCol, lastRow);
                Formatting contentFmt = contentRange.BeginUpdateFormatting();
                contentFmt.Font.Name = "Arial";
                contentFmt.Font.Size = 8.0d;  // маленький шрифт
                contentRange.EndUpdateFormatting(contentFmt);

                // AutoFit columns
                for (int c = table_C; c <= lastStatCol; c++) worksheet.Columns[c].AutoFit();

                // Aggregate borders
                CellRange tableRange = worksheet.Range.FromLTRB(table_C, table_R,
                                                                 lastStatCol, lastRow);
                tableRange.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            }
            catch 
            {
            }

            return true;
        }
        /// <summary>
        /// Writes raw sampled data: a header row per variable, a row-number column, then all values
        /// imported as a grid. NaN and missing values become blank cells. Returns true when there
        /// is nothing to write and false only on parse failure.
        /// </summary>
        public bool InsertChart_DataList(ref string strChartData)
        {
            ReportChartData_DataList data = new ReportChartData_DataList();
            if (!data.ParseIncomingData(strChartData)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Intro layout (same as heatmap)
            int table_R = 4;  // starting row for header block
            int table_C = 1;  // starting column for header block

            // Column headings above X/values columns
            worksheet.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name");
            worksheet.Cells[table_R + 1, table_C].Value = LangUI.StoLC("Location");
            worksheet.Cells[table_R + 2, table_C].Value = LangUI.StoLC("Variable Type");

            bool anyMultipleSims = false;
            // Variables from more than one simulation add a Simulation header row, so the data
            // starts at table_R + 4 instead of table_R + 3.
            if (data.Variables != null && data.Variables.Count > 0)
            {
                var distinctSims = data.Variables.Select(v => v.IdSimul).Distinct();
                anyMultipleSims = distinctSims.Count() > 1;
            }
            int dataStartRow = anyMultipleSims ? 3 + 1 : 3;

            if (anyMultipleSims)
            {
                worksheet.Cells[table_R + 3, table_C].Value = LangUI.StoLC("Simulation");
            }

            // Print variable descriptors into columns following the X column
            if (data.Variables == null || data.Variables.Count == 0) return true;

            // Each variable takes one column right of the row-number column.
            int nVars = data.Variables.Count;

            for (int v = 0; v < nVars; v++)
            {
                var dv = data.Variables[v];
                int exportCol = table_C + 1 + v;
                worksheet.Cells[table_R, exportCol].Value = $"{v+1}. {dv.Name ?? string.Empty}";
                worksheet.Cells[table_R + 1, exportCol].Value = dv.Ref ?? string.Empty;
                worksheet.Cells[table_R + 2, exportCol].Value = LangUI.StoLC(dv.Type ?? string.Empty);

                if (anyMultipleSims)
                {
                    worksheet.Cells[table_R + 3, exportCol].SetValue(dv.IdSimul+1);
                }
            }

            // Determine number of data rows
            int nDataRows = 0;
            // The row count is the longest data list; shorter lists are padded with blanks.
            for (int v = 0; v < nVars; v++)
            {
                var col = data.Variables[v].Data;
                if (col != null && col.Count > nDataRows) nDataRows = col.Count;
            }

            int nDataStart_Row = table_R + dataStartRow;
            // Headers without any data rows are left as they are, and the method reports success.
            if (nDataRows == 0) return true;


            //printing X-row numeration
            try
            {
                // Row numbers from 1 form the first column, imported in one call with a per-cell
                // fallback.
                object[,] xGrid = new object[nDataRows, 1];
                for (int r = 0; r < nDataRows; r++) xGrid[r, 0] = r + 1;
                worksheet.Import(xGrid, nDataStart_Row, table_C);
            }
            catch
            {
                for (int r = 0; r < nDataRows; r++)
                    worksheet.Cells[nDataStart_Row + r, table_C].SetValue(r + 1);
            }

            //printing data columns as grid

            object[,] dataGrid = new object[nDataRows, nVars];
            // All values are gathered into one grid first so they can be imported in a single
            // call.
            for (int vj = 0; vj < nVars; vj++)
            {
                var col = data.Variables[vj].Data ?? new System.Collections.Generic.List<double>();
                for (int i = 0; i < nDataRows; i++)
                {
                    if (i < col.Count)
                    {
                        var val = col[i];
                        // NaN is written as a blank string so it never appears as an error or text
                        // value on the sheet.
                        if (double.IsNaN(val))
                        {
                            dataGrid[i, vj] = "";
                        }
                        else
                        {
                            dataGrid[i, vj] = val;
                        }
                    }
                    else
                    {
                        dataGrid[i, vj] = "";
                    }
                }
            }

            // The whole grid is imported at once. If that fails, each column is tried separately,
            // and a column that still fails is written cell by cell, numbers typed and everything
            // else as text.
            try
            {
                // multi-column paste starting at first data column
                worksheet.Import(dataGrid, nDataStart_Row, table_C + 1);
            }
            catch
            {
                // fallback per-column paste
                for (int vj = 0; vj < nVars; vj++)
                {
                    // extract column as object[,] with shape [nDataRows,1]
                    var colGrid = new object[nDataRows, 1];
                    for (int i = 0; i < nDataRows; i++) colGrid[i, 0] = dataGrid[i, vj];
                    try
                    {
                        worksheet.Import(colGrid, nDataStart_Row, table_C + 1 + vj);
                    }
                    catch
                    {
                        // as a last resort write raw per-cell using SetValue (typed) with simple cast
                        for (int i = 0; i < nDataRows; i++)
                        {
                            var cell = worksheet.Cells[nDataStart_Row + i, table_C + 1 + vj];
                            var raw = dataGrid[i, vj];
                            if (raw is double d) cell.SetValue(d);
                            else cell.Value = raw?.ToString() ?? "";
                        }
                    }
                }
            }

            // Formatting header cells and columns (same visual language as heatmap)
            try
            {
                // Formatting spans the row-number column plus one column per variable, down to the
                // last data row.
                int lastDataCol = table_C + nVars; // columns: 0 row labels + nVars data columns
                int lastRow = nDataStart_Row + nDataRows - 1;

                // header formatting
                for (int r = table_R; r < table_R + dataStartRow; r++)
                {
                    for (int c = table_C; c <= lastDataCol; c++)
                    {
                        Cell cell = worksheet.Cells[r, c];
                        Formatting fmt = cell.BeginUpdateFormatting();
                        fmt.Font.Bold = true;
                        fmt.Fill.BackgroundColor = m_BkCaption;
                        cell.EndUpdateFormatting(fmt);
                    }
                }

                // row-label formatting for the first column
                for (int r = table_R; r <= lastRow; r++)
                {
                    Cell cell = worksheet.Cells[r, table_C];
                    Formatting fmt = cell.BeginUpdateFormatting();
                    fmt.Font.Bold = true;
                    fmt.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(fmt);
                }

                // content font size smaller for dense raw data (readability)
                CellRange contentRange = worksheet.Range.FromLTRB(table_C, table_R, lastDataCol, lastRow);
                Formatting contentFmt = contentRange.BeginUpdateFormatting();
                contentFmt.Font.Name = "Arial";
                contentFmt.Font.Size = 8.0; // small font for raw data
                contentRange.EndUpdateFormatting(contentFmt);

                // autofit columns
                for (int c = table_C; c <= lastDataCol; c++) worksheet.Columns[c].AutoFit();

                // border the data area
                CellRange tableRange = worksheet.Range.FromLTRB(table_C, table_R, lastDataCol, lastRow);
                tableRange.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
            }
            catch
            {
                // ignore formatting errors
            }

            return true;
        }
        #endregion //----

        #region EMBEDDED REPORTS
        /// <summary>
        /// Copies a reported table of cell values into the current sheet. A prolog of range name,
        /// location and simulation number comes first, then the table with each cell's colours,
        /// font size, alignment and borders. Returns true when the table has no size and false only
        /// on parse failure.
        /// </summary>
        public bool InsertChart_EmbeddedReports(ref string strChartDataFile)
        {
            ReportChartData_EmbeddedReports data = new ReportChartData_EmbeddedReports();
            if (!data.ParseIncomingData(strChartDataFile)) return false;

            Worksheet worksheet = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // Starting cell for the header and the copied range
            int table_R = 4;
            int table_C = 1;
            int nCols = data.m_nColsCount;
            // With several simulations each block is the table width plus 2 columns wide; with 6
            // table columns simulation 1 starts at column 9.
            if (m_report_options.m_nTotalSimulations > 1)
            {
                int delta_cols = (2 + System.Math.Max(1, nCols));
                Print_SimulationTitle(m_nMultipleSims_idSimul, delta_cols);
                table_C = 1 + m_nMultipleSims_idSimul * delta_cols;
            }

            // --- Prolog ---
            // Print the prolog with corresponding parameters
            worksheet.Cells[table_R, table_C+2].Value = "Statistics Range Name:";
            // The prolog labels are placed two columns right of the block start, with the values
            // in blue beside them.
            string strNamePrinted = string.IsNullOrEmpty(data.m_csName) ? "<No name>" : data.m_csName;
            worksheet.Cells[table_R, table_C+3].Value = strNamePrinted;
            worksheet.Cells[table_R, table_C+3].Font.Color = System.Drawing.Color.FromArgb(0, 0, 255);

            worksheet.Cells[table_R + 1, table_C+2].Value = "Location:";
            string strRefPrinted = data.m_csRef ?? string.Empty;
            worksheet.Cells[table_R + 1, table_C+3].Value = strRefPrinted;
            worksheet.Cells[table_R + 1, table_C+3].Font.Color = System.Drawing.Color.FromArgb(0, 0, 255);

            worksheet.Cells[table_R + 2, table_C+2].Value = "Simulation #:";
            // The simulation id is shown one-based.
            worksheet.Cells[table_R + 2, table_C+3].Value =(data.m_idSimul + 1).ToString();
            worksheet.Cells[table_R + 2, table_C+3].Font.Color = System.Drawing.Color.FromArgb(0, 0, 255);
            
            // Bolds both the labels and the values of the prolog; failures are ignored.
            try
            {
                CellRange prologRange = worksheet.Range.FromLTRB(table_C, table_R, table_C + 3, table_R + 2);
                for (int trow = 0; trow <= 2; ++trow)
                {
                    for (int tcol = table_C+2; tcol <= table_C + 3; ++tcol)
                    {
                        Cell celle = worksheet.Cells[table_R + trow, tcol];
                        Formatting fcelle = celle.BeginUpdateFormatting();
                        fcelle.Font.Bold = true;
                        celle.EndUpdateFormatting(fcelle);
                    }
                }
            }
            catch{}

            // --- SHIFT TABLE BELOW PROLOG ---
            int table_R_content = table_R+4;
            // The table starts four rows below the prolog start, leaving one blank row after the
            // prolog.
            int table_C_content = table_C;

            // --- Rows/Columns 
            int nRows = System.Math.Max(0, data.m_nRowsCount);
            int nContentCols = System.Math.Max(0, data.m_nColsCount);
            // When the row or column count is missing, the size is taken from the spread of the
            // cell offsets: offsets 2 to 7 give 6 rows.
            if (nRows == 0 || nContentCols == 0)
            {
                // fallback compute from bounds
                int minR = int.MaxValue, maxR = int.MinValue, minC = int.MaxValue, maxC = int.MinValue;
                foreach (var rv in data.Values)
                {
                    if (rv == null) continue;
                    minR = System.Math.Min(minR, rv.m_offsetRow);
                    maxR = System.Math.Max(maxR, rv.m_offsetRow);
                    minC = System.Math.Min(minC, rv.m_offsetCol);
                    maxC = System.Math.Max(maxC, rv.m_offsetCol);
                }
                // Bounds stay at their sentinels when there are no values, and the count then
                // keeps its original zero.
                if (minR != int.MaxValue && maxR != int.MinValue) nRows = maxR - minR + 1;
                if (minC != int.MaxValue && maxC != int.MinValue) nContentCols = maxC - minC + 1;
                // Nothing to draw: the prolog stays and the method reports success.
                if (nRows <= 0 || nContentCols <= 0) return true;
            }

            // 2) Содержимое как есть (без транспонирования)
            var dict = new Dictionary<(int, int), ReportChartData_EmbeddedReports.RangeValue>();
            foreach (var rv in data.Values)
            {
                if (rv == null) continue;
                // Keyed by row and column offset; a later value with the same offsets replaces an
                // earlier one.
                dict[(rv.m_offsetRow, rv.m_offsetCol)] = rv;
            }

            // --- Prepare grid for import ---
            object[,] grid = new object[nRows, nContentCols];
            // The grid is filled by raw offsets from 0, so only values whose offsets lie inside 0
            // to nRows−1 and 0 to nContentCols−1 appear; cells without a value become empty text.
            for (int r1 = 0; r1 < nRows; r1++)
            {
                for (int c1 = 0; c1 < nContentCols; c1++)
                {
                    // 0-based
                    int srcRow = r1;
                    int srcCol = c1;

                    // Импорт значения из dict (если есть) — без транспонирования
                    if (dict.TryGetValue((srcRow, srcCol), out var rv))
                    {
                        string s = rv.m_Value ?? string.Empty;
                        double d;
                        // Text that parses as an invariant-culture number is stored as a number,
                        // so "1.5" becomes numeric while "N/A" stays text.
                        if (double.TryParse(s, System.Globalization.NumberStyles.Any, System.Globalization.CultureInfo.InvariantCulture, out d))
                            grid[r1, c1] = d;
                        else
                            grid[r1, c1] = s;
                    }
                    else
                    {
                        grid[r1, c1] = string.Empty;
                    }
                }
            }

            // --- Import in one go ---
            try
            {
                // One import for the whole grid; on failure every cell is written separately.
                worksheet.Import(grid, table_R_content, table_C_content);
            }
            catch
            {
                // fallback: per-cell writing (жёстко, но безопасно)
                for (int r1 = 0; r1 < nRows; r1++)
                    for (int c1 = 0; c1 < nContentCols; c1++)
                        worksheet.Cells[table_R_content + r1, table_C_content + c1].SetValue(grid[r1,c1]);
            }

            // --- Formatting, types and extended style ---
            for (int r1 = 0; r1 < nRows; r1++)
            {
                for (int c1 = 0; c1 < nContentCols; c1++)
                {
                    int srcRow = r1;
                    int srcCol = c1;
                    // Get Value from dict if exists
                    if (!dict.TryGetValue((srcRow, srcCol), out var rv)) continue;
                    // Cells without a source value keep the default style.
                    Cell cell = worksheet.Cells[table_R_content + r1, table_C_content + c1];
                    try
                    {
                        // Text color
                        if (rv.m_clrText != 0)
                        {
                            // Colours are packed as 0xRRGGBB, so 0xFF8000 gives red 255, green
                            // 128, blue 0. A zero value means no colour, and the default is kept.
                            int maskedText = (int)rv.m_clrText;
                            int ctext_r = (maskedText >> 16) & 0xFF;
                            int ctext_g = (maskedText >> 8) & 0xFF;
                            int ctext_b = maskedText & 0xFF;
                            cell.Font.Color = System.Drawing.Color.FromArgb(ctext_r, ctext_g, ctext_b);
                        }
                        // Background color
                        if (rv.m_clrBk != 0)
                        {
                            int maskedBk = (int)rv.m_clrBk;
                            int cBkR = (maskedBk >> 16) & 0xFF;
                            int cBkG = (maskedBk >> 8) & 0xFF;
                            int cBkB = maskedBk & 0xFF;
                            cell.Fill.BackgroundColor = System.Drawing.Color.FromArgb(cBkR, cBkG, cBkB);
                        }
                        // FontSize
                        if (rv.m_FontSize > 0)
                        {
                            Formatting fmt = cell.BeginUpdateFormatting();
                            // Only positive sizes are applied.
                            fmt.Font.Size = (double)System.Math.Abs(rv.m_FontSize);// at Statistics pages negative font size means italic (getting abs())
                            cell.EndUpdateFormatting(fmt);
                        }
                        // Alignment
                        {
                            // Alignment is always set: 1 centres, 2 aligns right or bottom, and
                            // any other value aligns left or top.
                            Formatting fmt = cell.BeginUpdateFormatting();
                            if (rv.m_HorizontalAlignment == 1) fmt.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Center;
                            else if (rv.m_HorizontalAlignment == 2) fmt.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Right;
                            else fmt.Alignment.Horizontal = SpreadsheetHorizontalAlignment.Left;

                            if (rv.m_VerticalAlignment == 1) fmt.Alignment.Vertical = SpreadsheetVerticalAlignment.Center;
                            else if (rv.m_VerticalAlignment == 2) fmt.Alignment.Vertical = SpreadsheetVerticalAlignment.Bottom;
                            else fmt.Alignment.Vertical = SpreadsheetVerticalAlignment.Top;
                            cell.EndUpdateFormatting(fmt);
                        }

                        // Borders
                        ApplyCellBorders(cell, rv.m_Borders);
                    }
                    catch { }
                }
            }
            try
            {
                CellRange tableRange = worksheet.Range.FromLTRB(table_C_content, table_R_content,
                                                                  table_C_content + nContentCols-1, table_R_content + nRows-1);
                // The outline is set twice; when the second call succeeds the table ends with a
                // black hairline border.
                tableRange.Borders.SetOutsideBorders(System.Drawing.Color.FromArgb(70, 90, 255), BorderLineStyle.Medium);
                try
                {
                    tableRange.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Hair);
                }
                catch { }
            }
            catch { }
            // --- Optional autofit (if possible) ---
            try
            {
                // Autofit covers the copied table columns only, not the prolog columns.
                for (int col = table_C_content; col <= table_C_content + nContentCols-1; col++)
                    worksheet.Columns[col].AutoFit();
            }
            catch { }

            return true;
        }

        /// <summary>
        /// Applies reported per-side borders to one cell. Each entry's failure is ignored so the
        /// other sides are still drawn.
        /// </summary>
        void ApplyCellBorders(Cell cell, List<ReportChartData_EmbeddedReports.BorderInfo> borders)
        {
            // Nothing to do for a null cell or an empty list.
            if (cell == null || borders == null || borders.Count == 0) return;
            foreach (var bi in borders)
            {
                try
                {
                    // LineStyle у Export может быть числом; приведём к DevExpress.BorderLineStyle (безопасно)
                    BorderLineStyle style;
                    // Line style codes 0 to 5 map to none, thin, medium, thick, dashed and dotted;
                    // unknown codes fall back to thin.
                    switch (bi.m_LineStyle)
                    {
                        case 0: style = BorderLineStyle.None; break;
                        case 1: style = BorderLineStyle.Thin; break;
                        case 2: style = BorderLineStyle.Medium; break;
                        case 3: style = BorderLineStyle.Thick; break;
                        case 4: style = BorderLineStyle.Dashed; break;
                        case 5: style = BorderLineStyle.Dotted; break;
                        default: style = BorderLineStyle.Thin; break;
                    }

                    // Border colours use the same 0xRRGGBB packing as the cell colours.
                    System.Drawing.Color col = System.Drawing.Color.FromArgb((int)(bi.m_Color >> 16) & 0xFF, (int)(bi.m_Color >> 8) & 0xFF, (int)bi.m_Color & 0xFF);

                    // m_Index enumeration from report export: 0=left,1=right,2=top,3=bottom
                    switch (bi.m_Index)
                    {
                        // Indexes 0 to 3 select left, right, top and bottom; any other index is
                        // ignored.
                        case 0:
                            cell.Borders.LeftBorder.Color = col;
                            cell.Borders.LeftBorder.LineStyle = style;
                            break;
                        case 1:
                            cell.Borders.RightBorder.Color = col;
                            cell.Borders.RightBorder.LineStyle = style;
                            break;
                        case 2:
                            cell.Borders.TopBorder.Color = col;
                            cell.Borders.TopBorder.LineStyle = style;
                            break;
                        case 3:
                            cell.Borders.BottomBorder.Color = col;
                            cell.Borders.BottomBorder.LineStyle = style;
                            break;
                    }
                }
                catch { }
            }
        }
        #endregion

        #region MAKE SHEET NAMES
        /// <summary>
        /// Turns a page name into a sheet name that follows Excel's rules and is not yet used in
        /// the workbook. A blank input becomes "Sheet". A taken name gets a suffix like "(1)", with
        /// the base shortened so the result stays within 31 characters.
        /// </summary>
        public string MakeSheetName(string PageName)
        {
            if (string.IsNullOrWhiteSpace(PageName)) PageName = "Sheet";

            // 1) Чистим пробелы и запрещённые символы
            string baseName = PageName.Trim();
            // Forbidden characters are replaced before the uniqueness check, so "A/B" is checked
            // as "A_B".
            baseName = CorrectSheetName(baseName);

            if (baseName.Length > 31) baseName = baseName.Substring(0, 31);

            // 2) Собираем существующие имена
            var existing = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            // Existing names are collected case-insensitively, matching Excel, so "summary"
            // clashes with "Summary".
            try
            {
                for (int i = 0; i < m_wb.Worksheets.Count; i++)
                {
                    string name = m_wb.Worksheets[i].Name;
                    if (!string.IsNullOrEmpty(name)) existing.Add(name);
                }
            }
            catch
            {
                // If the workbook cannot be read, the cleaned name is returned unchecked.
                return baseName; // если что-то пошло не так — просто вернём исходное
            }

            if (!existing.Contains(baseName)) return baseName;

            // 3) Подбираем свободный вариант с суффиксом "(n)"
            for (int n = 1; n < 10000; n++)
            {
                // Tries "(1)", "(2)" and so on. For a 31-character base with "(1)" the base is cut
                // to 28 characters, making exactly 31.
                string suffix = $"({n})";
                // Резервируем место под суффикс внутри лимита 31
                int maxBaseLen = Math.Max(0, 31 - suffix.Length);
                string truncBase = baseName.Length > maxBaseLen ? baseName.Substring(0, maxBaseLen) : baseName;

                string candidate = truncBase + suffix;
                // The suffix characters are allowed, so this pass leaves the candidate unchanged
                // unless the base itself needs it.
                candidate = CorrectSheetName(candidate); // на всякий случай пересохраним по правилам
                if (candidate.Length > 31) candidate = candidate.Substring(0, 31);

                if (!existing.Contains(candidate))
                    return candidate;
            }

            // Совсем запасной вариант
            string fallback = Guid.NewGuid().ToString("N"); // 32 hex, режем до 31
            // After 9999 taken variants a new GUID in its 32-digit form, cut to 31 characters,
            // serves as the name.
            fallback = CorrectSheetName(fallback);
            return fallback.Length > 31 ? fallback.Substring(0, 31) : fallback;
        }
        #endregion

        #region CHARTS UTILS

        /// <summary>
        /// Suspends workbook updates and switches to manual calculation, saving the previous mode;
        /// must be paired with EndOptimizedUpdate.
        /// </summary>
        public void BeginOptimizedUpdate()
        {
            // Suspend formulas + notifications
            m_wb.BeginUpdate();
            // The saved mode is restored by EndOptimizedUpdate.
            _oldCalcMode = m_wb.DocumentSettings.Calculation.Mode;
            m_wb.DocumentSettings.Calculation.Mode = CalculationMode.Manual;
        }

        /// <summary>
        /// Restores the saved calculation mode before ending the update, so the workbook
        /// recalculates with its original setting.
        /// </summary>
        public  void EndOptimizedUpdate()
        {
            m_wb.DocumentSettings.Calculation.Mode = _oldCalcMode;
            m_wb.EndUpdate();
        }

        #endregion
        #region CORRMATRIX
        /// <summary>
        /// Writes a correlation matrix on the current sheet. Variable headers run across, labels
        /// run down the first column, and a square of values is coloured by sign and strength.
        /// Returns true with only the logo when there are no variables, and false on parse failure
        /// or any exception while writing.
        /// </summary>
        public bool InsertCorrmatrix(ref string strCorrmatrixFile)
        {
            var data = new ReportChartData_CorrMatrix();
            if (!data.ParseIncomingData(strCorrmatrixFile)) return false;
            var ws = m_wb.Worksheets[m_nCurrentSheetIndex];
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            try
            {
                int nVars = data.Variables?.Count ?? 0;
                if (nVars == 0) return true;

                // Top-left block origin (same style as heatmap: starts at row 4, col 1)
                int table_R = 4;
                int table_C = 1;

                
                // --- HEADER ROWS: Variable Name / Location / Variable Type ---
                // Headers for variables run horizontally across the columns after the X-label column
                ws.Cells[table_R, table_C].Value = LangUI.StoLC("Variable Name");
                ws.Cells[table_R + 1, table_C].Value = LangUI.StoLC("Location");
                ws.Cells[table_R + 2, table_C].Value = LangUI.StoLC("Variable Type");

                // Print variable headers starting at column (table_C + 1)
                for (int v = 0; v < nVars; v++)
                {
                    // Column headers start one column right of the label column, like "1. Price".
                    ws.Cells[table_R, table_C + 1 + v].Value = $"{v+1}. {data.Variables[v].Name ?? string.Empty}";
                    ws.Cells[table_R + 1, table_C + 1 + v].Value = data.Variables[v].Ref ?? string.Empty;
                    ws.Cells[table_R + 2, table_C + 1 + v].Value = LangUI.StoLC(data.Variables[v].Type ?? string.Empty);
                }

                // Row-label column for variables: header start row = table_R+3
                int rowLabelsStartRow = table_R + 3;
                // Row labels repeat the same numbered names from row table_R + 3, so row i and
                // column i name the same variable.
                for (int v = 0; v < nVars; v++)
                {
                    string hrefName = $"{v + 1}. {data.Variables[v].Name ?? string.Empty}";
                    Cell rowHrefName = ws.Cells[rowLabelsStartRow + v, table_C];
                    rowHrefName.Value = hrefName;
                }

                // --- MATRIX WRITE ---
                // Build fast lookup map from points
                double[,] val = new double[nVars, nVars];
                // Start with every pair unknown (NaN) so missing pairs show as blank white cells.
                for(int i=0;i< nVars;++i){
                    for(int j = 0; j < nVars; ++j) val[i,j] = double.NaN;
                }
                // Every variable correlates 1 with itself, even if the data omits the diagonal.
                for(int i=0;i< nVars;++i) val[i, i] = 1.0;  // make diagonal equal to one

                var points = data.Points;
                foreach (ReportChartData_CorrMatrix.Point p in points)
                {
                    int r = p.Row;
                    int c = p.Col;
                    double corr = p.Val;
                    // Points outside the matrix are ignored; each valid point fills both mirror
                    // cells, so data for one triangle gives a full symmetric matrix.
                    if (r >= 0 && r < nVars && c >= 0 && c < nVars)
                    {
                        val[r, c] = corr;
                        val[c, r] = corr;
                    }
                }

                // matrix starting location: data starts at column (table_C + 1)
                int matrixStartRow = rowLabelsStartRow; // first data row (aligned with row-labels)
                int matrixStartCol = table_C + 1; // after row-label column

                // Known values get three decimals, unknown ones stay empty.
                for (int i = 0; i < nVars; i++)
                {
                    for (int j = 0; j < nVars; j++)
                    {
                        Cell cell = ws.Cells[matrixStartRow + i, matrixStartCol + j];
                        double v = val[i, j];
                        if (double.IsNaN(v))
                        {
                            cell.Value = string.Empty;
                        }
                        else
                        {
                            cell.SetValue(v);
                            try { cell.NumberFormat = "0.000"; } catch { }
                        }

                        // color mapping
                        try
                        {
                            // The fill comes from CorrelationColor, which maps NaN to white.
                            System.Drawing.Color fill = MRReport.CorrelationColor(v);
                            cell.Fill.BackgroundColor = fill;     // simpler & robust
                        }
                        catch{}
                    }
                }

                // --- FORMATTING: header styles and borders (mimic heatmap) ---
                int lastMatrixCol = matrixStartCol + nVars-1; // inclusive
                // Last row of the square, matching the last label row.
                int lastRow = matrixStartRow + nVars-1;     // inclusive

                // Header rows 
                for (int r = table_R; r <= table_R + 2; r++)
                    for (int c = table_C; c <= table_C + nVars; c++)
                    {
                        Cell cell = ws.Cells[r, c];
                        Formatting f = cell.BeginUpdateFormatting();
                        f.Font.Bold = true;
                        f.Fill.BackgroundColor = m_BkCaption;
                        cell.EndUpdateFormatting(f);
                    }

                // Label cells of the first column
                for (int r = table_R; r <= lastRow; r++)
                {
                    Cell cell = ws.Cells[r, table_C];
                    Formatting f = cell.BeginUpdateFormatting();
                    f.Font.Bold = true;
                    f.Fill.BackgroundColor = m_BkCaption;
                    cell.EndUpdateFormatting(f);
                }

                // Add summary borders around header block + matrix
                try
                {
                    // The outline covers the header rows, labels and matrix together.
                    CellRange all = ws.Range.FromLTRB(table_C, table_R, lastMatrixCol, lastRow);
                    all.Borders.SetOutsideBorders(System.Drawing.Color.Black, BorderLineStyle.Thin);
                }
                catch { }

                // --- AUTO-FIT COLUMS ---
                try
                {
                    // Autofit covers the label column and every matrix column.
                    for (int c = table_C; c <= table_C + nVars; c++) ws.Columns[c].AutoFit();
                }
                catch { }
            }
            catch
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Maps a correlation to a fill colour: positive values move from pale grey toward green
        /// and negative ones toward red, more strongly as the magnitude grows. Values are clamped
        /// to the range −1 to 1 first.
        /// </summary>
        internal static System.Drawing.Color CorrelationColor(double v) {
            // NaN, an unknown pair, is drawn white.
            if (double.IsNaN(v)) return Color.White;
            v = Math.Max(-1.0, Math.Min(1.0, v));
            // Positive branch: 1 gives (230, 240, 230), 0.5 gives (195, 235, 195) and 0 gives
            // (160, 230, 160).
            if (v >= 0.0) {
                int r = (int)(230.0 - 70.0 * (1.0 - v));
                int g = (int)(230.0 - -10.0 * v);
                int b = (int)(230.0 - 70.0 * (1.0 - v));
                return Color.FromArgb(r, g, b);
            } else {
                // Negative branch on the magnitude: −1 gives (240, 230, 230) and −0.5 gives (235,
                // 195, 195).
                double t = Math.Abs(v);
                int r2 = (int)(230.0 - -10.0 * t);
                int g2 = (int)(230.0 - 70.0 * (1.0 - t));
                int b2 = (int)(230.0 - 70.0 * (1.0 - t));
                return Color.FromArgb(r2, g2, b2);
            }
        }
        #endregion

        #region DISTRIBUTIONFIT

        /// <summary>
        /// Создаёт лист отчёта подгонки распределений и заполняет его значениями и формулами.
        /// </summary>
        public bool InsertDistributionFitReport(ref string strFitDataFile)
        {
            // The data file supplies cell addresses with values or formulas and the number of
            // fitted distributions, which sets the table width for the styling below. Returns
            // false only when parsing fails.
            ReportDistributionFitData data = new ReportDistributionFitData();
            if (!data.ParseIncomingData(strFitDataFile)) return false;

            // This report always goes into the session workbook and replaces m_wb, so later calls
            // on this instance also work on that workbook.
            m_wb = SessionOptions.m_Workbook;
            string sheet_name = MakeSheetName(LangUI.StoLC("DistributionFit Report"));
            // The new sheet is appended after all existing sheets.
            Worksheet ws = m_wb.Worksheets.Insert(m_wb.Worksheets.Count, sheet_name);
            // C8 gets a drop-down of the three information criteria with AIC preselected.
            AddValidationCombo(ws, "C8", new string[] { "AIC", "SIC", "HQIC" }, "AIC");
            // The logo goes onto the sheet at m_nCurrentSheetIndex, which is not necessarily the
            // sheet just inserted.
            insert_Logo_to_worksheet(m_nCurrentSheetIndex);

            // write values and formulas
            foreach (ReportDistributionFitData.RangeContent rc in data.Content)
            {
                // Entries without an address are skipped.
                if (string.IsNullOrWhiteSpace(rc.Range)) continue;
                string addr = rc.Range.Trim();
                // A sheet prefix such as "Fit!B3:C4" is stripped, so every address is written to
                // the new sheet.
                int sep = addr.LastIndexOf('!');
                if (sep >= 0 && sep < addr.Length - 1) addr = addr.Substring(sep + 1);

                int r1, c1, r2, c2;
                // Unparseable addresses are skipped.
                if (!TryParseRangeAddress(addr, out r1, out c1, out r2, out c2)) continue;

                Cell cell = ws.Cells[r1, c1];
                string content = rc.Content ?? string.Empty;
                // Formulas get a leading "=" if it is missing. Formula failures are ignored so one
                // bad formula does not stop the sheet.
                if (rc.IsFormula)
                {
                    string formula = content.Trim();
                    if (!formula.StartsWith("=")) formula = "=" + formula;
                    try
                    {
                        // A range larger than one cell receives the formula as an array formula
                        // over the whole range.
                        bool isArray = r2 > r1 || c2 > c1;
                        CellRange target = ws.Range.FromLTRB(c1, r1, c2, r2);
                        if (isArray)
                        {
                            target.ArrayFormula = formula;
                        }
                        else
                        {
                            cell.Formula = formula;
                        }
                    }
                    catch (Exception)
                    {
                    }
                }
                else
                {
                    double number;
                    // Plain content that parses as an invariant-culture number, thousands
                    // separators allowed, is stored as a number: "1,234.5" becomes 1234.5.
                    // Everything else is written as text.
                    if (double.TryParse(content, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands,
                                        System.Globalization.CultureInfo.InvariantCulture, out number))
                    {
                        try
                        {
                            cell.SetValue(number);
                        }
                        catch
                        {
                            cell.Value = number.ToString(System.Globalization.CultureInfo.InvariantCulture);
                        }
                    }
                    else
                    {
                        try
                        {
                            cell.Value = content;
                        }
                        catch { }
                    }
                }
            }

            // column widths: first used column wide, the rest narrower
            try
            {
                // Collects every column touched by a parsed address so the widths cover the whole
                // filled area.
                var usedCols = new HashSet<int>();
                foreach (ReportDistributionFitData.RangeContent rc in data.Content)
                {
                    if (string.IsNullOrWhiteSpace(rc.Range)) continue;
                    int sep = rc.Range.LastIndexOf('!');
                    string addr = (sep >= 0 && sep < rc.Range.Length - 1) ? rc.Range.Substring(sep + 1) : rc.Range;
                    int r1, c1, r2, c2;
                    if (TryParseRangeAddress(addr, out r1, out c1, out r2, out c2))
                    {
                        for (int col = c1; col <= c2; col++) usedCols.Add(col);
                    }
                }
                if (usedCols.Count > 0)
                {
                    int minCol = usedCols.Min();
                    int maxCol = usedCols.Max();
                    // The first used column, holding the labels, is 35 characters wide; later
                    // columns up to the last used one are 22.
                    ws.Columns[minCol].ColumnWidthInCharacters = 35;
                    for (int col = minCol + 1; col <= maxCol; col++) ws.Columns[col].ColumnWidthInCharacters = 22;
                }
            }
            catch { }

            // B3 gets 20-point bold black text on white.
            this.SetRangeColor(ws, "B3", Color.FromArgb(255, 255, 255), Color.FromArgb(0, 0, 0), true, 20f);
            // Highlights the best value in each criterion row across the fitted distributions.
            HighlightBestValues(ws, data.DistrCount);
            SetRangeColor(ws, "C8", Color.FromArgb(219, 229, 241), Color.FromArgb(0, 0, 0), false);
            // The fixed ranges assume the layout the data file produces: grey captions in C10:G10
            // and C15:C26, white on dark blue in B11:G12.
            SetRangeColor(ws, "C10:G10", Color.FromArgb(191, 191, 191), Color.FromArgb(0, 0, 0), true);
            SetRangeColor(ws, "C15:C26", Color.FromArgb(191, 191, 191), Color.FromArgb(0, 0, 0), true);
            SetRangeColor(ws, "B11:G12", Color.FromArgb(31, 73, 125), Color.FromArgb(255, 255, 255), true);

            // black caption rows
            int excelRow = 14;
            // Black caption bands with white text in Excel rows 14, 16 and 27, from column B to
            // the last distribution column; the zero-based row is excelRow − 1. With 4
            // distributions the first band is B14:G14.
            string strRef = ws.Range.FromLTRB(1, excelRow - 1, 2 + data.DistrCount, excelRow - 1).GetReferenceA1();
            SetRangeColor(ws, strRef, Color.FromArgb(0, 0, 0), Color.FromArgb(255, 255, 255), true);
            excelRow = 16;
            strRef = ws.Range.FromLTRB(1, excelRow - 1, 2 + data.DistrCount, excelRow - 1).GetReferenceA1();
            SetRangeColor(ws, strRef, Color.FromArgb(0, 0, 0), Color.FromArgb(255, 255, 255), true);
            excelRow = 27;
            strRef = ws.Range.FromLTRB(1, excelRow - 1, 2 + data.DistrCount, excelRow - 1).GetReferenceA1();
            SetRangeColor(ws, strRef, Color.FromArgb(0, 0, 0), Color.FromArgb(255, 255, 255), true);

            // B36:B51 gets whole-number percent format.
            SetPercentageFormat(ws, "B36:B51", 0);

            // borders around the table and each column
            Color clrBorder = Color.Black;
            // Outlines Excel rows 14 to 51 from column B across all distribution columns, then
            // each column separately: B, C, and one per distribution from D onward.
            strRef = ws.Range.FromLTRB(1, 13, 2 + data.DistrCount, 50).GetReferenceA1();
            ws.Range[strRef].Borders.SetOutsideBorders(clrBorder, BorderLineStyle.Thin);
            strRef = ws.Range.FromLTRB(1, 13, 1, 50).GetReferenceA1();
            ws.Range[strRef].Borders.SetOutsideBorders(clrBorder, BorderLineStyle.Thin);
            strRef = ws.Range.FromLTRB(2, 13, 2, 50).GetReferenceA1();
            ws.Range[strRef].Borders.SetOutsideBorders(clrBorder, BorderLineStyle.Thin);
            for (int i = 0; i < data.DistrCount; i++)
            {
                int col = 2 + (i + 1);
                strRef = ws.Range.FromLTRB(col, 13, col, 50).GetReferenceA1();
                ws.Range[strRef].Borders.SetOutsideBorders(clrBorder, BorderLineStyle.Thin);
            }

            // hints
            string strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("Select the information criterion (IC) by which you wish to rank the goodness of fit...");
            // Adds hidden hint comments to the caption cells; AddComment first removes any comment
            // already on the cell.
            AddComment(ws, "B8", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("The best fitting distribution according to the selected information criterion");
            AddComment(ws, "B11", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("BMA functions blend all fitted distributions with a weighting proportional to the likelihood of each distribution's fit");
            AddComment(ws, "B12", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("MLE fits are the parameter values that maximize the probability that the data could have come from the type of distribution fitted");
            AddComment(ws, "B15", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("Akaike information criterion");
            AddComment(ws, "B17", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("Schwarz information criterion");
            AddComment(ws, "B19", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("Hannan-Quinn  information criterion");
            AddComment(ws, "B21", strComment, false, 0, 0);
            strComment = LangUI.StoLC("ModelRisk") + ":\n" + LangUI.StoLC("Likelihood Ratio");
            AddComment(ws, "B25", strComment, false, 0, 0);
            return true;
        }

        /// --------------------------
        /// GLOBAL STYLE HELPERS
        /// --------------------------

        /// <summary>
        /// Add a drop-down validation with a fixed list of items to a cell/range.
        /// </summary>
        /// <param name="ws">Worksheet</param>
        /// <param name="location">"A1" or "A1:B2"</param>
        /// <param name="items">List of allowed items</param>
        /// <param name="defaultValue">
        /// Optional default value — WILL BE VALIDATED against items.
        /// If not in the list, the Value will NOT be set.
        /// </param>
        public static void AddValidationCombo(
            Worksheet ws,
            string location,
            string[] items,
            string defaultValue = null)
        {
            // Adds a list validation to a cell or range. Any validation overlapping the range is
            // removed first, so repeated calls do not stack rules. Does nothing for a missing
            // sheet, location or item list.
            if (ws == null || string.IsNullOrEmpty(location) || items == null || items.Length == 0)
                return;

            CellRange range = ws.Range[location];

            // Find overlapping validations
            var toRemove = ws.DataValidations
                .Where(v => RangesIntersect(v.Range, range))
                .ToList();

            // Overlapping rules are collected in a list before removal so the collection is not
            // changed while being enumerated.
            foreach (var v in toRemove)
                ws.DataValidations.Remove(v);

            // The items are joined into an inline list such as ="AIC,SIC,HQIC"; commas inside an
            // item become spaces because a comma separates list entries.
            string source = "=\"" + string.Join(",", items.Select(i => i.Replace(",", " "))) + "\"";


            var dv = ws.DataValidations.Add(
                range,
                DataValidationType.List,
                DataValidationOperator.Between,
                source,
                null
            );

            // An entry outside the list triggers an error message instead of being accepted.
            dv.ShowDropDown = true;
            dv.ShowErrorMessage = true;
            dv.ErrorTitle = LangUI.StoLC("Input error");
            dv.ErrorMessage = LangUI.StoLC("Select item");
            // Validate default value against list
            if (!string.IsNullOrEmpty(defaultValue))
            {
                string cleanDefault = defaultValue.Trim();

                // The default is matched case-insensitively and after trimming, but the trimmed
                // default itself is written, so "aic" would be written as "aic".
                bool found = items.Any(i =>
                    string.Equals(i.Trim(), cleanDefault, StringComparison.OrdinalIgnoreCase));

                if (found)
                {
                    range.Value = cleanDefault;
                }
            }
        }

        /// <summary>
        /// Inclusive rectangle overlap on rows and columns; ranges that share only an edge cell
        /// count as intersecting.
        /// </summary>
        private static bool RangesIntersect(CellRange r1, CellRange r2)
        {
            return r1.TopRowIndex <= r2.BottomRowIndex &&
                   r1.BottomRowIndex >= r2.TopRowIndex &&
                   r1.LeftColumnIndex <= r2.RightColumnIndex &&
                   r1.RightColumnIndex >= r2.LeftColumnIndex;
        }

       

        /// <summary>Установить условное форматирование по формуле-равенству =TargetRange=BestValue (цвета фона/шрифта)</summary>
        public static void SetConditionalFormat(Worksheet ws, string TargetRange, double BestValue, Color clrBk, Color clrFont)
        {
            // Replaces any conditional formats on the range with one formula rule that colours
            // cells equal to BestValue. Any failure is ignored.
            if (ws == null || string.IsNullOrWhiteSpace(TargetRange)) return;
            try
            {
                CellRange cr = ws.Range[TargetRange];

                var cfs = ws.ConditionalFormattings;

                // remove conditional formattings already set for this range
                var found = cfs.GetConditionalFormattings(cr);
                // Existing formats are copied into a list before removal so the collection is not
                // changed while being enumerated.
                var existing = found == null ? null : found.ToList();
                if (existing != null)
                {
                    foreach (var cf in existing) cfs.Remove(cf);
                }

                // Формула-равенство
                string refA1 = cr.GetReferenceA1();   // например: Sheet1!A1:A3
                // With D18:G18 and BestValue 1 the rule formula reads =D18:G18=1; the value is
                // written with invariant culture so the decimal point does not depend on locale.
                string formula = "=" + refA1 + "=" + BestValue.ToString(System.Globalization.CultureInfo.InvariantCulture);                

                var cond = cfs.AddFormulaExpressionConditionalFormatting(cr, formula);
                cond.Formatting.Fill.BackgroundColor = clrBk;
                cond.Formatting.Font.Color = clrFont;
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Подсветить лучшие значения по строкам KPI.
        /// Вызывается после вставки формул и числовых значений 
        /// диапазон: строки 18..26 через одну, колонки D..(D+N-1) – по фитам.
        /// </summary>
        public static void HighlightBestValues(Worksheet ws, int DistrCount)
        {
            // For Excel rows 18, 20, 22, 24 and 26, colours cells equal to 1 across the
            // distribution columns red on pink. Does nothing without a sheet or distributions.
            if (ws == null || DistrCount <= 0) return;
            Color clrBk = Color.FromArgb(255, 199, 206);
            Color clrFont = Color.FromArgb(192, 0, 0);

            try
            {
                for (int excelRow = 18; excelRow <= 26; excelRow += 2)
                {
                    // Zero-based index of the last distribution column; 4 distributions give 6,
                    // column G, so the range is D18:G18.
                    int endCol = (3 + DistrCount - 1);
                    // Диапазон по фитам: D..(D+N-1)
                    // Например для строки 18: D18:G18

                    string rangeStart = $"D{excelRow}";
                    string rangeEnd = $"{ColumnIndexToLetter(endCol)}{excelRow}";
                    string targetRange = rangeStart + ":" + rangeEnd;
                    SetConditionalFormat(ws, targetRange, 1,
                        clrBk, clrFont);
                }
            }
            catch (Exception)
            {
                // Игнорируем ошибки CF — не ломаем основной экспорт
            }
        }

        /// <summary>
        /// Конвертация индекса столбца в букву Excel
        /// </summary>
        private static string ColumnIndexToLetter(int colIndex)
        {
            // Converts a zero-based column index to letters: 0 gives A, 25 gives Z, 26 gives AA
            // and 27 gives AB.
            System.Text.StringBuilder sb = new System.Text.StringBuilder();
            // Each pass takes the last letter from the remainder and continues with the quotient
            // minus one, because the letter system has no zero digit.
            for (int i = colIndex; i >= 0; i = (i / 26) - 1)
            {
                sb.Insert(0, (char)(65 + (i % 26)));
            }
            return sb.ToString();
        }
        /// <summary>
        /// Заливка фона диапазона заданным цветом и настройка цвета шрифта.
        /// clrBk — цвет фона; clrFont — цвет шрифта.
        /// </summary>
        public static void SetRangeColor(Worksheet ws, string TargetRange, Color clrBk, Color clrFont, bool IsBold = false)
        {
            // Sets fill, font colour and boldness on a range; a missing sheet or address does
            // nothing, and errors are ignored.
            if (ws == null || string.IsNullOrWhiteSpace(TargetRange)) return;
            try
            {
                CellRange cr = ws.Range[TargetRange];
                if (cr == null) return;

                // Фон заливки
                cr.FillColor = clrBk; // короткий способ: устанавливает цвет фона

                // Шрифт
                cr.Font.Color = clrFont;
                cr.Font.Bold = IsBold;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Overload that also sets the font size; unlike the static version it does not check its
        /// arguments or catch errors, so a bad address throws to the caller.
        /// </summary>
        public void SetRangeColor(Worksheet ws, string TargetRange, Color clrBk, Color clrFont, bool IsBold, float FontSize)
        {
            var range = ws.Range[TargetRange];
            range.Fill.BackgroundColor = clrBk;
            range.Font.Color = clrFont;
            range.Font.Bold = IsBold;
            range.Font.Size = FontSize;
            
        }
        /// <summary>
        /// Устанавливает номер формат процентов
        /// </summary>
        public void SetPercentageFormat(Worksheet ws, string strRef, int decimals)
        {
            // Sets a percent format with the given number of decimals: 0 gives "0%" and 2 gives
            // "0.00%"; zero or negative counts both give "0%".
            var range = ws.Range[strRef];
            string fmt = "0";
            if (decimals > 0)
            {
                fmt += "." + new string('0', decimals);
            }
            fmt += "%";
            range.NumberFormat = fmt;            
        }

        // установка комментария
        public void AddComment(Worksheet ws, string strCell, string strCommentText, bool IsVisible = false, int offsetTop = 0, int offsetLeft = 0)
        {
            // Replaces the comment on a cell, sizes its box to the measured text, and shows it
            // with an optional offset.
            DevExpress.Spreadsheet.Cell sheetCell = ws.Cells[strCell];

            var comments = ws.Comments;

            // Удаляем старый комментарий на этой ячейке (если есть)
            for (int i = comments.Count - 1; i >= 0; i--)
            {
                DevExpress.Spreadsheet.Comment comment = comments[i];
                // Comments are matched by their A1 reference, and the loop runs backwards so
                // removals do not skip entries.
                if (comment.Reference == sheetCell.GetReferenceA1())
                {
                    comments.RemoveAt(i);
                }
            }
            var comm = ws.Comments.Add(sheetCell, strCommentText);
            comm.Text = strCommentText;
            // The text is measured in the cell's own font, so bold or larger cells get a wider
            // box.
            System.Drawing.Font font = GetDrawingFont(sheetCell);
            // Авторазмер комментария
            SizeF size = GetTextWidthPixels(strCommentText, font);
            var txtObj = comm as DevExpress.Spreadsheet.FloatingObject;
            if (txtObj != null)
            {
                // Небольшой подгон: ширина по тексту + отступ
                txtObj.Width = (float)((int)size.Width + 10);    // 10 px запас
                // The width gets 10 extra pixels and the height 1.5 times the measured text
                // height.
                txtObj.Height = (float)(int)(size.Height * 1.5);
            }

            // Смещение комментария сдвигом Top/Left
            comm.Visible = IsVisible;
            // Offsets are applied only to visible comments.
            if (IsVisible)
            {
                comm.Top += offsetTop;
                comm.Left += offsetLeft;
            }
        }

        /// <summary>
        /// Возвращает размер отрисовки текста в пикселях с учётом шрифта.
        /// </summary>
        public static System.Drawing.SizeF GetTextWidthPixels(string text, System.Drawing.Font font)
        {
            // Measures text with GDI+ on a 1×1 bitmap's graphics, so the size uses that surface's
            // DPI.
            using (var bmp = new Bitmap(1, 1))
            using (var g = Graphics.FromImage(bmp))
            {
                // Получаем DPI по X и процент масштабирования системы
                float dpiX = g.DpiX;
                float scaling = System.Windows.Forms.Screen.PrimaryScreen.Bounds.Width / (float)System.Windows.Forms.Screen.PrimaryScreen.WorkingArea.Width;

                // Просто вычисляем SizeF по аналогии с DrawText + DT_CALCRECT
                return g.MeasureString(text, font);
            }
        }

        // Превращает Font из DevExpress.Spreadsheet в System.Drawing.Font
        public static System.Drawing.Font GetDrawingFont(DevExpress.Spreadsheet.Cell cell)
        {
            // Получаем форматирование шрифта
            DevExpress.Spreadsheet.SpreadsheetFont spreadsheetFont = cell.Font;

            // Стили шрифта
            FontStyle style = FontStyle.Regular;
            // Only bold and italic are carried over; name and size come from the cell font.
            if (spreadsheetFont.Bold) style |= FontStyle.Bold;
            if (spreadsheetFont.Italic) style |= FontStyle.Italic;

            // Собираем стандартный .NET Font
            return new System.Drawing.Font(spreadsheetFont.Name, (float)spreadsheetFont.Size, style);
        }

        #endregion
        #region ANOTHER_STUFF
        /// <summary>
        /// Converts column letters to a zero-based index, case-insensitively: "A" gives 0 and "AA"
        /// gives 26. Any character outside A to Z gives −1.
        /// </summary>
        internal static int ColumnLettersToIndex(string letters)
        {
            if (string.IsNullOrEmpty(letters)) return -1;
            int result = 0;
            string up = letters.ToUpperInvariant();
            for (int i = 0; i < up.Length; ++i)
            {
                char ch = up[i];
                if (ch < 'A' || ch > 'Z') return -1;
                // Letters are read as base-26 digits from 1 to 26, so "AB" gives 1 × 26 + 2 = 28,
                // then 27 after the shift to zero-based.
                result = result * 26 + (ch - 'A' + 1);
            }
            return result - 1; // 0-based
        }

        /// <summary>
        /// Parses an A1 address, with optional $ signs, into zero-based row and column: "$C$8"
        /// gives row 7, column 2. Addresses with a sheet prefix or extra text fail.
        /// </summary>
        internal static bool TryParseCellAddress(string addr, out int row, out int col)
        {
            row = col = -1;
            if (string.IsNullOrWhiteSpace(addr)) return false;
            addr = addr.Trim();
            var m = System.Text.RegularExpressions.Regex.Match(addr, @"^\$?([A-Za-z]+)\$?(\d+)$");
            if (!m.Success) return false;
            string letters = m.Groups[1].Value;
            string digits = m.Groups[2].Value;
            col = ColumnLettersToIndex(letters);
            if (col < 0) return false;
            int r;
            if (!int.TryParse(digits, out r)) return false;
            // Excel rows are 1-based, so row 1 becomes 0; an input of row 0 gives −1 with success.
            row = r - 1; // 0-based
            return true;
        }

        /// <summary>
        /// Parses "B3:D5" into rows 2 to 4 and columns 1 to 3; a single cell gives equal corners.
        /// Corners are not reordered, and any parts after the second are ignored.
        /// </summary>
        internal static bool TryParseRangeAddress(string range, out int r1, out int c1, out int r2, out int c2)
        {
            c2 = c1 = r2 = r1 = -1;
            if (string.IsNullOrWhiteSpace(range)) return false;
            // Empty parts are dropped, so "B3:" is read as the single cell B3.
            string[] parts = range.Split(new[] { ':' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return false;
            if (!TryParseCellAddress(parts[0], out r1, out c1)) return false;
            if (parts.Length == 1) { r2 = r1; c2 = c1; return true; }
            if (!TryParseCellAddress(parts[1], out r2, out c2)) return false;
            return true;
        }


            #endregion
        }
}
