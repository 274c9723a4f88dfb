using System.Runtime.InteropServices;
using System.Text;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// The members of Utils that the functions library uses beside those of Local_Utils.cs.
    /// </summary>
    public static partial class Utils
    {
        #region Definitions
        public const string DLL_NAME = "ModelRisk_CoreForLIB.dll";
        /// <summary>
        /// What the native cores return on success.
        /// </summary>
        public const byte BYTE_TRUE = 1;
        /// <summary>
        /// The size of the error buffers given to the native cores.
        /// </summary>
        public const int ERROR_BUFFERS_SIZE = 400;
        /// <summary>
        /// A number argument whose empty cell stays empty (the callers set ConvertEmptyValueToZero = false).
        /// </summary>
        public const ParameterType p_double_NO_EMPTY = ParameterType.Double;

        /// <summary>
        /// The kind of value a distribution parameter text evaluates to.
        /// </summary>
        public enum TParamType
        {
            Empty,
            Number,
            Text,
            Boolean,
            Error
        }

        /// <summary>
        /// A Lantario function call found in a formula: where its name starts and its LantarioLib
        /// type (UserInterface.ParsedFunction.FunctionType).
        /// </summary>
        public class LantarioKeyInfo
        {
            public int m_PosInExpression;
            public int m_FunctionType;
        }
        #endregion Definitions

        #region Core defs
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte GetAllowSimStop_LIBCore();

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void SetAllowSimStop_LIBCore(byte bAllowSimStop);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void RV_AddSpecialEmbeddedReportsRange(string ModelRiskRef, string Name);

        /// <summary>
        /// The list and decimal separators the native core reads and writes formulas with.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void SetDelimiters(string ListSeparator, string DecimalSeparator);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void EnableSparklinesByDefault(bool bEnable);

        /// <summary>
        /// Fits the bivariate copula CopulaId (0 Clayton, 1 Frank, 2 Gumbel, 3 Normal, 4 T) to
        /// data and fills its two parameters and the four goodness-of-fit statistics.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte CopulaBiFit_CalcParamsAndStatistics(int CopulaId, out double Param1, out double Param2, double[] statistics,
            double[] data, int data_len, int rows, int cols, int DataInRows);

        /// <summary>
        /// Fits the multivariate copula to data: Param gets the scalar parameter, matrix (matrix_len
        /// values, may be null) the correlation matrix, statistics the four goodness-of-fit values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte CopulaMultiFit_CalcParamsAndStatistics(copula_type CopulaType, out double Param, double[] matrix, int matrix_len,
            double[] statistics, double[] data, int data_len, int rows, int cols, int DataInRows);

        // The distributions API of the distribution dialogs (UserInterface).
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionIndex(string DistributionName);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionsCount(int Category, int OnlySimpleDistributions);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionIds(int Category, int[] DistrID, int DistrCount, int OnlySimpleDistributions);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionName(int DistributionID, ref IntPtr pstrName);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionInfo(int DistributionID, ref IntPtr pstrName, ref IntPtr pstrDescription, ref int ParamsCount,
            ref int Categories, ref int IsSupportedFrom_MainDialog, ref int IsDiscrete, ref double LeftU, ref double RightU);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_GetDistributionParameterInfo(int ParamIndex, ref IntPtr pstrName, ref IntPtr pstrDefaultValue);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_GetDistributionError();

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_DistributionPoints(double[] x, double[] y, int PointsCount, int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax, int Cumulative);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_DistributionCalculateX(ref double x, double p, int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_DistributionCalculateP(ref double p, double[] x, int x_count, int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax, int Cumulative);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern int CYVATRA_DistributionStatistics(int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax,
            out double Mean, out double Median, out double Mode, out double Min, out double Max, out double StDev,
            out double Variance, out double CofV, out double Skewness, out double Kurtosis,
            int PercentilesCount, double[] PercentilesP, double[] PercentilesX);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_MakeDistributionFormula(int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax, string StaticValue, string U, int Verify);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern IntPtr CYVATRA_MakeDistributionObjectFormula(int DistributionID,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr)] string[] Parameters, int ParamsCount,
            string Shift, int BoundModeIsP, string BoundMin, string BoundMax, string StaticValue, int Verify);
        #endregion Core defs

        #region Forecast periods
        /// <summary>
        /// The optional forecast-periods argument at index ForecastIndex sets the length of the
        /// output series: the output's longer side (rows on a tie) becomes that many periods and the
        /// other side 1. Missing: the calling range stays as it is. Not a whole number of 1 or more:
        /// false, with the text to return in ErrorMsg.
        /// </summary>
        public static bool ApplyForecastPeriods(IList<ParameterValue> parameters, int ForecastIndex, ref int Rows, ref int Cols, ref string ErrorMsg)
        {
            int Periods;
            if (!GetForecastPeriods(parameters, ForecastIndex, out Periods, ref ErrorMsg))
                return false;
            if (Periods > 0)
            {
                if (Rows >= Cols) { Rows = Periods; Cols = 1; }
                else { Cols = Periods; Rows = 1; }
            }
            return true;
        }

        /// <summary>
        /// As ApplyForecastPeriods for several series: with the forecast-periods argument given the
        /// output is SeriesCount rows by Periods columns when FutureDataInRows, else Periods rows by
        /// SeriesCount columns.
        /// </summary>
        public static bool ApplyForecastPeriodsMulti(IList<ParameterValue> parameters, int ForecastIndex, ref int Rows, ref int Cols,
            int SeriesCount, bool FutureDataInRows, ref string ErrorMsg)
        {
            int Periods;
            if (!GetForecastPeriods(parameters, ForecastIndex, out Periods, ref ErrorMsg))
                return false;
            if (Periods > 0)
            {
                Rows = FutureDataInRows ? SeriesCount : Periods;
                Cols = FutureDataInRows ? Periods : SeriesCount;
            }
            return true;
        }

        /// <summary>
        /// Periods is 0 when the argument is absent or empty.
        /// </summary>
        private static bool GetForecastPeriods(IList<ParameterValue> parameters, int ForecastIndex, out int Periods, ref string ErrorMsg)
        {
            Periods = 0;
            if (parameters.Count <= ForecastIndex || param_is_missing(parameters[ForecastIndex]))
                return true;
            double dPeriods = 0;
            if (!coerce_to_double(parameters[ForecastIndex], ref dPeriods) || dPeriods < 1 || dPeriods != Math.Floor(dPeriods) || dPeriods > int.MaxValue)
            {
                ErrorMsg = "Error: Forecast periods must be an integer >= 1";
                return false;
            }
            Periods = (int)dPeriods;
            return true;
        }
        #endregion Forecast periods

        #region Arguments utility
        /// <summary>
        /// Wraps an array or range argument (a single value as a 1x1 array) for CDigitsArray.
        /// </summary>
        public static bool coerce_to_Array(ParameterValue xlArg, out ArrayValue arr)
        {
            arr = null;
            if (xlArg.IsArray)
                arr = new ArrayValue(xlArg.ArrayValue);
            else if (xlArg.IsRange)
            {
                CellRange r = xlArg.RangeValue;
                CellValue[,] values = new CellValue[r.RowCount, r.ColumnCount];
                for (int i = 0; i < r.RowCount; i++)
                    for (int j = 0; j < r.ColumnCount; j++)
                        values[i, j] = r[i, j].Value;
                arr = new ArrayValue(values);
            }
            else if (xlArg.IsNumeric)
                arr = new ArrayValue(new CellValue[,] { { xlArg.NumericValue } });
            return arr != null;
        }

        public static string DblToString(double dbval, int precision)
        {
            string str = "";
            dbl_to_str_no_lastzeros(ref str, dbval, precision);
            return str;
        }
        #endregion Arguments utility

        #region Workbook and files
        /// <summary>
        /// The file name of the current workbook; false while it has never been saved.
        /// </summary>
        public static bool GetShortWorkbookName(out string WBName)
        {
            WBName = "";
            string path = SessionOptions.m_Workbook?.Path;
            if (string.IsNullOrEmpty(path))
                return false;
            WBName = Path.GetFileName(path);
            return WBName.Length > 0;
        }

        public static bool GetSimulationsFolder(out string SimulationsFolder)
        {
            SimulationsFolder = GetSimulationFolder();
            return !string.IsNullOrEmpty(SimulationsFolder);
        }

        /// <summary>
        /// A file that is missing or can't be deleted is left alone.
        /// </summary>
        public static bool DeleteFile(string FilePath)
        {
            try
            {
                if (!File.Exists(FilePath))
                    return false;
                File.Delete(FilePath);
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion Workbook and files

        #region Formula text
        /// <summary>
        /// Finds the Lantario function calls in a formula (names starting with "Lantario" and
        /// followed by "("), nested ones too, outside quoted text, in order of position.
        /// </summary>
        public static bool FindLantarioKeys_In_Expression(string Expression, out LantarioKeyInfo[] Keys)
        {
            Keys = null;
            if (Expression == null)
                return false;
            List<LantarioKeyInfo> found = new List<LantarioKeyInfo>();
            int i = 0;
            while (i < Expression.Length)
            {
                char c = Expression[i];
                if (c == '"')
                {
                    int close = Expression.IndexOf('"', i + 1);
                    if (close < 0)
                        break;
                    i = close + 1;
                    continue;
                }
                if (!(char.IsLetter(c) || c == '_'))
                {
                    i++;
                    continue;
                }
                int start = i;
                while (i < Expression.Length && (char.IsLetterOrDigit(Expression[i]) || Expression[i] == '_' || Expression[i] == '.'))
                    i++;
                string name = Expression.Substring(start, i - start);
                int next = i;
                while (next < Expression.Length && Expression[next] == ' ')
                    next++;
                if (next < Expression.Length && Expression[next] == '(' && name.StartsWith("Lantario", StringComparison.OrdinalIgnoreCase))
                    found.Add(new LantarioKeyInfo { m_PosInExpression = start, m_FunctionType = GetLantarioFunctionType(name) });
            }
            Keys = found.ToArray();
            return true;
        }

        /// <summary>
        /// Distribution objects, then the distributions the core knows; anything else undefined.
        /// </summary>
        private static int GetLantarioFunctionType(string name)
        {
            if (name.EndsWith("Object", StringComparison.OrdinalIgnoreCase))
                return (int)UserInterface.ParsedFunction.FunctionType.LANTARIO_TYPE_DISTRIBUTION_OBJ;
            if (CYVATRA_GetDistributionIndex(name.Substring("Lantario".Length)) >= 0)
                return (int)UserInterface.ParsedFunction.FunctionType.LANTARIO_TYPE_DISTRIBUTION;
            return (int)UserInterface.ParsedFunction.FunctionType.LANTARIO_TYPE_UNDEFINED;
        }

        /// <summary>
        /// Reads the call that starts at Pos: FunctionName is the text before "(", Params the
        /// arguments split at the list separator outside quotes, brackets and braces (f() gives
        /// none), PosEnd the index of the closing ")". False when there is no "(" or it never closes.
        /// </summary>
        public static bool GetFuncParams(string Expression, int Pos, out string FunctionName, out string[] Params, out int PosEnd)
        {
            FunctionName = null;
            Params = null;
            PosEnd = Pos;
            if (Expression == null || Pos < 0 || Pos >= Expression.Length)
                return false;
            int open = Expression.IndexOf('(', Pos);
            if (open < 0)
                return false;
            FunctionName = Expression.Substring(Pos, open - Pos).Trim();

            List<string> args = new List<string>();
            int depth = 0;
            int argStart = open + 1;
            for (int i = open + 1; i < Expression.Length; i++)
            {
                char c = Expression[i];
                if (c == '"')
                {
                    int close = Expression.IndexOf('"', i + 1);
                    if (close < 0)
                        return false;
                    i = close;
                }
                else if (c == '(' || c == '{' || c == '[')
                    depth++;
                else if ((c == ')' || c == '}' || c == ']') && depth > 0)
                    depth--;
                else if (c == ')')
                {
                    string last = Expression.Substring(argStart, i - argStart);
                    if (args.Count > 0 || last.Trim().Length > 0)
                        args.Add(last);
                    Params = args.ToArray();
                    PosEnd = i;
                    return true;
                }
                else if (depth == 0 && string.CompareOrdinal(Expression, i, list_delimiter, 0, list_delimiter.Length) == 0)
                {
                    args.Add(Expression.Substring(argStart, i - argStart));
                    argStart = i + list_delimiter.Length;
                    i = argStart - 1;
                }
            }
            return false;
        }

        public static string MakeFormula(string FunctionName, string[] Params)
        {
            return FunctionName + "(" + string.Join(list_delimiter, Params ?? new string[0]) + ")";
        }

        /// <summary>
        /// Evaluates a parameter text of a distribution (a number, a reference, an expression) in
        /// the current workbook; false when it can't be evaluated or gives an error.
        /// </summary>
        public static bool EvaluateValue(string Expression, out string Value, out TParamType ValueType)
        {
            Value = "";
            ValueType = TParamType.Error;
            if (string.IsNullOrWhiteSpace(Expression))
            {
                ValueType = TParamType.Empty;
                return true;
            }
            ParameterValue res = Evaluate(Expression);
            if (res == null || res.IsError)
                return false;
            double d = 0;
            if (res.IsBoolean)
            {
                Value = res.BooleanValue ? "TRUE" : "FALSE";
                ValueType = TParamType.Boolean;
            }
            else if (coerce_to_double(res, ref d))
            {
                dbl_to_str_no_lastzeros(ref Value, d, PARAM_VIEW_PRECISION);
                ValueType = TParamType.Number;
            }
            else if (coerce_to_string(res, ref Value))
                ValueType = TParamType.Text;
            else
                return false;
            return true;
        }
        #endregion Formula text
    }

    /// <summary>
    /// parameters[i].param_is_missing() and parameters[i].coerce_to_double(ref x), as the
    /// Utils methods of the same names.
    /// </summary>
    static class ParameterValueExtensions
    {
        public static bool param_is_missing(this ParameterValue xlValue)
        {
            return Utils.param_is_missing(xlValue);
        }

        public static bool coerce_to_double(this ParameterValue xlValue, ref double val)
        {
            return Utils.coerce_to_double(xlValue, ref val);
        }
    }
}
