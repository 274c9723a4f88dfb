/*
 * Exposes a native zero-inflated beta-negative-binomial probability routine as a spreadsheet
 * function over an x range. Evaluate converts x, s, alpha, beta and pi in order and returns the
 * first conversion error as text. A sixth argument sets the cumulative flag, and further ones
 * build a CDistrExtendedParams holding bounds and shift. LantarioZIBetaNegBinProb_Core is then
 * called with either nulls or those arrays. Its rc is returned, or the static error buffer's
 * message when the status is zero.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaNegBinProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine; the returned byte is zero when it fails. Optional settings travel as
        /// arrays, each seen natively as a pointer to its first element.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBinProb_Core(
         out Double rc,
         Double[] x, int x_count,
         Double s,
         Double alpha, Double beta,
         Double pi,
         int[] pCumulative = null,
         int[] pBoundsMode = null,
         Double[] pMin = null, Double[] pMax = null,
         Double[] pShiftValue = null,
         Byte[] error_bufer = null);

        private string functionName = "LantarioZIBetaNegBinProb";

        /// <summary>
        /// One buffer for every instance and call; the core writes failure text into it and
        /// ReturnErrorStr reads it.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Five required arguments (x, s, alpha, beta, pi), so index 5 holds the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 5;


        public LantarioZIBetaNegBinProb()
        {
            // Slot 0 is the x range, slots 1 to 4 are required numbers, and slots 5 to 7 are
            // optional. Blank cells reach Evaluate as empty, not 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        public string Name { get { return functionName; } }
        #region IFunction interface

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        #endregion
        /// <summary>
        /// LantarioZIBetaNegBinProb
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        ParameterValue IFunction.Evaluate(
             IList<ParameterValue> parameters,
             EvaluationContext context)
        {
            CDistrExtendedParams pDstrParams = null;
            Double[] x;
            int x_count;
            // Builds the flat x array and element count sent to the core.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
            Double s = 0;
            if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";
            Double pi = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pi)) return "Error: pi is not valid";

            bool cumulative = false;
            // Example: with 5 arguments the result is non-cumulative with no bounds. With 6, the
            // flag is read from index 5. With 7 or 8, bounds and shift settings are built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Receives the full argument list and the base count as offset.
                    pDstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be applied, its Error text is the cell result.
                    if (!pDstrParams.ReflectDistribBounds()) return pDstrParams.Error;
                }
            }

            // One-element int array: 1 when cumulative, 0 otherwise.
            int[] cumul_int = new int[] { cumulative ? 1 : 0 };
            Byte res = 0;
            Double rc = 0;

            if (pDstrParams == null)
            {
                // No extended settings, so the bounds mode, min, max and shift are null.
                res = LantarioZIBetaNegBinProb_Core(out rc, x, x_count, s, alpha, beta, pi, cumul_int, null, null, null, null, error_buffer);
                
            }
            else
            {
                // The shift array is included only when UseShiftValue is true.
                res = LantarioZIBetaNegBinProb_Core(out rc, x, x_count, s, alpha, beta, pi, cumul_int, pDstrParams.pBoundsMode, pDstrParams.pMin, pDstrParams.pMax, pDstrParams.UseShiftValue ? pDstrParams.pShift : null, error_buffer);
                pDstrParams = null;
            }

            // Zero status is failure, and the message in the error buffer is returned instead of
            // rc.
            if(res==0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return (ParameterValue)(rc);
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
