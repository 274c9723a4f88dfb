/*
 * Reads every formula cell of an .xlsx workbook through the Open XML SDK and turns each into a
 * CellFunc holding its sheet index, its cell or array range and the references its formula text
 * names. It then links each function to the functions it reads. RunOptimization runs a fixed
 * chain: read, convert text references to zero-based rectangles, link through a cell grid, keep
 * only functions that are volatile by name or depend on one, re-link the shrunk list, then group
 * the rest into per-sheet calculation steps. Every link is an index into the current function
 * list, so any step that rebuilds or reorders that list must be followed by fresh linking. The
 * Save and Print methods walk the same list, the steps and the name-to-index sheet map.
 */
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using System.Text.RegularExpressions;

namespace XLReaderLib.Cluster_optimization
{
    /// <summary>
    /// Static pipeline helpers with no static fields; the function list, sheet map and steps are
    /// passed between methods as arguments.
    /// </summary>
    public class DependenciesOptimization
    {
        /// <summary>
        /// Bundle returned by the two Run methods; the list, map and steps refer to each other by
        /// index, so they only make sense together.
        /// </summary>
        public class OptimizationResults
        {
            /// <summary>
            /// Calculation steps, set only by RunOptimization; each step holds indices into
            /// m_funcs.
            /// </summary>
            public List<CalcStep> m_steps;
            /// <summary>
            /// Sheet name to zero-based workbook position, compared case-insensitively; the same
            /// indices are stored in each CellFunc location.
            /// </summary>
            public Dictionary<string, int> m_sheetMap;
            /// <summary>
            /// Functions in the order that every PrecedentInds entry and every step index points
            /// into.
            /// </summary>
            public List<CellFunc> m_funcs;
        }
        /// <summary>
        /// Full pipeline into one result. Each stage below reads what the stage before it left in
        /// m_funcs, so their order matters. Exceptions from opening the package or from step
        /// building are not caught here.
        /// </summary>
        public static bool RunOptimization(string WorkbookPath, out OptimizationResults result)
        {
            result = new OptimizationResults();
            // The reader's list order fixes the index of every function for the rest of the run.
            result.m_funcs = ReadFunctionsParallelSafe(WorkbookPath, out result.m_sheetMap);
            if (result.m_funcs != null)
            {
                // Fills every function's rectangle and its PrecedentRefsLocations, which the grid
                // linker reads.
                ConvertRefs_ToPositions(ref result.m_funcs, ref result.m_sheetMap);
                // Grid linking comes first to give the PrecedentInds that the volatile filter
                // walks backwards.
                FindRelationshipsGrdBased(result.m_funcs, result.m_sheetMap);
                // Filtering drops functions and shifts positions, which leaves every PrecedentInds
                // stale.
                RemoveNonRelated_ToVolatile(ref result.m_funcs);
                // Re-linking on the filtered list restores indices that match positions;
                // references to dropped functions now find nothing.
                FindRelationshipsFast(result.m_funcs, result.m_sheetMap);

                // Step building needs the re-linked indices and throws if some functions never
                // become computable.
                result.m_steps = SplitCalculationClusters(ref result.m_funcs);

                return true;
            }
            {
                result = null;
                return false;
            }
        }

        /// <summary>
        /// Collects positions of functions whose formula contains RAND( or a name that
        /// VolatileFunctionsList accepts. The array is sized to the whole list and only its first
        /// count entries are filled. Each function is recorded at most once, because the name loop
        /// breaks on the first hit and is skipped when RAND( is found. Example: five functions
        /// where positions 1 and 4 match give count 2 and an array of 1, 4, 0, 0, 0.
        /// </summary>
        public static int FindVolatileFuncs_Indexes(ref List<CellFunc> funcs, out int[] indexes)
        {
            int count = 0;
            indexes = new int[funcs.Count];
            for (int j = 0; j < funcs.Count; j++)
            {
                var formula = funcs[j].Formula;
                if (formula != null)
                {
                    // Matches the literal text RAND( only, so RANDBETWEEN( is not caught by this
                    // test because a B, not a parenthesis, follows RAND.
                    if (formula.IndexOf("RAND(") > -1)
                    {
                        indexes[count++] = j;
                    }
                    else
                    {
                        foreach (var funcName in ExtractPossibleVolatileFunctionNames(formula))
                        {
                            if (VolatileFunctionsList.IsVolatile(funcName))
                            {
                                indexes[count++] = j;
                                break;
                            }
                        }
                    }
                }
            }
            return count;
        }

        /// <summary>
        /// Diagnostic run. It reads and positions the functions, then writes a formula listing, a
        /// binary location file and, when any exist, the volatile indices to fixed paths on drive
        /// D. Nothing here links, filters or builds steps, so PrecedentInds is not set by this
        /// method and m_steps stays null.
        /// </summary>
        public static bool RunOptimization2(string WorkbookPath, out OptimizationResults result)
        {
            result = new OptimizationResults();
            result.m_funcs = ReadFunctionsParallelSafe(WorkbookPath, out result.m_sheetMap);

            // Output names are built from the workbook file name; for example, Book1.xlsx gives
            // Book1.xlsx_FuncsLocations.bin inside the output folder.
            string Name = System.IO.Path.GetFileName(WorkbookPath);
            string outputFolder = @"D:/OptimizationResults/";

            if (result.m_funcs != null)
            {
                ConvertRefs_ToPositions(ref result.m_funcs, ref result.m_sheetMap);

                DependenciesOptimization.SaveFormulasEx(@"D:/FormulasEx_dNET.txt", ref result.m_funcs, ref result.m_sheetMap);

                PrintFuncCells(ref result.m_funcs, ref result.m_sheetMap);

                CellFuncUtils.SaveFuncsLocationsBinary(ref result.m_funcs, outputFolder + Name + "_FuncsLocations.bin");
                int[] indexes;
                var Cnt = FindVolatileFuncs_Indexes(ref result.m_funcs, out indexes);
                // Cnt, not indexes.Length, bounds the valid entries, because the array is sized to
                // the whole list.
                if (Cnt>0)
                    CellFuncUtils.SaveVolatileFuncsIndexes(indexes, Cnt, outputFolder + Name + "_VolatileFuncsIndexes.bin");

                return true;
            }
            else
            {
                result = null;
                return false;
            }
        }
        /// <summary>
        /// Rewrites a shared formula for another cell by shifting its relative references by the
        /// row and column distance between the two cells. Example: a master at C1 with =A1+$B$2
        /// adapted to C3 gives offsets of 2 rows and 0 columns, and returns =A3+$B$2.
        /// </summary>
        public static string AdaptFormula(string formula, string fromCell, string toCell)
        {
            var originalRef = CellReferenceHelper.Parse(fromCell);
            var targetRef = CellReferenceHelper.Parse(toCell);
            int rowOffset = targetRef.Row - originalRef.Row;
            int colOffset = targetRef.Column - originalRef.Column;
            // The pattern only sees uppercase columns of 1 to 3 letters followed by a 1 to 7 digit
            // row, so lowercase text and whole-row or whole-column references are left unchanged;
            // texts and quoted sheet names ('Q1 Data'!A1) are kept as they are.
            return Regex.Replace(formula, @"""[^""]*""|'(?:[^']|'')*'|(?<![A-Za-z0-9_])\$?[A-Z]{1,3}\$?[0-9]{1,7}(?![A-Za-z0-9_(])", match =>
            {
                // The first two alternatives consume a whole quoted span, so a cell-like run
                // inside it never reaches the reference branch.
                if (match.Value.StartsWith("\"") || match.Value.StartsWith("'"))
                    return match.Value;
                var displayRef = CellReferenceHelper.Parse(match.Value);

                // Each axis shifts on its own. A$1 moved two rows and one column becomes B$1,
                // because only its column is relative.
                int newRow = displayRef.RowAbsolute ? displayRef.Row : displayRef.Row + rowOffset;
                int newCol = displayRef.ColumnAbsolute ? displayRef.Column : displayRef.Column + colOffset;

                return CellReferenceHelper.ToAddress(
                    col: newCol,
                    row: newRow,
                    colAbs: displayRef.ColumnAbsolute,
                    rowAbs: displayRef.RowAbsolute
                );
            });
        }

        /// <summary>
        /// Single-threaded reader that resolves shared formulas while it walks each sheet in
        /// document order. An array formula gets its whole range, such as D2:D10, as its address,
        /// so one function stands for every cell of the array. Cells whose formula ends up null or
        /// empty are dropped, and an exception while reading one cell skips only that cell. Only
        /// the sheet index of the location is set here; ConvertRefs_ToPositions fills the
        /// coordinates.
        /// </summary>
        public static List<CellFunc> ReadFunctionsSequentially(string filePath, out Dictionary<string, int> sheetMap)
        {
            var result = new List<CellFunc>();
            var sheetNameMap = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(filePath, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;

                // Получаем все листы
                var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();
                // Names in workbook order; ExtractCellReferences uses their positions to expand
                // sheet ranges.
                var worksheetNames = sheets.Select(s => s.Name.Value).ToList();

                for (int i = 0; i < sheets.Count; i++)
                {
                    var sheet = sheets[i];
                    string sheetName = sheet.Name;
                    // TryAdd keeps the first index when two names compare equal ignoring case.
                    sheetNameMap.TryAdd(sheetName, i);

                    // A sheet whose part is not a worksheet part, such as a chart sheet, is
                    // skipped but keeps its index in the map.
                    var wsPart = workbookPart.GetPartById(sheet.Id) as WorksheetPart;
                    if (wsPart == null)
                        continue;

                    var worksheet = wsPart.Worksheet;
                    var sheetData = worksheet.Elements<SheetData>().FirstOrDefault();
                    if (sheetData == null)
                        continue;

                    // Словарь для хранения shared‑формул листа: ключ = SharedIndex, значение = (адрес ячейки‑мастер, формула)
                    var sharedFormulasMap = new Dictionary<int, (string address, string formula)>();

                    // The master map is new for each sheet and filled as cells are met. A
                    // dependent cell is resolved only if its master appears earlier on the same
                    // sheet; otherwise it gets no formula and is dropped.
                    foreach (var row in sheetData.Elements<Row>())
                    {
                        foreach (var cell in row.Elements<Cell>())
                        {
                            if (cell.CellFormula != null)
                            {
                                string formula = null;
                                string address = cell.CellReference;

                                try
                                {
                                    var cellFormula = cell.CellFormula;

                                    // Обработка массивных формул
                                    if (cellFormula.FormulaType != null && cellFormula.FormulaType.Value == CellFormulaValues.Array)
                                    {

                                        // The ref range replaces the single cell address; the
                                        // formula text itself is taken by the else branch below.
                                        if (cellFormula.Reference != null && !string.IsNullOrEmpty(cellFormula.Reference.Value))
                                            address = cellFormula.Reference.Value;
                                        
                                    }

                                    // Обработка общих формул
                                    if (cellFormula.FormulaType != null && cellFormula.FormulaType.Value == CellFormulaValues.Shared)
                                    {
                                        // A shared formula without a SharedIndex makes this line
                                        // throw, and the catch below turns that into a skipped
                                        // cell.
                                        int sharedIndex = (int)cellFormula.SharedIndex.Value;
                                        if (!string.IsNullOrEmpty(cellFormula.Text))
                                        {
                                            // Это "мастер" формулы
                                            sharedFormulasMap[sharedIndex] = (cell.CellReference, cellFormula.Text);
                                            // The master is itself recorded as a function with its
                                            // own text.
                                            formula = cellFormula.Text;
                                        }
                                        else
                                        {
                                            // Это зависимая ячейка
                                            if (sharedFormulasMap.TryGetValue(sharedIndex, out var masterInfo))
                                            {
                                                // Example: a master at B2 holding =A2*2, reached
                                                // from B5, gives =A5*2.
                                                formula = AdaptFormula(masterInfo.formula, masterInfo.address, cell.CellReference);
                                            }
                                        }
                                    }
                                    else
                                    {
                                        formula = cellFormula.Text;
                                    }
                                }
                                catch (Exception)
                                {
                                    continue; // Пропускаем ячейки с проблемными формулами
                                }

                                // Empty text also covers shared dependents whose master was not
                                // found.
                                if (!string.IsNullOrEmpty(formula))
                                {
                                    // References stay as text here, such as Sheet2!A1:B3 or C4;
                                    // they become rectangles later.
                                    var precedentRefs = ExtractCellReferences(formula, worksheetNames);

                                    var func = new CellFunc
                                    {
                                        CellAddress = address,
                                        Formula = formula,
                                        m_Location = new CellFunc.TRect
                                        {
                                            m_sheet_ind = i
                                        },
                                        PrecedentRefsLocations = new List<CellFunc.TRect>(),
                                        PrecedentRefs = precedentRefs
                                    };
                                    result.Add(func);
                                }
                            }
                        }
                    }
                }
            }

            // Copied into a plain dictionary with the same case-insensitive comparer, so later
            // lookups still ignore case.
            sheetMap = new Dictionary<string, int>(sheetNameMap, StringComparer.OrdinalIgnoreCase);
            return result;
        }

        /// <summary>
        /// Reader used by both Run methods. A sequential pre-pass records every shared-formula
        /// master, keyed by sheet index and shared index, and a parallel pass over the sheets then
        /// builds the functions. Because every master is already known, a dependent resolves even
        /// when it comes before its master in document order. Results go into a ConcurrentBag, so
        /// the order of the returned list is not fixed between runs, and every later index refers
        /// to that order.
        /// </summary>
        public static List<CellFunc> ReadFunctionsParallelSafe(string filePath, out Dictionary<string, int> sheetMap)
        {
            var result = new ConcurrentBag<CellFunc>();
            
            var sheetNameMap = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(filePath, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;
                var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();
                var worksheetNames = sheets.Select(s => s.Name.Value).ToList();

                // --- PRE-PASS: Собираем все "мастер-формулы" ---
                var sharedFormulasMap = new ConcurrentDictionary<(int SheetIndex, int SharedIndex), (string address, string formula)>();

                // The pre-pass runs on the calling thread and reads each worksheet's Worksheet, so
                // every part is loaded before the parallel pass uses it; it also fills the sheet
                // map.
                for (int i = 0; i < sheets.Count; i++)
                {
                    var sheet = sheets[i];
                    string sheetName = sheet.Name;
                    // Every sheet gets its index here, even one that is skipped below for lacking
                    // sheet data.
                    sheetNameMap.TryAdd(sheetName, i);

                    var sheetData = (workbookPart.GetPartById(sheet.Id) as WorksheetPart)?.Worksheet
                                    .Elements<SheetData>().FirstOrDefault();
                    if (sheetData == null)
                        continue;

                    // Descendants finds cells at any depth below SheetData, not only directly
                    // under Row elements.
                    foreach (var cell in sheetData.Descendants<Cell>())
                    {
                        var cellFormula = cell.CellFormula;
                        if (cellFormula != null
                            && cellFormula.FormulaType != null
                            && cellFormula.FormulaType.Value == CellFormulaValues.Shared
                            && !string.IsNullOrEmpty(cellFormula.Text))
                        {
                            int sharedIndex = (int)cellFormula.SharedIndex.Value;
                            // A repeated key overwrites, so the last master in document order wins
                            // for a given sheet and shared index.
                            sharedFormulasMap[(i, sharedIndex)] = (cell.CellReference, cellFormula.Text);
                        }
                    }
                }

                // --- SECOND PASS: Параллельно обрабатываем ячейки ---
                Parallel.For(0, sheets.Count, sheetIndex =>
                {
                    var sheet = sheets[sheetIndex];
                    // Parallel iterations only read the package and the pre-built maps and add to
                    // the concurrent bag; they share no other state.
                    if (!(workbookPart.GetPartById(sheet.Id) is WorksheetPart wsPart))
                        return;

                    var sheetData = wsPart.Worksheet.Elements<SheetData>().FirstOrDefault();
                    if (sheetData == null)
                        return;

                    foreach (var cell in sheetData.Descendants<Cell>())
                    {
                        if (cell.CellFormula == null)
                            continue;

                        string formula = null;
                        string address = cell.CellReference;

                        try
                        {
                            var cellFormula = cell.CellFormula;

                            // 1) у массивных формул есть Reference
                            if (cellFormula.FormulaType?.Value == CellFormulaValues.Array &&
                                !string.IsNullOrEmpty(cellFormula.Reference?.Value))
                            {
                                // Массивная формула, которая покрывает Reference.
                                address = cellFormula.Reference.Value;                                
                            }


                            // 2) обработка shared‑формул
                            if (cellFormula.FormulaType?.Value == CellFormulaValues.Shared)
                            {
                                // As in the sequential reader, a missing SharedIndex throws and
                                // the catch skips the cell.
                                int sharedIndex = (int)cellFormula.SharedIndex.Value;

                                if (!string.IsNullOrEmpty(cellFormula.Text))
                                {
                                    formula = cellFormula.Text;
                                }
                                else
                                {
                                    // ищем мастер‑ячейку
                                    if (sharedFormulasMap.TryGetValue((sheetIndex, sharedIndex), out var master))
                                    {
                                        // The dependent's text comes from the master with its
                                        // relative references shifted, as AdaptFormula does.
                                        formula = AdaptFormula(master.formula, master.address, cell.CellReference);
                                    }
                                }
                            }
                            else
                            {
                                formula = cellFormula.Text;
                            }
                        }
                        catch (Exception)
                        {
                            continue;
                        }

                        // Unresolved dependents and empty formulas produce no function.
                        if (!string.IsNullOrEmpty(formula))
                        {
                            var precedentRefs = ExtractCellReferences(formula, worksheetNames);

                            result.Add(new CellFunc
                            {
                                CellAddress = address,
                                Formula = formula,
                                m_Location = new CellFunc.TRect { m_sheet_ind = sheetIndex },
                                PrecedentRefsLocations = new List<CellFunc.TRect>(),
                                PrecedentRefs = precedentRefs
                            });
                        }
                    }
                });
            }

            sheetMap = new Dictionary<string, int>(sheetNameMap, StringComparer.OrdinalIgnoreCase);
            // Snapshot of the bag; the order of sheets, and of cells within a sheet, is not
            // guaranteed.
            return result.ToList();
        }

        /// <summary>
        /// Variant that takes each formula cell's own text and does not expand shared formulas.
        /// Dependent cells of a shared group have empty text, so they produce no function; only
        /// masters and ordinary formulas remain. The sheet map is filled inside the parallel loop,
        /// which is why it is a concurrent dictionary.
        /// </summary>
        public static List<CellFunc> ReadFunctionsParallelSafe_withoutShared(string filePath, out Dictionary<string, int> sheetMap)
        {
            var result = new ConcurrentBag<CellFunc>();
            var sheetNameMap = new ConcurrentDictionary<string, int>(StringComparer.OrdinalIgnoreCase);

            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(filePath, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;
                var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();
                var worksheetNames = sheets.Select(s => s.Name.Value).ToList();

                // Worksheet parts load on first use from the one package, which is not safe across
                // threads: load them here, one after another, before the parallel pass reads them.
                foreach (var sheet in sheets)
                    _ = (workbookPart.GetPartById(sheet.Id) as WorksheetPart)?.Worksheet;

                Parallel.For(0, sheets.Count, sheetIndex =>
                {
                    var sheet = sheets[sheetIndex];
                    string sheetName = sheet.Name;
                    sheetNameMap.TryAdd(sheetName, sheetIndex);

                    var wsPart = workbookPart.GetPartById(sheet.Id) as WorksheetPart;
                    if (wsPart == null)
                        return;

                    var sheetData = wsPart.Worksheet.Elements<SheetData>().FirstOrDefault();
                    if (sheetData == null)
                        return;

                    // Перебираем все ячейки
                    foreach (var cell in sheetData.Descendants<Cell>())
                    {
                        if (cell.CellFormula == null)
                            continue;

                        string formula = null;
                        string address = cell.CellReference;

                        try
                        {
                            var cellFormula = cell.CellFormula;

                            if (cellFormula.FormulaType != null &&
                                cellFormula.FormulaType.Value == CellFormulaValues.Array)
                            {
                                // Array formulas take their ref range as the address, as in the
                                // other readers.
                                if (cellFormula.Reference != null && !string.IsNullOrEmpty(cellFormula.Reference.Value))
                                    address = cellFormula.Reference.Value;                                    
                            }
                            formula = cellFormula.Text;
                        }
                        catch (Exception)
                        {
                            continue; // Пропускаем проблемные ячейки
                        }

                        if (!string.IsNullOrEmpty(formula))
                        {
                            var precedentRefs = ExtractCellReferences(formula, worksheetNames);

                            result.Add(new CellFunc
                            {
                                CellAddress = address,
                                Formula = formula,
                                m_Location = new CellFunc.TRect { m_sheet_ind = sheetIndex },
                                PrecedentRefsLocations = new List<CellFunc.TRect>(),
                                PrecedentRefs = precedentRefs
                            });
                        }
                    }
                });
            }
            sheetMap = new Dictionary<string, int>(sheetNameMap, StringComparer.OrdinalIgnoreCase);
            return result.ToList();
        }

        /// <summary>
        /// Turns each function's text address into a zero-based rectangle, and each text reference
        /// into a rectangle on a resolved sheet. A reference without a prefix uses the function's
        /// own sheet. A prefixed reference whose sheet is not in the map is dropped, as is any text
        /// that does not parse as a cell or range, such as function names or numbers picked up by
        /// ExtractCellReferences. Both parameters are passed by ref, but only their elements
        /// change.
        /// </summary>
        public static void ConvertRefs_ToPositions(ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            foreach (var func in funcs)
            {
                // --- Парсинг текущего адреса ячейки ---
                int row1, col1, row2, col2;
                // Example: the array address D2:E10 gives rows 1..9 and columns 3..4.
                if (TryParseCellRange(func.CellAddress, out row1, out col1, out row2, out col2))
                {
                    func.m_Location.m_sheet_ind = func.m_Location.m_sheet_ind;
                    func.m_Location.m_y1 = row1;
                    func.m_Location.m_x1 = col1;
                    func.m_Location.m_y2 = row2;
                    func.m_Location.m_x2 = col2;
                }
                else
                {
                    // Если не удалось распарсить адрес – помечаем координаты как невалидные
                    func.m_Location = new CellFunc.TRect { m_x1 = -1, m_y1 = -1, m_x2 = -1, m_y2 = -1 };
                }

                // Rebuilt from scratch, so calling this twice does not duplicate locations.
                func.PrecedentRefsLocations = new List<CellFunc.TRect>();
                // --- Обработка предков ---
                // Каждый адрес может быть вида "Sheet1!A1" или просто "A1"
                foreach (var refAddress in func.PrecedentRefs)
                {
                    string addr = refAddress;
                    // The default sheet is the function's own; a prefix overrides it.
                    int sheetIndex = func.m_Location.m_sheet_ind;

                    // Если указан лист, попробуем его найти в карте
                    if (refAddress.Contains("!"))
                    {
                        var parts = refAddress.Split('!');
                        // Quotes are trimmed, so 'My Sheet'!A1 and My Sheet!A1 both look up My
                        // Sheet, and the map ignores case.
                        string sheetName = parts[0].Trim('\'');
                        addr = parts[1];

                        // An unknown sheet name drops only this reference, not the function.
                        if (!sheetMap.TryGetValue(sheetName, out sheetIndex))                            
                            continue;
                    }

                    if (TryParseCellRange(addr, out row1, out col1, out row2, out col2))
                    {
                        func.PrecedentRefsLocations.Add(new CellFunc.TRect
                        {
                            m_x1 = col1,
                            m_y1 = row1,
                            m_x2 = col2,
                            m_y2 = row2,
                            m_sheet_ind = sheetIndex
                        });
                    }
                }
            }
        }

        /// <summary>
        /// Разбирает строку с адресом ячейки или диапазоном в индексы (строка, столбец).
        /// Например, "B3" вернёт (2, 1) и "B3:C6" вернёт (2, 1, 5, 2).
        /// Индексы начинаются с 0.
        /// </summary>
        internal static bool TryParseCellRange(string cellRef, out int row1, out int col1, out int row2, out int col2)
        {
            // Outputs start at -1. A false result can still leave the first corner filled when
            // only the second part fails to parse.
            row2 = col2 = row1 = col1 = -1;
            // Разбиваем строку по символу ':' (для диапазонов)
            string[] parts = cellRef.Split(':');
            // More than one colon, as in A1:B2:C3, gives three parts and is rejected by the final
            // return.
            if (parts.Length == 1)
            {
                // Одна ячейка – диапазон равен одной клетке
                if (TryParseCellAddress(parts[0], out row1, out col1))
                {
                    row2 = row1;
                    col2 = col1;
                    return true;
                }
                return false;
            }
            else if (parts.Length == 2)
            {
                // Example: C6:B3 parses as rows 5 and 2 and columns 2 and 1, and is normalized
                // below to rows 2..5 and columns 1..2, the same rectangle as B3:C6.
                if (TryParseCellAddress(parts[0], out row1, out col1) &&
                    TryParseCellAddress(parts[1], out row2, out col2))
                {
                    // Если диапазон задан в обратном порядке – поменяем местами
                    if (row2 < row1) { var t = row1; row1 = row2; row2 = t; }
                    if (col2 < col1) { var t = col1; col1 = col2; col2 = t; }
                    return true;
                }
                return false;
            }
            return false;
        }

        /// <summary>
        /// Разбирает адрес одной ячейки, например "B3", в индексы (строка, столбец).
        /// Предполагается, что:
        ///  - колонки кодируются буквами (A…Z, AA, AB, и т.д.) без учёта регистра,
        ///  - номер строки – десятичное число (начинается с 1),
        ///  - возможно наличие знака '$'.
        /// </summary>
        private static bool TryParseCellAddress(string address, out int row, out int col)
        {
            // Accepts one optional $ before the letters and one before the digits, and nothing
            // after the digits. Example: $AB$12 gives letters AB = 1*26 + 2 = 28 and row 12, which
            // are returned as column 27 and row 11.
            row = col = -1;
            if (string.IsNullOrEmpty(address))
                return false;

            int i = 0;
            int len = address.Length;

            // Пропускаем знак доллара, если есть
            if (i < len && address[i] == '$')
                i++;

            // Читаем колонку
            int start = i;
            // char.IsLetter also accepts non-Latin letters; ColumnNameToIndex then returns -1 and
            // the address is rejected.
            while (i < len && char.IsLetter(address[i]))
                i++;
            if (start == i)
                return false;
            // Upper-casing lets lowercase letters through as columns, so b3 parses like B3.
            string colStr = address.Substring(start, i - start).ToUpperInvariant();

            // Пропускаем знак '$' перед номером строки
            if (i < len && address[i] == '$')
                i++;

            // Читаем номер строки
            start = i;
            while (i < len && char.IsDigit(address[i]))
                i++;
            if (start == i)
                return false;
            string rowStr = address.Substring(start, i - start);

            // Если после номера строки что-то осталось – некорректный адрес
            if (i != len)
                return false;

            // A digit run too long for int fails TryParse, so such a row is rejected rather than
            // wrapped.
            if (!int.TryParse(rowStr, out int rowNumber))
                return false;

            // Преобразуем буквенное обозначение колонки в индекс (A=1, B=2, …)
            int colIndex = ColumnNameToIndex(colStr);
            // Row 0, as in A0, is rejected.
            if (colIndex < 0 || rowNumber < 1)
                return false;

            // Индексы должны начинаться с 0
            col = colIndex - 1;
            row = rowNumber - 1;
            return true;
        }

        /// <summary>
        /// Преобразует имя колонки в числовой индекс.
        /// Например, "A" -> 1, "B" -> 2, ..., "Z" -> 26, "AA" -> 27 и т.д.
        /// </summary>
        private static int ColumnNameToIndex(string columnName)
        {
            // Base 26 without a zero digit: the total is multiplied by 26 and each letter adds
            // 1..26. For example, ZZ = 26*26 + 26 = 702 and AAA = 27*26 + 1 = 703.
            int index = 0;
            string name = columnName.ToUpperInvariant();
            for (int i = 0; i < name.Length; i++)
            {
                char c = name[i];
                if (c < 'A' || c > 'Z')
                    return -1;
                index = index * 26 + (c - 'A' + 1);
            }
            return index;
        }

        /// <summary>
        /// Reader without a sheet map, shared-formula expansion or per-cell exception handling.
        /// Each formula cell contributes its own text and its single cell address, whatever the
        /// formula type, so shared dependents keep their empty text and array formulas are not
        /// widened to their range.
        /// </summary>
        public static List<CellFunc> ReadFunctions(string filePath)
        {
            var result = new ConcurrentBag<CellFunc>();

            using (SpreadsheetDocument doc = SpreadsheetDocument.Open(filePath, false))
            {
                WorkbookPart workbookPart = doc.WorkbookPart;

                var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();

                var worksheetNames = sheets.Select(s => s.Name.Value).ToList();

                // Worksheet parts load on first use from the one package, which is not safe across
                // threads: load them here, one after another, before the parallel pass reads them.
                foreach (var sheet in sheets)
                    _ = (workbookPart.GetPartById(sheet.Id) as WorksheetPart)?.Worksheet;

                Parallel.For(0, sheets.Count, sheetIndex =>
                {
                    var sheet = sheets[sheetIndex];
                    var worksheetPart = workbookPart.GetPartById(sheet.Id) as WorksheetPart;
                    if (worksheetPart == null)
                        return;

                    var worksheet = worksheetPart.Worksheet;
                    var sheetData = worksheet.Elements<SheetData>().FirstOrDefault();
                    if (sheetData == null)
                        return;

                    foreach (var row in sheetData.Elements<Row>())
                    {
                        foreach (var cell in row.Elements<Cell>())
                        {
                            if (cell.CellFormula != null)
                            {
                                string formulaText = cell.CellFormula.Text;
                                string address = cell.CellReference;

                                var precedentRefs = ExtractCellReferences(formulaText, worksheetNames);

                                var func = new CellFunc
                                {
                                    CellAddress = address,
                                    Formula = formulaText,
                                    m_Location = new CellFunc.TRect
                                    {
                                        m_sheet_ind = sheetIndex
                                    },
                                    PrecedentRefsLocations = new List<CellFunc.TRect>(),
                                    PrecedentRefs = precedentRefs
                                };

                                result.Add(func);
                            }
                        }
                    }
                });
            }

            return result.ToList();
        }

        /// <summary>
        /// Парсит формулу и возвращает список ссылок вида "Sheet1" или "Sheet1!A1:B3".
        /// </summary>
        public static List<string> ExtractCellReferences(string formula, List<string> worksheetNames)
        {
            // Single left-to-right scan. At each position it first tries a sheet prefix: either
            // quoted text up to a quote followed by !, or a bare run of letters, digits and
            // underscores followed by !. It then reads a run of letters, digits and $ as a cell,
            // optionally followed by a colon and a second run. Any run is collected, not only
            // addresses: =SUM(Sheet2!A1:B3)+C4 yields SUM, Sheet2!A1:B3 and C4, and
            // ConvertRefs_ToPositions later drops SUM because it has no row number.
            var refs = new List<string>();

            int i = 0;
            int len = formula.Length;

            // Local function that shares i with the loop; it moves i past the run, or returns null
            // without moving when no run starts here.
            string ReadCell()
            {
                var start = i;
                while (i < len && (char.IsLetterOrDigit(formula[i]) || formula[i] == '$'))
                    i++;
                if (i == start) return null;
                return formula.Substring(start, i - start);
            }

            while (i < len)
            {
                // start marks where this token began and is used to restart after a failed quoted
                // prefix.
                int start = i;
                string sheet = null;
                bool hasSheet = false;

                // Определение имени листа
                if (formula[i] == '\'')
                {
                    i++; int nameStart = i;
                    // Stops only at a quote directly followed by !, so any other quote becomes
                    // part of the name; a quote that is the last character ends the loop through
                    // the length check.
                    while (i < len && (formula[i] != '\'' || (i + 1 < len && formula[i + 1] != '!')))
                        i++;
                    // Both the closing quote and the ! must be present; otherwise the quote is
                    // treated as plain text.
                    if (i < len - 1 && formula[i] == '\'' && formula[i + 1] == '!')
                    {
                        sheet = formula.Substring(nameStart, i - nameStart);
                        i += 2;
                        hasSheet = true;
                    }
                    else
                    {
                        // Not a sheet prefix: scanning restarts one past the opening quote, so the
                        // quoted text is read as ordinary tokens.
                        i = start + 1;
                    }
                }
                else
                {
                    int id = i;
                    while (i < len && (char.IsLetterOrDigit(formula[i]) || formula[i] == '_'))
                        i++;
                    if (i < len && formula[i] == '!')
                    {
                        // Example: Data_2!C7 gives the sheet Data_2, and reading continues at C.
                        sheet = formula.Substring(id, i - id);
                        i++;
                        hasSheet = true;
                    }
                    else
                    {
                        // Rewind so the same run is read again as a cell candidate.
                        i = id;
                    }
                }

                // Чтение первой ячейки
                string first = ReadCell();
                if (first == null)
                {
                    // Only a character that cannot start a run, such as an operator, a parenthesis
                    // or a quote mark, is skipped, one at a time.
                    i++; // пропускаем неподходящий символ
                    continue;
                }

                string range = null;
                // Проверка диапазона
                if (i < len && formula[i] == ':')
                {
                    i++;
                    // If nothing readable follows the colon, range stays null and only the first
                    // cell is kept.
                    range = ReadCell();
                }

                // Формируем адрес
                string cellRef = range != null ? first + ":" + range : first;
                if (hasSheet)
                {
                    // Only a quoted prefix can hold a colon, because the bare-name loop stops at
                    // one.
                    if (sheet.Contains(":"))
                    {
                        // парсим диапазон вида "Sheet1:Sheet3"
                        var parts = sheet.Split(':');
                        string startSheet = parts[0], endSheet = parts[1];

                        int idx1 = worksheetNames.IndexOf(startSheet);
                        int idx2 = worksheetNames.IndexOf(endSheet);

                        // Example: with sheets Jan, Feb and Mar in that order, 'Jan:Mar'!B2 adds
                        // Jan!B2, Feb!B2 and Mar!B2. Names are matched exactly, including case,
                        // and reversed or unknown names fall through to the else branch.
                        if (idx1 != -1 && idx2 != -1 && idx1 <= idx2)
                        {
                            // все листы в диапазоне включительно
                            for (int j = idx1; j <= idx2; j++)
                            {
                                // Expanded names are written without quotes; later parsing trims
                                // quotes anyway, so both forms resolve the same way.
                                refs.Add(worksheetNames[j] + "!" + cellRef);
                            }
                        }
                        else
                        {
                            // неизвестные имена, оставляем как есть (с кавычками)
                            refs.Add($"'{sheet}'!" + cellRef);
                        }
                    }
                    else
                    {
                        // обычный лист
                        refs.Add(sheet + "!" + cellRef);
                    }
                }
                else
                {
                    // References without a prefix stay bare and are later placed on the function's
                    // own sheet.
                    refs.Add(cellRef);
                }
            }

            return refs;
        }

        public static void PrintFuncCells(ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            // Inverts the map from index to name; ToDictionary requires each sheet index to appear
            // once.
            var sheetIndexToName = sheetMap.ToDictionary(pair => pair.Value, pair => pair.Key);
            if (funcs == null || funcs.Count == 0)
            {
                return;
            }

            for (int i = 0; i < funcs.Count; i++)
            {
                var func = funcs[i];
                var location = func.m_Location;

                // Адрес ячейки в формате "[x, y] - [x, y]"
                string locationStr = (location.m_x1 == location.m_x2 && location.m_y1 == location.m_y2)
                    ? $"[{location.m_x1}, {location.m_y1}]"
                    : $"[{location.m_x1}, {location.m_y1}] - [{location.m_x2}, {location.m_y2}]";

                // Предшествующие ссылки
                string precedentRefsStr = (func.PrecedentRefs != null && func.PrecedentRefs.Count > 0)
                    ? string.Join(", ", func.PrecedentRefs)
                    : "None";

                string precedentIndsStr = (func.PrecedentInds != null && func.PrecedentInds.Count > 0)
                    ? string.Join(", ", func.PrecedentInds)
                    : "None";

                // Определяем имя листа
                string sheetName;                
                sheetIndexToName.TryGetValue(location.m_sheet_ind, out sheetName);
            }
        }

        /// <summary>
        /// Inverts the sheet map, keeping the first name seen for each index, then visits every
        /// function of every step. PrecedentInds must be set on each listed function, because its
        /// Count is read without a null check.
        /// </summary>
        public static void PrintSteps(ref List<CalcStep> steps, ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            // Создаем словарь для перевода индекса листа в имя
            var sheetIndexToName = new Dictionary<int, string>();
            foreach (var pair in sheetMap)
            {
                // Если для данного индекса еще не записано имя, сохраняем его
                if (!sheetIndexToName.ContainsKey(pair.Value))
                {
                    sheetIndexToName[pair.Value] = pair.Key;
                }
            }

            // Перебираем все шаги расчета
            for (int i = 0; i < steps.Count; i++)
            {
                var step = steps[i];
                // Определяем имя листа по его индексу
                string sheetName = "Unknown";
                sheetIndexToName.TryGetValue(step.SheetIndex, out sheetName);
                // проходим по всем ячейкам
                foreach (var ind in step.FunctionIndices)
                {
                    var func = funcs[ind];

                    string precedentIndsStr = (func.PrecedentInds.Count > 0)
                        ? string.Join(", ", func.PrecedentInds)
                        : "None";

                }
            }
        }

        /// <summary>
        /// Grid linker that maps every covered cell to all functions covering it, so overlapping
        /// array ranges all count as precedents. It needs the rectangles from
        /// ConvertRefs_ToPositions and parses the text references again, visiting each cell of a
        /// referenced range, so the cost grows with the range's area.
        /// </summary>
        public static void FindRelationships(ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            var gridsBySheet = new Dictionary<int, Dictionary<(int x, int y), List<int>>>();

            for (int i = 0; i < funcs.Count; i++)
            {
                var loc = funcs[i].m_Location;
                // One grid per sheet, created on first use.
                if (!gridsBySheet.TryGetValue(loc.m_sheet_ind, out var grid))
                {
                    grid = new Dictionary<(int x, int y), List<int>>();
                    gridsBySheet[loc.m_sheet_ind] = grid;
                }

                for (int x = loc.m_x1; x <= loc.m_x2; x++)
                    for (int y = loc.m_y1; y <= loc.m_y2; y++)
                    {
                        var key = (x, y);
                        if (!grid.TryGetValue(key, out var list))
                        {
                            list = new List<int>();
                            grid[key] = list;
                        }
                        // Every function covering the cell is listed, so overlapping arrays share
                        // cells.
                        list.Add(i);
                    }
            }

            for (int i = 0; i < funcs.Count; i++)
            {
                var parent = funcs[i];
                int parentSheet = parent.m_Location.m_sheet_ind;
                // Чтобы избежать ссылки на саму себя
                parent.PrecedentInds = new List<int>();

                // Для каждого предшествующего адреса парсим диапазон и ищем пересечения
                foreach (var prec in parent.PrecedentRefs)
                {
                    // Разделяем на имя листа и адрес
                    int refSheetInd = parentSheet;
                    string addr = prec;
                    if (prec.Contains("!"))
                    {
                        var parts = prec.Split('!');
                        var sheetName = parts[0].Trim('\'');
                        addr = parts[1];
                        if (!sheetMap.TryGetValue(sheetName, out refSheetInd))
                            continue;
                    }

                    // References to a sheet with no functions, and text that is not a cell or
                    // range, contribute nothing.
                    if (TryParseCellRange(addr, out int r1, out int c1, out int r2, out int c2) &&
                        gridsBySheet.TryGetValue(refSheetInd, out var grid))
                    {
                        // The per-reference set lists a function once even when several cells of
                        // the range map to it.
                        var pind = new HashSet<int>();
                        for (int x = c1; x <= c2; x++)
                            for (int y = r1; y <= r2; y++)
                            {
                                if (grid.TryGetValue((x, y), out var list))
                                {
                                    foreach (var ind in list)
                                        pind.Add(ind);
                                }
                            }
                        // Self-references are skipped, so a function whose own range lies inside
                        // the reference is not its own precedent.
                        foreach (var ind in pind)
                            if (ind != i) parent.PrecedentInds.Add(ind);
                    }
                }
            }
        }

        /// <summary>
        /// Sweep version: per sheet, events are sorted by coordinate, and a reference matches
        /// functions whose rows overlap and whose columns overlap. The row arrays hold y (row) values
        /// and the column arrays hold x (column) values, the numbers they are queried with.
        /// </summary>
        public static void FindRelationshipsFast(List<CellFunc> funcs, Dictionary<string, int> sheetMap)
        {
            // 1) Подготовка событий по координатам
            var rowStarts = funcs.Select((f, id) => (sheet: f.m_Location.m_sheet_ind, val: f.m_Location.m_y1, id))
                     .OrderBy(t => (t.sheet, t.val))
                     .ToArray();
            // Four views of the same functions, each sorted by sheet and then by one edge: the
            // starts hold the top row or left column, and the ends hold the bottom row or right
            // column. They are only read during the parallel loop below.
            var rowEnds = funcs.Select((f, id) => (sheet: f.m_Location.m_sheet_ind, val: f.m_Location.m_y2, id))
                     .OrderBy(t => (t.sheet, t.val))
                     .ToArray();

            var colStarts = funcs.Select((f, id) => (sheet: f.m_Location.m_sheet_ind, val: f.m_Location.m_x1, id))
                     .OrderBy(t => (t.sheet, t.val))
                     .ToArray();
            var colEnds = funcs.Select((f, id) => (sheet: f.m_Location.m_sheet_ind, val: f.m_Location.m_x2, id))
                     .OrderBy(t => (t.sheet, t.val))
                     .ToArray();

            // 2) Параллельная обработка всех функций
            Parallel.For(0, funcs.Count, i =>
            {
                // Each iteration writes only its own function's PrecedentInds, so iterations share
                // no mutable state.
                var parent = funcs[i];
                var pindSet = new HashSet<int>();
                int parentSheet = parent.m_Location.m_sheet_ind;

                foreach (var prec in parent.PrecedentRefs)
                {
                    // Определяем лист и адрес
                    int refSheetInd = parentSheet;
                    string addr = prec;
                    if (prec.Contains("!"))
                    {
                        var parts = prec.Split('!');
                        var sheetName = parts[0].Trim('\'');
                        addr = parts[1];
                        if (!sheetMap.TryGetValue(sheetName, out refSheetInd))
                            continue;
                    }

                    if (TryParseCellRange(addr, out int r1, out int c1, out int r2, out int c2))
                    {
                        // rows picks functions on that sheet whose row span overlaps r1..r2, and
                        // cols does the same for columns; their intersection is the set whose
                        // rectangle meets the reference. Example: for reference B3:C6 (rows 2..5,
                        // columns 1..2), a function at D4 (row 3, column 3) is in rows but not in
                        // cols, so it is not linked.
                        var rows = FindOverlappingRange(rowStarts, rowEnds, refSheetInd, r1, r2);
                        var cols = FindOverlappingRange(colStarts, colEnds, refSheetInd, c1, c2);

                        foreach (var ind in rows.Intersect(cols))
                        {
                            if (ind != i)
                                pindSet.Add(ind);
                        }
                    }
                }

                parent.PrecedentInds = pindSet.ToList();
            });
        }

        /// <summary>
        /// Linker that RunOptimization runs first. It maps every covered cell on every sheet to the
        /// first function, in list order, that covers it, then looks up each cell inside every
        /// precomputed reference rectangle. It needs ConvertRefs_ToPositions to have filled both
        /// location kinds. The set lists each precedent once per function, and a function is never
        /// its own precedent.
        /// </summary>
        public static void FindRelationshipsGrdBased(List<CellFunc> funcs,  Dictionary<string, int> sheetMap)
        {
            var grdMap = new Dictionary<(int sheet,int x,int y),int>();
            for (int i = 0; i < funcs.Count; i++)
            {
                var cell = funcs[i];
                int sheet = cell.m_Location.m_sheet_ind;
                for (int x = cell.m_Location.m_x1;
                     x <= cell.m_Location.m_x2;
                     x++)
                for (int y = cell.m_Location.m_y1;
                     y <= cell.m_Location.m_y2;
                     y++)
                {
                    var key = (sheet, x, y);
                    // Keeps the first owner; a later function overlapping this cell cannot be
                    // reached through it.
                    if (!grdMap.ContainsKey(key))
                        grdMap[key] = i;
                }
            }
            for (int i = 0; i < funcs.Count; i++)
            {
                var cell = funcs[i];
                var pind = new HashSet<int>();
                foreach (var prec in cell.PrecedentRefsLocations)
                {
                    int sheet = prec.m_sheet_ind;
                    // Every cell of the reference rectangle is probed, so A1:A1000 means 1000
                    // lookups.
                    for (int x = prec.m_x1; x <= prec.m_x2; x++)
                        for (int y = prec.m_y1; y <= prec.m_y2; y++)
                        {
                            var key = (sheet, x, y);
                            if (grdMap.TryGetValue(key, out int pInd)
                                && pInd != i)
                            {
                                pind.Add(pInd);
                            }
                        }
                }
                // Сохраняем индексы в свойство PrecedentInds
                cell.PrecedentInds = pind.ToList();
            }
        }

        /// <summary>
        /// Returns ids on the given sheet whose start is at most endVal and whose end is at least
        /// startVal. Ids are taken from both arrays and matched by id, so the arrays need not
        /// share an order.
        /// </summary>
        private static HashSet<int> FindOverlappingRange(
            (int sheet, int val, int id)[] starts,
            (int sheet, int val, int id)[] ends,
            int sheetIndex,
            int startVal,
            int endVal)
        {
            var set = new HashSet<int>();
            // starts is sorted by sheet and then value, so each position before endIdx lies on an
            // earlier sheet or has a start of at most endVal; the sheet check below removes the
            // earlier sheets.
            int endIdx = LowerBound(starts, sheetIndex, endVal + 1);
            // First position on this sheet whose end is at least startVal; collection runs from
            // there until the sheet changes.
            int startIdx = LowerBound(ends, sheetIndex, startVal);
            var endedAfter = new HashSet<int>();
            // ends is sorted by sheet first, so this sheet's entries stop at the first entry of
            // another sheet.
            for (int k = startIdx; k < ends.Length && ends[k].sheet == sheetIndex; k++)
                endedAfter.Add(ends[k].id);
            // Example: for the query 2..4, function A spans 0..3 and function B spans 5..6 on that
            // sheet. A starts at 0 and ends at 3, so it is kept; B starts at 5, which is past
            // endIdx, so it is never scanned.
            for (int k = LowerBound(starts, sheetIndex, int.MinValue); k < endIdx; k++)
            {
                if (k >= 0 && k < starts.Length && starts[k].sheet == sheetIndex && endedAfter.Contains(starts[k].id))
                    set.Add(starts[k].id);
            }
            return set;
        }

        /// <summary>
        /// Binary search for the first entry not less than (sheet, coord) in sheet-then-value
        /// order; it returns arr.Length when every entry is smaller. With coord int.MinValue it
        /// finds the first entry of the sheet.
        /// </summary>
        private static int LowerBound(
            (int sheet, int val, int id)[] arr, int sheet, int coord)
        {
            int left = 0, right = arr.Length;
            while (left < right)
            {
                int mid = (left + right) / 2;
                var cur = arr[mid];
                // The sheet decides first; the value only breaks ties within the same sheet.
                if (cur.sheet < sheet || (cur.sheet == sheet && cur.val < coord))
                    left = mid + 1;
                else
                    right = mid;
            }
            return left;
        }

        /// <summary>
        /// Keeps only the functions that are volatile by name, or reach a volatile one through
        /// PrecedentInds, and replaces the list with them in their old relative order. Only the
        /// name check of ExtractPossibleVolatileFunctionNames is used here, not the RAND( text
        /// check of FindVolatileFuncs_Indexes. PrecedentInds must be set on every function on
        /// entry, and its values are not remapped, so they no longer match positions afterwards.
        /// </summary>
        public static void RemoveNonRelated_ToVolatile(ref List<CellFunc> funcs)
        {
            HashSet<int> startVolatileIndices = new HashSet<int>();
            for (int i = 0; i < funcs.Count; i++)
            {
                var formula = funcs[i].Formula;
                if (formula == null) continue;

                foreach (var funcName in ExtractPossibleVolatileFunctionNames(formula))
                {
                    if (VolatileFunctionsList.IsVolatile(funcName))
                    {
                        startVolatileIndices.Add(i);
                        break;
                    }
                }
            }

            // Reverse edges: for each precedent, the functions that read it.
            var reverseDeps = new Dictionary<int, List<int>>();
            for (int i = 0; i < funcs.Count; i++)
            {
                foreach (var dep in funcs[i].PrecedentInds)
                {
                    if (!reverseDeps.TryGetValue(dep, out var list))
                    {
                        list = new List<int>();
                        reverseDeps[dep] = list;
                    }
                    list.Add(i);
                }
            }

            var relatedToVolatile = new HashSet<int>(startVolatileIndices);
            var queue = new Queue<int>(startVolatileIndices);

            // Breadth-first walk from the volatile set along reverse edges. Add returns false for
            // an index already seen, so each function is queued once even with cycles. Example: if
            // C reads B and B reads the volatile A, then A, B and C are kept; a function that
            // reads none of them is kept only if it is volatile itself.
            while (queue.Count > 0)
            {
                int current = queue.Dequeue();
                if (reverseDeps.TryGetValue(current, out var dependents))
                {
                    foreach (var dependentInd in dependents)
                    {
                        if (relatedToVolatile.Add(dependentInd))
                            queue.Enqueue(dependentInd);
                    }
                }
            }

            // Reassigning the ref parameter hands the caller a new list.
            funcs = funcs.Where((f, index) => relatedToVolatile.Contains(index)).ToList();
        }

        /// <summary>
        /// For each case-insensitive occurrence of the fixed prefix, yields the text from the
        /// prefix up to the next opening parenthesis, trimmed, so the yielded name still starts
        /// with the prefix. Scanning resumes after that parenthesis and stops altogether once an
        /// occurrence has no parenthesis after it. The method is lazy, so a caller that breaks
        /// early also stops the scan.
        /// </summary>
        private static IEnumerable<string> ExtractPossibleVolatileFunctionNames(string formula)
        {
            const string Prefix = "_xll.Lantario";

            int searchIndex = 0;
            while ((searchIndex = formula.IndexOf(Prefix, searchIndex, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                int start = searchIndex;
                int openParenIndex = formula.IndexOf('(', start);
                if (openParenIndex == -1)
                    break;

                string funcName = formula.Substring(start, openParenIndex - start).Trim();
                if (!string.IsNullOrEmpty(funcName))
                {
                    yield return funcName;
                }

                searchIndex = openParenIndex + 1; // продолжить сканирование после текущей скобки
            }
        }

        /// <summary>
        /// Greedy layering. Each round, for every sheet, it grows the largest set of pending
        /// functions whose precedents are already computed or inside the set, repeating passes
        /// until nothing more is added. The sheet with the biggest set becomes the next step, and
        /// its functions count as computed; a tie keeps the sheet met first in dictionary
        /// enumeration. If no sheet can add anything while functions remain, because precedents
        /// form a cycle or point outside the list, it throws InvalidOperationException.
        /// </summary>
        public static List<CalcStep> SplitCalculationClusters(ref List<CellFunc> funcs)
        {
            int n = funcs.Count;
            List<CalcStep> calculationSteps = new List<CalcStep>();

            // Группируем функции по листам
            var sheetGroups = new Dictionary<int, List<int>>();
            // Per-sheet index lists in list order; the order in which sheets are first met also
            // sets the enumeration order used to break ties.
            for (int idx = 0; idx < n; idx++)
            {
                int sheet = funcs[idx].m_Location.m_sheet_ind;
                if (!sheetGroups.ContainsKey(sheet))
                    sheetGroups[sheet] = new List<int>();
                sheetGroups[sheet].Add(idx);
            }

            // Процесс адаптивного формирования групп
            var computed = new HashSet<int>(); // вычисленные ячейки
            // Example: A1 and A2 on sheet 0, with A2 reading A1, and B1 on sheet 1 reading A2. In
            // round one, sheet 0 gives A1 and A2 while sheet 1 gives nothing, so step one is sheet
            // 0; round two gives a step on sheet 1 with B1.
            var notComputed = new HashSet<int>(Enumerable.Range(0, n));

            while (notComputed.Count > 0)
            {
                int bestSheet = -1;
                List<int> bestGroup = new List<int>();

                foreach (var sheetEntry in sheetGroups)
                {
                    int sheet = sheetEntry.Key;
                    var candidateGroup = new HashSet<int>();

                    bool groupChanged;
                    // A function joins only when all its precedents are ready, so one pass can
                    // miss a function listed before its precedent; the next pass catches it.
                    do
                    {
                        groupChanged = false;
                        foreach (var idx in sheetEntry.Value)
                        {
                            if (!notComputed.Contains(idx) || candidateGroup.Contains(idx)) continue;

                            var func = funcs[idx];
                            bool canCompute = true;

                            // Проверяем, доступны ли все предшественники
                            foreach (var preIdx in func.PrecedentInds)
                            {
                                // A precedent on another sheet only counts once it was computed in
                                // an earlier step, because candidateGroup holds only this sheet's
                                // functions.
                                if (!computed.Contains(preIdx) && !candidateGroup.Contains(preIdx))
                                {
                                    canCompute = false;
                                    break;
                                }
                            }

                            if (canCompute)
                            {
                                // Added at once, so later functions in the same pass can already
                                // rely on it.
                                candidateGroup.Add(idx);
                                groupChanged = true;
                            }
                        }
                    }
                    while (groupChanged);

                    // Проверка: выбираем лучший лист
                    if (candidateGroup.Count > bestGroup.Count)
                    {
                        bestSheet = sheet;
                        bestGroup = candidateGroup.ToList();
                    }
                }

                // Nothing computable in a round means no progress is possible.
                if (bestGroup.Count == 0)
                {
                    throw new InvalidOperationException("Циклическая зависимость обнаружена. Расчет невозможен.");
                }

                // Сохраняем шаг
                var step = new CalcStep(bestSheet)
                {
                    FunctionIndices = bestGroup
                };

                // Steps are appended in dependency order: a step only reads functions from earlier
                // steps or from itself.
                calculationSteps.Add(step);

                foreach (var idx in bestGroup)
                {
                    computed.Add(idx);
                    notComputed.Remove(idx);
                }
            }

            return calculationSteps;
        }

        /// <summary>
        /// Writes the steps as tagged text in UTF-16: a count line, then one step element per step
        /// named by its sheet, with one cell address per line. Indices outside the function list
        /// are skipped.
        /// </summary>
        public static void SaveSteps(string fileName, ref List<CalcStep> steps, ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            // Создаем словарь для перевода индекса листа в имя
            var sheetIndexToName = new Dictionary<int, string>();
            foreach (var pair in sheetMap)
            {
                // Если для данного индекса еще не записано имя, сохраняем его
                if (!sheetIndexToName.ContainsKey(pair.Value))
                {
                    sheetIndexToName[pair.Value] = pair.Key;
                }
            }

            var sb = new StringBuilder();
            // The count line is a self-closing element carrying the number of steps.
            sb.AppendLine($"<steps count={steps.Count}/>");
            sb.AppendLine();

            // Перебираем все шаги расчета
            for (int i = 0; i < steps.Count; i++)
            {
                var step = steps[i];

                // Определяем имя листа по его индексу, если имя не найдено – выводим дефолтное имя "Sheet{индекс+1}"
                string sheetName;
                // A missing name falls back to a one-based label, so index 2 becomes Sheet3.
                if (!sheetIndexToName.TryGetValue(step.SheetIndex, out sheetName))
                {
                    sheetName = $"Sheet{step.SheetIndex + 1}";
                }

                // The extra newline plus AppendLine leaves a blank line after the opening tag.
                sb.AppendLine($@"<step sheet=""{sheetName}"">" + "\n");

                foreach (var ind in step.FunctionIndices)
                {
                    if (ind >= 0 && ind < funcs.Count)
                    {
                        sb.AppendLine(" " + funcs[ind].CellAddress);
                    }
                }
                sb.AppendLine($"</step>");
                sb.AppendLine();
            }

            File.WriteAllText(fileName, sb.ToString(), Encoding.Unicode);
        }

        /// <summary>
        /// Writes one line per function with formula, r and f elements, the r element holding a
        /// Sheet!Address key. Lines are sorted by that key using ordinal ignore-case comparison, so
        /// the order is textual and Sheet1!A10 comes before Sheet1!A2. For a null or empty list
        /// nothing is written, not even an empty file.
        /// </summary>
        public static void SaveFormulas(string FileName, ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            if (funcs == null || funcs.Count == 0)
                return;

            // Словарь «индекс листа → имя листа»
            var sheetIndexToName = sheetMap.ToDictionary(p => p.Value, p => p.Key);

            // Собираем все записи: (func, sheetInd, address, formula, locationKey)
            var rows = funcs
                .Select((f, idx) => new {
                    Func = f,
                    Sheet = f.m_Location.m_sheet_ind,
                    Address = f.CellAddress ?? string.Empty,
                    Formula = f.Formula ?? string.Empty
                })
                .Select(x => new {
                    x.Func,
                    x.Sheet,
                    x.Address,
                    x.Formula,
                    // Нормализуем ключ локации для сортировки
                    Loc = ( (sheetIndexToName.TryGetValue(x.Sheet, out var sn)
                              ? sn
                              : $"Sheet{(x.Sheet + 1)}")
                         + "!"
                         + x.Address )
                })
                .OrderBy(x => x.Loc, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var sb = new StringBuilder();

            // A sheet index with no name in the map is keyed with a one-based label, as in
            // SaveSteps.
            foreach (var x in rows)
            {
                // The _xll. marker is removed in any letter case, so =_XLL.Foo(A1) becomes
                // =Foo(A1).
                var f = x.Formula;

                // убираем “_xll.”
                if (!string.IsNullOrEmpty(f))
                    f = Regex.Replace(f, @"_xll\.", "", RegexOptions.IgnoreCase);

                sb.Append("<formula>");
                sb.Append("<r>");
                sb.Append(x.Loc);
                sb.Append("</r>");                
                sb.Append("<f>");
                sb.Append(f);
                sb.Append("</f>");
                sb.Append("</formula>");
                sb.AppendLine();
            }

            // Записываем в файл (Unicode)
            File.WriteAllText(FileName, sb.ToString(), Encoding.Unicode);
        }

        /// <summary>
        /// Same listing as SaveFormulas plus a links element per function, holding the text that
        /// PrepareUsedLinksForLog returns for it when given the index-to-name map.
        /// </summary>
        public static void SaveFormulasEx(string FileName, ref List<CellFunc> funcs, ref Dictionary<string, int> sheetMap)
        {
            if (funcs == null || funcs.Count == 0)
                return;

            // Словарь «индекс листа → имя листа»
            var sheetIndexToName = sheetMap.ToDictionary(p => p.Value, p => p.Key);

            // Собираем все записи: (func, sheetInd, address, formula, usedLinks, locationKey)
            var rows = funcs
                .Select((f, idx) => new {
                    Func = f,
                    Sheet = f.m_Location.m_sheet_ind,
                    Address = f.CellAddress ?? string.Empty,
                    Formula = f.Formula ?? string.Empty,
                    UsedLinks = f.PrepareUsedLinksForLog(ref sheetIndexToName)

                })
                .Select(x => new {
                    x.Func,
                    x.Sheet,
                    x.Address,
                    x.Formula,
                    x.UsedLinks,
                    // Нормализуем ключ локации для сортировки
                    Loc = ((sheetIndexToName.TryGetValue(x.Sheet, out var sn)
                              ? sn
                              : $"Sheet{(x.Sheet + 1)}")
                         + "!"
                         + x.Address)
                })
                .OrderBy(x => x.Loc, StringComparer.OrdinalIgnoreCase)
                .ToList();

            var sb = new StringBuilder();

            // Sorting, key building and marker removal follow SaveFormulas exactly, so both
            // listings line up entry by entry.
            foreach (var x in rows)
            {
                var f = x.Formula;

                // убираем “_xll.”
                if (!string.IsNullOrEmpty(f))
                    f = Regex.Replace(f, @"_xll\.", "", RegexOptions.IgnoreCase);

                sb.Append("<formula>");
                sb.Append("<r>");
                sb.Append(x.Loc);
                sb.Append("</r>");
                sb.Append("<f>");
                sb.Append(f);
                sb.Append("</f>");
                sb.Append("<links>");
                sb.Append(x.UsedLinks);
                sb.Append("</links>");
                sb.Append("</formula>");
                sb.AppendLine();
            }

            // Записываем в файл (Unicode)
            File.WriteAllText(FileName, sb.ToString(), Encoding.Unicode);
        }
    }
}
