/*
 * Supplies spreadsheet custom functions that rebuild a distribution call as formula text from cell
 * arguments. Each class implements the DevExpress ICustomFunction interface. Its Evaluate converts
 * the required arguments one by one with Utils.coerce_to_double, formats each with
 * Utils.dbl_to_str_no_lastzeros, and joins them with Utils.list_delimiter between a fixed function
 * prefix and a closing parenthesis. When a call carries more arguments than the class's
 * BaseParametersCount, the rest go to CDistrExtendedParams, which must pass ReflectDistribBounds
 * before its MakeString text is appended. The first argument that fails conversion, or a failed
 * bounds check, ends evaluation with an error string instead of the formula text.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using DevExpress.Spreadsheet;

using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Sheet function that checks three value/probability pairs and returns the formula text
    /// "LantarioTriangleAlt6(v1, p1, v2, p2, v3, p3[, bounds])". The text it builds starts with
    /// "LantarioTriangleAlt6", without the "Object" suffix of the function's own name.
    /// </summary>
    public class LantarioTriangleAlt6Object : ICustomFunction
    {

        /// <summary>
        /// Six required arguments, read by Evaluate in pairs of value then probability, followed by
        /// three optional ones that are handed to CDistrExtendedParams. ConvertEmptyValueToZero is
        /// false on every entry, so an empty cell reaches coerce_to_double as an empty value rather
        /// than being turned into 0 first.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioTriangleAlt6Object";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Evaluate splits the argument list at this index, so it must equal the six required
        /// entries in functionParameters. If the two differ, an optional argument is formatted as a
        /// base value, or a required one goes to the bounds handling. Because the field is public,
        /// static and writable, a change affects every instance of the class.
        /// </summary>
        public static int BaseParametersCount = 6;
        /// <summary>
        /// Precision passed to Utils.dbl_to_str_no_lastzeros for every formatted argument in this
        /// class.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /// <summary>
        /// Returns the registered name with its Object suffix, which differs from the prefix
        /// Evaluate writes into its result.
        /// </summary>
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        /// <summary>
        /// Evaluate returns strings, which ParameterValue accepts through its implicit conversion
        /// from string.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        /// <summary>
        /// Not volatile, so the cell is not marked for recalculation on every workbook change, only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Builds the text from left to right: convert, format and append each required argument
        /// with a delimiter between neighbours, then add optional bounds text and a closing
        /// parenthesis. The first failure returns an error string, the partly built text is
        /// dropped, and later arguments are never examined.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioTriangleAlt6(";
            string buffer = "";

            // param_value holds the current pair's value and param_prob its probability. Each pair
            // overwrites both, and each is read right after being set, so earlier pairs' numbers
            // are not kept.
            Double param_value = 0.0;
            Double param_prob = 0.0;
            CDistrExtendedParams extended_params = null;

            // coerce_to_double writes the number through its ref argument and returns false when
            // the argument cannot be read as a number; the message then names the first bad
            // argument.
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: value1 is not valid";

            // The formatted text comes back through the ref buffer, which is reused for every
            // argument, so each append must happen before the next call overwrites buffer.
            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[1], ref param_prob)))
                return "Error: probability1 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_prob, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // The second pair starts here; a failure reports value2 even though value1 and
            // probability1 were already formatted.
            if (!(Utils.coerce_to_double(parameters[2], ref param_value)))
                return "Error: value2 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[3], ref param_prob)))
                return "Error: probability2 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_prob, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[4], ref param_value)))
                return "Error: value3 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // Last required argument. No delimiter follows it here, so three pairs yield exactly
            // five delimiters before any bounds text.
            if (!(Utils.coerce_to_double(parameters[5], ref param_prob)))
                return "Error: probability3 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_prob, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            // A count above six means at least one optional bound argument was supplied; with
            // exactly six the bounds step is skipped and the text closes directly.
            if (parameters.Count > BaseParametersCount)
            {
                // The bounds object receives the whole argument list and the index of the first
                // optional argument, so it reads entries from BaseParametersCount onward.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // If the bounds check fails, its Error text becomes the cell result in place of
                // the partial formula.
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                // MakeString's text is appended directly after the last probability, with no
                // delimiter added here, so any separator it needs must come from MakeString
                // itself.
                result += extended_params.MakeString();
            }

            // Example: value1 1, probability1 0.1, value2 5, probability2 0.5, value3 9 and
            // probability3 0.9, with delimiter "," and values formatted as written, give
            // "LantarioTriangleAlt6(1,0.1,5,0.5,9,0.9)".
            result += ")";
            return result;
        }

        /// <summary>
        /// Returns the same name for every culture, so the function name is not localized.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // class LantarioTriangleAlt6Object


    /// <summary>
    /// Sheet function for "LantarioTriangleAlt(low, mode, high, lowP, highP[, bounds])". It has
    /// five required arguments and three optional bound arguments.
    /// </summary>
    public class LantarioTriangleAltObject : ICustomFunction
    {
        /// <summary>
        /// Five required arguments, read in the order low, mode, high, lowP, highP, then three
        /// optional ones for CDistrExtendedParams; empty cells are not converted to zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioTriangleAltObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Split index for Evaluate. It must stay equal to the five required entries above, or
        /// arguments land on the wrong side of the split between formatted values and bounds.
        /// </summary>
        public static int BaseParametersCount = 5;
        public static int PARAM_VIEW_PRECISION = 15;

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Uses one param_value for all five arguments, which works because each number is appended
        /// before the next one is read.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioTriangleAlt(";
            string buffer = "";

            Double param_value = 0.0;
            CDistrExtendedParams extended_params = null;

            /* Get arguments */
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: low is not valid";

            // Formats low into buffer, using this class's own static PARAM_VIEW_PRECISION rather
            // than a constant shared with the other classes.
            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[1], ref param_value)))
                return "Error: mode is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[2], ref param_value)))
                return "Error: high is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // lowP and highP are only checked for conversion to a number; no range or ordering of
            // low, mode and high is enforced here.
            if (!(Utils.coerce_to_double(parameters[3], ref param_value)))
                return "Error: lowP is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[4], ref param_value)))
                return "Error: highP is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            /* Work out whether or not there are extended params*/
            if (parameters.Count > BaseParametersCount)
            {
                // Bounds start at index 5, the first optional argument.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                result += extended_params.MakeString();
            }

            // Example: low 0, mode 3, high 10, lowP 0.05 and highP 0.95, with delimiter "," and no
            // bounds, give "LantarioTriangleAlt(0,3,10,0.05,0.95)" when the values format as
            // written.
            result += ")";
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // End class LantarioTriangleAltObject


    /// <summary>
    /// Sheet function for "LantarioTriangle(minimum, mode, maximum[, bounds])". No ordering between
    /// minimum, mode and maximum is checked here; only that each one converts to a number.
    /// </summary>
    public class LantarioTriangleObject : ICustomFunction
    {

        /// <summary>
        /// Three required arguments and three optional bound arguments; the required count must
        /// match BaseParametersCount.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioTriangleObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Evaluate passes this value, 3, to CDistrExtendedParams as the index of the first
        /// optional argument.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// For three valid arguments a, b and c, with delimiter d and no bounds, the result is
        /// "LantarioTriangle(" + a + d + b + d + c + ")".
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The prefix lacks the Object suffix used by Name, so the built text calls
            // LantarioTriangle rather than LantarioTriangleObject.
            string result = "LantarioTriangle(";
            string buffer = "";

            Double param_value = 0.0;
            CDistrExtendedParams extended_params = null;

            /* Get arguments */
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: minimum is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // Each failing argument returns at once, so when both mode and maximum are bad, only
            // mode is reported.
            if (!(Utils.coerce_to_double(parameters[1], ref param_value)))
                return "Error: mode is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[2], ref param_value)))
                return "Error: maximum is not valid";

            // Example: minimum 1, mode 2 and maximum 4, with delimiter ";" and values formatted as
            // written, give "LantarioTriangle(1;2;4)".
            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            /* Work out whether or not there are extended params*/
            if (parameters.Count > BaseParametersCount)
            {
                // Optional arguments begin at index 3, and whatever MakeString returns is appended
                // right after the formatted maximum.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                result += extended_params.MakeString();
            }

            result += ")";
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // End class LantarioTriangleObject


    /// <summary>
    /// Sheet function for "LantarioUniform(minimum, maximum[, bounds])". Whether minimum is less
    /// than maximum is not checked here.
    /// </summary>
    public class LantarioUniformObject : ICustomFunction
    {
        /// <summary>
        /// Two required and three optional arguments, so a call carries two to five values.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioUniformObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// With exactly two arguments, the count test in Evaluate fails and no bounds object is
        /// created.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // For minimum 0 and maximum 1, with delimiter "," and values formatted as written, the
            // full text is "LantarioUniform(0,1)".
            string result = "LantarioUniform(";
            string buffer = "";

            Double param_value = 0.0;
            CDistrExtendedParams extended_params = null;

            /* Get arguments */
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: minimum is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // A failure on maximum discards the already formatted minimum.
            if (!(Utils.coerce_to_double(parameters[1], ref param_value)))
                return "Error: maximum is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            /* Work out whether or not there are extended params*/
            if (parameters.Count > BaseParametersCount)
            {
                // The bounds object is created only when an optional argument is present, so
                // extended_params stays null on the two-argument path and is never read there.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                return extended_params.Error;

                result += extended_params.MakeString();
            }

            // The closing parenthesis is added on every path that reaches here, whether or not
            // bounds text was appended.
            result += ")";
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // End class LantarioUniformObject


    /// <summary>
    /// Sheet function for "LantarioWeibull3(alpha, beta, theta[, bounds])". Only numeric conversion
    /// is checked, not the range of any parameter.
    /// </summary>
    public class LantarioWeibull3Object : ICustomFunction
    {
        /// <summary>
        /// alpha, beta and theta are required; the last three entries are optional bounds.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioWeibull3Object";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Must match the three required entries above; it is also the first index read by
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Any error string returned below replaces the whole result, not just the failing
            // argument.
            string result = "LantarioWeibull3(";
            string buffer = "";

            Double param_value = 0.0;
            CDistrExtendedParams extended_params = null;

            /* Get arguments */
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: alpha is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[1], ref param_value)))
                return "Error: beta is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // theta is converted and formatted exactly like alpha and beta, so any value that
            // converts to a number passes, negative or zero included.
            if (!(Utils.coerce_to_double(parameters[2], ref param_value)))
                return "Error: theta is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            /* Work out whether or not there are extended params*/
            if (parameters.Count > BaseParametersCount)
            {
                // Bounds handling starts at index 3, after theta.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                result += extended_params.MakeString();
            }

            // Example: alpha 2, beta 1.5 and theta 0, with delimiter "," and no bounds, give
            // "LantarioWeibull3(2,1.5,0)" when the values format as written.
            result += ")";
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // End class LantarioWeibull3Object


    /// <summary>
    /// Sheet function for "LantarioWeibullAlt3(Mean, XHigh, p[, bounds])". p is only checked for
    /// conversion to a number. Its range is not checked here.
    /// </summary>
    public class LantarioWeibullAlt3Object : ICustomFunction
    {
        /// <summary>
        /// Mean, XHigh and p are required, followed by three optional bound arguments passed on to
        /// CDistrExtendedParams.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
        };

        private string functionName = "LantarioWeibullAlt3Object";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Split index 3, matching the three required entries; arguments from index 3 on are
        /// treated as bounds.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // As in the other classes, the prefix omits the Object suffix of the registered name.
            string result = "LantarioWeibullAlt3(";
            string buffer = "";

            Double param_value = 0.0;
            CDistrExtendedParams extended_params = null;

            /* Get arguments */
            if (!(Utils.coerce_to_double(parameters[0], ref param_value)))
                return "Error: Mean is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            // XHigh is not compared with Mean here; only its conversion to a number is checked.
            if (!(Utils.coerce_to_double(parameters[1], ref param_value)))
                return "Error: XHigh is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            result += Utils.list_delimiter;

            if (!(Utils.coerce_to_double(parameters[2], ref param_value)))
                return "Error: p is not valid";

            Utils.dbl_to_str_no_lastzeros(ref buffer, param_value, PARAM_VIEW_PRECISION);
            buffer.Trim();
            result += buffer;

            /* Work out whether or not there are extended params*/
            if (parameters.Count > BaseParametersCount)
            {
                // Reached only when a fourth or later argument is present; the bounds object then
                // reads from index 3.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;

                // A failed ReflectDistribBounds has already returned, so this append runs only
                // after the bounds are accepted.
                result += extended_params.MakeString();
            }

            // Example: Mean 10, XHigh 20 and p 0.9, with delimiter "," and no bounds, give
            // "LantarioWeibullAlt3(10,20,0.9)" when the values format as written.
            result += ")";
            return result;
        }

        /// <summary>
        /// Returns the Object-suffixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    } // End class LantarioWeibullAlt3Object
}
