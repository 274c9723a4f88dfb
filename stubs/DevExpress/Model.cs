// Stand-in for the DevExpress spreadsheet document (DevExpress.Spreadsheet.Workbook and what it hands out), which no registry serves.
// Written from the callers in CyvaTra only: a plain in-memory workbook. Cells keep values and formulas;
// formatting, charts, pictures, comments, conditional formats, validations and hyperlinks keep what is set on them and draw nothing.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.Spreadsheet.Functions;

namespace DevExpress.Spreadsheet
{
    /// <summary>What one cell holds.</summary>
    internal sealed class CellData
    {
        public CellValue Value = CellValue.Empty;
        /// <summary>The formula without its leading '=', or null.</summary>
        public string Formula;
        /// <summary>The block an array formula fills, or null.</summary>
        public RangeImpl ArrayRange;
        public int Pass;
        public bool Busy;
        public bool IsEmpty { get { return Formula == null && Value.IsEmpty; } }
    }

    public class Workbook : IWorkbook, ExternalWorkbook, IServiceProvider
    {
        internal const int MaxRows = 1048576;
        internal const int MaxColumns = 16384;

        internal readonly List<WorksheetImpl> SheetList = new List<WorksheetImpl>();
        internal int ActiveIndex;
        internal readonly List<CustomXmlPartImpl> XmlParts = new List<CustomXmlPartImpl>();
        private readonly SettingsImpl settings = new SettingsImpl();
        private readonly PropertiesImpl properties = new PropertiesImpl();
        private readonly OptionsImpl options = new OptionsImpl();
        private int updateLevel;
        private bool dirty;
        internal bool Calculating;
        private bool calculatingOneCell;
        internal int CalcPass;

        /// <summary>Raised when cells change or sheets are added, removed or activated.</summary>
        internal event EventHandler Changed;
        /// <summary>Raised when the code selects a range.</summary>
        internal event EventHandler SelectionSet;

        public Workbook()
        {
            SheetList.Add(new WorksheetImpl(this, "Sheet1"));
            Path = string.Empty;
        }

        public string Path { get; internal set; }
        public bool Modified { get; set; }

        public void BeginUpdate() { updateLevel++; }
        public void EndUpdate()
        {
            if (updateLevel > 0) updateLevel--;
            if (updateLevel == 0) RaiseChanged();
        }

        internal void RaiseChanged()
        {
            if (updateLevel > 0) return;
            EventHandler handler = Changed;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        internal void RaiseSelectionSet()
        {
            EventHandler handler = SelectionSet;
            if (handler != null) handler(this, EventArgs.Empty);
        }

        /// <summary>A cell's value or formula changed.</summary>
        internal void OnCellChanged()
        {
            Modified = true;
            if (!Calculating) dirty = true;
            RaiseChanged();
        }

        internal bool AutomaticCalculation { get { return settings.Calculation.Mode != CalculationMode.Manual; } }

        /// <summary>Makes a formula cell's value current before it is read.</summary>
        internal void EnsureCalculated(WorksheetImpl sheet, int row, int column, CellData data)
        {
            if (Calculating)
            {
                if (!calculatingOneCell && data.Pass != CalcPass && !data.Busy) Calculation.EvaluateCell(sheet, row, column, data);
            }
            else if (dirty && AutomaticCalculation)
            {
                Calculate();
            }
        }

        public void Calculate()
        {
            if (Calculating) return;
            Calculating = true;
            dirty = false;
            CalcPass++;
            try
            {
                foreach (WorksheetImpl sheet in SheetList.ToArray())
                    foreach (KeyValuePair<long, CellData> pair in sheet.CellMap.ToArray())
                        if (pair.Value.Formula != null)
                            Calculation.EvaluateCell(sheet, (int)(pair.Key / MaxColumns), (int)(pair.Key % MaxColumns), pair.Value);
            }
            finally
            {
                Calculating = false;
            }
            RaiseChanged();
        }

        public void CalculateFullRebuild() { Calculate(); }

        /// <summary>Calculates one cell from the current values of the others, as a formula entered in manual mode is.</summary>
        internal void CalculateCell(WorksheetImpl sheet, int row, int column)
        {
            CellData data = sheet.GetData(row, column);
            if (Calculating || data == null || data.Formula == null) return;
            Calculating = true;
            calculatingOneCell = true;
            CalcPass++;
            try
            {
                Calculation.EvaluateCell(sheet, row, column, data);
            }
            finally
            {
                Calculating = false;
                calculatingOneCell = false;
            }
        }

        public CustomXmlPartCollection CustomXmlParts { get { return new CustomXmlPartCollectionImpl(this); } }
        public DocumentProperties DocumentProperties { get { return properties; } }
        public DocumentSettings DocumentSettings { get { return settings; } }
        public WorkbookOptions Options { get { return options; } }
        public FormulaEngine FormulaEngine { get { return new FormulaEngineImpl(this); } }
        public WorkbookFunctions Functions { get { return WorkbookFunctionsImpl.Instance; } }
        public IRangeProvider Range { get { return new RangeProviderImpl(this, null); } }
        public SheetCollection Sheets { get { return new SheetCollectionImpl(this); } }
        public WorksheetCollection Worksheets { get { return new SheetCollectionImpl(this); } }

        /// <summary>Writes the visible sheets' cell texts, row by row, as a plain PDF (no formatting, charts or pictures).</summary>
        public void ExportToPdf(string fileName)
        {
            List<string> lines = new List<string>();
            foreach (WorksheetImpl sheet in SheetList.Where(s => s.Visible))
            {
                lines.Add(sheet.Name);
                CellRange used = sheet.GetUsedRange();
                for (int row = used.TopRowIndex; row <= used.BottomRowIndex; row++)
                {
                    List<string> texts = new List<string>();
                    for (int column = used.LeftColumnIndex; column <= used.RightColumnIndex; column++)
                        texts.Add(sheet.GetValue(row, column).ToString());
                    lines.Add(string.Join("    ", texts).TrimEnd());
                }
                lines.Add(string.Empty);
            }
            PdfFile.Write(fileName, lines);
        }

        /// <summary>Reads an .xlsx file into the workbook; false when the file can't be read as one.</summary>
        public bool LoadDocument(string fileName, DocumentFormat format)
        {
            try
            {
                using (FileStream stream = File.OpenRead(fileName))
                    LoadDocument(stream, format);
            }
            catch (Exception)
            {
                return false;
            }
            Path = fileName;
            Modified = false;
            return true;
        }

        /// <summary>
        /// The format argument is ignored in this stub, which always reads the stream as .xlsx;
        /// DevExpress reads the format passed.
        /// </summary>
        public void LoadDocument(Stream stream, DocumentFormat format)
        {
            XlsxFile.Load(this, stream);
            ResetSettings();
            ActiveIndex = 0;
            dirty = true;
            if (settings.Calculation.FullCalculationOnLoad && AutomaticCalculation) Calculate();
            RaiseChanged();
        }

        /// <summary>
        /// The format argument is ignored in this stub, which always writes .xlsx; DevExpress
        /// writes the format passed.
        /// </summary>
        public void SaveDocument(Stream stream, DocumentFormat format)
        {
            XlsxFile.Save(this, stream);
        }

        /// <summary>
        /// This stub always writes .xlsx, whatever the file's extension; DevExpress picks the
        /// format from the extension.
        /// </summary>
        public void SaveDocument(string fileName)
        {
            using (FileStream stream = File.Create(fileName))
                SaveDocument(stream, DocumentFormat.Xlsx);
            Path = fileName;
            Modified = false;
        }

        /// <summary>
        /// The format is dropped here, so a call asking for another format still writes .xlsx,
        /// unlike DevExpress, which saves in the format passed.
        /// </summary>
        public void SaveDocument(string fileName, DocumentFormat format) { SaveDocument(fileName); }

        object IServiceProvider.GetService(Type serviceType)
        {
            if (serviceType == typeof(ICustomFunctionDescriptionsRegisterService)) return FunctionDescriptions.Instance;
            return null;
        }

        internal WorksheetImpl FindSheet(string name)
        {
            return SheetList.FirstOrDefault(s => string.Equals(s.Name, name, StringComparison.OrdinalIgnoreCase));
        }

        internal WorksheetImpl ActiveSheet
        {
            get { return SheetList[Math.Max(0, Math.Min(ActiveIndex, SheetList.Count - 1))]; }
        }

        internal WorksheetImpl AddSheet(int index, string name)
        {
            if (name == null)
            {
                int n = SheetList.Count + 1;
                while (FindSheet("Sheet" + n) != null) n++;
                name = "Sheet" + n;
            }
            if (FindSheet(name) != null) throw new ArgumentException("A worksheet named '" + name + "' already exists.");
            WorksheetImpl sheet = new WorksheetImpl(this, name);
            SheetList.Insert(index, sheet);
            if (index <= ActiveIndex && SheetList.Count > 1) ActiveIndex++;
            dirty = true;
            RaiseChanged();
            return sheet;
        }

        /// <summary>Makes the workbook an empty new document with one sheet.</summary>
        internal void New()
        {
            Clear();
            SheetList.Add(new WorksheetImpl(this, "Sheet1"));
            ResetSettings();
            Path = string.Empty;
            Modified = false;
            dirty = false;
            RaiseChanged();
        }

        internal void ResetSettings()
        {
            CalculationOptions calculation = settings.Calculation;
            calculation.Mode = CalculationMode.Automatic;
            calculation.FullCalculationOnLoad = false;
        }

        /// <summary>Drops all sheets and parts (before a file is read into the workbook).</summary>
        internal void Clear()
        {
            SheetList.Clear();
            XmlParts.Clear();
            ActiveIndex = 0;
        }
    }

    internal sealed class SheetCollectionImpl : SheetCollection, WorksheetCollection
    {
        private readonly Workbook book;
        public SheetCollectionImpl(Workbook book) { this.book = book; }

        public Worksheet ActiveWorksheet
        {
            get { return book.ActiveSheet; }
            set
            {
                int index = book.SheetList.IndexOf(value as WorksheetImpl);
                if (index >= 0) { book.ActiveIndex = index; book.RaiseChanged(); }
            }
        }
        public Sheet ActiveSheet { get { return ActiveWorksheet; } set { ActiveWorksheet = value as Worksheet; } }
        public Worksheet Add() { return book.AddSheet(book.SheetList.Count, null); }
        public Worksheet Add(string name) { return book.AddSheet(book.SheetList.Count, name); }
        public Worksheet Insert(int index, string name) { return book.AddSheet(index, name); }
        public int Count { get { return book.SheetList.Count; } }
        public Worksheet this[int index] { get { return book.SheetList[index]; } }
        Sheet SheetCollection.this[int index] { get { return book.SheetList[index]; } }
        public Sheet this[string name]
        {
            get
            {
                WorksheetImpl sheet = book.FindSheet(name);
                if (sheet == null) throw new ArgumentException("The workbook has no sheet named '" + name + "'.");
                return sheet;
            }
        }
        public IEnumerator<Worksheet> GetEnumerator() { return book.SheetList.Cast<Worksheet>().ToList().GetEnumerator(); }
        IEnumerator<Sheet> IEnumerable<Sheet>.GetEnumerator() { return book.SheetList.Cast<Sheet>().ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class WorksheetImpl : Worksheet
    {
        internal readonly Workbook Book;
        private string name;
        private bool visible = true;
        internal readonly Dictionary<long, CellData> CellMap = new Dictionary<long, CellData>();
        internal readonly Dictionary<string, FormattingImpl> Formats = new Dictionary<string, FormattingImpl>();
        internal readonly Dictionary<int, ColumnImpl> ColumnMap = new Dictionary<int, ColumnImpl>();
        internal readonly Dictionary<int, RowImpl> RowMap = new Dictionary<int, RowImpl>();
        internal readonly List<RangeImpl> Merged = new List<RangeImpl>();
        internal readonly CommentCollectionImpl CommentList;
        internal readonly ConditionalFormattingCollectionImpl ConditionalFormatList = new ConditionalFormattingCollectionImpl();
        internal readonly DataValidationCollectionImpl ValidationList = new DataValidationCollectionImpl();
        internal readonly HyperlinkCollectionImpl HyperlinkList = new HyperlinkCollectionImpl();
        internal readonly PictureCollectionImpl PictureList = new PictureCollectionImpl();
        internal readonly ChartCollectionImpl ChartList = new ChartCollectionImpl();
        private RangeImpl selection;

        public WorksheetImpl(Workbook book, string name)
        {
            Book = book;
            this.name = name;
            CommentList = new CommentCollectionImpl(this);
            selection = new RangeImpl(this, 0, 0, 0, 0);
        }

        public int Index { get { return Book.SheetList.IndexOf(this); } }
        public string Name
        {
            get { return name; }
            set
            {
                WorksheetImpl other = Book.FindSheet(value);
                if (other != null && other != this) throw new ArgumentException("A worksheet named '" + value + "' already exists.");
                name = value;
                Book.RaiseChanged();
            }
        }
        public bool Visible { get { return visible; } set { visible = value; Book.RaiseChanged(); } }
        public IWorkbook Workbook { get { return Book; } }

        internal static long Key(int row, int column) { return (long)row * DevExpress.Spreadsheet.Workbook.MaxColumns + column; }

        internal CellData GetData(int row, int column)
        {
            CellData data;
            CellMap.TryGetValue(Key(row, column), out data);
            return data;
        }

        internal CellData GetOrAddData(int row, int column)
        {
            long key = Key(row, column);
            CellData data;
            if (!CellMap.TryGetValue(key, out data))
            {
                data = new CellData();
                CellMap[key] = data;
            }
            return data;
        }

        /// <summary>A cell's current value, calculated first if it holds a formula.</summary>
        internal CellValue GetValue(int row, int column)
        {
            CellData data = GetData(row, column);
            if (data == null) return CellValue.Empty;
            if (data.Formula != null) Book.EnsureCalculated(this, row, column, data);
            return data.Value;
        }

        public CellCollection Cells { get { return new RangeImpl(this, 0, 0, DevExpress.Spreadsheet.Workbook.MaxRows - 1, DevExpress.Spreadsheet.Workbook.MaxColumns - 1); } }
        public ChartCollection Charts { get { return ChartList; } }
        public ColumnCollection Columns { get { return new ColumnCollectionImpl(this); } }
        public RowCollection Rows { get { return new RowCollectionImpl(this); } }
        public CommentCollection Comments { get { return CommentList; } }
        public ConditionalFormattingCollection ConditionalFormattings { get { return ConditionalFormatList; } }
        public DataValidationCollection DataValidations { get { return ValidationList; } }
        public HyperlinkCollection Hyperlinks { get { return HyperlinkList; } }
        public PictureCollection Pictures { get { return PictureList; } }
        public IRangeProvider Range { get { return new RangeProviderImpl(Book, this); } }
        public Cell this[int rowIndex, int columnIndex] { get { return new RangeImpl(this, rowIndex, columnIndex, rowIndex, columnIndex); } }

        public CellRange GetUsedRange()
        {
            int top = int.MaxValue, left = int.MaxValue, bottom = -1, right = -1;
            foreach (KeyValuePair<long, CellData> pair in CellMap)
            {
                if (pair.Value.IsEmpty) continue;
                int row = (int)(pair.Key / DevExpress.Spreadsheet.Workbook.MaxColumns), column = (int)(pair.Key % DevExpress.Spreadsheet.Workbook.MaxColumns);
                top = Math.Min(top, row); left = Math.Min(left, column);
                bottom = Math.Max(bottom, row); right = Math.Max(right, column);
            }
            if (bottom < 0) return new RangeImpl(this, 0, 0, 0, 0);
            return new RangeImpl(this, top, left, bottom, right);
        }

        public void Import(object[,] array, int firstRowIndex, int firstColumnIndex)
        {
            Book.BeginUpdate();
            try
            {
                for (int i = 0; i < array.GetLength(0); i++)
                    for (int j = 0; j < array.GetLength(1); j++)
                    {
                        CellData data = GetOrAddData(firstRowIndex + i, firstColumnIndex + j);
                        data.Formula = null;
                        data.ArrayRange = null;
                        data.Value = CellValue.FromObject(array[i, j]);
                    }
                Book.OnCellChanged();
            }
            finally
            {
                Book.EndUpdate();
            }
        }

        public void MergeCells(CellRange range)
        {
            RangeImpl r = RangeImpl.From(range);
            Merged.RemoveAll(m => m.Intersects(r));
            Merged.Add(r);
        }

        /// <summary>
        /// This stub selects the range, which also makes its sheet the active one; DevExpress only
        /// scrolls the view and leaves the selection as it was.
        /// </summary>
        public void ScrollTo(CellRange range) { Selection = range; }

        public CellRange Selection
        {
            get { return selection; }
            set
            {
                RangeImpl r = RangeImpl.From(value);
                if (r == null) return;
                selection = r;
                if (r.Sheet == this) Book.ActiveIndex = Index;
                Book.RaiseSelectionSet();
            }
        }

        public CellRange SelectedCell
        {
            get { return new RangeImpl(this, selection.Top, selection.Left, selection.Top, selection.Left); }
            set { Selection = value; }
        }

        /// <summary>Selects a range from the grid, without telling the grid back.</summary>
        internal void SetSelectionFromView(RangeImpl range) { selection = range; }

        internal FormattingImpl GetFormatting(RangeImpl range)
        {
            string key = range.GetReferenceA1();
            FormattingImpl formatting;
            if (!Formats.TryGetValue(key, out formatting))
            {
                formatting = new FormattingImpl();
                Formats[key] = formatting;
            }
            return formatting;
        }
    }

    /// <summary>A block of cells; a single cell is a block of one.</summary>
    internal sealed class RangeImpl : Cell, Range, CellCollection
    {
        internal readonly WorksheetImpl Sheet;
        internal readonly int Top, Left, Bottom, Right;

        public RangeImpl(WorksheetImpl sheet, int top, int left, int bottom, int right)
        {
            if (top < 0 || left < 0 || bottom >= DevExpress.Spreadsheet.Workbook.MaxRows || right >= DevExpress.Spreadsheet.Workbook.MaxColumns)
                throw new ArgumentOutOfRangeException("The range lies outside the worksheet.");
            Sheet = sheet;
            Top = Math.Min(top, bottom); Bottom = Math.Max(top, bottom);
            Left = Math.Min(left, right); Right = Math.Max(left, right);
        }

        internal static RangeImpl From(CellRange range) { return range as RangeImpl; }

        internal bool Intersects(RangeImpl other)
        {
            return other.Sheet == Sheet && other.Top <= Bottom && other.Bottom >= Top && other.Left <= Right && other.Right >= Left;
        }

        internal bool Contains(int row, int column) { return row >= Top && row <= Bottom && column >= Left && column <= Right; }

        private bool IsWholeSheet { get { return RowCount == DevExpress.Spreadsheet.Workbook.MaxRows && ColumnCount == DevExpress.Spreadsheet.Workbook.MaxColumns; } }

        public int TopRowIndex { get { return Top; } }
        public int BottomRowIndex { get { return Bottom; } }
        public int LeftColumnIndex { get { return Left; } }
        public int RightColumnIndex { get { return Right; } }
        public int RowIndex { get { return Top; } }
        public int ColumnIndex { get { return Left; } }
        public int RowCount { get { return Bottom - Top + 1; } }
        public int ColumnCount { get { return Right - Left + 1; } }
        public Worksheet Worksheet { get { return Sheet; } }
        public IList<CellRange> Areas { get { return new List<CellRange> { this }; } }

        public Cell this[int rowOffset, int columnOffset] { get { return new RangeImpl(Sheet, Top + rowOffset, Left + columnOffset, Top + rowOffset, Left + columnOffset); } }
        public Cell this[int position]
        {
            get
            {
                int columns = ColumnCount;
                return this[position / columns, position % columns];
            }
        }
        public Cell this[string reference]
        {
            get
            {
                RangeImpl r = (RangeImpl)new RangeProviderImpl(Sheet.Book, Sheet)[reference];
                return new RangeImpl(r.Sheet, r.Top, r.Left, r.Top, r.Left);
            }
        }

        public string GetReferenceA1() { return A1.Reference(Top, Left, Bottom, Right); }

        /// <summary>The cells row by row.</summary>
        public IEnumerator<Cell> GetEnumerator()
        {
            for (int row = Top; row <= Bottom; row++)
                for (int column = Left; column <= Right; column++)
                    yield return new RangeImpl(Sheet, row, column, row, column);
        }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }

        public CellRange Offset(int rowOffset, int columnOffset)
        {
            return new RangeImpl(Sheet, Top + rowOffset, Left + columnOffset, Bottom + rowOffset, Right + columnOffset);
        }

        /// <summary>The stored cells inside the range, or every position when the range is small.</summary>
        private IEnumerable<KeyValuePair<int, int>> Positions(bool storedOnly)
        {
            // When the range has more than 100000 cells, only cells already stored are yielded.
            // For example, a 1000-row by 200-column block is 200000 cells, so setting a non-empty
            // value or a formula on it writes only the cells that already hold something.
            // DevExpress writes every cell of the range.
            if (storedOnly || (long)RowCount * ColumnCount > 100000)
            {
                foreach (long key in Sheet.CellMap.Keys.ToArray())
                {
                    int row = (int)(key / DevExpress.Spreadsheet.Workbook.MaxColumns), column = (int)(key % DevExpress.Spreadsheet.Workbook.MaxColumns);
                    if (Contains(row, column)) yield return new KeyValuePair<int, int>(row, column);
                }
                yield break;
            }
            for (int row = Top; row <= Bottom; row++)
                for (int column = Left; column <= Right; column++)
                    yield return new KeyValuePair<int, int>(row, column);
        }

        public CellValue Value
        {
            get { return Sheet.GetValue(Top, Left); }
            set { SetValue(value); }
        }

        public void SetValue(object value)
        {
            CellValue v = CellValue.FromObject(value);
            foreach (KeyValuePair<int, int> p in Positions(v.IsEmpty).ToList())
            {
                CellData data = Sheet.GetOrAddData(p.Key, p.Value);
                data.Formula = null;
                data.ArrayRange = null;
                data.Value = v;
            }
            Sheet.Book.OnCellChanged();
        }

        public bool HasFormula
        {
            get
            {
                CellData data = Sheet.GetData(Top, Left);
                return data != null && data.Formula != null;
            }
        }

        public bool HasArrayFormula
        {
            get
            {
                CellData data = Sheet.GetData(Top, Left);
                return data != null && data.ArrayRange != null;
            }
        }

        public string Formula
        {
            get
            {
                CellData data = Sheet.GetData(Top, Left);
                return data == null || data.Formula == null ? string.Empty : "=" + data.Formula;
            }
            set
            {
                if (value != null && value.StartsWith("=") && value.Length > 1)
                {
                    foreach (KeyValuePair<int, int> p in Positions(false).ToList())
                    {
                        CellData data = Sheet.GetOrAddData(p.Key, p.Value);
                        data.Formula = value.Substring(1);
                        data.ArrayRange = null;
                        data.Pass = 0;
                    }
                    Sheet.Book.OnCellChanged();
                }
                else
                {
                    SetValue(Calculation.ParseTypedValue(value));
                }
            }
        }

        public string FormulaInvariant { get { return Formula; } set { Formula = value; } }

        public string ArrayFormula
        {
            get { return HasArrayFormula ? Formula : string.Empty; }
            set
            {
                string text = value == null ? string.Empty : value.TrimStart('=');
                foreach (KeyValuePair<int, int> p in Positions(false).ToList())
                {
                    CellData data = Sheet.GetOrAddData(p.Key, p.Value);
                    data.Formula = text.Length == 0 ? null : text;
                    data.ArrayRange = text.Length == 0 ? null : this;
                    data.Pass = 0;
                }
                Sheet.Book.OnCellChanged();
            }
        }

        public CellRange GetArrayFormulaRange()
        {
            CellData data = Sheet.GetData(Top, Left);
            return data == null ? null : data.ArrayRange;
        }

        public CellRangeCollection GetMergedRanges()
        {
            return new RangeList(Sheet.Merged.Where(Intersects).Cast<CellRange>().ToList());
        }

        /// <summary>
        /// This does nothing in the stub; DevExpress changes row heights to fit the cell contents.
        /// </summary>
        public void AutoFitRows() { }
        public void Select() { Sheet.Selection = this; }

        public Formatting BeginUpdateFormatting() { return this; }
        public void EndUpdateFormatting(Formatting formatting) { }

        private FormattingImpl Format { get { return Sheet.GetFormatting(this); } }
        public Alignment Alignment { get { return Format.Alignment; } }
        public Borders Borders { get { return Format.Borders; } }
        public Fill Fill { get { return Format.Fill; } }
        public SpreadsheetFont Font { get { return Format.Font; } }
        public string NumberFormat { get { return Format.NumberFormat; } set { Format.NumberFormat = value; } }
        public Color FillColor { get { return Format.Fill.BackgroundColor; } set { Format.Fill.BackgroundColor = value; } }

        public override bool Equals(object obj)
        {
            RangeImpl other = obj as RangeImpl;
            return other != null && other.Sheet == Sheet && other.Top == Top && other.Left == Left && other.Bottom == Bottom && other.Right == Right;
        }

        public override int GetHashCode() { return Top ^ (Left << 20) ^ (Bottom << 7) ^ (Right << 13); }

        public override string ToString() { return GetReferenceA1(); }
    }

    internal sealed class RangeList : CellRangeCollection
    {
        private readonly List<CellRange> items;
        public RangeList(List<CellRange> items) { this.items = items; }
        public int Count { get { return items.Count; } }
        public IEnumerator<CellRange> GetEnumerator() { return items.GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    /// <summary>Resolves A1 references: "A1", "$B$2:C3", "Sheet1!A1", "'My Sheet'!A1:B3".</summary>
    internal sealed class RangeProviderImpl : IRangeProvider
    {
        private readonly Workbook book;
        private readonly WorksheetImpl sheet;
        public RangeProviderImpl(Workbook book, WorksheetImpl sheet) { this.book = book; this.sheet = sheet; }

        public CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex)
        {
            return new RangeImpl(sheet ?? book.ActiveSheet, topRowIndex, leftColumnIndex, bottomRowIndex, rightColumnIndex);
        }

        public CellRange this[string reference]
        {
            get
            {
                RangeImpl range = A1.Resolve(book, sheet ?? book.ActiveSheet, reference);
                if (range == null) throw new ArgumentException("'" + reference + "' is not a valid reference.");
                return range;
            }
        }
    }

    /// <summary>A1 reference text.</summary>
    internal static class A1
    {
        public static string ColumnName(int column)
        {
            string name = string.Empty;
            column++;
            while (column > 0)
            {
                int m = (column - 1) % 26;
                name = (char)('A' + m) + name;
                column = (column - 1) / 26;
            }
            return name;
        }

        public static string Cell(int row, int column) { return ColumnName(column) + (row + 1).ToString(CultureInfo.InvariantCulture); }

        public static string Reference(int top, int left, int bottom, int right)
        {
            string first = Cell(top, left);
            return top == bottom && left == right ? first : first + ":" + Cell(bottom, right);
        }

        /// <summary>Reads "$AB$12" into zero-based indexes.</summary>
        public static bool TryParseCell(string text, out int row, out int column)
        {
            row = column = -1;
            int i = 0;
            if (i < text.Length && text[i] == '$') i++;
            int start = i;
            int col = 0;
            while (i < text.Length && char.IsLetter(text[i]) && text[i] < 128)
            {
                col = col * 26 + (char.ToUpperInvariant(text[i]) - 'A' + 1);
                i++;
            }
            if (i == start || i - start > 3) return false;
            if (i < text.Length && text[i] == '$') i++;
            int digitsStart = i;
            int r = 0;
            while (i < text.Length && char.IsDigit(text[i]))
            {
                r = r * 10 + (text[i] - '0');
                if (r > Workbook.MaxRows) return false;
                i++;
            }
            if (i == digitsStart || i != text.Length || r < 1 || col > Workbook.MaxColumns) return false;
            row = r - 1;
            column = col - 1;
            return true;
        }

        /// <summary>Splits "'My Sheet'!A1:B2" into the sheet name (or null) and the cell part.</summary>
        public static void SplitSheet(string reference, out string sheetName, out string cells)
        {
            sheetName = null;
            cells = reference;
            int bang = reference.LastIndexOf('!');
            if (bang < 0) return;
            sheetName = reference.Substring(0, bang);
            cells = reference.Substring(bang + 1);
            if (sheetName.Length >= 2 && sheetName[0] == '\'' && sheetName[sheetName.Length - 1] == '\'')
                sheetName = sheetName.Substring(1, sheetName.Length - 2).Replace("''", "'");
        }

        public static RangeImpl Resolve(Workbook book, WorksheetImpl defaultSheet, string reference)
        {
            // Only A1 cell and block references are read here. Whole-column or whole-row
            // references such as "A:C" or "1:3", and defined names, fail in TryParseCell and give
            // null, so the range indexer throws. DevExpress resolves these forms.
            if (string.IsNullOrWhiteSpace(reference)) return null;
            string sheetName, cells;
            SplitSheet(reference.Trim().TrimStart('='), out sheetName, out cells);
            WorksheetImpl sheet = sheetName == null ? defaultSheet : book.FindSheet(sheetName);
            if (sheet == null) return null;
            string[] parts = cells.Split(':');
            if (parts.Length > 2) return null;
            int r1, c1, r2, c2;
            if (!TryParseCell(parts[0], out r1, out c1)) return null;
            if (parts.Length == 1) return new RangeImpl(sheet, r1, c1, r1, c1);
            string second = parts[1];
            if (second.Contains("!")) { string ignored; SplitSheet(second, out ignored, out second); }
            if (!TryParseCell(second, out r2, out c2)) return null;
            return new RangeImpl(sheet, r1, c1, r2, c2);
        }
    }

    internal sealed class FormattingImpl : Formatting
    {
        public Alignment Alignment { get; } = new AlignmentImpl();
        public Borders Borders { get; } = new BordersImpl();
        public Fill Fill { get; } = new FillImpl();
        public SpreadsheetFont Font { get; } = new FontImpl();
        public string NumberFormat { get; set; } = "General";
    }

    internal sealed class AlignmentImpl : Alignment
    {
        public SpreadsheetHorizontalAlignment Horizontal { get; set; }
        public SpreadsheetVerticalAlignment Vertical { get; set; } = SpreadsheetVerticalAlignment.Bottom;
        public bool WrapText { get; set; }
    }

    internal sealed class BorderImpl : Border
    {
        public Color Color { get; set; }
        public BorderLineStyle LineStyle { get; set; }
    }

    internal sealed class BordersImpl : Borders
    {
        public Border BottomBorder { get; } = new BorderImpl();
        public Border LeftBorder { get; } = new BorderImpl();
        public Border RightBorder { get; } = new BorderImpl();
        public Border TopBorder { get; } = new BorderImpl();
        public Color DiagonalBorderColor { get; set; }
        public BorderLineStyle DiagonalBorderLineStyle { get; set; }
        public DiagonalBorderType DiagonalBorderType { get; set; }
        public void SetOutsideBorders(Color color, BorderLineStyle style)
        {
            foreach (Border b in new[] { BottomBorder, LeftBorder, RightBorder, TopBorder })
            {
                b.Color = color;
                b.LineStyle = style;
            }
        }
    }

    internal sealed class FillImpl : Fill
    {
        public Color BackgroundColor { get; set; } = Color.Empty;
    }

    internal sealed class FontImpl : SpreadsheetFont
    {
        public bool Bold { get; set; }
        public Color Color { get; set; } = Color.Black;
        public bool Italic { get; set; }
        public string Name { get; set; } = "Calibri";
        public double Size { get; set; } = 11;
        public UnderlineType UnderlineType { get; set; }
    }

    internal sealed class ColumnImpl : Column
    {
        /// <summary>
        /// This does nothing in the stub; DevExpress changes the column width to fit the cell
        /// contents.
        /// </summary>
        public void AutoFit() { }
        public double ColumnWidthInCharacters { get; set; } = 8.43;
        /// <summary>
        /// Width and ColumnWidthInCharacters are stored apart here, so setting one leaves the other
        /// at its default. In DevExpress both are the same column width in different units.
        /// </summary>
        public double Width { get; set; } = 64;
        public double WidthInCharacters { get { return ColumnWidthInCharacters; } set { ColumnWidthInCharacters = value; } }
    }

    internal sealed class ColumnCollectionImpl : ColumnCollection
    {
        private readonly WorksheetImpl sheet;
        public ColumnCollectionImpl(WorksheetImpl sheet) { this.sheet = sheet; }
        public Column this[int index]
        {
            get
            {
                ColumnImpl column;
                if (!sheet.ColumnMap.TryGetValue(index, out column)) sheet.ColumnMap[index] = column = new ColumnImpl();
                return column;
            }
        }
        public Column this[string heading]
        {
            get
            {
                int row, column;
                if (!A1.TryParseCell(heading.Trim() + "1", out row, out column)) throw new ArgumentException("'" + heading + "' is not a column.");
                return this[column];
            }
        }
    }

    internal sealed class RowImpl : Row
    {
        public double Height { get; set; } = 15;
    }

    internal sealed class RowCollectionImpl : RowCollection
    {
        private readonly WorksheetImpl sheet;
        public RowCollectionImpl(WorksheetImpl sheet) { this.sheet = sheet; }
        public Row this[int index]
        {
            get
            {
                RowImpl row;
                if (!sheet.RowMap.TryGetValue(index, out row)) sheet.RowMap[index] = row = new RowImpl();
                return row;
            }
        }
    }

    internal class FloatingObjectImpl : FloatingObject
    {
        public Cell TopLeftCell { get; set; }
        public Cell BottomRightCell { get; set; }
        public float Left { get; set; }
        public float Top { get; set; }
        public float Width { get; set; }
        public float Height { get; set; }
    }

    internal sealed class PictureImpl : FloatingObjectImpl, Picture
    {
        public bool LockAspectRatio { get; set; } = true;
        internal Image Image;
        internal string FileName;
    }

    internal sealed class PictureCollectionImpl : PictureCollection
    {
        internal readonly List<PictureImpl> Items = new List<PictureImpl>();

        private Picture Add(Image image, string fileName, CellRange topLeft, CellRange bottomRight)
        {
            PictureImpl picture = new PictureImpl { Image = image, FileName = fileName };
            if (topLeft != null) picture.TopLeftCell = topLeft[0];
            if (bottomRight != null) picture.BottomRightCell = bottomRight[bottomRight.RowCount - 1, bottomRight.ColumnCount - 1];
            // A picture added from a file keeps Width and Height at 0 in this stub, because the
            // file is only checked for existence and never read. DevExpress sizes the picture from
            // the image.
            if (image != null) { picture.Width = image.Width; picture.Height = image.Height; }
            Items.Add(picture);
            return picture;
        }

        public Picture AddPicture(Image image, Cell topLeftCell) { return Add(image, null, topLeftCell, null); }
        public Picture AddPicture(Image image, CellRange targetRange) { return Add(image, null, targetRange, targetRange); }
        public Picture AddPicture(string fileName, Cell topLeftCell)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Picture file not found.", fileName);
            return Add(null, fileName, topLeftCell, null);
        }
        public Picture AddPicture(string fileName, CellRange targetRange)
        {
            if (!File.Exists(fileName)) throw new FileNotFoundException("Picture file not found.", fileName);
            return Add(null, fileName, targetRange, targetRange);
        }
    }

    internal sealed class CommentImpl : FloatingObjectImpl, Comment
    {
        public string Reference { get; internal set; }
        public string Text { get; set; }
        public bool Visible { get; set; }
    }

    internal sealed class CommentCollectionImpl : CommentCollection
    {
        private readonly WorksheetImpl sheet;
        internal readonly List<CommentImpl> Items = new List<CommentImpl>();
        public CommentCollectionImpl(WorksheetImpl sheet) { this.sheet = sheet; }
        public Comment Add(CellRange range, string text)
        {
            CommentImpl comment = new CommentImpl { Reference = range[0].GetReferenceA1(), Text = text, TopLeftCell = range[0] };
            Items.Add(comment);
            return comment;
        }
        public int Count { get { return Items.Count; } }
        public void RemoveAt(int index) { Items.RemoveAt(index); }
        public Comment this[int index] { get { return Items[index]; } }
    }

    internal sealed class FormulaConditionalFormattingImpl : FormulaExpressionConditionalFormatting
    {
        public FormulaConditionalFormattingImpl(CellRange range, string expression) { Range = range; Expression = expression; }
        public CellRange Range { get; private set; }
        public string Expression { get; private set; }
        public Formatting Formatting { get; } = new FormattingImpl();
    }

    internal sealed class ConditionalFormattingCollectionImpl : ConditionalFormattingCollection
    {
        internal readonly List<FormulaConditionalFormattingImpl> Items = new List<FormulaConditionalFormattingImpl>();
        public FormulaExpressionConditionalFormatting AddFormulaExpressionConditionalFormatting(CellRange range, string expression)
        {
            FormulaConditionalFormattingImpl item = new FormulaConditionalFormattingImpl(range, expression);
            Items.Add(item);
            return item;
        }
        public IList<ConditionalFormatting> GetConditionalFormattings(CellRange range)
        {
            RangeImpl r = RangeImpl.From(range);
            return Items.Where(i => r == null || RangeImpl.From(i.Range).Intersects(r)).Cast<ConditionalFormatting>().ToList();
        }
        public void Remove(ConditionalFormatting formatting) { Items.Remove(formatting as FormulaConditionalFormattingImpl); }
        public IEnumerator<ConditionalFormatting> GetEnumerator() { return Items.Cast<ConditionalFormatting>().ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class DataValidationImpl : DataValidation
    {
        public string ErrorMessage { get; set; }
        public string ErrorTitle { get; set; }
        public CellRange Range { get; internal set; }
        public bool ShowDropDown { get; set; }
        public bool ShowErrorMessage { get; set; }
        internal DataValidationType Type;
        internal DataValidationOperator Operator;
        internal string Value1, Value2;
    }

    internal sealed class DataValidationCollectionImpl : DataValidationCollection
    {
        internal readonly List<DataValidationImpl> Items = new List<DataValidationImpl>();
        public DataValidation Add(CellRange range, DataValidationType type, DataValidationOperator op, ValueObject value1, ValueObject value2)
        {
            DataValidationImpl item = new DataValidationImpl
            {
                Range = range, Type = type, Operator = op,
                Value1 = value1 == null ? null : value1.Text,
                Value2 = value2 == null ? null : value2.Text,
                ShowDropDown = true, ShowErrorMessage = true
            };
            Items.Add(item);
            return item;
        }
        public void Remove(DataValidation validation) { Items.Remove(validation as DataValidationImpl); }
        public IEnumerator<DataValidation> GetEnumerator() { return Items.Cast<DataValidation>().ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class HyperlinkImpl : Hyperlink
    {
        public CellRange Range { get; internal set; }
        public string Uri { get; internal set; }
        internal bool IsExternal;
    }

    internal sealed class HyperlinkCollectionImpl : HyperlinkCollection
    {
        internal readonly List<HyperlinkImpl> Items = new List<HyperlinkImpl>();
        public Hyperlink Add(CellRange range, string uri, bool isExternal)
        {
            HyperlinkImpl link = new HyperlinkImpl { Range = range, Uri = uri, IsExternal = isExternal };
            Items.Add(link);
            return link;
        }
    }

    internal sealed class CustomXmlPartImpl : ICustomXmlPart
    {
        public CustomXmlPartImpl(System.Xml.XmlDocument document) { CustomXmlPartDocument = document; }
        public System.Xml.XmlDocument CustomXmlPartDocument { get; private set; }
    }

    internal sealed class CustomXmlPartCollectionImpl : CustomXmlPartCollection
    {
        private readonly Workbook book;
        public CustomXmlPartCollectionImpl(Workbook book) { this.book = book; }
        public ICustomXmlPart Add(System.Xml.XmlDocument document)
        {
            CustomXmlPartImpl part = new CustomXmlPartImpl(document);
            book.XmlParts.Add(part);
            book.Modified = true;
            return part;
        }
        public IEnumerator<ICustomXmlPart> GetEnumerator() { return book.XmlParts.Cast<ICustomXmlPart>().ToList().GetEnumerator(); }
        IEnumerator IEnumerable.GetEnumerator() { return GetEnumerator(); }
    }

    internal sealed class PropertiesImpl : DocumentProperties
    {
        public string Author { get; set; }
    }

    internal sealed class CalculationOptionsImpl : CalculationOptions
    {
        /// <summary>
        /// This value is stored and never read in the stub; calculation always runs on the calling
        /// thread.
        /// </summary>
        public bool EnableMultiThreading { get; set; }
        public bool FullCalculationOnLoad { get; set; }
        public CalculationMode Mode { get; set; }
    }

    internal sealed class SettingsImpl : DocumentSettings
    {
        public CalculationOptions Calculation { get; } = new CalculationOptionsImpl();
    }

    internal sealed class OptionsImpl : WorkbookOptions
    {
        public CultureInfo Culture { get; set; } = CultureInfo.InvariantCulture;
    }

    /// <summary>Evaluates an expression in the context of a cell, without writing it anywhere.</summary>
    internal sealed class FormulaEngineImpl : FormulaEngine
    {
        private readonly Workbook book;
        public FormulaEngineImpl(Workbook book) { this.book = book; }
        public ParameterValue Evaluate(string expression, ExpressionContext context)
        {
            WorksheetImpl sheet = context.Sheet as WorksheetImpl ?? book.ActiveSheet;
            return Calculation.EvaluateExpression(expression, sheet, context.Row, context.Column);
        }
    }

    /// <summary>The one registry of custom functions that every workbook shares.</summary>
    internal sealed class WorkbookFunctionsImpl : WorkbookFunctions, CustomFunctionCollection
    {
        public static readonly WorkbookFunctionsImpl Instance = new WorkbookFunctionsImpl();
        private readonly Dictionary<string, ICustomFunction> functions = new Dictionary<string, ICustomFunction>(StringComparer.OrdinalIgnoreCase);

        public CustomFunctionCollection GlobalCustomFunctions { get { return this; } }

        public void Add(ICustomFunction function)
        {
            lock (functions)
            {
                if (functions.ContainsKey(function.Name)) throw new ArgumentException("A function named '" + function.Name + "' is already registered.");
                functions[function.Name] = function;
            }
        }

        public bool Contains(string name) { lock (functions) return name != null && functions.ContainsKey(name); }

        public bool Remove(ICustomFunction function)
        {
            lock (functions)
            {
                ICustomFunction known;
                if (function == null || !functions.TryGetValue(function.Name, out known)) return false;
                return functions.Remove(function.Name);
            }
        }

        internal ICustomFunction Find(string name)
        {
            lock (functions)
            {
                ICustomFunction function;
                functions.TryGetValue(name, out function);
                return function;
            }
        }
    }

    /// <summary>Keeps the descriptions the code registers for its functions.</summary>
    internal sealed class FunctionDescriptions : ICustomFunctionDescriptionsRegisterService
    {
        public static readonly FunctionDescriptions Instance = new FunctionDescriptions();
        internal readonly Dictionary<string, KeyValuePair<string, CustomFunctionArgumentsDescriptionsCollection>> Items =
            new Dictionary<string, KeyValuePair<string, CustomFunctionArgumentsDescriptionsCollection>>(StringComparer.OrdinalIgnoreCase);
        public void RegisterFunctionDescriptions(string functionName, string description, CustomFunctionArgumentsDescriptionsCollection argumentsDescriptions)
        {
            lock (Items) Items[functionName] = new KeyValuePair<string, CustomFunctionArgumentsDescriptionsCollection>(description, argumentsDescriptions);
        }
    }
}
