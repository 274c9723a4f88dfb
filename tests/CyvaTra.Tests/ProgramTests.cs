using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Drawing;
using System.Windows.Forms;
using CyvaTra;
using DevExpress.Spreadsheet;
using Xunit;

namespace CyvaTra.Tests
{
    /// <summary>
    /// What the desktop program does, with FormMain made the way Program.Main makes it. The forms need
    /// an X display (run the tests under xvfb-run). Paths that open a modal dialog or a message box
    /// are left to the runs under Xvfb: the simulation's refusal (FormMain.StartSimulation shows it
    /// in a MessageBox), the settings dialog and the report ranges manager (ShowDialog).
    /// </summary>
    public class ProgramTests : IDisposable
    {
        private readonly string m_dir;

        public ProgramTests()
        {
            m_dir = Path.Combine(Path.GetTempPath(), "cyvatra_app_" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(m_dir);
        }

        public void Dispose()
        {
            if (Program.m_MainWnd != null)
            {
                // What the program keeps for this model.xlsx in the simulations folder would go into any later model.xlsx.
                string file;
                if (WorkbookHiddenPageData.MakeChartOptionsFileName(out file)) File.Delete(file);
                if (WorkbookHiddenPageData.MakeEmbeddedReportsFileName(out file)) File.Delete(file);
                Program.m_MainWnd.Dispose();
                Program.m_MainWnd = null;
            }
            SessionOptions.m_WorkbookPath = "";
            SessionOptions.m_bAutoRun = false;
            try { Directory.Delete(m_dir, true); } catch { }
        }

        /// <summary>A model: a number, an Object function, an engine function and a plain formula.</summary>
        private string MakeModel(string name = "model.xlsx")
        {
            string path = Path.Combine(m_dir, name);
            Workbook wb = new Workbook();
            Worksheet ws = wb.Worksheets[0];
            ws.Cells["A1"].Value = 5;
            ws.Cells["B1"].Formula = "=LantarioNormalObject(0,1)";
            ws.Cells["C1"].Formula = "=LantarioNormal(0,1)";
            ws.Cells["D1"].Formula = "=A1*2+LantarioOutput()";
            wb.SaveDocument(path, DocumentFormat.Xlsx);
            return path;
        }

        /// <summary>As Program.Main: session, bridges, FormMain (which opens SessionOptions.m_WorkbookPath).</summary>
        private static FormMain Start(string workbookPath)
        {
            Program.m_bForTam = false;
            SessionOptions.m_WorkbookPath = workbookPath;
            Program.m_Session = new SessionOptions();
            GoalSeekBridge.RegisterDelegates();
            ImpactAnalysisBridge.RegisterDelegates();
            ExtremeScenarioBridge.RegisterDelegates();
            Program.m_MainWnd = new FormMain();
            Program.m_GlobalForm = Program.m_MainWnd;
            return Program.m_MainWnd;
        }

        /// <summary>Runs a ribbon item's click handler.</summary>
        private static void Click(FormMain form, string handler)
        {
            MethodInfo m = typeof(FormMain).GetMethod(handler, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public);
            Assert.NotNull(m);
            m.Invoke(form, new object[] { form, null });
        }

        /// <summary>Selects a range as the user does: the grid's selection, then its SelectionChanged handler.</summary>
        private static void Select(FormMain form, string reference)
        {
            form.GoToRef(reference);
            typeof(FormMain).GetMethod("spreadsheetControl1_SelectionChanged", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, new object[] { null, EventArgs.Empty });
        }

        private static T Field<T>(object obj, string name)
        {
            return (T)obj.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(obj);
        }

        private static string Text(string reference)
        {
            return SessionOptions.m_Workbook.Worksheets[0].Cells[reference].Value.ToString();
        }

        // Started with a workbook path, the program opens it; an Object function shows
        // its text, an engine function the engine stand-in's message.
        [Fact]
        public void Start_OpensWorkbook_FunctionsShowTheirText()
        {
            FormMain form = Start(MakeModel());

            Assert.Same(Field<DevExpress.XtraSpreadsheet.SpreadsheetControl>(form, "spreadsheetControl1").Document, SessionOptions.m_Workbook);
            Assert.Equal("LantarioNormal(0,1)", Text("B1"));
            Assert.Contains("native engine not available", Text("C1"));
            Assert.Equal(10.0, SessionOptions.m_Workbook.Worksheets[0].Cells["D1"].Value.NumericValue);
        }

        // Started without a path: an empty workbook.
        [Fact]
        public void Start_WithoutPath_EmptyWorkbook()
        {
            Start("");

            Assert.True(SessionOptions.m_Workbook.Worksheets[0].Cells["A1"].Value.IsEmpty);
        }

        // Save (the control's command, replaced by CustomService) keeps the chart options in
        // the workbook's custom XML.
        [Fact]
        public void Save_KeepsChartOptionsInCustomXml()
        {
            string path = MakeModel();
            FormMain form = Start(path);
            string optionsFile;
            Assert.True(WorkbookHiddenPageData.MakeChartOptionsFileName(out optionsFile));
            File.WriteAllText(optionsFile, "<CHARTS>options</CHARTS>");

            var control = Field<DevExpress.XtraSpreadsheet.SpreadsheetControl>(form, "spreadsheetControl1");
            var service = (DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService)
                control.GetService(typeof(DevExpress.XtraSpreadsheet.Services.ISpreadsheetCommandFactoryService));
            var command = service.CreateCommand(DevExpress.XtraSpreadsheet.Commands.SpreadsheetCommandId.FileSave);
            Assert.IsType<CustomSaveCommand>(command);
            command.Execute();

            Workbook saved = new Workbook();
            saved.LoadDocument(path, DocumentFormat.Xlsx);
            string restored = Path.Combine(m_dir, "restored");
            Assert.True(ModelRisk_CustomXMLStorage.LoadFile_fromCustomXML(saved, "Charts", restored));
            Assert.Equal("<CHARTS>options</CHARTS>", File.ReadAllText(restored));
        }

        // Highlight paints the model's cells by category through their conditional formats (the grid's
        // CellFormatting gives the style a cell is drawn with); a second click removes them.
        [Fact]
        public void Highlight_PaintsTheOutputCell()
        {
            FormMain form = Start(MakeModel());
            var grid = Field<DevExpress.XtraSpreadsheet.SpreadsheetControl>(form, "spreadsheetControl1").Controls.OfType<DataGridView>().Single();
            Func<int, DataGridViewCellStyle> painted = column =>
            {
                DataGridViewCellStyle style = null;
                DataGridViewCellFormattingEventHandler capture = (s, e) => style = e.CellStyle;
                grid.CellFormatting += capture;
                _ = grid[column, 0].FormattedValue;
                grid.CellFormatting -= capture;
                return style;
            };
            int outputs = Color.FromArgb(0xF4, 0xCC, 0xCC).ToArgb(), plain = painted(0).BackColor.ToArgb();
            Assert.NotEqual(outputs, plain);

            Click(form, "itemHighlight_ItemClick");
            Assert.Equal(outputs, painted(3).BackColor.ToArgb());   // D1: =A1*2+LantarioOutput()
            Assert.True(painted(3).Font.Bold);
            Assert.Equal(plain, painted(0).BackColor.ToArgb());     // A1: 5
            Assert.False(painted(0).Font?.Bold ?? false);
            using (Bitmap screen = new Bitmap(grid.Width, grid.Height))
            {
                grid.DrawToBitmap(screen, new Rectangle(0, 0, grid.Width, grid.Height));
                Rectangle d1 = grid.GetCellDisplayRectangle(3, 0, false);
                Assert.Equal(outputs, screen.GetPixel(d1.X + 3, d1.Y + 3).ToArgb());
            }

            Click(form, "itemHighlight_ItemClick");
            Assert.Equal(plain, painted(3).BackColor.ToArgb());
            Assert.False(painted(3).Font?.Bold ?? false);
        }

        // The simulation of the reloaded workbook ends with the engine stand-in's refusal
        // (FormMain.StartSimulation shows this text); randomize and precision-stop run their native calls.
        [Fact]
        public void Simulation_EndsWithEngineRefusal()
        {
            string path = MakeModel();
            FormMain form = Start(path);
            Assert.True(form.LoadFile(path));

            string error;
            Assert.False(Program.m_Session.StartSimulation(out error));
            Assert.Contains("native engine not available", error);

            Click(form, "itemRandomize_ItemClick");
            Click(form, "itemPrecisionStopControl_ItemClick");
        }

        // Adding a report range goes from the range selector to the add-range window, which
        // closes and frees itself on OK; the manage window then lists the saved range under its
        // columns, used range then name.
        [Fact]
        public void EmbeddedReport_SelectRangeThenAddRange()
        {
            FormMain form = Start(MakeModel());
            form.GoToRef("Sheet1!A1:B2");

            form.AddEmbeddedReport();
            Form_SelectRange select = Field<Form_SelectRange>(form, "m_frmSelectRange");
            Assert.NotNull(select);
            typeof(Form_SelectRange).GetMethod("btnOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(select, new object[] { null, EventArgs.Empty });

            Form_AddReportRange add = form.m_frmAddReportRange;
            Assert.NotNull(add);
            Assert.Null(Field<Form_SelectRange>(form, "m_frmSelectRange"));
            Assert.Contains("A1:B2", add.m_Ref);
            Field<System.Windows.Forms.TextBox>(add, "txtName").Text = "Report 1";
            typeof(Form_AddReportRange).GetMethod("btnOK_Click", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(add, new object[] { null, EventArgs.Empty });

            Assert.Null(form.m_frmAddReportRange);
            Assert.Equal("Report 1", add.m_Name);

            var manage = new Form_ReportRanges_Manage();
            typeof(Form_ReportRanges_Manage).GetMethod("Form_ReportRanges_Manage_Load", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(manage, new object[] { null, EventArgs.Empty });
            System.Windows.Forms.ListViewItem item = Assert.Single(Field<System.Windows.Forms.ListView>(manage, "listReportsRanges").Items.Cast<System.Windows.Forms.ListViewItem>());
            Assert.Equal(add.m_Ref, item.Text);
            Assert.Equal("Report 1", item.SubItems[1].Text);
            manage.Dispose();
        }

        // On reopening, the report ranges kept in the workbook (ModelRiskSYS1!F3) come back as
        // the simulations-folder file that the manage window reads, also when that file is gone.
        [Fact]
        public void EmbeddedReport_RangesFileComesBackFromTheWorkbook()
        {
            Start(MakeModel());
            string file;
            Assert.True(WorkbookHiddenPageData.MakeEmbeddedReportsFileName(out file));
            File.WriteAllText(file, "ranges");
            Assert.True(WorkbookHiddenPageData.InitHiddenPage_ForCommonOptions(true));
            Assert.True(WorkbookHiddenPageData.SaveEmbeddedReportsToWorkbook());
            File.Delete(file);

            string loaded;
            Assert.True(WorkbookHiddenPageData.LoadEmbeddedReports(out loaded));
            Assert.Equal(file, loaded);
            Assert.Equal("ranges", File.ReadAllText(loaded));
        }

        // Impact analysis, goal seek and extreme-scenario analysis from their ribbon buttons
        // reach the bridges through the native dialog stand-in, on the cells selected in the grid.
        [Fact]
        public void Analyses_RunFromRibbonThroughBridges()
        {
            FormMain form = Start(MakeModel());
            Select(form, "Sheet1!A1:D1");

            Click(form, "itemImpactAnalysis_ItemClick");
            Click(form, "itemGoalSeek_ItemClick");
            Click(form, "itemExtremeScenario_ItemClick");
            // impact analysis wrote its report; goal seek (the engine refuses its simulations) left the input as it was
            Assert.Contains(SessionOptions.m_Workbook.Worksheets, w => w.Name == "Impact Analysis");
            Assert.Equal(5.0, SessionOptions.m_Workbook.Worksheets[0].Cells["A1"].Value.NumericValue);
        }

        // The other ribbon buttons reach their handlers and native calls without an exception
        // (those that open a modal dialog or a message box are run under Xvfb instead).
        [Fact]
        public void RibbonButtons_ReachTheirNativeCalls()
        {
            FormMain form = Start(MakeModel());
            form.GoToRef("Sheet1!B1");
            foreach (string handler in ("itemHighlightSettings_ItemClick itemSelDistr_ItemClick itemSplicing_ItemClick itemCombined_ItemClick " +
                "itemRiskEvent_ItemClick itemDeduct_ItemClick itemOgive_ItemClick itemCopulaMultivariate_ItemClick itemCopulaBivariate_ItemClick " +
                "itemCorrelation_Click itemPanjer_ItemClick itemFFT_ItemClick itemMultiFFT_ItemClick itemMC_ItemClick itemMultiMC_ItemClick " +
                "itemDePril_ItemClick itemAggDiscrete_ItemClick itemSumProduct_ItemClick itemStopSum_ItemClick itemTS_ItemClick itemMultiTS_ItemClick " +
                "itemSME_ItemClick itemInterpolate_ItemClick itemFitDistr_ItemClick itemFitMultiCopula_ItemClick itemFitBiCopula_ItemClick " +
                "itemFitEmpirical_ItemClick itemFitTS_ItemClick itemFitMultiTS_ItemClick itemFDensity_ItemClick itemFCumul_ItemClick itemFU_ItemClick " +
                "itemExpert_ItemClick itemExtremes_ItemClick itemDataObject_ItemClick itemDataViewer_ItemClick itemODE_ItemClick itemPortfolio_ItemClick " +
                "itemRuin_ItemClick itemDepletion_ItemClick itemCorrMatrix_ItemClick itemIntegrate_ItemClick itemFind_ItemClick itemPKPDLibrary_ItemClick " +
                "itemPKPDCreate_ItemClick itemPKPDConvert_ItemClick itemModel_ItemClick itemViewFunction_ItemClick itemAddOutput_ItemClick " +
                "itemDelOutput_ItemClick itemSIDs_ItemClick itemHelp_ItemClick itemCheckForUpdates_ItemClick itemLanguageEnglish_ItemClick " +
                "itemAbout_ItemClick itemVideos_ItemClick itemModels_ItemClick itemPapers_ItemClick itemSearch_ItemClick itemELearning_ItemClick " +
                "itemSupport_ItemClick itemSupportReportBug_ItemClick itemSupportGetLicense_ItemClick itemSupportNeedConsultancy_ItemClick " +
                "itemTamara_ItemClick itemPelican_ItemClick").Split(' '))
            {
                Click(form, handler);
            }
        }

        // An options file as SessionOptions.RunSimulation writes it opens its workbook hidden,
        // in auto-run mode.
        [Fact]
        public void OptionsFile_OpensWorkbookForAutoRun()
        {
            string path = MakeModel();
            string options = Path.Combine(m_dir, "model.xlsx_options");
            Assert.True(SessionOptions.CreateOptionsFile(options, path, 1, 100, false, 0, null, "", true, false, false));
            Assert.True(SessionOptions.ReadOptionsFile(options));

            FormMain form = Start(SessionOptions.m_WorkbookPath);

            Assert.True(SessionOptions.m_bAutoRun);
            Assert.False(form.Visible);
            Assert.Equal("LantarioNormal(0,1)", Text("B1"));
        }

        // With the default options path of SessionOptions.RunSimulation: for a workbook name
        // with a space it is quoted for the command line, and the file is written without the quotes.
        [Fact]
        public void OptionsFile_DefaultPathOfNameWithSpace()
        {
            string path = MakeModel("my model.xlsx");
            string options = SessionOptions.CreateDefaultOptionsFilePath(path);
            try
            {
                Assert.True(SessionOptions.CreateOptionsFile(options, path, 1, 100, false, 0, null, "", true, false, false));
                Assert.True(SessionOptions.ReadOptionsFile(options.Trim('"')));
                Assert.Equal(path, SessionOptions.m_WorkbookPath);
            }
            finally { File.Delete(options.Trim('"')); }
        }

        // Impact analysis: a triangle variation steps evenly from the left limit to the right one,
        // and a second report keeps the first report's chart data on the shared hidden sheet.
        [Fact]
        public void ImpactAnalysis_TriangleStepsAndSecondReport()
        {
            FormMain form = Start(MakeModel());
            var ia = new ImpactAnalysis();
            Assert.True(ia.SetDefaultOptions(-10, 10, IAVaryLimitsType.PDelta, IAVaryType.Triangle, 5));
            Assert.True(ia.AddInput("'Sheet1'!A1", "A"));
            Assert.True(ia.StartAnalysis());
            double[] expected = { 4.5, 4.75, 5.0, 5.25, 5.5 };
            for (int i = 0; i < expected.Length; i++)
                Assert.Equal(expected[i], ia.Results[0, 0].X[i], 9);

            Select(form, "Sheet1!A1:D1");
            Click(form, "itemImpactAnalysis_ItemClick");
            SessionOptions.m_Workbook.Worksheets[0].Cells["D1"].Formula = "=A1*3+LantarioOutput()";
            Click(form, "itemImpactAnalysis_ItemClick");
            Worksheet data = SessionOptions.m_Workbook.Worksheets.First(w => w.Name == "_ImpactChartData");
            Assert.Equal(10.0, data.Cells["H1"].Value.NumericValue);
            Assert.Equal(15.0, data.Cells["H4"].Value.NumericValue);
        }

        // The results viewer asks for the next report sheet with message 2046 and reads the answer
        // from the message result.
        [Fact]
        public void NextWorksheetMessage_ReturnsTheSheetIndex()
        {
            FormMain form = Start(MakeModel());
            Message m = Message.Create(form.Handle, 2046, IntPtr.Zero, IntPtr.Zero);
            object[] args = { m };
            typeof(FormMain).GetMethod("WndProc", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(form, args);
            Assert.Equal(1, ((Message)args[0]).Result.ToInt32());
        }

        // Report-all: two histograms with their data side by side, ten variables each; the second
        // keeps clear of the first table's last column.
        [Fact]
        public void ReportAll_SecondHistogramLeavesTheFirstTable()
        {
            var report = new MRReport { m_wb = new Workbook() };
            report.m_report_options.m_bReportAll = 1;
            report.m_report_options.m_bUnderlyingChartData = 1;
            report.ResetReportAll_ChartIndex(0);
            string vars = string.Concat(Enumerable.Range(1, 10).Select(i => $"<VAR><NAME>v{i}</NAME><REF>A{i}</REF><TYPE>Output</TYPE><Y>0.5</Y></VAR>"));
            string chart = vars + "<X>1</X><PAGE_TYPE>2</PAGE_TYPE>";
            Assert.True(report.InsertChart_Histogram(ref chart));
            report.IncrementReportAll_ChartIndex(0);
            Assert.True(report.InsertChart_Histogram(ref chart));
            Assert.Equal("10. v10", report.m_wb.Worksheets[0].Cells[4, 12].Value.ToString());   // first table: columns 2..12
        }

        // A data listing exported under a comma-decimal locale is read with that locale.
        [Fact]
        public void DataList_CommaDecimalValueReadInItsCulture()
        {
            string file = Path.Combine(m_dir, "datalist.txt");
            File.WriteAllText(file, "1\t1,5\n");
            var culture = System.Threading.Thread.CurrentThread.CurrentCulture;
            System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
            try
            {
                var data = new ReportChartData_DataList();
                Assert.True(data.ParseIncomingData(file));
                Assert.Equal(1.5, data.Variables[0].Data[0]);
            }
            finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
        }
    }
}
