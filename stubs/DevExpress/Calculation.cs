// Stand-in for the DevExpress spreadsheet calculation engine, which no registry serves.
// Written from the callers in CyvaTra only. It reads a formula (numbers, strings, booleans, errors,
// A1 references with or without a sheet, array constants, + - * / ^ & %, comparisons, nested calls) and calls the
// functions registered in WorkbookFunctions.GlobalCustomFunctions through IFunction.Evaluate; none of Excel's own
// functions. A formula it cannot read or a function that throws gives an error value, never an exception.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using DevExpress.Spreadsheet.Functions;

namespace DevExpress.Spreadsheet
{
    internal static class Calculation
    {
        private static readonly Dictionary<string, Node> parsed = new Dictionary<string, Node>();

        /// <summary>An argument left out, as in F(1,,3).</summary>
        private sealed class Missing
        {
            public static readonly Missing Value = new Missing();
        }

        #region Cells

        /// <summary>Calculates one formula cell (or the whole block of an array formula) for the current pass.</summary>
        internal static void EvaluateCell(WorksheetImpl sheet, int row, int column, CellData data)
        {
            if (data.Busy || data.Formula == null) return;
            data.Busy = true;
            int pass = sheet.Book.CalcPass;
            try
            {
                RangeImpl block = data.ArrayRange;
                if (block == null)
                {
                    data.Value = ToCellValue(Evaluate(data.Formula, sheet, row, column));
                }
                else
                {
                    object result = Evaluate(data.Formula, block.Sheet, block.Top, block.Left);
                    CellValue[,] values = result is RangeImpl ? ToArray((RangeImpl)result) : result as CellValue[,];
                    for (int r = block.Top; r <= block.Bottom; r++)
                        for (int c = block.Left; c <= block.Right; c++)
                        {
                            CellData cell = block.Sheet.GetData(r, c);
                            if (cell == null || !block.Equals(cell.ArrayRange)) continue;
                            cell.Value = values == null ? ToCellValue(result) : Element(values, r - block.Top, c - block.Left);
                            cell.Pass = pass;
                        }
                }
            }
            catch (Exception)
            {
                data.Value = CellValue.Error("#VALUE!");
            }
            finally
            {
                data.Busy = false;
                data.Pass = pass;
            }
        }

        /// <summary>An array element the way a block of cells shows it: single rows and columns repeat, the rest is #N/A.</summary>
        private static CellValue Element(CellValue[,] values, int r, int c)
        {
            int rows = values.GetLength(0), columns = values.GetLength(1);
            if (rows == 1) r = 0;
            if (columns == 1) c = 0;
            if (r >= rows || c >= columns) return CellValue.ErrorValueNotAvailable;
            return values[r, c] ?? CellValue.Empty;
        }

        /// <summary>Evaluates an expression for a cell.</summary>
        internal static ParameterValue EvaluateExpression(string expression, WorksheetImpl sheet, int row, int column)
        {
            return ToParameterValue(EvaluateExpressionResult(expression, sheet, row, column, 0, 0));
        }

        /// <summary>
        /// An expression's result for a cell (a range, an array or a value); relative references move by rowShift and
        /// columnShift (a conditional format's rule).
        /// </summary>
        internal static object EvaluateExpressionResult(string expression, WorksheetImpl sheet, int row, int column, int rowShift, int columnShift)
        {
            string text = expression == null ? string.Empty : expression.Trim();
            if (text.StartsWith("=")) text = text.Substring(1);
            try { return Evaluate(text, sheet, row, column, rowShift, columnShift); }
            catch (Exception) { return CellValue.Error("#VALUE!"); }
        }

        /// <summary>What a typed entry means: a number, a boolean, text, or nothing.</summary>
        internal static object ParseTypedValue(string text)
        {
            if (string.IsNullOrEmpty(text)) return null;
            if (text.StartsWith("'")) return text.Substring(1);
            double number;
            if (double.TryParse(text, NumberStyles.Float | NumberStyles.AllowThousands, CultureInfo.CurrentCulture, out number)) return number;
            if (double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return number;
            if (string.Equals(text, "TRUE", StringComparison.OrdinalIgnoreCase)) return true;
            if (string.Equals(text, "FALSE", StringComparison.OrdinalIgnoreCase)) return false;
            return text;
        }

        private static object Evaluate(string formula, WorksheetImpl sheet, int row, int column, int rowShift = 0, int columnShift = 0)
        {
            Node node;
            lock (parsed)
            {
                if (!parsed.TryGetValue(formula, out node))
                {
                    try { node = new Parser(formula).ParseFormula(); }
                    catch (FormatException) { node = new Constant(CellValue.Error("#NAME?")); }
                    parsed[formula] = node;
                }
            }
            return node.Evaluate(new Context(sheet, row, column, rowShift, columnShift));
        }

        #endregion

        #region Values

        private sealed class Context
        {
            public readonly WorksheetImpl Sheet;
            public readonly int Row, Column, RowShift, ColumnShift;
            public Context(WorksheetImpl sheet, int row, int column, int rowShift, int columnShift)
            {
                Sheet = sheet; Row = row; Column = column; RowShift = rowShift; ColumnShift = columnShift;
            }
        }

        /// <summary>A cell's value from an evaluation result: a range shows its first cell, an array its first element.</summary>
        internal static CellValue ToCellValue(object value)
        {
            RangeImpl range = value as RangeImpl;
            if (range != null)
            {
                // A range shown in one cell always gives its top-left cell here. Excel instead
                // spills the range, or, in a legacy formula, takes the cell in the formula's own
                // row or column. For example, =B1:B5 in row 3 would show B3 there but B1 here.
                CellValue v = range.Sheet.GetValue(range.Top, range.Left);
                return v.IsEmpty ? (CellValue)0.0 : v;
            }
            CellValue[,] array = value as CellValue[,];
            if (array != null) return array.Length == 0 ? CellValue.Error("#VALUE!") : array[0, 0] ?? CellValue.Empty;
            return value as CellValue ?? CellValue.Empty;
        }

        private static ParameterValue ToParameterValue(object value)
        {
            if (value is RangeImpl) return new ParameterValue((CellRange)value);
            if (value is CellValue[,]) return new ParameterValue((CellValue[,])value);
            if (value is Missing) return new ParameterValue();
            return new ParameterValue(value as CellValue ?? CellValue.Empty);
        }

        private static object FromParameterValue(ParameterValue value)
        {
            if (value == null) return CellValue.Error("#VALUE!");
            if (value.IsRange) return RangeImpl.From(value.RangeValue) ?? (object)CellValue.Error("#REF!");
            if (value.IsArray) return value.ArrayValue;
            return value.ScalarValue;
        }

        private static CellValue[,] ToArray(RangeImpl range)
        {
            CellValue[,] values = new CellValue[range.RowCount, range.ColumnCount];
            for (int r = 0; r < range.RowCount; r++)
                for (int c = 0; c < range.ColumnCount; c++)
                    values[r, c] = range.Sheet.GetValue(range.Top + r, range.Left + c);
            return values;
        }

        /// <summary>A result as a single value or an array of values (references are read).</summary>
        private static object Dereference(object value)
        {
            RangeImpl range = value as RangeImpl;
            if (range != null)
            {
                if (range.RowCount == 1 && range.ColumnCount == 1) return range.Sheet.GetValue(range.Top, range.Left);
                return ToArray(range);
            }
            if (value is Missing) return CellValue.Empty;
            return value;
        }

        private static bool TryNumber(CellValue value, out double number, out CellValue error)
        {
            number = 0;
            error = null;
            if (value.IsError) { error = value; return false; }
            if (value.IsNumeric) { number = value.NumericValue; return true; }
            if (value.IsBoolean) { number = value.BooleanValue ? 1 : 0; return true; }
            if (value.IsEmpty) return true;
            if (double.TryParse(value.TextValue, NumberStyles.Float, CultureInfo.InvariantCulture, out number)) return true;
            error = CellValue.Error("#VALUE!");
            return false;
        }

        private static string ToText(CellValue value)
        {
            if (value.IsNumeric && !value.IsDateTime) return value.NumericValue.ToString("G15", CultureInfo.InvariantCulture);
            return value.IsEmpty ? string.Empty : value.ToString();
        }

        private static int Rank(CellValue v) { return v.IsBoolean ? 2 : v.IsText ? 1 : 0; }

        private static int Compare(CellValue a, CellValue b)
        {
            if (a.IsEmpty) a = b.IsText ? (CellValue)string.Empty : b.IsBoolean ? (CellValue)false : (CellValue)0.0;
            if (b.IsEmpty) b = a.IsText ? (CellValue)string.Empty : a.IsBoolean ? (CellValue)false : (CellValue)0.0;
            int ra = Rank(a), rb = Rank(b);
            if (ra != rb) return ra.CompareTo(rb);
            if (a.IsText) return string.Compare(a.TextValue, b.TextValue, StringComparison.OrdinalIgnoreCase);
            if (a.IsBoolean) return a.BooleanValue.CompareTo(b.BooleanValue);
            return a.NumericValue.CompareTo(b.NumericValue);
        }

        private static CellValue Apply(string op, CellValue a, CellValue b)
        {
            if (a.IsError) return a;
            if (b.IsError) return b;
            switch (op)
            {
                case "&": return ToText(a) + ToText(b);
                case "=": return Compare(a, b) == 0;
                case "<>": return Compare(a, b) != 0;
                case "<": return Compare(a, b) < 0;
                case ">": return Compare(a, b) > 0;
                case "<=": return Compare(a, b) <= 0;
                case ">=": return Compare(a, b) >= 0;
            }
            double x, y;
            CellValue error;
            if (!TryNumber(a, out x, out error) || !TryNumber(b, out y, out error)) return error;
            switch (op)
            {
                // A sum, difference or product that overflows a double is stored as infinity in
                // this stub. Excel gives #NUM! for these.
                case "+": return x + y;
                case "-": return x - y;
                case "*": return x * y;
                case "/": return y == 0 ? CellValue.Error("#DIV/0!") : (CellValue)(x / y);
                // Math.Pow gives 1 for 0^0, infinity for 0 raised to a negative power, and NaN for
                // a negative base with a fractional exponent, such as (-8)^(1/3). This stub stores
                // each of these as a number. Excel gives #NUM! for 0^0 and for the fractional
                // case, and #DIV/0! for 0 to a negative power.
                case "^": return Math.Pow(x, y);
                default: return CellValue.Error("#VALUE!");
            }
        }

        /// <summary>Applies an operator to values or arrays, element by element.</summary>
        private static object Broadcast(object left, object right, Func<CellValue, CellValue, CellValue> op)
        {
            CellValue[,] la = left as CellValue[,], ra = right as CellValue[,];
            if (la == null && ra == null) return op((CellValue)left, (CellValue)right);
            int rows = Math.Max(la == null ? 1 : la.GetLength(0), ra == null ? 1 : ra.GetLength(0));
            int columns = Math.Max(la == null ? 1 : la.GetLength(1), ra == null ? 1 : ra.GetLength(1));
            CellValue[,] result = new CellValue[rows, columns];
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                    result[r, c] = op(la == null ? (CellValue)left : Element(la, r, c), ra == null ? (CellValue)right : Element(ra, r, c));
            return result;
        }

        #endregion

        #region Syntax tree

        private abstract class Node
        {
            public abstract object Evaluate(Context context);
        }

        private sealed class Constant : Node
        {
            private readonly object value;
            public Constant(object value) { this.value = value; }
            public override object Evaluate(Context context) { return value; }
        }

        private sealed class Reference : Node
        {
            private readonly string sheetName;
            private readonly int top, left, bottom, right;
            private readonly bool fixedTop, fixedLeft, fixedBottom, fixedRight;
            /// <summary>first and second are the reference's text ("$A1", "B$2"): a '$' keeps its row or column from moving.</summary>
            public Reference(string sheetName, int top, int left, int bottom, int right, string first, string second)
            {
                this.sheetName = sheetName; this.top = top; this.left = left; this.bottom = bottom; this.right = right;
                fixedLeft = first.StartsWith("$"); fixedTop = first.LastIndexOf('$') > 0;
                fixedRight = second.StartsWith("$"); fixedBottom = second.LastIndexOf('$') > 0;
            }
            public override object Evaluate(Context context)
            {
                WorksheetImpl sheet = sheetName == null ? context.Sheet : context.Sheet.Book.FindSheet(sheetName);
                if (sheet == null) return CellValue.Error("#REF!");
                int dr = context.RowShift, dc = context.ColumnShift;
                return new RangeImpl(sheet, fixedTop ? top : top + dr, fixedLeft ? left : left + dc,
                    fixedBottom ? bottom : bottom + dr, fixedRight ? right : right + dc);
            }
        }

        private sealed class Unary : Node
        {
            private readonly string op;
            private readonly Node operand;
            public Unary(string op, Node operand) { this.op = op; this.operand = operand; }
            public override object Evaluate(Context context)
            {
                object value = Dereference(operand.Evaluate(context));
                switch (op)
                {
                    case "-": return Broadcast(value, (CellValue)(-1.0), (a, b) => Apply("*", a, b));
                    case "%": return Broadcast(value, (CellValue)100.0, (a, b) => Apply("/", a, b));
                    // A unary plus here turns its operand into a number by adding 0. Excel's unary
                    // plus leaves the value as it is. So =+"a" gives the text a in Excel but
                    // #VALUE! here, and =+TRUE gives TRUE in Excel but 1 here.
                    default: return Broadcast(value, (CellValue)0.0, (a, b) => Apply("+", a, b));
                }
            }
        }

        private sealed class Binary : Node
        {
            private readonly string op;
            private readonly Node left, right;
            public Binary(string op, Node left, Node right) { this.op = op; this.left = left; this.right = right; }
            public override object Evaluate(Context context)
            {
                object a = Dereference(left.Evaluate(context));
                object b = Dereference(right.Evaluate(context));
                return Broadcast(a, b, (x, y) => Apply(op, x, y));
            }
        }

        private sealed class MissingArgument : Node
        {
            public override object Evaluate(Context context) { return Missing.Value; }
        }

        private sealed class Call : Node
        {
            private readonly string name;
            private readonly List<Node> arguments;
            public Call(string name, List<Node> arguments)
            {
                this.name = name.StartsWith("_xll.", StringComparison.OrdinalIgnoreCase) ? name.Substring(5) : name;
                this.arguments = arguments;
            }

            public override object Evaluate(Context context)
            {
                ICustomFunction function = WorkbookFunctionsImpl.Instance.Find(name);
                if (function == null) return CellValue.Error("#NAME?");

                ParameterInfo[] parameters = function.Parameters ?? new ParameterInfo[0];
                List<ParameterValue> values = new List<ParameterValue>(arguments.Count);
                for (int i = 0; i < arguments.Count; i++)
                {
                    ParameterInfo info = parameters.Length == 0 ? null : parameters[Math.Min(i, parameters.Length - 1)];
                    values.Add(Argument(arguments[i].Evaluate(context), info));
                }
                try
                {
                    ParameterValue result = function.Evaluate(values, new EvaluationContext(context.Sheet, context.Column, context.Row));
                    return FromParameterValue(result);
                }
                catch (Exception)
                {
                    return CellValue.Error("#VALUE!");
                }
            }

            private const ParameterType ReferenceTypes = ParameterType.Reference | ParameterType.CellRange | ParameterType.Range |
                ParameterType.RangeReference | ParameterType.ReferenceArray | ParameterType.ReferenceOrArray | ParameterType.ArrayOfReference |
                ParameterType.ArrayOfValuesOrReferences | ParameterType.SingleReference | ParameterType.LogicalReference |
                ParameterType.NumericRange | ParameterType.RangeOrScalar | ParameterType.ScalarOrRange | ParameterType.ValueOrRange |
                ParameterType.ValueOrCellRange | ParameterType.Subrange | ParameterType.RangeSingleColumn | ParameterType.Any |
                ParameterType.Variant | ParameterType.Object | ParameterType.Spreadsheet;

            /// <summary>
            /// An argument as the function's parameter takes it: a reference stays a range where the parameter takes
            /// references, otherwise one cell gives its value and a block of cells an array of values.
            /// </summary>
            private static ParameterValue Argument(object value, ParameterInfo info)
            {
                if (value is Missing) return new ParameterValue();
                RangeImpl range = value as RangeImpl;
                if (range != null)
                {
                    if (info == null || (info.Type & ReferenceTypes) != 0) return new ParameterValue(range);
                    if (range.RowCount == 1 && range.ColumnCount == 1)
                    {
                        CellValue v = range.Sheet.GetValue(range.Top, range.Left);
                        if (v.IsEmpty && info.ConvertEmptyValueToZero) v = 0.0;
                        return new ParameterValue(v);
                    }
                    return new ParameterValue(ToArray(range));
                }
                return ToParameterValue(value);
            }
        }

        #endregion

        #region Parser

        /// <summary>Reads formula text (without its '=') into a syntax tree; throws FormatException on bad text.</summary>
        private sealed class Parser
        {
            private static readonly string[] errors = { "#NULL!", "#DIV/0!", "#VALUE!", "#REF!", "#NAME?", "#NUM!", "#N/A" };
            private readonly string text;
            private int pos;

            public Parser(string text) { this.text = text ?? string.Empty; }

            public Node ParseFormula()
            {
                Node node = ParseComparison();
                SkipSpaces();
                // A space between two references, which Excel reads as the intersection operator,
                // is left over as unread text here. That makes the formula fail to parse, and
                // Evaluate then turns it into #NAME?.
                if (pos != text.Length) throw new FormatException("Unexpected text at " + pos + ".");
                return node;
            }

            private void SkipSpaces() { while (pos < text.Length && char.IsWhiteSpace(text[pos])) pos++; }

            private bool Accept(string token)
            {
                SkipSpaces();
                if (string.CompareOrdinal(text, pos, token, 0, token.Length) != 0) return false;
                pos += token.Length;
                return true;
            }

            private Node ParseComparison()
            {
                Node node = ParseConcat();
                while (true)
                {
                    string op = Accept("<>") ? "<>" : Accept("<=") ? "<=" : Accept(">=") ? ">=" : Accept("=") ? "=" : Accept("<") ? "<" : Accept(">") ? ">" : null;
                    if (op == null) return node;
                    node = new Binary(op, node, ParseConcat());
                }
            }

            private Node ParseConcat()
            {
                Node node = ParseAdditive();
                while (Accept("&")) node = new Binary("&", node, ParseAdditive());
                return node;
            }

            private Node ParseAdditive()
            {
                Node node = ParseMultiplicative();
                while (true)
                {
                    string op = Accept("+") ? "+" : Accept("-") ? "-" : null;
                    if (op == null) return node;
                    node = new Binary(op, node, ParseMultiplicative());
                }
            }

            private Node ParseMultiplicative()
            {
                Node node = ParsePower();
                while (true)
                {
                    string op = Accept("*") ? "*" : Accept("/") ? "/" : null;
                    if (op == null) return node;
                    node = new Binary(op, node, ParsePower());
                }
            }

            private Node ParsePower()
            {
                Node node = ParseUnary();
                while (Accept("^")) node = new Binary("^", node, ParseUnary());
                return node;
            }

            private Node ParseUnary()
            {
                if (Accept("-")) return new Unary("-", ParseUnary());
                if (Accept("+")) return new Unary("+", ParseUnary());
                Node node = ParsePrimary();
                while (Accept("%")) node = new Unary("%", node);
                return node;
            }

            private Node ParsePrimary()
            {
                SkipSpaces();
                if (pos >= text.Length) throw new FormatException("The formula ends too early.");
                char ch = text[pos];
                if (ch == '(')
                {
                    pos++;
                    Node inner = ParseComparison();
                    if (!Accept(")")) throw new FormatException("A ')' is missing.");
                    return inner;
                }
                if (ch == '{') return ParseArray();
                if (ch == '"') return new Constant((CellValue)ReadString());
                if (ch == '#') return new Constant(ReadError());
                if (char.IsDigit(ch) || ch == '.') return new Constant((CellValue)ReadNumber());
                if (ch == '\'')
                {
                    string sheet = ReadQuotedSheet();
                    if (!Accept("!")) throw new FormatException("A '!' must follow a sheet name.");
                    return ReadReference(sheet, ReadWord());
                }
                string word = ReadWord();
                if (word.Length == 0) throw new FormatException("Unexpected '" + ch + "'.");
                if (pos < text.Length && text[pos] == '!')
                {
                    pos++;
                    return ReadReference(word, ReadWord());
                }
                SkipSpaces();
                if (pos < text.Length && text[pos] == '(')
                {
                    pos++;
                    return new Call(word, ReadArguments());
                }
                if (string.Equals(word, "TRUE", StringComparison.OrdinalIgnoreCase)) return new Constant((CellValue)true);
                if (string.Equals(word, "FALSE", StringComparison.OrdinalIgnoreCase)) return new Constant((CellValue)false);
                int row, column;
                if (A1.TryParseCell(word, out row, out column)) return ReadReference(null, word);
                // A word that is not a call, a boolean or a cell becomes #NAME? here without any
                // lookup of defined names. The spreadsheet engine would resolve a defined name to
                // its range or value.
                return new Constant(CellValue.Error("#NAME?"));
            }

            private List<Node> ReadArguments()
            {
                List<Node> arguments = new List<Node>();
                if (Accept(")")) return arguments;
                while (true)
                {
                    SkipSpaces();
                    if (pos < text.Length && (text[pos] == ',' || text[pos] == ';' || text[pos] == ')'))
                        arguments.Add(new MissingArgument());
                    else
                        arguments.Add(ParseComparison());
                    if (Accept(",") || Accept(";")) continue;
                    if (Accept(")")) return arguments;
                    throw new FormatException("A ')' is missing.");
                }
            }

            private Node ReadReference(string sheet, string first)
            {
                int r1, c1, r2, c2;
                if (!A1.TryParseCell(first, out r1, out c1)) throw new FormatException("'" + first + "' is not a cell.");
                int save = pos;
                if (Accept(":"))
                {
                    SkipSpaces();
                    string second = ReadWord();
                    if (A1.TryParseCell(second, out r2, out c2)) return new Reference(sheet, r1, c1, r2, c2, first, second);
                    pos = save;
                }
                return new Reference(sheet, r1, c1, r1, c1, first, first);
            }

            private string ReadWord()
            {
                int start = pos;
                while (pos < text.Length && (char.IsLetterOrDigit(text[pos]) || text[pos] == '_' || text[pos] == '.' || text[pos] == '$' || text[pos] == '\\'))
                    pos++;
                return text.Substring(start, pos - start);
            }

            private string ReadQuotedSheet()
            {
                StringBuilder sb = new StringBuilder();
                pos++;
                while (pos < text.Length)
                {
                    if (text[pos] == '\'')
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == '\'') { sb.Append('\''); pos += 2; continue; }
                        pos++;
                        return sb.ToString();
                    }
                    sb.Append(text[pos++]);
                }
                throw new FormatException("A sheet name is not closed.");
            }

            private string ReadString()
            {
                StringBuilder sb = new StringBuilder();
                pos++;
                while (pos < text.Length)
                {
                    if (text[pos] == '"')
                    {
                        if (pos + 1 < text.Length && text[pos + 1] == '"') { sb.Append('"'); pos += 2; continue; }
                        pos++;
                        return sb.ToString();
                    }
                    sb.Append(text[pos++]);
                }
                throw new FormatException("A string is not closed.");
            }

            private CellValue ReadError()
            {
                foreach (string error in errors)
                    if (string.Compare(text, pos, error, 0, error.Length, StringComparison.OrdinalIgnoreCase) == 0)
                    {
                        pos += error.Length;
                        return CellValue.Error(error);
                    }
                throw new FormatException("Unknown error value.");
            }

            private double ReadNumber()
            {
                int start = pos;
                while (pos < text.Length && (char.IsDigit(text[pos]) || text[pos] == '.')) pos++;
                if (pos < text.Length && (text[pos] == 'e' || text[pos] == 'E'))
                {
                    int save = pos++;
                    if (pos < text.Length && (text[pos] == '+' || text[pos] == '-')) pos++;
                    if (pos < text.Length && char.IsDigit(text[pos])) { while (pos < text.Length && char.IsDigit(text[pos])) pos++; }
                    else pos = save;
                }
                double number;
                if (!double.TryParse(text.Substring(start, pos - start), NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    throw new FormatException("Bad number.");
                return number;
            }

            /// <summary>{1,2;3,4}: ',' between columns, ';' between rows.</summary>
            private Node ParseArray()
            {
                pos++;
                List<List<CellValue>> rows = new List<List<CellValue>> { new List<CellValue>() };
                while (true)
                {
                    SkipSpaces();
                    bool negative = Accept("-");
                    SkipSpaces();
                    if (pos >= text.Length) throw new FormatException("An array is not closed.");
                    char ch = text[pos];
                    CellValue item;
                    if (ch == '"') item = ReadString();
                    else if (ch == '#') item = ReadError();
                    else if (char.IsDigit(ch) || ch == '.') item = ReadNumber();
                    else
                    {
                        string word = ReadWord();
                        if (string.Equals(word, "TRUE", StringComparison.OrdinalIgnoreCase)) item = true;
                        else if (string.Equals(word, "FALSE", StringComparison.OrdinalIgnoreCase)) item = false;
                        else throw new FormatException("Bad array element.");
                    }
                    if (negative)
                    {
                        if (!item.IsNumeric) throw new FormatException("Bad array element.");
                        item = -item.NumericValue;
                    }
                    rows[rows.Count - 1].Add(item);
                    if (Accept(",")) continue;
                    if (Accept(";")) { rows.Add(new List<CellValue>()); continue; }
                    if (Accept("}")) break;
                    throw new FormatException("Bad array.");
                }
                int columns = rows[0].Count;
                if (rows.Any(r => r.Count != columns)) throw new FormatException("Array rows differ in length.");
                CellValue[,] array = new CellValue[rows.Count, columns];
                for (int r = 0; r < rows.Count; r++)
                    for (int c = 0; c < columns; c++)
                        array[r, c] = rows[r][c];
                return new Constant(array);
            }
        }

        #endregion
    }
}
