// Stand-in for the DevExpress spreadsheet file import/export, which no registry serves: .xlsx files are read and
// written through DocumentFormat.OpenXml (sheets, values, formulas, array formulas, hidden sheets, custom XML parts).
// As in files Excel writes, calls of the registered custom functions carry the "_xll." prefix in the file, not in the cells.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using O = DocumentFormat.OpenXml;
using P = DocumentFormat.OpenXml.Packaging;
using S = DocumentFormat.OpenXml.Spreadsheet;

namespace DevExpress.Spreadsheet
{
    internal static class XlsxFile
    {
        private static readonly Regex cellReference = new Regex(@"(?<![A-Za-z0-9_.$])(\$?)([A-Za-z]{1,3})(\$?)([0-9]+)(?![A-Za-z0-9_(!])");
        private static readonly Regex functionName = new Regex(@"(?<![A-Za-z0-9_.])([A-Za-z_][A-Za-z0-9_.]*)(?=\s*\()");

        #region Load

        /// <summary>
        /// Unlike the DevExpress LoadDocument, which also keeps cell formatting and styles, this
        /// stub keeps only cell values, formulas, sheet names and visibility, custom XML parts and
        /// the author. The source stream is copied into memory in full before the package is
        /// opened.
        /// </summary>
        public static void Load(Workbook book, Stream stream)
        {
            MemoryStream copy = new MemoryStream();
            stream.CopyTo(copy);
            copy.Position = 0;
            using (P.SpreadsheetDocument document = P.SpreadsheetDocument.Open(copy, false))
            {
                P.WorkbookPart workbookPart = document.WorkbookPart;
                if (workbookPart == null || workbookPart.Workbook == null) throw new InvalidDataException("The file holds no workbook.");
                List<string> shared = new List<string>();
                if (workbookPart.SharedStringTablePart != null && workbookPart.SharedStringTablePart.SharedStringTable != null)
                    foreach (S.SharedStringItem item in workbookPart.SharedStringTablePart.SharedStringTable.Elements<S.SharedStringItem>())
                        shared.Add(item.InnerText);

                // Everything is read before the workbook's own sheets are replaced, so a file that fails half way
                // leaves the workbook as it was.
                List<WorksheetImpl> sheets = new List<WorksheetImpl>();
                List<CustomXmlPartImpl> xmlParts = new List<CustomXmlPartImpl>();
                foreach (S.Sheet sheetEntry in workbookPart.Workbook.Descendants<S.Sheet>())
                {
                    P.WorksheetPart part = workbookPart.GetPartById(sheetEntry.Id) as P.WorksheetPart;
                    if (part == null) continue;
                    WorksheetImpl sheet = new WorksheetImpl(book, sheetEntry.Name);
                    // Every state other than visible, including very hidden, becomes a plain
                    // hidden sheet here, while DevExpress keeps very hidden apart from hidden.
                    // Save writes such a sheet back as Hidden.
                    if (sheetEntry.State != null && sheetEntry.State.Value != S.SheetStateValues.Visible) sheet.Visible = false;
                    sheets.Add(sheet);
                    LoadCells(sheet, part, shared);
                }
                if (sheets.Count == 0) sheets.Add(new WorksheetImpl(book, "Sheet1"));

                foreach (P.CustomXmlPart xmlPart in workbookPart.CustomXmlParts)
                {
                    System.Xml.XmlDocument xml = new System.Xml.XmlDocument();
                    using (Stream data = xmlPart.GetStream()) xml.Load(data);
                    xmlParts.Add(new CustomXmlPartImpl(xml));
                }
                book.Clear();
                book.SheetList.AddRange(sheets);
                book.XmlParts.AddRange(xmlParts);
                if (document.PackageProperties.Creator != null) book.DocumentProperties.Author = document.PackageProperties.Creator;
            }
        }

        private static void LoadCells(WorksheetImpl sheet, P.WorksheetPart part, List<string> shared)
        {
            Dictionary<uint, KeyValuePair<string, int[]>> sharedFormulas = new Dictionary<uint, KeyValuePair<string, int[]>>();
            foreach (S.Cell cell in part.Worksheet.Descendants<S.Cell>())
            {
                int row, column;
                if (cell.CellReference == null || !A1.TryParseCell(cell.CellReference.Value, out row, out column)) continue;
                CellData data = sheet.GetOrAddData(row, column);
                data.Value = ReadValue(cell, shared);

                S.CellFormula formula = cell.CellFormula;
                if (formula == null) continue;
                string text = formula.Text;
                S.CellFormulaValues type = formula.FormulaType != null ? formula.FormulaType.Value : S.CellFormulaValues.Normal;
                if (type == S.CellFormulaValues.Shared && formula.SharedIndex != null)
                {
                    uint index = formula.SharedIndex.Value;
                    if (!string.IsNullOrEmpty(text)) sharedFormulas[index] = new KeyValuePair<string, int[]>(text, new[] { row, column });
                    else if (sharedFormulas.ContainsKey(index))
                    {
                        KeyValuePair<string, int[]> master = sharedFormulas[index];
                        text = ShiftReferences(master.Key, row - master.Value[0], column - master.Value[1]);
                    }
                }
                if (string.IsNullOrEmpty(text)) continue;
                text = Regex.Replace(text, @"_xll\.", string.Empty, RegexOptions.IgnoreCase);
                if (type == S.CellFormulaValues.Array && formula.Reference != null)
                {
                    RangeImpl block = A1.Resolve(sheet.Book, sheet, formula.Reference.Value);
                    if (block == null) continue;
                    for (int r = block.Top; r <= block.Bottom; r++)
                        for (int c = block.Left; c <= block.Right; c++)
                        {
                            CellData blockCell = sheet.GetOrAddData(r, c);
                            blockCell.Formula = text;
                            blockCell.ArrayRange = block;
                        }
                }
                else if (data.ArrayRange == null)
                {
                    data.Formula = text;
                }
            }
        }

        private static CellValue ReadValue(S.Cell cell, List<string> shared)
        {
            string raw = cell.CellValue != null ? cell.CellValue.Text : null;
            S.CellValues type = cell.DataType != null ? cell.DataType.Value : S.CellValues.Number;
            if (type == S.CellValues.InlineString) return cell.InlineString == null ? CellValue.Empty : (CellValue)cell.InlineString.InnerText;
            if (raw == null) return CellValue.Empty;
            if (type == S.CellValues.SharedString)
            {
                int index;
                return int.TryParse(raw, NumberStyles.Integer, CultureInfo.InvariantCulture, out index) && index >= 0 && index < shared.Count ? (CellValue)shared[index] : CellValue.Empty;
            }
            if (type == S.CellValues.String) return raw;
            if (type == S.CellValues.Boolean) return raw == "1" || string.Equals(raw, "true", StringComparison.OrdinalIgnoreCase);
            if (type == S.CellValues.Error) return CellValue.Error(raw);
            if (type == S.CellValues.Date)
            {
                DateTime date;
                return DateTime.TryParse(raw, CultureInfo.InvariantCulture, DateTimeStyles.RoundtripKind, out date) ? (CellValue)date : (CellValue)raw;
            }
            double number;
            return double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out number) ? (CellValue)number : (CellValue)raw;
        }

        /// <summary>Moves the relative references of a shared formula from its first cell to another.</summary>
        private static string ShiftReferences(string formula, int rows, int columns)
        {
            return OutsideStrings(formula, part => cellReference.Replace(part, m =>
            {
                int row, column;
                if (!A1.TryParseCell(m.Value, out row, out column)) return m.Value;
                if (m.Groups[1].Value.Length == 0) column += columns;
                if (m.Groups[3].Value.Length == 0) row += rows;
                if (row < 0 || column < 0) return "#REF!";
                return m.Groups[1].Value + A1.ColumnName(column) + m.Groups[3].Value + (row + 1).ToString(CultureInfo.InvariantCulture);
            }));
        }

        /// <summary>Applies a rewrite to the parts of a formula outside "strings" and 'sheet names'.</summary>
        private static string OutsideStrings(string formula, Func<string, string> rewrite)
        {
            StringBuilder result = new StringBuilder();
            int start = 0;
            for (int i = 0; i < formula.Length; i++)
            {
                char quote = formula[i];
                if (quote != '"' && quote != '\'') continue;
                result.Append(rewrite(formula.Substring(start, i - start)));
                int end = i + 1;
                while (end < formula.Length)
                {
                    if (formula[end] == quote)
                    {
                        if (end + 1 < formula.Length && formula[end + 1] == quote) { end += 2; continue; }
                        break;
                    }
                    end++;
                }
                end = Math.Min(end, formula.Length - 1);
                result.Append(formula, i, end - i + 1);
                i = end;
                start = end + 1;
            }
            if (start < formula.Length) result.Append(rewrite(formula.Substring(start)));
            return result.ToString();
        }

        #endregion

        #region Save

        /// <summary>
        /// Save writes one default font, fill, border and cell format, so no cell formatting
        /// reaches the file. DevExpress SaveDocument writes each cell's formatting. The package is
        /// built in a memory buffer and copied to the stream only after it is closed, and the
        /// stream is flushed but left open.
        /// </summary>
        public static void Save(Workbook book, Stream stream)
        {
            MemoryStream buffer = new MemoryStream();
            using (P.SpreadsheetDocument document = P.SpreadsheetDocument.Create(buffer, O.SpreadsheetDocumentType.Workbook))
            {
                P.WorkbookPart workbookPart = document.AddWorkbookPart();
                workbookPart.Workbook = new S.Workbook();
                S.Sheets sheets = workbookPart.Workbook.AppendChild(new S.Sheets());
                List<string> shared = new List<string>();
                Dictionary<string, int> sharedIndex = new Dictionary<string, int>();

                P.WorkbookStylesPart styles = workbookPart.AddNewPart<P.WorkbookStylesPart>();
                styles.Stylesheet = new S.Stylesheet(
                    new S.Fonts(new S.Font()) { Count = 1 },
                    new S.Fills(new S.Fill(new S.PatternFill { PatternType = S.PatternValues.None }),
                                new S.Fill(new S.PatternFill { PatternType = S.PatternValues.Gray125 })) { Count = 2 },
                    new S.Borders(new S.Border()) { Count = 1 },
                    new S.CellFormats(new S.CellFormat()) { Count = 1 });

                uint sheetId = 1;
                foreach (WorksheetImpl sheet in book.SheetList)
                {
                    P.WorksheetPart part = workbookPart.AddNewPart<P.WorksheetPart>();
                    part.Worksheet = new S.Worksheet(WriteCells(sheet, shared, sharedIndex));
                    S.Sheet entry = new S.Sheet { Id = workbookPart.GetIdOfPart(part), SheetId = sheetId++, Name = sheet.Name };
                    if (!sheet.Visible) entry.State = S.SheetStateValues.Hidden;
                    sheets.Append(entry);
                }

                P.SharedStringTablePart stringsPart = workbookPart.AddNewPart<P.SharedStringTablePart>();
                stringsPart.SharedStringTable = new S.SharedStringTable(shared.Select(s => new S.SharedStringItem(new S.Text(s) { Space = O.SpaceProcessingModeValues.Preserve })))
                {
                    Count = (uint)shared.Count,
                    UniqueCount = (uint)shared.Count
                };

                foreach (CustomXmlPartImpl xml in book.XmlParts)
                {
                    P.CustomXmlPart part = workbookPart.AddCustomXmlPart(P.CustomXmlPartType.CustomXml);
                    using (MemoryStream data = new MemoryStream())
                    {
                        xml.CustomXmlPartDocument.Save(data);
                        data.Position = 0;
                        part.FeedData(data);
                    }
                }
                if (!string.IsNullOrEmpty(book.DocumentProperties.Author)) document.PackageProperties.Creator = book.DocumentProperties.Author;
                workbookPart.Workbook.Save();
            }
            buffer.Position = 0;
            buffer.CopyTo(stream);
            stream.Flush();
        }

        private static S.SheetData WriteCells(WorksheetImpl sheet, List<string> shared, Dictionary<string, int> sharedIndex)
        {
            S.SheetData sheetData = new S.SheetData();
            // A cell's key holds its row times Workbook.MaxColumns plus its column. Ordering by
            // key and grouping by key divided by MaxColumns yields the rows in order with their
            // cells left to right. Cells whose CellData is empty are left out.
            foreach (IGrouping<int, KeyValuePair<long, CellData>> row in sheet.CellMap
                .Where(p => !p.Value.IsEmpty)
                .OrderBy(p => p.Key)
                .GroupBy(p => (int)(p.Key / Workbook.MaxColumns)))
            {
                S.Row xmlRow = new S.Row { RowIndex = (uint)(row.Key + 1) };
                foreach (KeyValuePair<long, CellData> pair in row)
                {
                    int column = (int)(pair.Key % Workbook.MaxColumns);
                    CellData data = pair.Value;
                    S.Cell cell = new S.Cell { CellReference = A1.Cell(row.Key, column) };
                    if (data.Formula != null)
                    {
                        RangeImpl block = data.ArrayRange;
                        if (block == null)
                            cell.CellFormula = new S.CellFormula(ToFileFormula(data.Formula));
                        else if (block.Top == row.Key && block.Left == column)
                            cell.CellFormula = new S.CellFormula(ToFileFormula(data.Formula)) { FormulaType = S.CellFormulaValues.Array, Reference = block.GetReferenceA1() };
                    }
                    WriteValue(cell, data.Value, data.Formula != null, shared, sharedIndex);
                    xmlRow.Append(cell);
                }
                sheetData.Append(xmlRow);
            }
            return sheetData;
        }

        private static void WriteValue(S.Cell cell, CellValue value, bool isFormula, List<string> shared, Dictionary<string, int> sharedIndex)
        {
            if (value.IsEmpty) return;
            if (value.IsText)
            {
                if (isFormula)
                {
                    cell.DataType = S.CellValues.String;
                    cell.CellValue = new S.CellValue(value.TextValue);
                    return;
                }
                int index;
                if (!sharedIndex.TryGetValue(value.TextValue, out index))
                {
                    index = shared.Count;
                    shared.Add(value.TextValue);
                    sharedIndex[value.TextValue] = index;
                }
                cell.DataType = S.CellValues.SharedString;
                cell.CellValue = new S.CellValue(index.ToString(CultureInfo.InvariantCulture));
            }
            else if (value.IsBoolean)
            {
                cell.DataType = S.CellValues.Boolean;
                cell.CellValue = new S.CellValue(value.BooleanValue ? "1" : "0");
            }
            else if (value.IsError)
            {
                cell.DataType = S.CellValues.Error;
                cell.CellValue = new S.CellValue(value.ErrorName);
            }
            else
            {
                cell.CellValue = new S.CellValue(value.NumericValue.ToString("R", CultureInfo.InvariantCulture));
            }
        }

        /// <summary>The formula as the file stores it: registered custom functions get the "_xll." prefix.</summary>
        private static string ToFileFormula(string formula)
        {
            return OutsideStrings(formula, part => functionName.Replace(part, m =>
                !m.Value.Contains(".") && WorkbookFunctionsImpl.Instance.Contains(m.Value) ? "_xll." + m.Value : m.Value));
        }

        #endregion
    }
}
