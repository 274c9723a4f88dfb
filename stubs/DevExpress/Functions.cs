// Stand-in for the DevExpress custom spreadsheet function API (DevExpress.Spreadsheet.Functions), which no registry serves.
// Written from the callers in CyvaTra only. The enum values are the ones the callers name;
// they are distinct bit flags because the callers OR them (ParameterType.Reference | ParameterType.Array).
using System;
using System.Collections.Generic;
using System.Globalization;

namespace DevExpress.Spreadsheet.Functions
{
    [Flags]
    public enum ParameterType : long
    {
        Value = 1L << 0,
        Reference = 1L << 1,
        Array = 1L << 2,
        Any = 1L << 3,
        AnyScalarOrArray = 1L << 4,
        ArrayOfReference = 1L << 5,
        ArrayOfValues = 1L << 6,
        ArrayOfValuesOrReferences = 1L << 7,
        ArrayOrScalar = 1L << 8,
        ArrayValue = 1L << 9,
        ArrayVariant = 1L << 10,
        Boolean = 1L << 11,
        CellRange = 1L << 12,
        Double = 1L << 13,
        DoubleArray = 1L << 14,
        ExcelValue = 1L << 15,
        Float = 1L << 16,
        Floating = 1L << 17,
        FloatingPoint = 1L << 18,
        InlineArray = 1L << 19,
        Logical = 1L << 20,
        LogicalReference = 1L << 21,
        Matrix = 1L << 22,
        MatrixOfNumeric = 1L << 23,
        Number = 1L << 24,
        Numeric = 1L << 25,
        NumericArray = 1L << 26,
        NumericRange = 1L << 27,
        Object = 1L << 28,
        Pair = 1L << 29,
        ParameterArray = 1L << 30,
        Range = 1L << 31,
        RangeOrScalar = 1L << 32,
        RangeReference = 1L << 33,
        RangeSingleColumn = 1L << 34,
        ReferenceArray = 1L << 35,
        ReferenceOrArray = 1L << 36,
        Scalar = 1L << 37,
        ScalarOrArray = 1L << 38,
        ScalarOrRange = 1L << 39,
        SingleReference = 1L << 40,
        SingleValue = 1L << 41,
        SingleValueOrArray = 1L << 42,
        Spreadsheet = 1L << 43,
        String = 1L << 44,
        Subexpression = 1L << 45,
        Subrange = 1L << 46,
        TextOrNumericArray = 1L << 47,
        ValueOrArray = 1L << 48,
        ValueOrCellRange = 1L << 49,
        ValueOrRange = 1L << 50,
        Variant = 1L << 51,
        Vector = 1L << 52,
        WholeArray = 1L << 53,
    }

    [Flags]
    public enum ParameterAttributes
    {
        None = 0,
        Required = 1 << 0,
        Optional = 1 << 1,
        OneOrMore = 1 << 2,
        AllowMissing = 1 << 3,
        Default = 1 << 4,
        DefaultIsMissing = 1 << 5,
        DefaultValue = 1 << 6,
        HasDefaultValue = 1 << 7,
        IsOptional = 1 << 8,
        Lazy = 1 << 9,
        Mandatory = 1 << 10,
        NoValue = 1 << 11,
        OmitArgument = 1 << 12,
        OptionalValue = 1 << 13,
        Pointer = 1 << 14,
        UseDefaultValue = 1 << 15,
        Value = 1 << 16,
    }

    public class ParameterInfo
    {
        public ParameterInfo(ParameterType type) : this(type, ParameterAttributes.None) { }
        public ParameterInfo(ParameterType type, ParameterAttributes attributes)
        {
            Type = type;
            Attributes = attributes;
            ConvertEmptyValueToZero = true;
        }
        /// <summary>The callers pass 1 here: taken as the first attribute flag.</summary>
        public ParameterInfo(ParameterType type, int attributes) : this(type, (ParameterAttributes)attributes) { }

        public ParameterType Type { get; private set; }
        public ParameterAttributes Attributes { get; set; }
        public bool ConvertEmptyValueToZero { get; set; }
    }

    public interface IFunction
    {
        string Name { get; }
        ParameterInfo[] Parameters { get; }
        ParameterType ReturnType { get; }
        bool Volatile { get; }
        ParameterValue Evaluate(IList<ParameterValue> parameters, EvaluationContext context);
        string GetName(CultureInfo culture);
    }

    public interface ICustomFunction : IFunction { }

    public class EvaluationContext
    {
        internal EvaluationContext(Worksheet sheet, int column, int row)
        {
            Sheet = sheet; Column = column; Row = row;
        }
        public Worksheet Sheet { get; private set; }
        /// <summary>Zero-based index of the column of the cell being calculated.</summary>
        public int Column { get; private set; }
        /// <summary>Zero-based index of the row of the cell being calculated.</summary>
        public int Row { get; private set; }
    }

    /// <summary>An argument or result of a function: a value, an array of values or a range.</summary>
    public class ParameterValue
    {
        private readonly CellValue value;
        private readonly CellValue[,] array;
        private readonly CellRange range;

        public ParameterValue() { value = CellValue.Empty; }
        public ParameterValue(double value) { this.value = value; }
        public ParameterValue(string value) { this.value = value; }
        public ParameterValue(CellValue[,] array) { this.array = array; value = CellValue.Empty; }
        internal ParameterValue(CellValue value) { this.value = value ?? CellValue.Empty; }
        internal ParameterValue(CellRange range) { this.range = range; value = CellValue.Empty; }

        public static ParameterValue ErrorValueNotAvailable { get { return new ParameterValue(CellValue.ErrorValueNotAvailable); } }

        public bool IsRange { get { return range != null; } }
        public bool IsArray { get { return array != null; } }
        public bool IsEmpty { get { return range == null && array == null && value.IsEmpty; } }
        public bool IsNumeric { get { return range == null && array == null && value.IsNumeric; } }
        public bool IsText { get { return range == null && array == null && value.IsText; } }
        public bool IsBoolean { get { return range == null && array == null && value.IsBoolean; } }
        public bool IsError { get { return range == null && array == null && value.IsError; } }

        public double NumericValue { get { return value.NumericValue; } }
        public string TextValue { get { return value.TextValue; } }
        public bool BooleanValue { get { return value.BooleanValue; } }
        public CellValue[,] ArrayValue { get { return array; } }
        public CellRange RangeValue { get { return range; } }
        /// <summary>The single value (neither range nor array).</summary>
        internal CellValue ScalarValue { get { return value; } }

        public static implicit operator ParameterValue(CellValue value) { return new ParameterValue(value); }
        public static implicit operator ParameterValue(CellValue[,] array) { return new ParameterValue(array); }
        public static implicit operator ParameterValue(bool value) { return new ParameterValue((CellValue)value); }
        public static implicit operator ParameterValue(double value) { return new ParameterValue(value); }
        public static implicit operator ParameterValue(int value) { return new ParameterValue((double)value); }
        public static implicit operator ParameterValue(string value) { return new ParameterValue(value); }

        public override string ToString()
        {
            if (range != null) return range.GetReferenceA1();
            if (array != null) return array.GetLength(0) > 0 && array.GetLength(1) > 0 ? array[0, 0].ToString() : string.Empty;
            return value.ToString();
        }
    }

    public interface CustomFunctionCollection
    {
        void Add(ICustomFunction function);
        bool Contains(string name);
        bool Remove(ICustomFunction function);
    }

    public interface WorkbookFunctions
    {
        /// <summary>The functions every workbook of the process can call.</summary>
        CustomFunctionCollection GlobalCustomFunctions { get; }
    }

    public class CustomFunctionArgumentDescription
    {
        public CustomFunctionArgumentDescription(string name, string type, string description)
        {
            Name = name; Type = type; Description = description;
        }
        internal string Name { get; private set; }
        internal string Type { get; private set; }
        internal string Description { get; private set; }
    }

    public class CustomFunctionArgumentsDescriptionsCollection : List<CustomFunctionArgumentDescription>
    {
    }

    public interface ICustomFunctionDescriptionsRegisterService
    {
        void RegisterFunctionDescriptions(string functionName, string description, CustomFunctionArgumentsDescriptionsCollection argumentsDescriptions);
    }
}

namespace DevExpress.Spreadsheet.Formulas
{
    public class ExpressionContext
    {
        public ExpressionContext(int column, int row, Worksheet sheet)
        {
            Column = column; Row = row; Sheet = sheet;
        }
        internal int Column { get; private set; }
        internal int Row { get; private set; }
        internal Worksheet Sheet { get; private set; }
    }

    public interface FormulaEngine
    {
        Functions.ParameterValue Evaluate(string expression, ExpressionContext context);
    }
}
