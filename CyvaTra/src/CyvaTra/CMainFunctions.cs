/*
 * Builds the text of a distribution call for use in spreadsheet cells. Each class is a DevExpress
 * custom worksheet function whose Evaluate reads a fixed number of leading arguments, turns each
 * into a double with Utils.coerce_to_double, formats it with Utils.dbl_to_str_no_lastzeros, and
 * joins the pieces with Utils.list_delimiter inside a "Prefix(" ... ")" wrapper. No distribution
 * is computed here; the returned cell value is that string. Trailing optional arguments go to
 * CDistrExtendedParams, which must pass ReflectDistribBounds before its MakeString text is
 * appended. Failures come back as plain "Error: ..." strings, and the first argument that fails
 * stops the build.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function with two required arguments (mu, sigma) and up to three optional ones.
    /// The text Evaluate returns starts with "LantarioHS(", which is not the registered name that
    /// Name and GetName return.
    /// </summary>
    public class LantarioHSObject : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and returned by IFunction.Parameters. Its order and
        /// Optional flags tell the spreadsheet how many arguments a formula must give and how many
        /// it may give.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The name the function is registered and looked up under. Name and GetName both return
        /// it, whatever the culture.
        /// </summary>
        string functionName = "LantarioHSObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index where the optional arguments begin. It equals the number of required entries in
        /// functionParameters, and Evaluate hands every argument from this index on to
        /// CDistrExtendedParams. It is public, static and writable, so a change applies to every
        /// instance and must stay in step with the parameter list.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Precision passed to Utils.dbl_to_str_no_lastzeros for every argument this class formats.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioHSObject()
        {
            // Two required slots, then three optional ones, five in all. ConvertEmptyValueToZero
            // is false on each, so a blank cell is passed on as empty instead of being replaced by
            // 0. That leaves coerce_to_double to decide whether it is a number.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        /// <summary>
        /// Not volatile, so the spreadsheet recalculates the result only when an argument changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Builds the output left to right: mu, delimiter, sigma, any extras, then ")". For mu in
        /// A1 and sigma in B1 the value is "LantarioHS(" + formatted mu + list_delimiter +
        /// formatted sigma + ")". The first argument that cannot be coerced ends evaluation with
        /// its own message, so a bad sigma is reported only when mu was valid.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioHS(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double mu = 0;
            // parameters[0] and parameters[1] are read without a count check; they correspond to
            // the two required slots.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, mu, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            // A delimiter follows every base argument except the last, so none comes right before
            // ")" or the extras.
            strOutput += Utils.list_delimiter;

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, sigma, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;

            // Runs only when the formula gives more than the two base arguments. With exactly two,
            // extra_params stays null and the string ends right after sigma.
            if (parameters.Count > BaseParametersCount)
            {
                // Receives the whole argument list plus the start index, so it sees the optional
                // arguments at positions 2 and later.
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the optional arguments are rejected, the call returns the extras' Error text
                // and discards everything built so far.
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                // Appended straight after sigma with no delimiter added here, so any separator
                // must come from MakeString itself.
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same string-building pattern with six required numeric arguments (min, leftmode, rightmode,
    /// max, m, n) and three optional ones. The output text starts with "LantarioGTU(".
    /// </summary>
    public class LantarioGTUObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioGTUObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six base arguments, matching the six required slots, so the extras start at index 6.
        /// </summary>
        public static int BaseParametersCount = 6;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioGTUObject()
        {
            // Six required slots, then three optional ones, nine arguments at most.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Checks and formats the six values in index order, stopping at the first that fails to
        /// convert. Only each value's conversion is checked; the code never compares the values
        /// with one another. Six valid inputs give "LantarioGTU(" followed by six formatted values,
        /// five list_delimiter separators and ")".
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioGTU(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double min = 0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid"; 
            Utils.dbl_to_str_no_lastzeros(ref sval, min, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double leftmode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref leftmode))
                return "Error: leftmode is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, leftmode, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double rightmode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref rightmode))
                return "Error: rightmode is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, rightmode, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double max = 0;
            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error: max is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, max, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double m = 0;
            if (!Utils.coerce_to_double(parameters[4], ref m))
                return "Error: m is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, m, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double n = 0;
            // n is the last base value, so no delimiter is appended after it.
            if (!Utils.coerce_to_double(parameters[5], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, n, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;

            // Extras are built only when the formula has more than six arguments.
            if (parameters.Count > BaseParametersCount)
            {
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Three required arguments (n, D, M) plus up to three optional ones. The output text starts
    /// with "LantarioHypergeo(".
    /// </summary>
    public class LantarioHypergeoObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioHypergeoObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Extras start at index 3, right after M.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioHypergeoObject()
        {
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Every value is held and formatted as a double. The code applies no integer check, so 2.5
        /// for n is written out as given.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioHypergeo(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double n = 0;
            if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, n, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double D = 0;
            if (!Utils.coerce_to_double(parameters[1], ref D))
                return "Error: D is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, D, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double M = 0;
            if (!Utils.coerce_to_double(parameters[2], ref M))
                return "Error: M is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, M, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;

            // With exactly three arguments this block is skipped and the text closes right after
            // M.
            if (parameters.Count > BaseParametersCount)
            {
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same three-argument shape as LantarioHypergeoObject, but it reads s, n and M and writes
    /// "LantarioHypergeoD(". The two differ only in argument names, error messages and prefix.
    /// </summary>
    public class LantarioHypergeoDObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioHypergeoDObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioHypergeoDObject()
        {
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Traced with three valid inputs: "LantarioHypergeoD(" + s + delimiter + n + delimiter +
        /// M, then any extras, then ")". A failure on s hides any problem with n or M.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioHypergeoD(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, s, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double n = 0;
            if (!Utils.coerce_to_double(parameters[1], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, n, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double M = 0;
            if (!Utils.coerce_to_double(parameters[2], ref M))
                return "Error: M is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, M, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;

            // The optional arguments start at index 3, after M.
            if (parameters.Count > BaseParametersCount)
            {
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Four required arguments (s, n, M, max) plus up to three optional ones. The output text
    /// starts with "LantarioHypergeoM(".
    /// </summary>
    public class LantarioHypergeoMObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioHypergeoMObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Four base arguments, so the extras are read from index 4 onward.
        /// </summary>
        public static int BaseParametersCount = 4;
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioHypergeoMObject()
        {
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Same left-to-right build as the three-argument hypergeo functions, with max added as a
        /// fourth value after M.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioHypergeoM(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double s = 0;
            if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, s, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double n = 0;
            if (!Utils.coerce_to_double(parameters[1], ref n))
                return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, n, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double M = 0;
            if (!Utils.coerce_to_double(parameters[2], ref M))
                return "Error: M is not valid";
            Utils.dbl_to_str_no_lastzeros(ref sval, M, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            // A delimiter is added after M because max now follows; max itself is the last base
            // value and gets none.
            strOutput += Utils.list_delimiter;

            double max = 0;
            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error:  "+"max"+" is not valid"; 
            Utils.dbl_to_str_no_lastzeros(ref sval, max, PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;

            // Runs only when more than four arguments are given; the extras text then follows max
            // directly.
            if (parameters.Count > BaseParametersCount)
            {
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Takes min, max and a set of values {f}, plus up to three optional arguments. The third
    /// argument may be a cell range or an array and is written into the output either as a
    /// reference or as array text.
    /// </summary>
    public class LantarioHistogramObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioHistogramObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Three base arguments: min, max and {f}. This class has no PARAM_VIEW_PRECISION field of
        /// its own.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioHistogramObject()
        {
            // The third slot is declared Reference | Array, so a range such as A1:A5 arrives as a
            // reference instead of being reduced to one value. The other slots are plain values,
            // as in the other classes.
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Output order is min, delimiter, max, delimiter, {f} text, any extras, then ")". Unlike
        /// min and max, {f} is not coerced to a double; it is copied into the text as a reference
        /// or as array text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strOutput = "LantarioHistogram(";
            string sval = "";
            CDistrExtendedParams extra_params = null;

            double min = 0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: "+"min"+" is not valid"; 
            // Uses Utils.PARAM_VIEW_PRECISION, so the per-class precision fields elsewhere in this
            // file have no effect here.
            Utils.dbl_to_str_no_lastzeros(ref sval, min, Utils.PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: "+"max"+" is not valid"; 
            Utils.dbl_to_str_no_lastzeros(ref sval, max, Utils.PARAM_VIEW_PRECISION);
            sval.Trim();
            strOutput += sval;
            strOutput += Utils.list_delimiter;

            string farray = "";
            // Checked before the range/array split, so an omitted or blank third argument gets its
            // own message.
            if (parameters[2].IsEmpty)
                return "Error: {f} is missing";
            // A range is written as its reference text by makeStringReference, so the built string
            // refers to the cells instead of copying their values.
            if (parameters[2].IsRange)
            {
                string st;
                Utils.makeStringReference(out st, parameters[2]);
                strOutput += st;
            }
            else
            {
                // Any input that is not a range, such as an array constant, is turned into text by
                // arg_to_str_array. If that fails, the array error is returned and no partial text
                // comes back.
                if (!Utils.arg_to_str_array(out farray, parameters[2]))
                    return "Error: {f} must be a valid array";
                strOutput += farray;
            }

            // {f} is the last base item, so no delimiter follows it. Extras start at index 3 and
            // are built only when more than three arguments are given.
            if (parameters.Count > BaseParametersCount)
            {
                extra_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extra_params.ReflectDistribBounds())
                    return extra_params.Error;
                strOutput += extra_params.MakeString();
            }
            strOutput += ")";

            return strOutput;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
