/*
 * Exposes five spreadsheet functions to the DevExpress spreadsheet engine. Each one is a class
 * implementing ICustomFunction that forwards its arguments to a matching native entry point. Every
 * Evaluate follows the same path: read x as an array, convert each required number in order,
 * optionally read a Cumulative flag and extended bound and shift arguments, then call native code
 * and map its status byte and result onto a cell value. Any argument that fails to convert ends
 * evaluation at once with a text error naming that argument. Each class keeps one static error
 * buffer that the native call fills on failure.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using DevExpress.Data.Filtering;

using CyvaTra;


namespace CyvaTra
{
    /// <summary>
    /// Wraps LantarioModPERTProb10_Core. x plus minimum, mode, maximum and gamma are required,
    /// followed by up to three optional numbers: Cumulative, then the extended arguments.
    /// </summary>
    public class LantarioModPERTProb10 : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and handed to the engine through IFunction.Parameters; its
        /// order must match the indexes Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Counts the leading required arguments (x and four numbers), so
        /// parameters[BaseParametersCount] is the first optional slot; with 8 declared slots, at
        /// most two arguments remain after Cumulative for the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        /// <summary>
        /// Returns a status byte, zero meaning failure, and writes the value into rc. Arrays
        /// marshal as bare pointers without a length, which is why x_count travels separately; the
        /// null defaults let a caller omit trailing arrays.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioModPERTProb10_Core(
           out double rc,
           double[] x,
           int x_count,
           double minimum,
           double mode,
           double maximum,
           double gamma,
           int[] pCumulative = null,    // false if null
           int[] pBoundsMode = null,   // nullable
           double[] pMin = null,      // nullable
           double[] pMax = null,     // nullable
           double[] pShiftValue = null,       // nullable
           byte[] error_bufer = null
       );
        private string functionName = "LantarioModPERTProb10";
        public LantarioModPERTProb10()
        {
            // Slot 0 is Matrix so a range or array can be passed as x, and the rest are numbers.
            // ConvertEmptyValueToZero is false throughout, so an empty cell reaches the coercion
            // helpers as empty rather than 0. The last three are OptionalValue, which lets
            // parameters.Count vary from 5 to 8.
            this.functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                // optional
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// Static, so one buffer is shared by every instance and every evaluation of this class;
        /// the native call writes its error text here and ReturnErrorStr reads it back after a zero
        /// status.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return this.functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Non-volatile, so the engine may keep a cached result until an argument changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Validation runs strictly in argument order and returns at the first failure, so a bad
        /// minimum is reported even when mode is also bad; once every argument converts, exactly
        /// one native call is made.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xparams = null;
            // getting x
            double[] x;
            int x_count;
            // Fills x and x_count from the first argument; if the helper rejects it, no other
            // argument is examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            // getting minimum
            double minimum = 0; // default value for minimum
            // The zero only seeds the ref parameter; on failure the method returns before the
            // value could be used.
            if (!Utils.coerce_to_double(parameters[1], ref minimum))
                return "Error: minimum is not valid";
            // getting mode
            double mode = 0; // default value for mode
            if (!Utils.coerce_to_double(parameters[2], ref mode))
                return "Error: mode is not valid";
            // getting maximum
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";
            // getting gamma
            double gamma = 0;
            if (!Utils.coerce_to_double(parameters[4], ref gamma))
                return "Error: gamma is not valid";

            // not providing Cumulative (it is optional on Excel side) is same as to provide Cumulative=false
            // although we need to be careful, as parameters count can be different here. 
            bool Cumulative = false;
            // Worked example: with 5 arguments Cumulative stays false and xparams stays null; with
            // 6, index 5 is read as Cumulative; with 7 or 8, the extended parameters are also
            // built.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                
                if (parameters.Count > (BaseParametersCount+1))
                {
                    // Built only when at least one argument follows Cumulative; it receives the
                    // whole list and the base count, and a rejected value shows up as
                    // ReflectDistribBounds returning false with the message in Error.
                    xparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if(!xparams.ReflectDistribBounds())// We reflect the _valueshift[NEW] here for Extended distrib. functions
                        return xparams.Error;
                }
            }

            // The flag goes across as a one-element int array holding 1 or 0 rather than a bool;
            // it is never null here, so the native null default is not used.
            int[] pCumulative = { (Cumulative) ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;

            // calling external method
            if (xparams == null)
            {
                // Without extended arguments the bound mode, minimum, maximum and shift pointers
                // are all passed as null.
                res = LantarioModPERTProb10_Core(
                        out rc,
                        x,
                        x_count,
                        minimum,
                        mode,
                        maximum,
                        gamma,
                        pCumulative,
                        null,
                        null,
                        null,
                        null,
                        error_buffer);
            }
            else
            {
                // The bound mode, min and max arrays come from xparams, while the shift array is
                // passed only when UseShiftValue is set and is null otherwise.
                res = LantarioModPERTProb10_Core(
                        out rc,
                        x,
                        x_count,
                        minimum,
                        mode,
                        maximum,
                        gamma,
                        pCumulative,
                        xparams.pBoundsMode,
                        xparams.pMin,
                        xparams.pMax,
                        xparams.UseShiftValue ? xparams.pShift : null,
                        error_buffer);
                xparams = null;
            }
            // On a zero status rc is ignored and the text in the shared buffer becomes the cell's
            // result.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // An exact double comparison, so only that precise sentinel in rc is replaced by
                // szero; any other value, including ordinary zero, is returned unchanged as a
                // number.
                if (rc == (double)Utils.EVALUATE_RET_ZERO_PROB) //special case
                    return Utils.szero; // because excel does not distinguish -0 from 0, and it will return as double=0;
                else
                    return rc;
            }
        }
        /// <summary>
        /// Ignores the culture, so the function carries the same name in every locale, identical to
        /// Name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
    /// <summary>
    /// Wraps LantarioNCChiSqProb10_Core in the same pattern, with two required numbers, nu and NCP,
    /// after x, for six declared slots in all.
    /// </summary>
    public class LantarioNCChiSqProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// x, nu and NCP make three required arguments; index 3 is Cumulative and indexes 4 and 5
        /// are left for the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Same contract as the other entry points: nonzero status with the value in rc on success,
        /// zero status with text in error_bufer on failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCChiSqProb10_Core(
           out double rc,
           double[] x,
           int x_count,
           double nu,
           double NCP,
           int[] pCumulative = null,    // false if null
           int[] pBoundsMode = null,   // nullable
           double[] pMin = null,      // nullable
           double[] pMax = null,     // nullable
           double[] pShiftValue = null,   // nullable
           byte[] error_bufer = null
       );
        private string functionName = "LantarioNCChiSqProb10";
        public LantarioNCChiSqProb10()
        {
            // Three required and three optional slots, so parameters.Count can be 3 to 6; the
            // indexes used in Evaluate depend on this order.
            this.functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                // optional
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// Each class declares its own static field, so this buffer is separate from the other
        /// functions' buffers but shared by every evaluation of this one.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return this.functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Returns either a text error from the first rejected argument, the native error text, or
        /// the numeric result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xparams = null;
            // getting x
            double[] x;
            int x_count;
            // A rejected first argument returns before nu or NCP are read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            // getting nu
            double nu = 0; // default value for nu
            // nu and NCP are converted in that order, so the first one that fails decides which
            // error text the cell shows.
            if (!Utils.coerce_to_double(parameters[1], ref nu))
                return "Error: nu is not valid";
            // getting NCP
            double NCP = 0; // default value for NCP
            if (!Utils.coerce_to_double(parameters[2], ref NCP))
                return "Error: NCP is not valid";

            // not providing Cumulative (it is optional on Excel side) is same as to provide Cumulative=false
            // although we need to be careful, as parameters count can be different here. 
            bool Cumulative = false;
            // Worked example: three arguments give Count 3 and skip this block; a fourth gives
            // Count 4, so only Cumulative is read; a fifth or sixth makes Count exceed 4 and
            // creates xparams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount+1))
                {
                    // The third constructor argument is false for every function here, and a false
                    // return from ReflectDistribBounds ends evaluation with its Error text.
                    xparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!xparams.ReflectDistribBounds())// We reflect the _valueshift[NEW] here for Extended distrib. functions
                        return xparams.Error;
                }
            }

            // Cumulative true becomes {1} and false becomes {0}.
            int[] pCumulative = { (Cumulative) ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;

            // calling external method
            if (xparams == null)
            {
                // With at most four arguments the native call gets only x, nu, NCP and the flag;
                // every bound and shift pointer is null.
                res = LantarioNCChiSqProb10_Core(
                        out rc,
                        x,
                        x_count,
                        nu,
                        NCP,
                        pCumulative,
                        null,
                        null,
                        null,
                        null,
                        error_buffer);
            }
            else
            {
                // The shift array is forwarded only when UseShiftValue is set, so xparams can
                // carry bounds without a shift.
                res = LantarioNCChiSqProb10_Core(
                        out rc,
                        x,
                        x_count,
                        nu,
                        NCP,
                        pCumulative,
                        xparams.pBoundsMode,
                        xparams.pMin,
                        xparams.pMax,
                        xparams.UseShiftValue ? xparams.pShift : null,
                        error_buffer);
                xparams = null;
            }
            // A zero status means the native side failed and filled error_buffer.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Only the exact sentinel value is mapped to szero; all other results pass through
                // as doubles.
                if (rc == (double)Utils.EVALUATE_RET_ZERO_PROB) //special case
                    return Utils.szero; // because excel does not distinguish -0 from 0, and it will return as double=0;
                else
                    return rc;
            }
        }
        /// <summary>
        /// Culture is ignored, so GetName and Name always agree.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
    /// <summary>
    /// Wraps LantarioNCFProb10_Core; after x it takes three required numbers, nu1, nu2 and NCP,
    /// then up to three optional numbers, for seven declared slots.
    /// </summary>
    public class LantarioNCFProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Four required arguments, so index 4 is Cumulative and indexes 5 and 6 are available to
        /// the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// The native function sees x only as a pointer, so x_count must match the number of values
        /// InitSingleDimArray produced.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCFProb10_Core(
           out double rc,
           double[] x,
           int x_count,
           double nu1,
           double nu2,
           double NCP,
           int[] pCumulative = null,    // false if null
           int[] pBoundsMode = null,   // nullable
           double[] pMin = null,      // nullable
           double[] pMax = null,     // nullable
           double[] pShiftValue = null,   // nullable
           byte[] error_bufer = null
       );
        private string functionName = "LantarioNCFProb10";
        public LantarioNCFProb10()
        {
            // Four required slots and three optional ones; parameters.Count therefore ranges from
            // 4 to 7.
            this.functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                // optional
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// Shared by every evaluation of this class; its contents are read only after a zero
        /// status.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return this.functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Non-volatile, so a cached result can be reused while the arguments stay the same.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Each required argument is checked before any optional one, and each failure returns a
        /// distinct message naming the argument.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xparams = null;
            // getting x
            double[] x;
            int x_count;
            // The Matrix slot lets x be a range; a rejected x returns before nu1, nu2 or NCP are
            // examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            // getting nu1
            double nu1 = 0; // default value for nu1
            // nu1, nu2 and NCP are read from indexes 1 to 3 in that order; a failure at any step
            // returns immediately.
            if (!Utils.coerce_to_double(parameters[1], ref nu1))
                return "Error: nu1 is not valid";
            // getting nu2
            double nu2 = 0; // default value for nu2
            if (!Utils.coerce_to_double(parameters[2], ref nu2))
                return "Error: nu2 is not valid";
            // getting NCP
            double NCP = 0; // default value for NCP
            if (!Utils.coerce_to_double(parameters[3], ref NCP))
                return "Error: NCP is not valid";


            // not providing Cumulative (it is optional on Excel side) is same as to provide Cumulative=false
            // although we need to be careful, as parameters count can be different here. 
            bool Cumulative = false;
            // Worked example: with 5 arguments index 4 is read as Cumulative; with 6 or 7, Count
            // exceeds 5 and the extended parameters are built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Receives the full list and base count 4, so it works from the arguments
                    // after the required ones.
                    xparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!xparams.ReflectDistribBounds())// We reflect the _valueshift[NEW] here for Extended distrib. functions
                        return xparams.Error;
                }
            }

            // Passed as a one-element int array, 1 for true and 0 for false.
            int[] pCumulative = { (Cumulative) ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;

            // calling external method
            if (xparams == null)
            {
                // Without extended arguments, nulls go in all four bound and shift positions.
                res = LantarioNCFProb10_Core(
                        out rc,
                        x,
                        x_count,
                        nu1,
                        nu2,
                        NCP,
                        pCumulative,
                        null,
                        null,
                        null,
                        null,
                        error_buffer);
            }
            else
            {
                // The shift array is sent only when UseShiftValue is set; otherwise that position
                // is null even though bounds are passed.
                res = LantarioNCFProb10_Core(
                        out rc,
                        x,
                        x_count,
                        nu1,
                        nu2,
                        NCP,
                        pCumulative,
                        xparams.pBoundsMode,
                        xparams.pMin,
                        xparams.pMax,
                        xparams.UseShiftValue ? xparams.pShift : null,
                        error_buffer);
                xparams = null;
            }
            // The status byte alone decides between the error path and the result.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The sentinel check compares rc exactly, so only that value becomes szero.
                if (rc == (double)Utils.EVALUATE_RET_ZERO_PROB) //special case
                    return Utils.szero; // because excel does not distinguish -0 from 0, and it will return as double=0;
                else
                    return rc;
            }
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
    /// <summary>
    /// Wraps LantarioNegBinProb10_Core; after x it takes s and p as required numbers, then up to
    /// three optional ones.
    /// </summary>
    public class LantarioNegBinProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Three required arguments, so index 3 is Cumulative and indexes 4 and 5 feed the extended
        /// parameters.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Nonzero status means rc holds the result; zero means error_bufer holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegBinProb10_Core(
           out double rc,
           double[] x,
           int x_count,
           double s,
           double p,
           int[] pCumulative = null,    // false if null
           int[] pBoundsMode = null,   // nullable
           double[] pMin = null,      // nullable
           double[] pMax = null,     // nullable
           double[] pShiftValue = null,   // nullable
           byte[] error_bufer = null
       );
        private string functionName = "LantarioNegBinProb10";
        public LantarioNegBinProb10()
        {
            // Six slots, the last three optional; parameters.Count can be 3 to 6.
            this.functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                // optional
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// One buffer per class, shared across every call of this function.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return this.functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
        /// <summary>
        /// Converts x, s and p in order, then the optional flag and extended arguments, and makes
        /// one native call.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xparams = null;
            // getting x
            double[] x;
            int x_count;
            // A rejected x returns before s or p are read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            // getting s
            double s = 0; // default value for s
            // s and p start at zero only to seed the ref parameter; a failed conversion returns
            // before they are used.
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";
            // getting p
            double p = 0; // default value for p
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return "Error: p is not valid";


            // not providing Cumulative (it is optional on Excel side) is same as to provide Cumulative=false
            // although we need to be careful, as parameters count can be different here. 
            bool Cumulative = false;
            // Worked example: with four arguments only Cumulative is read from index 3; with five
            // or six, Count exceeds 4 and xparams is created.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Built from the full parameter list with base count 3; a false
                    // ReflectDistribBounds stops evaluation with xparams.Error.
                    xparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!xparams.ReflectDistribBounds())// We reflect the _valueshift[NEW] here for Extended distrib. functions
                        return xparams.Error;
                }
            }

            // The flag crosses to native code as an int array of length one.
            int[] pCumulative = { (Cumulative) ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;

            // calling external method
            if (xparams == null)
            {
                // Only x, s, p and the flag carry data; every bound and shift pointer is null.
                res = LantarioNegBinProb10_Core(
                        out rc,
                        x,
                        x_count,
                        s,
                        p,
                        pCumulative,
                        null,
                        null,
                        null,
                        null,
                        error_buffer);
            }
            else
            {
                // The bound arrays come from xparams, and the shift array only when UseShiftValue
                // is true.
                res = LantarioNegBinProb10_Core(
                        out rc,
                        x,
                        x_count,
                        s,
                        p,
                        pCumulative,
                        xparams.pBoundsMode,
                        xparams.pMin,
                        xparams.pMax,
                        xparams.UseShiftValue ? xparams.pShift : null,
                        error_buffer);
                xparams = null;
            }
            // On failure the text in the shared buffer is returned instead of a number.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Exact comparison against the sentinel, so only that value is replaced by szero.
                if (rc == (double)Utils.EVALUATE_RET_ZERO_PROB) //special case
                    return Utils.szero; // because excel does not distinguish -0 from 0, and it will return as double=0;
                else
                    return rc;
            }
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
    /// <summary>
    /// Wraps LantarioNormalAltProb10_Core; after x it takes Value1, Prob1, Value2 and Prob2 as
    /// required numbers, then up to three optional ones, for eight slots.
    /// </summary>
    public class LantarioNormalAltProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Five required arguments, so index 5 is Cumulative and indexes 6 and 7 are available to
        /// the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        /// <summary>
        /// The four required numbers are passed by value in the order Value1, Prob1, Value2, Prob2;
        /// swapping positions here or in Evaluate would pair values with the wrong probabilities.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalAltProb10_Core(
           out double rc,
           double[] x,
           int x_count,
           double Value1,
           double Prob1,
           double Value2,
           double Prob2,
           int[] pCumulative = null,    // false if null
           int[] pBoundsMode = null,   // nullable
           double[] pMin = null,      // nullable
           double[] pMax = null,     // nullable
           double[] pShiftValue = null,   // nullable
           byte[] error_bufer = null
       );
        private string functionName = "LantarioNormalAltProb10";
        public LantarioNormalAltProb10()
        {
            // Five required slots and three optional; parameters.Count ranges from 5 to 8.
            this.functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Matrix, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                // optional
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OptionalValue) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// Shared by every evaluation of this class and read only after a zero status.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return this.functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }
        /// <summary>
        /// The four required numbers are converted in pairs of value then probability, and the
        /// first failure is the one reported.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xparams = null;
            // getting x
            double[] x;
            int x_count;
            // A rejected x returns before any of the four numbers is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            // getting Value1
            double Value1 = 0; // default value for Value1
            if (!Utils.coerce_to_double(parameters[1], ref Value1))
                return "Error: Value1 is not valid";
            // getting Prob1
            double Prob1 = 0; // default value for Prob1
            if (!Utils.coerce_to_double(parameters[2], ref Prob1))
                return "Error: Prob1 is not valid";
            // getting Value2
            double Value2 = 0; // default value for Value2
            if (!Utils.coerce_to_double(parameters[3], ref Value2))
                return "Error: Value2 is not valid";
            // getting Prob2
            double Prob2 = 0; // default value for Prob2
            if (!Utils.coerce_to_double(parameters[4], ref Prob2))
                return "Error: Prob2 is not valid";

            // not providing Cumulative (it is optional on Excel side) is same as to provide Cumulative=false
            // although we need to be careful, as parameters count can be different here. 
            bool Cumulative = false;
            // Worked example: five arguments skip this block; six read Cumulative from index 5;
            // seven or eight also build xparams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Receives base count 5, so it works past the four required numbers and the
                    // flag.
                    xparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!xparams.ReflectDistribBounds())// We reflect the _valueshift[NEW] here for Extended distrib. functions
                        return xparams.Error;
                }
            }

            // 1 for cumulative, 0 otherwise.
            int[] pCumulative = { (Cumulative) ? 1 : 0 };
            byte res = 0;
            double rc = 0.0;
            // calling external method
            if (xparams == null)
            {
                // Without extended arguments, every bound and shift pointer is null.
                res = LantarioNormalAltProb10_Core(
                        out rc,
                        x,
                        x_count,
                        Value1,
                        Prob1,
                        Value2,
                        Prob2,
                        pCumulative,
                        null,
                        null,
                        null,
                        null,
                        error_buffer);
            }
            else
            {
                // The shift array is forwarded only when UseShiftValue is set.
                res = LantarioNormalAltProb10_Core(
                        out rc,
                        x,
                        x_count,
                        Value1,
                        Prob1,
                        Value2,
                        Prob2,
                        pCumulative,
                        xparams.pBoundsMode,
                        xparams.pMin,
                        xparams.pMax,
                        xparams.UseShiftValue ? xparams.pShift : null,
                        error_buffer);
                xparams = null;
            }
            // A zero status returns the native error text instead of rc.
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Only the exact sentinel is mapped to szero; every other rc is returned as a
                // number.
                if (rc == (double)Utils.EVALUATE_RET_ZERO_PROB) //special case
                    return Utils.szero; // because excel does not distinguish -0 from 0, and it will return as double=0;
                else
                    return rc;
            }
        }
        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
