/*
 * Defines five spreadsheet functions for the DevExpress engine, each a class that checks its cell
 * arguments and passes them to a routine in ModelRisk_CoreForLIB.dll. Every Evaluate follows the
 * same path: read x as a one-dimensional array, coerce each required number to double, read an
 * optional cumulative flag at index BaseParametersCount, and hand any later arguments to
 * CDistrExtendedParams for bounds and shift. The first failed check returns a text error to the
 * cell. Otherwise the native call fills an out double, and a zero byte result turns the class's
 * static error buffer into the returned text.
 */
using System;
using System.Collections.Generic;
using DevExpress.Data.Mask;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioPERTAltProb(x, low, mode, high, lowP, highP, [cumulative],
    /// [bounds...]). Checks its arguments in order, stops at the first invalid one with an error
    /// string, and leaves the calculation to the native library.
    /// </summary>
    public class LantarioPERTAltProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        #region private         
        /// <summary>
        /// Built once in the constructor and returned as is by IFunction.Parameters; the engine
        /// reads its length and attributes to decide how many arguments a formula may pass.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Native entry point: the byte result is treated as success when nonzero, and the value
        /// arrives through rc. The arrays are marshalled as pointers to their first element. Any
        /// array left at its null default is passed as a null pointer. CharSet.Unicode only affects
        /// string marshalling, and no string is passed here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAltProb_Core
        (out double rc, double[] x, int x_count, double low, double mode, double high, double lowP, double highP, int[] pCumulative = null,
         int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Used both by Name and by GetName, so the formula name is the same in every culture.
        /// </summary>
        private string functionName = "LantarioPERTAltProb";
        /// <summary>
        /// Static, so one buffer is shared by every instance and every evaluation of this function;
        /// the native call writes its message here and ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts the required arguments (x, low, mode, high, lowP, highP), so the cumulative flag
        /// sits at index 6 and bounds arguments start after it.
        /// </summary>
        public static int BaseParametersCount = 6;
        #endregion 

        //constractor
        public LantarioPERTAltProb()
        {
            //parameters
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false },
                //optionals
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
            };
        }

        /// <summary>
        /// Explicit interface members are reachable only through IFunction; Name is the one member
        /// implemented publicly.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// The culture argument is ignored, so localized formulas use the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// Declared as Number even though Evaluate can return an error string; ParameterValue
        /// carries either type.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        /// <summary>
        /// False lets the engine skip recalculating this cell unless its inputs change, which fits
        /// a result that depends only on its arguments.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Checks run in argument order and the first failure returns at once; for example, a valid
        /// x with low given as text yields "Error: low is not valid" and leaves mode and the rest
        /// unread.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // performing the checks
            CDistrExtendedParams extended_parameters = null;

            // x
            double[] x;
            // x_count is filled together with x and tells the native routine how many values of x
            // to read.
            int x_count;
            // Accepts a range or single value for x; a false result means it could not be
            // flattened into a numeric array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            // low
            double low = 0.0;
            // Because ConvertEmptyValueToZero is false, an empty cell reaches this coercion as
            // empty rather than as 0, so coerce_to_double decides whether it is accepted.
            if (!Utils.coerce_to_double(parameters[1], ref low)) return ("Error: low is not valid");

            // mode
            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return ("Error: mode is not valid");

            // high
            double high = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref high)) return ("Error: high is not valid");

            // lowP
            double lowP = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref lowP)) return ("Error: lowP is not valid");

            // highP
            double highP = 0.0;
            // After highP all six required values are known; nothing here checks their order or
            // range, so that is left to the native routine.
            if (!Utils.coerce_to_double(parameters[5], ref highP)) return ("Error: highP is not valid");

            // optional parameters
            bool cumulative = false;

            // supporting optional parameters
            if (parameters.Count > BaseParametersCount)
            {
                // Reached only when a seventh argument exists; GetDefaultArgBool fills cumulative
                // from it, and cumulative stays false when the formula stops at six arguments.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return ("Error: Cumulative is not valid");

                // The rest of argemtns
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    // Needs at least eight arguments: with seven, 7 > 7 fails and only the
                    // cumulative flag is used. The whole list and the base count are passed so the
                    // bounds arguments can be read after the flag.
                    extended_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Bounds are checked before any native call; on failure the object's own Error
                    // text is returned to the cell.
                    if (!extended_parameters.ReflectDistribBounds())
                        return (extended_parameters.Error);
                }
            }

            // The flag is passed by pointer as a one-element int array: true becomes {1}, false
            // {0}.
            int[] pcumulative = new int[] { cumulative ? 1 : 0 };

            // ModelRisk
            byte blnRes = 0;
            double res = 0;
            // Without extended arguments the bounds, min, max and shift arrays keep their null
            // defaults; the named error_bufer argument skips past them.
            if (extended_parameters == null)
            {
                blnRes = LantarioPERTAltProb_Core(out res, x, x_count, low, mode, high,
                    lowP, highP, pcumulative, error_bufer: error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null goes in
                // its place, even if pShift holds data.
                blnRes = LantarioPERTAltProb_Core(out res, x, x_count, low, mode, high,
                    lowP, highP, pcumulative,
                    extended_parameters.pBoundsMode, extended_parameters.pMin, extended_parameters.pMax, extended_parameters.UseShiftValue ? extended_parameters.pShift : null,
                    error_bufer: error_buffer);

                // Drops the local reference once the native call has read the arrays.
                extended_parameters = null;
            }
            // A zero byte means the native routine failed; res is then not used.
            if (blnRes == 0)
            {
                // Turns the message the native routine wrote into error_buffer into the string
                // shown in the cell.
                return (Utils.ReturnErrorStr(ref error_buffer));
            }
            // Only reached on success; the double converts implicitly to a numeric ParameterValue.
            return res;
        }
    }
    #region LantarioPERTProb
    /// <summary>
    /// Spreadsheet function LantarioPERTProb(x, minimum, mode, maximum, [cumulative], [bounds...]).
    /// Same checking, cumulative flag and error path as LantarioPERTAltProb.
    /// </summary>
    public class LantarioPERTProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        #region private         
        /// <summary>
        /// Three optional slots follow the four required ones, so a formula can pass at most seven
        /// arguments.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Same calling convention as LantarioPERTAltProb_Core but without lowP and highP: a
        /// nonzero byte means success and the value arrives through rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTProb_Core
        (out double rc, double[] x, int x_count, double minimum, double mode, double maximum, int[] pCumulative = null,
         int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        private string functionName = "LantarioPERTProb";
        /// <summary>
        /// Its own static buffer, separate from the other classes', shared by all LantarioPERTProb
        /// evaluations.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x, minimum, mode and maximum are required, so the cumulative flag is read from index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion 

        //constractor
        public LantarioPERTProb()
        {
            //parameters
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                //optionals
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
            };
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        public string Name
        {
            get { return functionName; }
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// With exactly four arguments cumulative stays false and no CDistrExtendedParams is
        /// created, so the native call gets nulls for every bounds array.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // performing the checks
            CDistrExtendedParams extended_parameters = null;

            // x
            double[] x;
            int x_count;
            // An x that cannot be turned into a one-dimensional numeric array stops evaluation
            // before any number is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            // minimum
            double minimum = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref minimum)) return ("Error: minimum is not valid");

            // mode
            double mode = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return ("Error: mode is not valid");

            // maximum
            double maximum = 0.0;
            // minimum, mode and maximum are only coerced here; any relation among them is left to
            // the native routine.
            if (!Utils.coerce_to_double(parameters[3], ref maximum)) return ("Error: maximum is not valid");


            // optional parameters
            bool cumulative = false;

            // supporting optional parameters
            if (parameters.Count > BaseParametersCount)
            {
                // Index 4 is the fifth argument; an invalid value there stops evaluation before
                // any bounds are read.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return ("Error: Cumulative is not valid");

                // The rest of argemtns
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    // Built only when at least six arguments were passed, that is, something after
                    // the cumulative flag.
                    extended_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Returns the error text stored by CDistrExtendedParams instead of a fixed
                    // message.
                    if (!extended_parameters.ReflectDistribBounds())
                        return (extended_parameters.Error);
                }
            }

            int[] pcumulative = new int[] { cumulative ? 1 : 0 };

            // ModelRisk
            byte blnRes = 0;
            double res = 0;
            if (extended_parameters == null)
            {
                // The named error_bufer argument lets the call skip the four bounds arrays, which
                // keep their null defaults.
                blnRes = LantarioPERTProb_Core(out res, x, x_count, minimum, mode, maximum, pcumulative, error_bufer: error_buffer);
            }
            else
            {
                // Bounds mode, min and max come from ReflectDistribBounds; shift is passed only
                // when the extended parameters ask for it.
                blnRes = LantarioPERTProb_Core(out res, x, x_count, minimum, mode, maximum, pcumulative,
                    extended_parameters.pBoundsMode, extended_parameters.pMin, extended_parameters.pMax, extended_parameters.UseShiftValue ? extended_parameters.pShift : null,
                    error_bufer: error_buffer);

                extended_parameters = null;
            }

            // Zero is the failure signal; any nonzero byte counts as success.
            if (blnRes == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }

            return res;
        }
    }
    #endregion


    /// <summary>
    /// Spreadsheet function LantarioPoissonProb(x, lambda, [cumulative], [bounds...]), built like
    /// the other Prob functions in this file.
    /// </summary>
    public class LantarioPoissonProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        #region private         
        /// <summary>
        /// Holds two required and three optional slots, so a formula can pass two to five
        /// arguments.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Takes a single lambda as the distribution parameter, together with the same x array,
        /// cumulative pointer, optional bounds arrays and error buffer as the other native calls.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonProb_Core
        (out double rc, double[] x, int x_count, double lambda, int[] pCumulative = null,
        int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        private string functionName = "LantarioPoissonProb";
        /// <summary>
        /// One buffer per class, shared across every LantarioPoissonProb evaluation.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only x and lambda are required, so cumulative is read from index 2. For example,
        /// LantarioPoissonProb(x, 3, 1) gives cumulative true and no extended parameters.
        /// </summary>
        public static int BaseParametersCount = 2;
        #endregion 

        //constractor
        public LantarioPoissonProb()
        {
            //parameters
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                //optionals
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
            };
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        public string Name
        {
            get { return functionName; }
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // performing the checks
            CDistrExtendedParams extended_parameters = null;

            // x
            double[] x;
            int x_count;
            // x is the only Range parameter; the rest are declared as Number.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            // lambda
            double lambda = 0.0;
            // lambda is not range-checked here; a value the native routine rejects comes back
            // through the error buffer.
            if (!Utils.coerce_to_double(parameters[1], ref lambda)) return ("Error: lambda is not valid");

            // optional parameters
            bool cumulative = false;

            // supporting optional parameters
            if (parameters.Count > BaseParametersCount)
            {
                // The flag is optional; when it is absent the result is computed with cumulative
                // false.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return ("Error: Cumulative is not valid");

                // The rest of argemtns
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    // Reached with four or five arguments, the ones after the flag describing
                    // bounds and shift.
                    extended_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!extended_parameters.ReflectDistribBounds())
                        return (extended_parameters.Error);
                }
            }

            // Built after all checks, so an early return never allocates it.
            int[] pcumulative = new int[] { cumulative ? 1 : 0 };

            // ModelRisk
            byte blnRes = 0;
            double res = 0;
            if (extended_parameters == null)
            {
                // Short form of the call: nulls go for every bounds array.
                blnRes = LantarioPoissonProb_Core(out res, x, x_count, lambda, pcumulative, error_bufer: error_buffer);
            }
            else
            {
                blnRes = LantarioPoissonProb_Core(out res, x, x_count, lambda, pcumulative,
                    extended_parameters.pBoundsMode, extended_parameters.pMin, extended_parameters.pMax, extended_parameters.UseShiftValue ? extended_parameters.pShift : null,
                    error_bufer: error_buffer);

                extended_parameters = null;
            }

            // On failure the message comes from the native side, not from a fixed string in this
            // class.
            if (blnRes == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }

            return res;
        }
    }


    /// <summary>
    /// Spreadsheet function LantarioPoissonUniformProb(x, Min, Max, [cumulative], [bounds...]),
    /// built like the other Prob functions in this file.
    /// </summary>
    public class LantarioPoissonUniformProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        #region private         
        /// <summary>
        /// Three required parameters (x, Min, Max) and three optional ones.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Min and Max are passed straight from the cells after coercion, with no check that Min is
        /// below Max.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonUniformProb_Core
        (out double rc, double[] x, int x_count, double Min, double Max, int[] pCumulative = null,
        int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        private string functionName = "LantarioPoissonUniformProb";
        /// <summary>
        /// Static buffer shared by all evaluations of this function only.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Matches the three required slots, so the cumulative flag is the fourth argument.
        /// </summary>
        public static int BaseParametersCount = 3;
        #endregion 

        //constractor
        public LantarioPoissonUniformProb()
        {
            //parameters
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                //optionals
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
            };
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        public string Name
        {
            get { return functionName; }
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // performing the checks
            CDistrExtendedParams extended_parameters = null;

            // x
            double[] x;
            int x_count;
            // A failure here returns before Min and Max are coerced.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            // Min
            double Min = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref Min)) return ("Error: Min is not valid");

            // Max
            double Max = 0.0;
            // This message has two spaces after "Error:", unlike the others, so it differs from
            // them in the cell text.
            if (!Utils.coerce_to_double(parameters[2], ref Max)) return ("Error:  Max is not valid");


            // optional parameters
            bool cumulative = false;

            // supporting optional parameters
            if (parameters.Count > BaseParametersCount)
            {
                // Reads the fourth argument only when the formula passed more than three.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return ("Error: Cumulative is not valid");

                // The rest of argemtns
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    // Created when five or six arguments are present.
                    extended_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Stops with the bounds error before any native call is made.
                    if (!extended_parameters.ReflectDistribBounds())
                        return (extended_parameters.Error);
                }
            }

            int[] pcumulative = new int[] { cumulative ? 1 : 0 };

            // ModelRisk
            byte blnRes = 0;
            double res = 0;
            if (extended_parameters == null)
            {
                // Without bounds only x, Min, Max and the flag go to the native routine.
                blnRes = LantarioPoissonUniformProb_Core(out res, x, x_count, Min, Max, pcumulative, error_bufer: error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set.
                blnRes = LantarioPoissonUniformProb_Core(out res, x, x_count, Min, Max, pcumulative,
                    extended_parameters.pBoundsMode, extended_parameters.pMin, extended_parameters.pMax, extended_parameters.UseShiftValue ? extended_parameters.pShift : null,
                    error_bufer: error_buffer);

                extended_parameters = null;
            }

            // A zero byte sends back the buffer text instead of res.
            if (blnRes == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }

            return res;
        }
    }


    /// <summary>
    /// Spreadsheet function LantarioPolyaProb(x, alpha, beta, [cumulative], [bounds...]), built
    /// like the other Prob functions in this file.
    /// </summary>
    public class LantarioPolyaProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        #region private         
        /// <summary>
        /// Same shape as LantarioPoissonUniformProb: x, two numbers, then three optional slots.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// alpha and beta take the two parameter positions; the remaining arguments match the other
        /// native declarations.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolyaProb_Core
        (out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null,
        int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        private string functionName = "LantarioPolyaProb";
        /// <summary>
        /// Shared by every instance of this class, apart from the other functions' buffers.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x, alpha and beta are required, so cumulative is read from index 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        #endregion 

        //constractor
        public LantarioPolyaProb()
        {
            //parameters
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                //optionals
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
            };
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        public string Name
        {
            get { return functionName; }
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // performing the checks
            CDistrExtendedParams extended_parameters = null;

            // x
            double[] x;
            int x_count;
            // x_count comes from the same call, so x and its count always match when the native
            // routine gets them.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return ("Error: x is not valid");
            }

            // alpha
            double alpha = 0.0;
            // Coerced to double without a sign or range check.
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return ("Error: alpha is not valid");

            // beta
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return ("Error: beta is not valid");

            // optional parameters
            bool cumulative = false;

            // supporting optional parameters
            if (parameters.Count > BaseParametersCount)
            {
                // Read only when a fourth argument was given; cumulative otherwise stays false.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return ("Error: Cumulative is not valid");

                // The rest of argemtns
                if (parameters.Count > (BaseParametersCount + 1))
                {

                    // Needs five or more arguments so that something follows the cumulative flag.
                    extended_parameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Error text from CDistrExtendedParams is returned as is.
                    if (!extended_parameters.ReflectDistribBounds())
                        return (extended_parameters.Error);
                }
            }

            // A one-element array so the native routine can read the flag through a pointer.
            int[] pcumulative = new int[] { cumulative ? 1 : 0 };

            // ModelRisk
            byte blnRes = 0;
            double res = 0;
            if (extended_parameters == null)
            {
                // Every bounds array stays null in this call.
                blnRes = LantarioPolyaProb_Core(out res, x, x_count, alpha, beta, pcumulative, error_bufer: error_buffer);
            }
            else
            {
                // Passes bounds mode, min and max, plus the shift array when UseShiftValue is set.
                blnRes = LantarioPolyaProb_Core(out res, x, x_count, alpha, beta, pcumulative,
                    extended_parameters.pBoundsMode, extended_parameters.pMin, extended_parameters.pMax, extended_parameters.UseShiftValue ? extended_parameters.pShift : null,
                    error_bufer: error_buffer);

                extended_parameters = null;
            }

            // Checked before res is used; on zero res stays at its initial 0 and is not returned.
            if (blnRes == 0)
            {
                return (Utils.ReturnErrorStr(ref error_buffer));
            }

            // Success path; the double becomes the numeric result of the cell.
            return res;
        }
    }
}
