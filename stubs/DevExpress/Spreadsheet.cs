// Stand-in for the DevExpress spreadsheet document API (DevExpress.Spreadsheet), which no registry serves.
// Written from the callers in CyvaTra only: the interfaces, enums and values they use.
// The working model behind these interfaces is in Model.cs, the calculation in Calculation.cs, the files in Xlsx.cs.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;

namespace DevExpress.Spreadsheet
{
    public enum BorderLineStyle { None, Thin, Medium, Dashed, Dotted, Thick, Double, Hair, MediumDashed, DashDot, MediumDashDot, DashDotDot, MediumDashDotDot, SlantDashDot }
    public enum CalculationMode { Automatic, AutomaticExceptTables, Manual }
    /// <summary>
    /// Only Between is defined here. The DevExpress enum also has operators such as NotBetween,
    /// Equal, GreaterThan and LessThan.
    /// </summary>
    public enum DataValidationOperator { Between }
    /// <summary>
    /// Only List is defined here. The DevExpress enum also has kinds such as Any, WholeNumber,
    /// Decimal, Date, Time, TextLength and Custom, so a caller can make no other kind of rule.
    /// </summary>
    public enum DataValidationType { List }
    public enum DiagonalBorderType { None, Up, Down }
    /// <summary>
    /// Only Undefined and Xlsx exist here. The DevExpress enum also names other formats, such as
    /// Xls and Csv, so no other format can be loaded or saved through these members.
    /// </summary>
    public enum DocumentFormat { Undefined, Xlsx }
    public enum SpreadsheetHorizontalAlignment { General, Left, Center, Right, Justify, Distributed }
    public enum SpreadsheetVerticalAlignment { Top, Center, Bottom, Justify, Distributed }
    public enum UnderlineType { None, Single, Double, SingleAccounting, DoubleAccounting }

    public interface Alignment
    {
        SpreadsheetHorizontalAlignment Horizontal { get; set; }
        SpreadsheetVerticalAlignment Vertical { get; set; }
        bool WrapText { get; set; }
    }

    public interface Border
    {
        Color Color { get; set; }
        BorderLineStyle LineStyle { get; set; }
    }

    public interface Borders
    {
        Border BottomBorder { get; }
        Border LeftBorder { get; }
        Border RightBorder { get; }
        Border TopBorder { get; }
        Color DiagonalBorderColor { get; set; }
        BorderLineStyle DiagonalBorderLineStyle { get; set; }
        DiagonalBorderType DiagonalBorderType { get; set; }
        void SetOutsideBorders(Color color, BorderLineStyle style);
    }

    public interface Fill
    {
        Color BackgroundColor { get; set; }
    }

    public interface SpreadsheetFont
    {
        bool Bold { get; set; }
        Color Color { get; set; }
        bool Italic { get; set; }
        string Name { get; set; }
        double Size { get; set; }
        UnderlineType UnderlineType { get; set; }
    }

    public interface Formatting
    {
        Alignment Alignment { get; }
        Borders Borders { get; }
        Fill Fill { get; }
        SpreadsheetFont Font { get; }
        string NumberFormat { get; set; }
    }

    /// <summary>A rectangular block of cells on one worksheet.</summary>
    public interface CellRange : Formatting, IEnumerable<Cell>
    {
        IList<CellRange> Areas { get; }
        string ArrayFormula { get; set; }
        void AutoFitRows();
        Formatting BeginUpdateFormatting();
        void EndUpdateFormatting(Formatting formatting);
        int TopRowIndex { get; }
        int BottomRowIndex { get; }
        int LeftColumnIndex { get; }
        int RightColumnIndex { get; }
        int RowCount { get; }
        int ColumnCount { get; }
        Color FillColor { get; set; }
        string Formula { get; set; }
        string FormulaInvariant { get; set; }
        CellRange GetArrayFormulaRange();
        CellRangeCollection GetMergedRanges();
        string GetReferenceA1();
        bool HasArrayFormula { get; }
        bool HasFormula { get; }
        CellRange Offset(int rowOffset, int columnOffset);
        void Select();
        void SetValue(object value);
        CellValue Value { get; set; }
        Worksheet Worksheet { get; }
        /// <summary>Cell at a position relative to the range's top left cell.</summary>
        Cell this[int rowOffset, int columnOffset] { get; }
        /// <summary>Cell at a linear position, row by row.</summary>
        Cell this[int position] { get; }
    }

    public interface Cell : CellRange
    {
        int RowIndex { get; }
        int ColumnIndex { get; }
    }

    /// <summary>Type named by the callers' alias <c>RRisk</c> only.</summary>
    public interface Range : CellRange { }

    public interface CellCollection
    {
        Cell this[int rowIndex, int columnIndex] { get; }
        Cell this[string reference] { get; }
    }

    public interface CellRangeCollection : IEnumerable<CellRange>
    {
        int Count { get; }
    }

    public interface IRangeProvider
    {
        CellRange FromLTRB(int leftColumnIndex, int topRowIndex, int rightColumnIndex, int bottomRowIndex);
        CellRange this[string reference] { get; }
    }

    public interface Column
    {
        void AutoFit();
        double ColumnWidthInCharacters { get; set; }
        double Width { get; set; }
        double WidthInCharacters { get; set; }
    }

    public interface ColumnCollection
    {
        Column this[int index] { get; }
        Column this[string heading] { get; }
    }

    public interface Row
    {
        double Height { get; set; }
    }

    public interface RowCollection
    {
        Row this[int index] { get; }
    }

    public interface FloatingObject
    {
        Cell TopLeftCell { get; set; }
        Cell BottomRightCell { get; set; }
        float Left { get; set; }
        float Top { get; set; }
        float Width { get; set; }
        float Height { get; set; }
    }

    public interface Picture : FloatingObject
    {
        bool LockAspectRatio { get; set; }
    }

    public interface PictureCollection
    {
        Picture AddPicture(Image image, Cell topLeftCell);
        Picture AddPicture(Image image, CellRange targetRange);
        Picture AddPicture(string fileName, Cell topLeftCell);
        Picture AddPicture(string fileName, CellRange targetRange);
    }

    public interface Comment
    {
        string Reference { get; }
        string Text { get; set; }
        bool Visible { get; set; }
        float Left { get; set; }
        float Top { get; set; }
    }

    public interface CommentCollection
    {
        Comment Add(CellRange range, string text);
        int Count { get; }
        void RemoveAt(int index);
        Comment this[int index] { get; }
    }

    public interface ConditionalFormatting
    {
    }

    public interface FormulaExpressionConditionalFormatting : ConditionalFormatting
    {
        string Expression { get; }
        Formatting Formatting { get; }
    }

    public interface ConditionalFormattingCollection : IEnumerable<ConditionalFormatting>
    {
        FormulaExpressionConditionalFormatting AddFormulaExpressionConditionalFormatting(CellRange range, string expression);
        IList<ConditionalFormatting> GetConditionalFormattings(CellRange range);
        void Remove(ConditionalFormatting formatting);
    }

    public interface DataValidation
    {
        string ErrorMessage { get; set; }
        string ErrorTitle { get; set; }
        CellRange Range { get; }
        bool ShowDropDown { get; set; }
        bool ShowErrorMessage { get; set; }
    }

    public interface DataValidationCollection : IEnumerable<DataValidation>
    {
        DataValidation Add(CellRange range, DataValidationType type, DataValidationOperator op, ValueObject value1, ValueObject value2);
        void Remove(DataValidation validation);
    }

    /// <summary>A value or formula text given to a data validation.</summary>
    public class ValueObject
    {
        internal readonly string Text;
        private ValueObject(string text) { Text = text; }
        /// <summary>
        /// A ValueObject can be made only from text in this stub. The DevExpress type also converts
        /// implicitly from other values, such as numbers, dates and cell ranges. Here a number or a
        /// range has to be given as its text or formula.
        /// </summary>
        public static implicit operator ValueObject(string text) { return new ValueObject(text); }
    }

    public interface Hyperlink
    {
        CellRange Range { get; }
        string Uri { get; }
    }

    public interface HyperlinkCollection
    {
        Hyperlink Add(CellRange range, string uri, bool isExternal);
    }

    public interface Sheet
    {
        int Index { get; }
        string Name { get; set; }
        bool Visible { get; set; }
        IWorkbook Workbook { get; }
    }

    public interface Worksheet : Sheet
    {
        CellCollection Cells { get; }
        Charts.ChartCollection Charts { get; }
        ColumnCollection Columns { get; }
        RowCollection Rows { get; }
        CommentCollection Comments { get; }
        ConditionalFormattingCollection ConditionalFormattings { get; }
        DataValidationCollection DataValidations { get; }
        HyperlinkCollection Hyperlinks { get; }
        PictureCollection Pictures { get; }
        IRangeProvider Range { get; }
        CellRange GetUsedRange();
        void Import(object[,] array, int firstRowIndex, int firstColumnIndex);
        void MergeCells(CellRange range);
        void ScrollTo(CellRange range);
        CellRange SelectedCell { get; set; }
        CellRange Selection { get; set; }
        Cell this[int rowIndex, int columnIndex] { get; }
    }

    public interface SheetCollection : IEnumerable<Sheet>
    {
        Sheet ActiveSheet { get; set; }
        Sheet this[int index] { get; }
        Sheet this[string name] { get; }
    }

    public interface WorksheetCollection : IEnumerable<Worksheet>
    {
        Worksheet ActiveWorksheet { get; set; }
        Worksheet Add();
        Worksheet Add(string name);
        int Count { get; }
        Worksheet Insert(int index, string name);
        Worksheet this[int index] { get; }
    }

    public interface ICustomXmlPart
    {
        System.Xml.XmlDocument CustomXmlPartDocument { get; }
    }

    public interface CustomXmlPartCollection : IEnumerable<ICustomXmlPart>
    {
        ICustomXmlPart Add(System.Xml.XmlDocument document);
    }

    public interface DocumentProperties
    {
        string Author { get; set; }
    }

    public interface CalculationOptions
    {
        bool EnableMultiThreading { get; set; }
        bool FullCalculationOnLoad { get; set; }
        CalculationMode Mode { get; set; }
    }

    public interface DocumentSettings
    {
        CalculationOptions Calculation { get; }
    }

    public interface WorkbookOptions
    {
        CultureInfo Culture { get; set; }
    }

    public interface ExternalWorkbook
    {
        string Path { get; }
    }

    public interface IWorkbook
    {
        void BeginUpdate();
        void EndUpdate();
        void Calculate();
        void CalculateFullRebuild();
        CustomXmlPartCollection CustomXmlParts { get; }
        DocumentProperties DocumentProperties { get; }
        DocumentSettings DocumentSettings { get; }
        void ExportToPdf(string fileName);
        Formulas.FormulaEngine FormulaEngine { get; }
        Functions.WorkbookFunctions Functions { get; }
        bool LoadDocument(string fileName, DocumentFormat format);
        bool Modified { get; set; }
        WorkbookOptions Options { get; }
        string Path { get; }
        IRangeProvider Range { get; }
        void SaveDocument(Stream stream, DocumentFormat format);
        void SaveDocument(string fileName);
        SheetCollection Sheets { get; }
        WorksheetCollection Worksheets { get; }
    }

    /// <summary>The value a cell holds: empty, a number, text, a boolean, a date or an error.</summary>
    public class CellValue
    {
        internal enum Kind { Empty, Numeric, Text, Boolean, DateTime, Error }

        internal readonly Kind ValueKind;
        private readonly double number;
        private readonly string text;
        private readonly bool boolean;
        private readonly DateTime date;

        internal CellValue(Kind kind, double number, string text, bool boolean, DateTime date)
        {
            ValueKind = kind; this.number = number; this.text = text; this.boolean = boolean; this.date = date;
        }

        internal static readonly CellValue Empty = new CellValue(Kind.Empty, 0, null, false, default(DateTime));
        internal static CellValue Error(string name) { return new CellValue(Kind.Error, 0, name, false, default(DateTime)); }
        internal static CellValue FromNumber(double value)
        {
            if (double.IsNaN(value) || double.IsInfinity(value)) return Error("#NUM!");
            return new CellValue(Kind.Numeric, value, null, false, default(DateTime));
        }

        public static CellValue ErrorValueNotAvailable { get { return Error("#N/A"); } }

        public bool IsEmpty { get { return ValueKind == Kind.Empty; } }
        public bool IsNumeric { get { return ValueKind == Kind.Numeric || ValueKind == Kind.DateTime; } }
        public bool IsText { get { return ValueKind == Kind.Text; } }
        public bool IsBoolean { get { return ValueKind == Kind.Boolean; } }
        public bool IsDateTime { get { return ValueKind == Kind.DateTime; } }
        public bool IsError { get { return ValueKind == Kind.Error; } }

        public double NumericValue { get { return ValueKind == Kind.DateTime ? date.ToOADate() : number; } }
        public string TextValue { get { return ValueKind == Kind.Text ? text : null; } }
        public bool BooleanValue { get { return boolean; } }
        internal DateTime DateTimeValue { get { return date; } }
        internal string ErrorName { get { return ValueKind == Kind.Error ? text : null; } }

        public static implicit operator CellValue(double value) { return FromNumber(value); }
        public static implicit operator CellValue(int value) { return FromNumber(value); }
        public static implicit operator CellValue(string value)
        {
            return value == null ? Empty : new CellValue(Kind.Text, 0, value, false, default(DateTime));
        }
        public static implicit operator CellValue(bool value) { return new CellValue(Kind.Boolean, 0, null, value, default(DateTime)); }
        public static implicit operator CellValue(DateTime value) { return new CellValue(Kind.DateTime, 0, null, false, value); }

        /// <summary>A CellValue from a plain .NET value; anything else becomes its text.</summary>
        internal static CellValue FromObject(object value)
        {
            switch (value)
            {
                case null: return Empty;
                case CellValue cv: return cv;
                case string s: return s;
                case bool b: return b;
                case DateTime d: return d;
                case double d: return d;
                case float f: return (double)f;
                case decimal m: return (double)m;
                case IConvertible c when value.GetType().IsPrimitive: return Convert.ToDouble(c, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }

        public override string ToString()
        {
            switch (ValueKind)
            {
                case Kind.Numeric: return number.ToString(CultureInfo.CurrentCulture);
                case Kind.Text: return text;
                case Kind.Boolean: return boolean ? "TRUE" : "FALSE";
                case Kind.DateTime: return date.ToString(CultureInfo.CurrentCulture);
                case Kind.Error: return text;
                default: return string.Empty;
            }
        }

        public override bool Equals(object obj)
        {
            CellValue other = obj as CellValue;
            if (other == null || other.ValueKind != ValueKind) return false;
            switch (ValueKind)
            {
                case Kind.Numeric: return number == other.number;
                case Kind.Boolean: return boolean == other.boolean;
                case Kind.DateTime: return date == other.date;
                case Kind.Empty: return true;
                default: return text == other.text;
            }
        }

        public override int GetHashCode() { return ToString().GetHashCode(); }
    }
}
