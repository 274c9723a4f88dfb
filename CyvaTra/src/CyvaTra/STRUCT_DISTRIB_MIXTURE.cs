/*
 * Five spreadsheet functions are exposed through the DevExpress ICustomFunction interface, each a
 * thin wrapper around one entry point of a native library. Evaluate turns the first argument into
 * a double array with its count and coerces the required numbers in order. It then reads an
 * optional Cumulative flag and, when more arguments follow, builds a CDistrExtendedParams object
 * for bounds and shift before calling the native routine. A returned byte of 0 makes Evaluate read
 * its error text from the class's static buffer. Otherwise the double is returned, with one
 * sentinel value mapped to Utils.szero.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Takes x, n, alpha, beta and pi, plus up to three optional numeric arguments: the first
    /// optional one is the Cumulative flag, and any after it go to CDistrExtendedParams.
    /// </summary>
    public class LantarioZIBetaBinomialProb10 : ICustomFunction
    {
        /// <summary>
        /// Describes the eight accepted arguments to the spreadsheet engine; their order must match
        /// the positions Evaluate reads from parameters.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        public LantarioZIBetaBinomialProb10()
        {
            // Argument 0 is Variant so x can be a single value, a range or an array; the rest are
            // Number. ConvertEmptyValueToZero=false stops an empty cell from arriving as the value
            // 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false }
            };
        }

        /// <summary>
        /// SizeParamIndex = 2 counts from rc at 0, so it names x_count as the length of x;
        /// reordering these parameters would make the marshaller use the wrong length. Arrays
        /// marked Optional can be passed as null and arrive as null pointers. Evaluate treats a
        /// returned byte of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIBetaBinomialProb10_Core")]
        public static extern byte LantarioZIBetaBinomialProb10_Core(out double rc,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 2)] double[] x,
                            int x_count, double n, double alpha, double beta, double pi, [Optional] int[] pCumulative, [Optional] int[] pBoundsMode,
                            [Optional] double[] pMin, [Optional] double[] pMax, [Optional] double[] pShiftValue,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = Utils.ERROR_BUFFERS_SIZE), Out] byte[] error_bufer = null);

        /// <summary>
        /// Both Name and GetName return this; it is the same text as the native entry point name.
        /// </summary>
        private string functionName = "LantarioZIBetaBinomialProb10";

        /// <summary>
        /// Its length must stay equal to the SizeConst on the error_bufer parameter, because the
        /// marshaller copies exactly that many bytes back. This array is static, so every
        /// evaluation of this function writes into the same buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Public name of the function, the same string GetName returns.
        /// </summary>
        public string Name { get { return functionName; } }

        /// <summary>
        /// Returns the instance's own array, not a copy, so changes to it would alter what the
        /// engine sees.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Declared as Number, yet Evaluate can also hand back error strings through
        /// ParameterValue's implicit conversion from string.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// False means the engine does not force recalculation on every pass; the result depends
        /// only on the arguments.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Counts the required arguments x, n, alpha, beta and pi, so index 5 is Cumulative and any
        /// later index belongs to the extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        /// <summary>
        /// Each early return yields the message for the first argument that fails, in reading
        /// order, and leaves the later arguments unchecked. A successful run returns a double.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParameters = null;
            // Fills x and x_count from the first argument; x_count is the length the native call
            // uses for x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            double n = 0d;
            // Each starting value of 0d is replaced on success; on failure the method returns
            // before the value is used.
            if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";
            double alpha = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref alpha)) return "Error: alpha is not valid";
            double beta = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";
            double pi = 0d;
            if (!Utils.coerce_to_double(parameters[4], ref pi)) return "Error: pi is not valid";
  
            bool Cumulative = false;
            // Example: with five arguments Cumulative stays false. With six, Count 6 > 5, so
            // Cumulative is read from parameters[5]; 6 is not > 6, so no extended parameters are
            // built. With seven or eight, CDistrExtendedParams is created too.
            if (parameters.Count > BaseParametersCount)
            {
                // An invalid flag aborts the call before any extended argument is looked at.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if(parameters.Count > BaseParametersCount+1)
                {
                    // Receives the full argument list and BaseParametersCount.
                    // ReflectDistribBounds must succeed before pBoundsMode, pMin, pMax and pShift
                    // are used, and on failure its Error text becomes the cell result.
                    extendedParameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParameters.ReflectDistribBounds()) return extendedParameters.Error;
                }
            }

            // The flag is sent as a one-element int array to match the int[] pointer parameter: 1
            // when cumulative, 0 otherwise.
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };



            // rc starts at 0, the value Evaluate treats as failure, and the native call on either
            // branch overwrites both rc and ret_val.
            byte rc = 0;
            double ret_val = 0.0;
            if (extendedParameters == null)
            {
                // With no extended arguments, the bounds mode, min, max and shift pointers are all
                // null.
                rc = LantarioZIBetaBinomialProb10_Core(out ret_val, x, x_count, n, alpha, beta, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is sent only when UseShiftValue is set. Otherwise null goes in its place
                // even though pShift exists.
                rc = LantarioZIBetaBinomialProb10_Core(out ret_val, x, x_count, n, alpha, beta, pi, pCumulative,
                    extendedParameters.pBoundsMode, extendedParameters.pMin, extendedParameters.pMax,
                    (extendedParameters.UseShiftValue ? extendedParameters.pShift : null), error_buffer);
                extendedParameters = null; // dispose of it
            }

            if (rc == 0)
            {
                // The native call wrote its message into the static error_buffer;
                // Utils.ReturnErrorStr takes it by ref and turns it into the returned string.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Exact comparison with the sentinel Utils.EVALUATE_RET_ZERO_PROB: a match returns
            // Utils.szero instead of the raw double.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }//Evaluate


        /// <summary>
        /// The culture is ignored; the same fixed name comes back for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

    } //LantarioZIBetaBinomialProb10


    /// <summary>
    /// Same flow as the first class, but only alpha, beta and pi follow x: four required and three
    /// optional arguments, seven in all.
    /// </summary>
    public class LantarioZIBetaGeometricProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioZIBetaGeometricProb10()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false }
            };
        }

        /// <summary>
        /// There is no n here, so the marshalled order is rc, x, x_count, alpha, beta, pi;
        /// SizeParamIndex = 2 still points at x_count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIBetaGeometricProb10_Core")]
        public static extern byte LantarioZIBetaGeometricProb10_Core(out double rc,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 2)] double[] x,
                            int x_count, double alpha, double beta, double pi, [Optional] int[] pCumulative, [Optional] int[] pBoundsMode,
                            [Optional] double[] pMin, [Optional] double[] pMax, [Optional] double[] pShiftValue,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = Utils.ERROR_BUFFERS_SIZE), Out] byte[] error_bufer = null);

        private string functionName = "LantarioZIBetaGeometricProb10";

        /// <summary>
        /// This static buffer belongs to this class alone. Its length must equal the SizeConst on
        /// the import above, and every evaluation of this function reuses it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Four required arguments, so Cumulative sits at index 4, and extended parameters are
        /// built once Count exceeds 5.
        /// </summary>
        public static int BaseParametersCount = 4;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParameters = null;
            // If x cannot be converted, evaluation stops before alpha, beta or pi is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            double alpha = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            double beta = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
            double pi = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                // Example: five arguments give Count 5 > 4, so Cumulative comes from
                // parameters[4]; 5 is not > 5, so the native call gets null bounds and shift.
                if (parameters.Count > BaseParametersCount+1)
                {
                    extendedParameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParameters.ReflectDistribBounds()) return extendedParameters.Error;
                }
            }

            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };



            byte rc = 0;
            double ret_val = 0.0;
            if (extendedParameters == null)
            {
                // Argument order must match the import: alpha, beta, pi, then the cumulative flag
                // and four null pointers.
                rc = LantarioZIBetaGeometricProb10_Core(out ret_val, x, x_count, alpha, beta, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                rc = LantarioZIBetaGeometricProb10_Core(out ret_val, x, x_count, alpha, beta, pi, pCumulative,
                    extendedParameters.pBoundsMode, extendedParameters.pMin, extendedParameters.pMax,
                    (extendedParameters.UseShiftValue ? extendedParameters.pShift : null), error_buffer);
                extendedParameters = null; // dispose of it
            }

            // Any rc other than 0 counts as success and falls through to the sentinel check.
            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The same sentinel mapping as the other classes applies to the result here.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }//Evaluate


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

    } //LantarioZIBetaGeometricProb10


    /// <summary>
    /// Like the first class, but s, alpha, beta and pi follow x: five required and up to three
    /// optional arguments.
    /// </summary>
    public class LantarioZIBetaNegBinProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioZIBetaNegBinProb10()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false }
            };
        }
        /// <summary>
        /// s comes right after x_count, so the marshalled order is x, x_count, s, alpha, beta, pi,
        /// then the optional pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIBetaNegBinProb10_Core")]
        public static extern byte LantarioZIBetaNegBinProb10_Core(out double rc,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 2)] double[] x,
                            int x_count, double s, double alpha, double beta, double pi, [Optional] int[] pCumulative, [Optional] int[] pBoundsMode,
                            [Optional] double[] pMin, [Optional] double[] pMax, [Optional] double[] pShiftValue,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = Utils.ERROR_BUFFERS_SIZE), Out] byte[] error_bufer = null);

        private string functionName = "LantarioZIBetaNegBinProb10";

        /// <summary>
        /// Static buffer shared by every evaluation of this function only; its size must match the
        /// SizeConst above.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// As in the first class, index 5 holds Cumulative.
        /// </summary>
        public static int BaseParametersCount = 5;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParameters = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            double s = 0d;
            // No range check on s or the later numbers is done here; they are passed on exactly as
            // coerced.
            if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";
            double alpha = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref alpha)) return "Error: alpha is not valid";
            double beta = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";
            double pi = 0d;
            if (!Utils.coerce_to_double(parameters[4], ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                // A sixth argument alone only sets Cumulative; a seventh or eighth also triggers
                // CDistrExtendedParams.
                if (parameters.Count > BaseParametersCount+1)
                {
                    extendedParameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParameters.ReflectDistribBounds()) return extendedParameters.Error;
                }
            }

            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };


            byte rc = 0;
            double ret_val = 0.0;
            if (extendedParameters == null)
            {
                // s goes before alpha, matching the import's parameter order.
                rc = LantarioZIBetaNegBinProb10_Core(out ret_val, x, x_count, s, alpha, beta, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The bounds arrays come from extendedParameters, and the shift pointer is null
                // unless UseShiftValue is set.
                rc = LantarioZIBetaNegBinProb10_Core(out ret_val, x, x_count, s, alpha, beta, pi, pCumulative,
                    extendedParameters.pBoundsMode, extendedParameters.pMin, extendedParameters.pMax,
                    (extendedParameters.UseShiftValue ? extendedParameters.pShift : null), error_buffer);
                extendedParameters = null; // dispose of it
            }

            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // When the native routine returns the sentinel, the cell gets Utils.szero instead of
            // the raw double.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }//Evaluate


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

    } //LantarioZIBetaNegBinProb10


    /// <summary>
    /// n, p and pi follow x: four required and three optional arguments, with the same Evaluate
    /// flow as the other classes.
    /// </summary>
    public class LantarioZIBinomialProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioZIBinomialProb10()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false }
            };
        }
        /// <summary>
        /// n is declared double, like the other numbers, so a non-integer n reaches native code
        /// unchanged.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIBinomialProb10_Core")]
        public static extern byte LantarioZIBinomialProb10_Core(out double rc,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 2)] double[] x,
                            int x_count, double n, double p, double pi, [Optional] int[] pCumulative, [Optional] int[] pBoundsMode,
                            [Optional] double[] pMin, [Optional] double[] pMax, [Optional] double[] pShiftValue,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = Utils.ERROR_BUFFERS_SIZE), Out] byte[] error_bufer = null);

        private string functionName = "LantarioZIBinomialProb10";

        /// <summary>
        /// Static buffer for this class only, written by every native call it makes.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Four required arguments, so Cumulative is at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Parsing and calling follow the same order as the other classes: x, n, p, pi, then
        /// optional arguments.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParameters = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            double n = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";
            double p = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref p)) return "Error: p is not valid";
            double pi = 0d;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            // Count 5 reads Cumulative only; Count 6 or 7 also builds the extended parameters.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount+1)
                {
                    extendedParameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParameters.ReflectDistribBounds()) return extendedParameters.Error;
                }
            }
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte rc = 0;
            double ret_val = 0.0;
            if (extendedParameters == null)
            {
                // With no extended arguments the four bounds and shift pointers are null.
                rc = LantarioZIBinomialProb10_Core(out ret_val, x, x_count, n, p, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift pointer is null unless UseShiftValue is set, even when extended
                // parameters exist.
                rc = LantarioZIBinomialProb10_Core(out ret_val, x, x_count, n, p, pi, pCumulative, extendedParameters.pBoundsMode,
                    extendedParameters.pMin, extendedParameters.pMax, (extendedParameters.UseShiftValue ? extendedParameters.pShift : null), error_buffer);
                extendedParameters = null; // dispose of it
            }

            // On failure the text comes from this class's own error_buffer, not from another
            // class's.
            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Only an exact match with the sentinel is replaced; any other value, including 0.0,
            // is returned as is.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }//Evaluate


        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }

    } //LantarioZIBinomialProb10



    /// <summary>
    /// alpha, beta, lambda and pi follow x: five required and three optional arguments, with the
    /// same evaluation flow.
    /// </summary>
    public class LantarioZIDelaporteProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioZIDelaporteProb10()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero=false }
            };
        }
        /// <summary>
        /// Four doubles follow x_count, alpha, beta, lambda and pi, in the order Evaluate passes
        /// them.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioZIDelaporteProb10_Core")]
        public static extern byte LantarioZIDelaporteProb10_Core(out double rc,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 2)] double[] x,
                            int x_count, double alpha, double beta, double lambda, double pi, [Optional] int[] pCumulative, [Optional] int[] pBoundsMode,
                            [Optional] double[] pMin, [Optional] double[] pMax, [Optional] double[] pShiftValue,
                            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeConst = Utils.ERROR_BUFFERS_SIZE), Out] byte[] error_bufer = null);

        private string functionName = "LantarioZIDelaporteProb10";

        /// <summary>
        /// Static buffer for this class, reused by all its evaluations; its length must match the
        /// SizeConst on the import.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Five required arguments, so Cumulative is at index 5 and extended parameters start at a
        /// Count of 7.
        /// </summary>
        public static int BaseParametersCount = 5;
        /// <summary>
        /// Same steps as the other classes: parse x, coerce four numbers, read optional arguments,
        /// call native code, map the result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParameters = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";
            double alpha = 0d;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            double beta = 0d;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
            double lambda = 0d;
            // lambda sits between beta and pi here, and the native call passes it in that same
            // position.
            if (!Utils.coerce_to_double(parameters[3], ref lambda)) return "Error: lambda is not valid";
            double pi = 0d;
            if (!Utils.coerce_to_double(parameters[4],ref pi)) return "Error: pi is not valid";

            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                // When the flag is omitted, Cumulative stays false and the native side receives 0.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount+1)
                {
                    extendedParameters = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParameters.ReflectDistribBounds()) return extendedParameters.Error;
                }
            }

            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte rc = 0;
            double ret_val = 0.0;
            if (extendedParameters == null)
            {
                // Without extended arguments, the bounds mode, min, max and shift are all passed
                // as null.
                rc = LantarioZIDelaporteProb10_Core(out ret_val, x, x_count, alpha, beta, lambda, pi, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The extended call adds bounds mode, min and max, with shift only when
                // UseShiftValue is set.
                rc = LantarioZIDelaporteProb10_Core(out ret_val, x, x_count, alpha, beta, lambda, pi, pCumulative,
                    extendedParameters.pBoundsMode, extendedParameters.pMin, extendedParameters.pMax,
                    (extendedParameters.UseShiftValue ? extendedParameters.pShift : null), error_buffer);
                extendedParameters = null; // dispose of it
            }

            if (rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // A sentinel result becomes Utils.szero; every other double is returned directly.
            if (ret_val == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return ret_val;
        }//Evaluate


        /// <summary>
        /// The culture argument is ignored and the fixed function name is returned.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
