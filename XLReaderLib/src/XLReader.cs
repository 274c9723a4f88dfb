using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using XLReaderLib.Cluster_optimization;

namespace XLReaderLib
{
    public static class XLReader
    {
        /// <summary>
        /// Reference styles as the desktop spreadsheet numbers them; any other value is read as A1.
        /// </summary>
        public const int REF_A1 = 1;
        public const int REF_R1C1 = -4150;

        /// <summary>
        /// One cell whose formula the simulation-function handlers rewrote.
        /// </summary>
        class RewrittenCell
        {
            public string Location;
            public int FunctionType;
            public string Formula;
        }

        /// <summary>
        /// Switches the process to en-US: the current thread and every thread started afterwards,
        /// so numbers and list separators in formulas read the same on any system.
        /// </summary>
        public static void SetLocaleToEnglish()
        {
            CultureInfo english = new CultureInfo("en-US");
            Thread.CurrentThread.CurrentCulture = english;
            Thread.CurrentThread.CurrentUICulture = english;
            CultureInfo.DefaultThreadCurrentCulture = english;
            CultureInfo.DefaultThreadCurrentUICulture = english;
        }

        /// <summary>
        /// Rewrites the simulation functions of every workbook in place, in list order, and writes
        /// one result file for all of them. The slot counters of CSimFunctionsProcessor keep rising
        /// from one workbook to the next, so each copy of a model gets slots of its own. The result
        /// file is written only when every workbook was processed.
        /// </summary>
        public static bool Update_LantarioFunctions_BeforeSimulation_AllModels(List<string> WbPaths, List<string> WbNames, int RefStyle, string ResultPath)
        {
            return ProcessModels(WbPaths, WbNames, RefStyle, ResultPath, true);
        }

        public static bool Update_LantarioFunctions_BeforeSimulation_Single(string WbPath, string WbName, int RefStyle, string ResultPath)
        {
            return Update_LantarioFunctions_BeforeSimulation_AllModels(new List<string> { WbPath }, new List<string> { WbName }, RefStyle, ResultPath);
        }

        /// <summary>
        /// Finder: lists the cells the update would rewrite, with the formulas it would write, in
        /// the same result file format, and leaves the workbooks unchanged.
        /// </summary>
        public static bool RunSWAP(List<string> WbPaths, List<string> WbNames, int RefStyle, string ResultPath)
        {
            return ProcessModels(WbPaths, WbNames, RefStyle, ResultPath, false);
        }

        /// <summary>
        /// Result file, UTF-16 like the other text files of the library: per workbook a
        /// &lt;workbook name="..."&gt; line, then one line per rewritten cell,
        /// &lt;formula&gt;&lt;r&gt;Sheet!Address&lt;/r&gt;&lt;t&gt;type&lt;/t&gt;&lt;f&gt;new formula&lt;/f&gt;&lt;/formula&gt;,
        /// where type is the XLSheetMathExpr.TypeOfFunction number of the first function rewritten
        /// in the cell, then &lt;/workbook&gt;.
        /// </summary>
        static bool ProcessModels(List<string> WbPaths, List<string> WbNames, int RefStyle, string ResultPath, bool bUpdate)
        {
            CSimFunctionsProcessor.InitFormulalHandlers();

            var sb = new StringBuilder();
            for (int i = 0; i < WbPaths.Count; i++)
            {
                var cells = new List<RewrittenCell>();
                if (!ProcessWorkbook(GetWorkbookFullPath(WbPaths[i], WbNames[i]), RefStyle, bUpdate, cells))
                {
                    return false;
                }

                sb.AppendLine($@"<workbook name=""{WbNames[i]}"">");
                foreach (var cell in cells)
                {
                    sb.Append("<formula>");
                    sb.Append("<r>");
                    sb.Append(cell.Location);
                    sb.Append("</r>");
                    sb.Append("<t>");
                    sb.Append(cell.FunctionType);
                    sb.Append("</t>");
                    sb.Append("<f>");
                    sb.Append(cell.Formula);
                    sb.Append("</f>");
                    sb.Append("</formula>");
                    sb.AppendLine();
                }
                sb.AppendLine("</workbook>");
            }

            File.WriteAllText(ResultPath, sb.ToString(), Encoding.Unicode);
            return true;
        }

        /// <summary>
        /// The spreadsheet gives a workbook's folder (empty while the workbook was never saved)
        /// and its file name; a full file path in WbPath is taken as it is.
        /// </summary>
        static string GetWorkbookFullPath(string WbPath, string WbName)
        {
            if (File.Exists(WbPath))
            {
                return WbPath;
            }
            return Path.Combine(WbPath, WbName);
        }

        /// <summary>
        /// Walks the formulas of each worksheet as XLReaderTest.RunTest1 does, cells of shared
        /// formulas included, and collects the cells the handlers rewrite; with bUpdate the new formulas are written back and the
        /// workbook is saved. A malformed URI is repaired once and the walk is retried; the
        /// finder repairs a temporary copy so the workbook itself stays unchanged.
        /// </summary>
        static bool ProcessWorkbook(string WorkbookPath, int RefStyle, bool bUpdate, List<RewrittenCell> cells, bool bMalformedURIFixed = false)
        {
            try
            {
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(WorkbookPath, bUpdate))
                {
                    WorkbookPart workbookPart = doc.WorkbookPart;
                    var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();

                    if (bUpdate)
                    {
                        foreach (var el in workbookPart.RootElement.Elements<FileSharing>().ToList())
                        {
                            el.Remove();
                        }
                    }

                    foreach (Sheet sheet in sheets)
                    {
                        WorksheetPart worksheetPart = workbookPart.GetPartById(sheet.Id) as WorksheetPart;
                        if (worksheetPart == null)
                        {
                            continue;
                        }

                        // Shared-formula masters of this sheet by shared index: the other cells of
                        // a shared group store no text and take the master's, shifted to them.
                        var sharedMasters = new Dictionary<uint, (string address, string formula)>();
                        foreach (SheetData sheetData in worksheetPart.Worksheet.Elements<SheetData>())
                        {
                            foreach (Row row in sheetData.Elements<Row>())
                            {
                                foreach (Cell cell in row.Elements<Cell>())
                                {
                                    if (cell.CellFormula == null)
                                    {
                                        continue;
                                    }
                                    string formula = cell.CellFormula.Text;
                                    bool bSharedFormula = cell.CellFormula.FormulaType != null && cell.CellFormula.FormulaType == CellFormulaValues.Shared && cell.CellFormula.SharedIndex != null;
                                    if (bSharedFormula)
                                    {
                                        if (formula.Length > 0)
                                            sharedMasters[cell.CellFormula.SharedIndex.Value] = (cell.CellReference, formula);
                                        else if (sharedMasters.TryGetValue(cell.CellFormula.SharedIndex.Value, out var master))
                                            formula = DependenciesOptimization.AdaptFormula(master.formula, master.address, cell.CellReference);
                                    }

                                    if (formula.Length > 0)
                                    {
                                        string cellRef;
                                        bool bArrayFormula = cell.CellFormula.FormulaType != null ? cell.CellFormula.FormulaType == CellFormulaValues.Array : false;
                                        if (bArrayFormula)
                                            cellRef = cell.CellFormula.Reference;
                                        else
                                            cellRef = cell.CellReference;

                                        int functionType;
                                        if (RewriteFormula(cellRef, ref formula, out functionType))
                                        {
                                            if (bUpdate)
                                            {
                                                // Each cell of a shared group gets a formula of its own,
                                                // so that each keeps the slot it was given.
                                                if (bSharedFormula)
                                                    cell.CellFormula = new CellFormula(formula);
                                                else
                                                    cell.CellFormula.Text = formula;
                                            }
                                            cells.Add(new RewrittenCell
                                            {
                                                Location = sheet.Name + "!" + FormatReference(cellRef, RefStyle),
                                                FunctionType = functionType,
                                                Formula = formula
                                            });
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            catch (FileNotFoundException)
            {
                return false;
            }
            catch (Exception ex)
            {
                bool malformedURI = ex.Message != null && ex.Message.IndexOf("malformed") > -1;
                if (malformedURI && !bMalformedURIFixed)
                {
                    string fixedPath = WorkbookPath;
                    try
                    {
                        if (!bUpdate)
                        {
                            fixedPath = Path.GetTempFileName();
                            File.Copy(WorkbookPath, fixedPath, true);
                        }
                        UriFixer.FixSpreadsheetsMalformedURI(fixedPath);
                    }
                    catch
                    {
                        return false;
                    }
                    cells.Clear();
                    bool bResult = ProcessWorkbook(fixedPath, RefStyle, bUpdate, cells, true);
                    if (!bUpdate)
                    {
                        File.Delete(fixedPath);
                    }
                    return bResult;
                }
                return false;
            }
            return true;
        }

        /// <summary>
        /// Applies the handlers of CSimFunctionsProcessor to the formula until none changes it.
        /// strRef is the cell, or the range of an array formula, that holds the formula.
        /// FunctionType is the type of the first function rewritten.
        /// </summary>
        static bool RewriteFormula(string strRef, ref string formula, out int FunctionType)
        {
            FunctionType = -1;
            bool bRewritten = false;
            bool bApplied;
            do
            {
                bApplied = false;
                foreach (var processor in CSimFunctionsProcessor.g_FormulaProcessors.Values)
                {
                    string newFormula = null;
                    int type = -1;
                    // A handler that reports true but leaves the formula unchanged counts as not
                    // applied, or the loop would not end.
                    if (processor(ref strRef, ref formula, ref newFormula, ref type) && newFormula != formula)
                    {
                        if (!bRewritten)
                        {
                            FunctionType = type;
                        }
                        formula = newFormula;
                        bRewritten = bApplied = true;
                    }
                }
            } while (bApplied);
            return bRewritten;
        }

        /// <summary>
        /// "B2" or "A1:C3" as it is for A1, "R2C2" or "R1C1:R3C3" for R1C1.
        /// </summary>
        static string FormatReference(string cellRef, int RefStyle)
        {
            int row1, col1, row2, col2;
            if (RefStyle != REF_R1C1 || !DependenciesOptimization.TryParseCellRange(cellRef, out row1, out col1, out row2, out col2))
            {
                return cellRef;
            }
            string strRef = "R" + (row1 + 1) + "C" + (col1 + 1);
            if (row1 != row2 || col1 != col2)
            {
                strRef += ":R" + (row2 + 1) + "C" + (col2 + 1);
            }
            return strRef;
        }
    }
}
