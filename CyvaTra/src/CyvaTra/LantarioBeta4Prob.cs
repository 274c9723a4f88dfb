/*
 * Wraps a native probability routine as a non-volatile spreadsheet function taking x, alpha, beta,
 * minimum and maximum, plus optional cumulative and bound arguments. Evaluate converts the
 * arguments in index order and stops at the first one that fails, returning an error string. It
 * then calls LantarioBeta4Prob_Core, which writes the result through its out parameter. A zero
 * return means failure, and the text the native side wrote into the class-wide static buffer is
 * returned instead of a number.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Collections;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioBeta4Prob : ICustomFunction
    {
        /// <summary>
        /// Number of required arguments, so index 5 is the cumulative flag and any argument from
        /// index 6 on makes Evaluate build extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Arrays are marshalled as pointers to their first element, and trailing arrays left out
        /// default to null. A return of 0 signals failure, with message text written into
        /// error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBeta4Prob_Core")]
        public static extern byte LantarioBeta4Prob_Core(out double rc, double[] x, int x_count, double alpha, double beta, double minimum, double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Static, so every instance of this class has the native side write error text into this
        /// one buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private string functionName = "LantarioBeta4Prob";

        public LantarioBeta4Prob()
        {
            // The order here must match the indexes Evaluate reads. Empty cells are not turned
            // into zero, so they reach the conversion helpers as empty.
            this.functionParameters = new ParameterInfo[] { 
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // array or value x
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // shape parameter alpha 
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // shape parameter beta
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // Minimum
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // Maximum
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // optional Cumulative
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // optional min bound
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //  optional max bound

            };
        }

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }

        /// <summary>
        /// The result depends only on the arguments, so the spreadsheet recomputes it only when
        /// they change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// With 6 arguments only the cumulative flag is read. With 7 or 8, CDistrExtendedParams is
        /// also built starting at index 5 and must pass ReflectDistribBounds before the native
        /// call.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] v;
            int v_count;
            CDistrExtendedParams pSpecialParams = null;

            // v receives the x values and v_count their number, which is passed to the native
            // routine as the array length.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out v, out v_count))
                return "Error: x is not valid";
            // u holds alpha and s holds beta, and they reach the native call in that order.
            double u = 0;
            if (!Utils.coerce_to_double(parameters[1], ref u))
                return "Error: alpha is not valid";
            double s = 0;
            if (!Utils.coerce_to_double(parameters[2], ref s))
                return "Error: beta is not valid";
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref minimum))
                return "Error: minimum is not valid";
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref maximum))
                return "Error: maximum is not valid";
            // When the cumulative argument is absent, the flag stays false.
            bool pC = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pC))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // special params
                    pSpecialParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pSpecialParams.ReflectDistribBounds())
                        return pSpecialParams.Error;
                }
            }
            // The native side takes the flag as an int array, so true becomes {1} and false
            // becomes {0}.
            int[] C = new int[] { pC ? 1 : 0 };
            byte success = 0;
            double val = 0;
            // Without extended arguments, the bounds, min, max and shift arrays are passed as
            // null.
            if (pSpecialParams == null)
            {
                success = LantarioBeta4Prob_Core(out val, v, v_count, u, s, minimum, maximum, C, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set, and null otherwise.
                success = LantarioBeta4Prob_Core(out val, v, v_count, u, s, minimum, maximum, C, pSpecialParams.pBoundsMode, pSpecialParams.pMin, pSpecialParams.pMax, pSpecialParams.UseShiftValue ? pSpecialParams.pShift : null, error_buffer);
                pSpecialParams = null;
            }
            // A zero byte means the value in val is not used, and the message is read from the
            // shared error buffer.
            if (success == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            return val;
        }


        /// <summary>
        /// The culture is ignored, so the function has the same name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
