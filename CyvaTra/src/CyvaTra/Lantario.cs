/*
 * Turns spreadsheet calls into formula text for seven distributions instead of computing a numeric
 * result. Each class implements DevExpress ICustomFunction. Its Evaluate coerces the required
 * arguments with Utils.coerce_to_double, formats each with Utils.dbl_to_str_no_lastzeros and joins
 * them with Utils.list_delimiter inside a "Name(" ... ")" frame. Arguments past the class's
 * BaseParametersCount go to CDistrExtendedParams, whose ReflectDistribBounds must succeed before
 * its MakeString text is added. A failed check returns an "Error: ..." string in place of the
 * formula, and each class declares exactly three DefaultValue entries after its required ones.
 */
using System;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text of a LantarioInvGauss formula from a spreadsheet call. The function is
    /// registered as "LantarioInvGaussObject", but the text it produces starts "LantarioInvGauss(", without
    /// the suffix. For example, mu = 2 and lambda = 0.5 with a "," list delimiter give
    /// "LantarioInvGauss(2,0.5)".
    /// </summary>
    public class LantarioInvGaussObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Built once per instance in the constructor and handed to the spreadsheet through
        /// IFunction.Parameters. Its order is the order in which Evaluate indexes parameters, so
        /// entry 0 feeds mu and entry 1 feeds lambda.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Both Name and GetName return this value for every culture, so the function is known by
        /// the Object-suffixed name in every locale.
        /// </summary>
        string functionName = "LantarioInvGaussObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Must equal the number of None entries in the constructor and the number of values
        /// Evaluate reads by index. It is also the threshold for the extended branch and the start
        /// index handed to CDistrExtendedParams. Being static and writable, a change to it affects
        /// every instance of this class.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Precision passed to each dbl_to_str_no_lastzeros call in Evaluate. As a public static
        /// field, assigning it changes the text of every later call on any instance of this class,
        /// while each other class keeps its own copy.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioInvGaussObject()
        {
            // Two None entries for mu and lambda come first, followed by three DefaultValue
            // entries that Evaluate only reaches through CDistrExtendedParams.
            // ConvertEmptyValueToZero is off on every entry, so an empty cell is not turned into 0
            // before it reaches coerce_to_double.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        /// <summary>
        /// Explicit interface members are reachable only through an IFunction reference, so the
        /// spreadsheet engine sees them while the class itself exposes just Name publicly.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// A Scalar return means one value per call. Here that value is always a string, either the
        /// formula text or an error message.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        /// <summary>
        /// Marked non-volatile because the output depends only on the arguments plus
        /// Utils.list_delimiter and PARAM_VIEW_PRECISION, so the spreadsheet can skip recalculation
        /// when no argument changes.
        /// </summary>
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Reads mu and then lambda, validating each before it is formatted. A bad mu returns its
        /// message without lambda ever being coerced, and any text built so far is discarded. The
        /// context argument is never consulted.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioInvGauss(";
            // s is passed by ref and reused for every value. Each append right after a formatting
            // call relies on that call leaving s holding only the newest number.
            string s = "";
            // Stays null unless extra arguments arrive, so the extended parser is created only on
            // that branch.
            CDistrExtendedParams distrExtendedParams = null;

            double mu = 0d;
            // coerce_to_double reports success through its return value and writes the number
            // through ref. The initial 0 only satisfies definite assignment for the ref argument,
            // because a failure returns before mu is used.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, mu, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            // A delimiter follows every base value except the last. With mu = 3 and lambda = 1,
            // the text reaches "LantarioInvGauss(3" plus the delimiter plus "1" before any extras.
            result += Utils.list_delimiter;
            double lambda = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref lambda))
                return "Error: lambda is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, lambda, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;

            // With exactly two arguments, Count 2 is not above 2 and the block is skipped. A third
            // argument makes Count 3 > 2, and the extras are parsed.
            if (parameters.Count > BaseParametersCount)
            {
                // Receives the whole list together with index 2, the position of the first
                // argument after lambda.
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // ReflectDistribBounds must succeed before MakeString is used. On failure, its
                // Error text replaces the whole formula.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                // No delimiter is written here, so whatever separates lambda from the extended
                // text comes from MakeString.
                result += distrExtendedParams.MakeString();
            }

            // The closing parenthesis is added only on the success path. Every early return yields
            // a bare message, never a half-built formula.
            result += ")";

            // The string converts implicitly to ParameterValue, so the cell receives the formula
            // text as a string value.
            return result;
        }

        /// <summary>
        /// Ignores culture and returns the same name, while the separator inside the produced text
        /// comes from Utils.list_delimiter instead.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a LantarioInvHypergeo formula from three required values: s, D and M. Any
    /// extra arguments are appended through CDistrExtendedParams. The local s1 holds the first
    /// argument, because s is used for the formatted text.
    /// </summary>
    public class LantarioInvHypergeoObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Six entries: three required ones for s, D and M, then three DefaultValue ones, read in
        /// that index order by Evaluate.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Returned unchanged by Name and GetName; the produced text uses "LantarioInvHypergeo("
        /// without the suffix.
        /// </summary>
        string functionName = "LantarioInvHypergeoObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three, because s, D and M occupy indexes 0 to 2. The extended branch therefore starts at
        /// index 3 and is taken only when Count exceeds 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Precision for every value formatted by this class. It is a separate static field from
        /// the one in the other classes, so changing it here affects only LantarioInvHypergeo text.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioInvHypergeoObject()
        {
            // ConvertEmptyValueToZero is false on all six entries, so a blank s, D or M is passed
            // through as empty and left for coerce_to_double to accept or reject.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Checks s, D and M in that order and returns the message for the first one that fails.
        /// With s = 5, D = 3 and M = 20 and a "," delimiter, the result is
        /// "LantarioInvHypergeo(5,3,20)".
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioInvHypergeo(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double s1 = 0d;
            // Each of the three values follows the same coerce, format, append pattern. The error
            // text names the parameter as the formula writes it, with a capital D and M.
            if (!Utils.coerce_to_double(parameters[0], ref s1))
                return "Error: s is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, s1, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double d = 0d;
            // Reached only after s has been formatted and appended, so a bad D still discards the
            // "LantarioInvHypergeo(s," prefix built so far.
            if (!Utils.coerce_to_double(parameters[1], ref d))
                return "Error: D is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, d, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            // The second and last delimiter in the base list. None is written after M, following
            // the same rule as the other classes.
            result += Utils.list_delimiter;
            double m = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref m))
                return "Error: M is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, m, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;

            // Count 4, for example, takes this branch with one argument after M at index 3. Count
            // 3 closes the formula directly after M.
            if (parameters.Count > BaseParametersCount)
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check returns the parser's Error text instead of any formula,
                // even though s, D and M all passed.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                result += distrExtendedParams.MakeString();
            }

            // Appended once, after either the base values alone or the base values plus MakeString
            // text.
            result += ")";

            return result;
        }

        /// <summary>
        /// The culture is ignored, so localisation never changes the registered name.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a LantarioJohnsonB formula from alpha1, alpha2, minimum and maximum. Those
    /// four values are written in exactly that order.
    /// </summary>
    public class LantarioJohnsonBObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Seven entries are declared in the constructor, indexed in the same order Evaluate reads
        /// them.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        string functionName = "LantarioJohnsonBObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four required values (alpha1, alpha2, minimum, maximum) occupy indexes 0 to 3, so any
        /// extras begin at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Per-class precision. Changing it alters every LantarioJohnsonB string produced
        /// afterwards.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioJohnsonBObject()
        {
            // Four None entries, then three DefaultValue entries. ConvertEmptyValueToZero is off
            // throughout, so blanks are not replaced by 0.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Checks alpha1, alpha2, minimum and maximum strictly in index order. A failing minimum,
        /// for example, returns after alpha1 and alpha2 passed but before maximum is read.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioJohnsonB(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double a1 = 0d;
            if (!Utils.coerce_to_double(parameters[0], ref a1))
                return "Error: alpha1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a1, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double a2 = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref a2))
                return "Error: alpha2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a2, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            // This method never compares minimum with maximum; each value is only checked for
            // coercion and then formatted.
            double minimum = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref minimum))
                return "Error: minimum is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, minimum, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double maximum = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, maximum, PARAM_VIEW_PRECISION);
            s.Trim();
            // maximum is the last base value, so no delimiter follows it.
            result += s;

            // With alpha1 = 1, alpha2 = 2, minimum = 0, maximum = 10 and four arguments, Count 4
            // is not above 4. The text is then "LantarioJohnsonB(1,2,0,10)" when the delimiter is
            // ",".
            if (parameters.Count > BaseParametersCount)
            {
                // The start index 4 points just past maximum.
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // Bounds are checked only when extras exist. A call with four valid values never
                // reaches ReflectDistribBounds.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                result += distrExtendedParams.MakeString();
            }

            // Closes the formula only when every check above passed.
            result += ")";

            return result;
        }

        /// <summary>
        /// Returns the Object-suffixed name for all cultures.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a LantarioJohnsonU formula from alpha1, alpha2, beta and gamma, in that
    /// order.
    /// </summary>
    public class LantarioJohnsonUObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Seven entries, matching four required values and three trailing DefaultValue ones.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        string functionName = "LantarioJohnsonUObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four base values, read from indexes 0 to 3. This value is also the first index handed to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Separate static precision for this class. Assigning it changes every later
        /// LantarioJohnsonU string.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioJohnsonUObject()
        {
            // The layout matches the JohnsonB class: four None entries then three DefaultValue
            // entries, none converting empties to zero.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Reads alpha1, alpha2, beta and gamma in index order 0 to 3. The locals b and g carry
        /// beta and gamma, as their error texts show.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioJohnsonU(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double a1 = 0d;
            if (!Utils.coerce_to_double(parameters[0], ref a1))
                return "Error: alpha1 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a1, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double a2 = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref a2))
                return "Error: alpha2 is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a2, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double b = 0d;
            // Reached only when both alpha values coerced. The message for index 2 names beta.
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, b, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            // Third and last delimiter in the base list, placed before gamma.
            result += Utils.list_delimiter;
            double g = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref g))
                return "Error: gamma is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, g, PARAM_VIEW_PRECISION);
            s.Trim();
            // Gamma ends the base list without a trailing delimiter.
            result += s;

            // With five arguments, Count 5 > 4, so index 4 is the first one passed on as an extra.
            if (parameters.Count > BaseParametersCount)
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // On failure the whole formula is replaced by the parser's Error text.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                // MakeString text is appended directly after gamma, with nothing added between
                // them here.
                result += distrExtendedParams.MakeString();
            }

            // Added only on success, so error strings never end with ")".
            result += ")";

            return result;
        }

        /// <summary>
        /// Culture has no effect on the returned name.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a LantarioKernelCU formula from a single Data argument. Because the entry is
    /// Scalar, Data is coerced to one number.
    /// </summary>
    public class LantarioKernelCUObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Four entries: one None entry for Data, then three DefaultValue entries.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Carries the Object suffix; the produced text starts "LantarioKernelCU(" without it.
        /// </summary>
        string functionName = "LantarioKernelCUObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// One required value, so Count 2 is already enough to take the extended branch, which then
        /// starts at index 1.
        /// </summary>
        public static int BaseParametersCount = 1;
        /// <summary>
        /// Per-class precision used when Data is formatted.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioKernelCUObject()
        {
            // ConvertEmptyValueToZero is false on all four entries, so a blank Data is not turned
            // into 0 before coercion.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// With Data = 7 and no extras, the result is "LantarioKernelCU(7)". Because there is only one
        /// base value, no delimiter is written before the extended text.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioKernelCU(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double data = 0d;
            // The only required check. A failure returns "Error: Data is not valid" before
            // anything else is read.
            if (!Utils.coerce_to_double(parameters[0], ref data))
                return "Error: Data is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, data, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;

            // Count 1 skips this block. Count 2 or more sends everything from index 1 onward to
            // CDistrExtendedParams.
            if (parameters.Count > BaseParametersCount)
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // Even when Data is valid, a failed bounds check returns the parser's Error text
                // instead of the formula.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                result += distrExtendedParams.MakeString();
            }

            // Closes the formula after Data alone or after Data plus MakeString text.
            result += ")";

            return result;
        }

        /// <summary>
        /// Culture is ignored here as in the other classes.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a LantarioKumaraswamy4 formula from alpha, beta, min and max, in that order.
    /// </summary>
    public class LantarioKumaraswamy4Object : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Seven entries, indexed in the same order as alpha, beta, min and max, then three extras.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Has the 4 in its name, which separates this function from LantarioKumaraswamyObject.
        /// </summary>
        string functionName = "LantarioKumaraswamy4Object";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Four required values occupy indexes 0 to 3, so extras start at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Precision for this class only; changing it affects every later LantarioKumaraswamy4
        /// string.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioKumaraswamy4Object()
        {
            // Four None entries, then three DefaultValue entries, with empties never converted to
            // zero.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Validates alpha, beta, min and max in that order and returns at the first failure. Its
        /// error texts use exactly those four names.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string result = "LantarioKumaraswamy4(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double a = 0d;
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double b = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, b, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            // Like the bounds in the JohnsonB class, min and max are formatted here without being
            // compared with each other.
            double min = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref min))
                return "Error: min is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, min, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            result += Utils.list_delimiter;
            double max = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref max))
                return "Error: max is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, max, PARAM_VIEW_PRECISION);
            s.Trim();
            // max ends the base list, so no delimiter follows it.
            result += s;

            // With alpha = 2, beta = 3, min = 0, max = 1 and five arguments, Count 5 > 4. The text
            // "LantarioKumaraswamy4(2,3,0,1" (with a "," delimiter) then gets MakeString's text
            // before ")".
            if (parameters.Count > BaseParametersCount)
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // A failed bounds check replaces the whole formula with the parser's Error text.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                result += distrExtendedParams.MakeString();
            }

            // Reached only when every check above passed.
            result += ")";

            return result;
        }

        /// <summary>
        /// Returns the Object-suffixed name regardless of culture.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Builds the text of a two-parameter LantarioKumaraswamy formula from alpha and beta. It is the
    /// four-parameter form without min and max.
    /// </summary>
    public class LantarioKumaraswamyObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Five entries: two required, three DefaultValue.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Lacks the 4, so this registration and LantarioKumaraswamy4Object stay distinct names in
        /// the spreadsheet.
        /// </summary>
        string functionName = "LantarioKumaraswamyObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two, matching the two None entries. The four-parameter class uses 4, so the same
        /// argument list splits differently between the two functions.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Separate static precision from LantarioKumaraswamy4Object's. Changing one leaves the
        /// other's output unchanged.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioKumaraswamyObject()
        {
            // Two required entries are followed by three optional ones. That gives the same layout
            // as LantarioInvGaussObject.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(
                            DevExpress.Spreadsheet.Functions.ParameterType.Scalar,
                            DevExpress.Spreadsheet.Functions.ParameterAttributes.DefaultValue) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters { get { return functionParameters; } }
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Scalar; }
        }
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile { get { return false; } }
        /// <summary>
        /// With alpha = 2 and beta = 5 and a "," delimiter, the result is "LantarioKumaraswamy(2,5)".
        /// An invalid alpha returns before beta is read.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            // The prefix lacks the 4, so the text names the two-parameter formula even when extra
            // arguments follow.
            string result = "LantarioKumaraswamy(";
            string s = "";
            CDistrExtendedParams distrExtendedParams = null;

            double a = 0d;
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: alpha is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, a, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;
            // The only delimiter in the base list, between alpha and beta.
            result += Utils.list_delimiter;
            double b = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s, b, PARAM_VIEW_PRECISION);
            s.Trim();
            result += s;

            // With alpha, beta and one extra, Count 3 > 2, so the extra at index 2 goes to
            // CDistrExtendedParams.
            if (parameters.Count > BaseParametersCount)
            {
                distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // Bounds are checked only on this branch, so a valid two-argument call never
                // reaches ReflectDistribBounds.
                if (!distrExtendedParams.ReflectDistribBounds())
                    return distrExtendedParams.Error;
                // MakeString text follows beta directly, with no delimiter added in this method.
                result += distrExtendedParams.MakeString();
            }

            // Added once, only after all checks passed.
            result += ")";

            return result;
        }

        /// <summary>
        /// The culture argument is unused, so every locale sees the same name.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
