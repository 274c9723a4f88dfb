/*
 * Builds a small workbook with the OpenXml SDK and runs it through the XLReader modes: the
 * command-line update tool, the R1C1 finder (RunSWAP), the cluster optimization and the
 * single-workbook update, then checks the rewritten formulas and output files. WriteModel creates
 * the shared test model, FormulaAt reads a cell's formula text back from a saved file, and NewDir
 * gives each test its own temporary folder. The simulation-function handlers and the
 * shared-formula adapter are also called directly, outside any workbook.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using DocumentFormat.OpenXml;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using Xunit;
using XLReaderLib;
using XLReaderLib.Cluster_optimization;

namespace XLReader.Tests
{
    // One class, so the tests run one after another: the handlers' slot counters are static and
    // the clusters test changes the current directory.
    public class XLReaderModesTests
    {
        /// <summary>
        /// Sheet "Model": A1 5, A2 a volatile distribution of A1, A3 = A2*2 (the chain), B1 a
        /// SimMean, B2 a SimPercentile plus a SimMean, C1:D2 a square SimCorrelationMatrix array,
        /// B3:B4 a SimStdev shared formula.
        /// </summary>
        static string WriteModel(string dir, string name)
        {
            Directory.CreateDirectory(dir);
            string path = Path.Combine(dir, name);
            using (var doc = SpreadsheetDocument.Create(path, SpreadsheetDocumentType.Workbook))
            {
                var wbPart = doc.AddWorkbookPart();
                wbPart.Workbook = new Workbook();
                var wsPart = wbPart.AddNewPart<WorksheetPart>();
                // Local helper for a formula cell: an array formula is written only when arrayRef
                // is given, otherwise FormulaType and Reference stay null and the cell holds a
                // plain formula.
                Cell F(string r, string f, string arrayRef = null) => new Cell(new CellFormula(f)
                {
                    FormulaType = arrayRef != null ? new EnumValue<CellFormulaValues>(CellFormulaValues.Array) : null,
                    Reference = arrayRef
                }) { CellReference = r };
                // B4 carries only the shared index with no text, so its formula exists only
                // through the B3 master of the B3:B4 shared group; every row needs its RowIndex
                // set explicitly.
                wsPart.Worksheet = new Worksheet(new SheetData(
                    new Row(new Cell(new CellValue("5")) { CellReference = "A1" }, F("B1", "_xll.LantarioSimMean(A3)"),
                        F("C1", "_xll.LantarioSimCorrelationMatrix(A2:A3,B2:B3)", "C1:D2")) { RowIndex = 1 },
                    new Row(F("A2", "_xll.LantarioNormal(A1,1)"), F("B2", "_xll.LantarioSimPercentile(A3,0.9)+_xll.LantarioSimMean(A2)")) { RowIndex = 2 },
                    new Row(F("A3", "A2*2"), new Cell(new CellFormula("_xll.LantarioSimStdev(A1)")
                        { FormulaType = CellFormulaValues.Shared, Reference = "B3:B4", SharedIndex = 0U }) { CellReference = "B3" }) { RowIndex = 3 },
                    new Row(new Cell(new CellFormula { FormulaType = CellFormulaValues.Shared, SharedIndex = 0U }) { CellReference = "B4" }) { RowIndex = 4 }));
                wbPart.Workbook.AppendChild(new Sheets(new Sheet { Name = "Model", SheetId = 1, Id = wbPart.GetIdOfPart(wsPart) }));
            }
            return path;
        }

        static string FormulaAt(string path, string cellRef)
        {
            using (var doc = SpreadsheetDocument.Open(path, false))
            {
                // Looks only at the first worksheet part; First throws if the cell reference is
                // absent, which fails the test.
                return doc.WorkbookPart.WorksheetParts.First().Worksheet.Descendants<Cell>()
                    .First(c => c.CellReference == cellRef).CellFormula.Text;
            }
        }

        /// <summary>
        /// A GUID name keeps runs and tests from sharing output files such as result.txt.
        /// </summary>
        static string NewDir() => Path.Combine(Path.GetTempPath(), "xlreader_" + Guid.NewGuid().ToString("N"));

        [Fact]
        public void ModelUpdate_FromCommandLine_RewritesEachCopyWithItsOwnSlots()
        {
            string dir = NewDir();
            string copy1 = WriteModel(dir, "copy1.xlsx");
            WriteModel(dir, "copy2.xlsx");
            // The tool is expected next to the test assembly; xvfb-run -a gives the mono process a
            // virtual display.
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XLReaderUtilEx.exe");
            // The second copy has an empty WBPATH: its name is taken from the current directory.
            var psi = new ProcessStartInfo("xvfb-run",
                $"-a mono \"{exe}\" [[MULTIPLE_COUNT:2]] \"[[WBPATH:{copy1}]]\" [[WBNAME:copy1.xlsx]] [[WBPATH:]] [[WBNAME:copy2.xlsx]] [[REFSTYLE:1]] [[RESPATH:result.txt]]")
            {
                WorkingDirectory = dir,
                UseShellExecute = false,
                RedirectStandardError = true
            };
            using (var p = Process.Start(psi))
            {
                string err = p.StandardError.ReadToEnd();
                // Waits up to 120 seconds; a hang fails here instead of blocking the test run.
                Assert.True(p.WaitForExit(120000));
                // Standard error is passed as the failure message so a non-zero exit shows the
                // tool's output.
                Assert.True(p.ExitCode == 0, err);
            }

            // The result file is written as UTF-16, hence Encoding.Unicode.
            string result = File.ReadAllText(Path.Combine(dir, "result.txt"), Encoding.Unicode);
            Assert.Contains("<workbook name=\"copy1.xlsx\">", result);
            // B1 takes SimMean slot 0; in B2 the SimMean takes slot 1 and the SimPercentile slot
            // 2.
            Assert.Contains("<formula><r>Model!B1</r><t>11</t><f>_xll.MRSmMn(0,A3)</f></formula>", result);
            Assert.Contains("<r>Model!B2</r><t>0</t><f>_xll.MRSmP(2,A3,0.9)+_xll.MRSmMn(1,A2)</f>", result);
            Assert.Contains("<workbook name=\"copy2.xlsx\">", result);
            // Slot numbering continues across copies: copy1 used SimMean slots 0 and 1, so copy2's
            // B1 gets slot 2.
            Assert.Equal("_xll.MRSmMn(2,A3)", FormulaAt(Path.Combine(dir, "copy2.xlsx"), "B1"));
            // The second argument, 2, matches the 2x2 size of the C1:D2 array range.
            Assert.Equal("_xll.MRSmCrM(0,2,0,A2:A3,B2:B3)", FormulaAt(copy1, "C1"));
            // A formula with no Lantario call is left as it was.
            Assert.Equal("A2*2", FormulaAt(copy1, "A3"));
            // Each cell of the shared group has a formula and a slot of its own.
            Assert.Equal("_xll.MRSmStd(1,A2)", FormulaAt(copy1, "B4"));
        }

        [Fact]
        public void Finder_ListsCellsInR1C1_AndLeavesWorkbookUnchanged()
        {
            string dir = NewDir();
            string path = WriteModel(dir, "model.xlsx");
            byte[] before = File.ReadAllBytes(path);
            string resultPath = Path.Combine(dir, "finder.txt");

            Assert.True(XLReaderLib.XLReader.RunSWAP(new List<string> { dir }, new List<string> { "model.xlsx" }, XLReaderLib.XLReader.REF_R1C1, resultPath));

            string[] lines = File.ReadAllLines(resultPath, Encoding.Unicode);
            Assert.Equal(7, lines.Length);
            Assert.StartsWith("<formula><r>Model!R1C2</r><t>11</t><f>_xll.MRSmMn(", lines[1]);
            Assert.StartsWith("<formula><r>Model!R1C3:R2C4</r><t>3</t><f>_xll.MRSmCrM(", lines[2]);
            // Comparing the raw bytes proves the finder writes only its result file and never
            // saves the workbook.
            Assert.Equal(before, File.ReadAllBytes(path));
        }

        [Fact]
        public void Clusters_WritesFormulasAndBinaryFilesUnderDFolder()
        {
            string dir = NewDir();
            string path = WriteModel(dir, "model.xlsx");
            Directory.CreateDirectory(Path.Combine(dir, "D:", "OptimizationResults"));
            // The original current directory is restored in finally, so a failing assertion cannot
            // leave later tests running in the temp folder.
            string cwd = Directory.GetCurrentDirectory();
            DependenciesOptimization.OptimizationResults results;
            try
            {
                // Under Mono the fixed "D:/" paths are relative to the current directory.
                Directory.SetCurrentDirectory(dir);
                Assert.True(DependenciesOptimization.RunOptimization2(path, out results));
            }
            finally
            {
                Directory.SetCurrentDirectory(cwd);
            }

            // Seven formula cells are counted: A2, A3, B1, B2, B3, B4 and the C1 array.
            Assert.Equal(7, results.m_funcs.Count);
            // The plain formula A3 is listed with a link to its precedent A2.
            Assert.Contains("<formula><r>Model!A3</r><f>A2*2</f><links><link>Model!A2</link>", File.ReadAllText(Path.Combine(dir, "D:", "FormulasEx_dNET.txt"), Encoding.Unicode));
            // The locations file begins with a 32-bit count of the listed functions.
            Assert.Equal(7, BitConverter.ToInt32(File.ReadAllBytes(Path.Combine(dir, "D:", "OptimizationResults", "model.xlsx_FuncsLocations.bin")), 0));
            byte[] volatiles = File.ReadAllBytes(Path.Combine(dir, "D:", "OptimizationResults", "model.xlsx_VolatileFuncsIndexes.bin"));
            // The count, then the indexes of the volatile formulas (the correlation matrix is on the list).
            var volatileFormulas = Enumerable.Range(0, BitConverter.ToInt32(volatiles, 0))
                .Select(k => results.m_funcs[BitConverter.ToInt32(volatiles, 4 + 4 * k)].Formula).OrderBy(f => f);
            Assert.Equal(new[] { "_xll.LantarioNormal(A1,1)", "_xll.LantarioSimCorrelationMatrix(A2:A3,B2:B3)" }, volatileFormulas);
        }

        [Fact]
        public void ModelUpdate_RepairsMalformedExternalLinkAndRetries()
        {
            string dir = NewDir();
            string path = WriteModel(dir, "model.xlsx");
            // The relationship part is added straight into the zip, outside the OpenXml API, so
            // the package carries a hyperlink target made of two addresses joined by a semicolon.
            using (var za = ZipFile.Open(path, ZipArchiveMode.Update))
            using (var w = new StreamWriter(za.CreateEntry("xl/worksheets/_rels/sheet1.xml.rels").Open()))
            {
                w.Write("<?xml version=\"1.0\" encoding=\"UTF-8\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\">" +
                    "<Relationship Id=\"rId9\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/hyperlink\" Target=\"mailto:one@example.com;two@example.com\" TargetMode=\"External\"/></Relationships>");
            }

            Assert.True(XLReaderLib.XLReader.Update_LantarioFunctions_BeforeSimulation_Single(path, "model.xlsx", XLReaderLib.XLReader.REF_A1, Path.Combine(dir, "r.txt")));

            // Success is shown by B1 being rewritten even with that relationship in the package.
            Assert.StartsWith("_xll.MRSmMn(", FormulaAt(path, "B1"));
        }

        [Fact]
        public void CorrelationMatrixHandler_RewritesOnlySquareTargets()
        {
            string formula = "_xll.LantarioSimCorrelationMatrix(A1:A9,B1:B9)";
            string newFormula = null;
            int type = -1;

            string nonSquare = "C1:D3";
            // A 2-column by 3-row target is refused, and newFormula is left null.
            Assert.False(CSimFunctionsProcessor.Process_SimCorrelationMatrix(ref nonSquare, ref formula, ref newFormula, ref type));
            Assert.Null(newFormula);

            string square = "C1:E3";
            Assert.True(CSimFunctionsProcessor.Process_SimCorrelationMatrix(ref square, ref formula, ref newFormula, ref type));
            // C1:E3 is 3x3, so the size argument is 3; the slot numbers are matched loosely
            // because the counters are shared across tests.
            Assert.Matches(@"^_xll\.MRSmCrM\(\d+,3,\d+,A1:A9,B1:B9\)$", newFormula);
            Assert.Equal((int)XLSheetMathExpr.TypeOfFunction.ft_SSimCorrelationMatrix, type);
        }

        [Fact]
        public void SimMeanHandler_RewritesNameWrittenInAnotherCase()
        {
            // The lowercase "lantario" prefix must still be matched as SimMean.
            string cell = "B1", formula = "_xll.lantarioSimMean(A1)", newFormula = null;
            int type = -1;

            Assert.True(CSimFunctionsProcessor.Process_SimMean(ref cell, ref formula, ref newFormula, ref type));
            Assert.Matches(@"^_xll\.MRSmMn\(\d+,A1\)$", newFormula);
        }

        [Fact]
        public void SharedFormula_KeepsFunctionNamesAndTextsWithDigits()
        {
            // Moving from B1 to B3 shifts A1 to A3 by two rows, while LOG10 and the quoted text
            // "AB12" are not taken for cell references.
            Assert.Equal("LOG10(A3)&\"AB12\"", DependenciesOptimization.AdaptFormula("LOG10(A1)&\"AB12\"", "B1", "B3"));
            // A quoted sheet name containing digits is kept whole; only the reference after the
            // "!" moves.
            Assert.Equal("_xll.LantarioSimMean('Q1 Data'!A3)", DependenciesOptimization.AdaptFormula("_xll.LantarioSimMean('Q1 Data'!A1)", "B1", "B3"));
        }
    }
}
