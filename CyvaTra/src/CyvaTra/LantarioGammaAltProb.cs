/*
 * Evaluates a native routine from a spreadsheet cell for a range of x values and three
 * value/probability pairs. Evaluate converts x, then value1, probability1 through value3,
 * probability3 in that order, so only the first invalid argument is reported. The optional
 * cumulative flag is read next. CDistrExtendedParams is built only when arguments follow the flag,
 * and it supplies bounds and an optional shift to LantarioGammaAltProb_Core. The native call
 * writes into rc on success and into the shared error_buffer on failure, which it signals with a
 * zero result byte.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;


namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGammaAltProb. It takes x, then three value/probability pairs,
    /// then the optional cumulative, bounds and shift arguments. Each input problem is returned as
    /// an "Error: ..." text naming the argument.
    /// </summary>
    public class LantarioGammaAltProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // Native method DLL import
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioGammaAltProb_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        // Constructor
        private string functionName = "LantarioGammaAltProb";
        /// <summary>
        /// Static, so every instance of this class writes to the same buffer. Its contents matter
        /// only after a native call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Seven required arguments, so index 7 is the cumulative flag and indexes 8 and 9 go to
        /// CDistrExtendedParams. For example, 8 arguments read only the flag.
        /// </summary>
        public static int BaseParametersCount = 7;
        /// <summary>
        /// Ten slots: x as an array, six required values and three optional values. Empty cells
        /// stay empty rather than becoming 0.
        /// </summary>
        public LantarioGammaAltProb()
        {
            // Get parameter info
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        // Function name
        public string Name { get { return functionName; } }

        #region IFunction

        // Get parameters info
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        // Get result type
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // Get if volatile
        bool IFunction.Volatile { get { return false; } }

        // Evaluate
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistrParams = null;
            {
                double[] x_values;
                int num_x;
                    // x is flattened to x_values with its length in num_x. A failure here returns
                    // before the pairs are read.
                    if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out num_x)) return "Error: x is not valid";

                double value1 = 0;
                // Each value and probability is coerced separately, value first, so a bad value1
                // is reported before probability1 is looked at.
                if (!Utils.coerce_to_double(parameters[1], ref value1)) return "Error: value1 is not valid";
                double probability1 = 0;
                if (!Utils.coerce_to_double(parameters[2], ref probability1)) return "Error: probability1 is not valid";
                double value2 = 0;
                if (!Utils.coerce_to_double(parameters[3], ref value2)) return "Error: value2 is not valid";
                double probability2 = 0;
                if (!Utils.coerce_to_double(parameters[4], ref probability2)) return "Error: probability2 is not valid";
                double value3 = 0;
                if (!Utils.coerce_to_double(parameters[5], ref value3)) return "Error: value3 is not valid";
                double probability3 = 0;
                if (!Utils.coerce_to_double(parameters[6], ref probability3)) return "Error: probability3 is not valid";
                bool cumulative_flag = false;
                // Only supplied arguments are counted, so with exactly 7 the flag stays false and
                // no bounds object is made.
                if (parameters.Count > BaseParametersCount) // Optionals exists
                {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag)) return "Error: Cumulative is not valid";
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // A failed ReflectDistribBounds returns the object's Error text and skips
                        // the native call.
                        if (!DistrParams.ReflectDistribBounds()) return DistrParams.Error;
                    }
                }

                // Passed as a one-element int array: 1 for cumulative, 0 otherwise.
                int[] iarg_cumulativ = new int[1] { cumulative_flag ? 1 : 0 };
                byte cresult = 0;
                double rc = 0;
                if (DistrParams == null)
                {
                    cresult = LantarioGammaAltProb_Core(out rc, x_values, num_x, value1, probability1, value2, probability2, value3, probability3, iarg_cumulativ, null, null, null, null, error_buffer);
                }
                else
                {
                    // Shift goes in only when UseShiftValue is set; the bounds mode, minimum and
                    // maximum arrays go in regardless.
                    cresult = LantarioGammaAltProb_Core(out rc, x_values, num_x, value1, probability1, value2, probability2, value3, probability3, iarg_cumulativ, DistrParams.pBoundsMode, DistrParams.pMin, DistrParams.pMax, DistrParams.UseShiftValue ? DistrParams.pShift : null, error_buffer);
                    DistrParams = null;
                }
                // A 0 from the native call means failure: the returned text comes from
                // error_buffer and rc is not used.
                if (cresult == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else return rc;
            }
        }

        // Localize
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The name is identical for every culture.
            return functionName;
        }

        #endregion // IFunction
    }
}
