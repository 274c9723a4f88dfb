/*
 * Exposes a four-parameter distribution as a DevExpress Spreadsheet custom function that returns
 * either the density or the cumulative probability at x. Evaluate turns x into a numeric array and
 * a, b, c and d into doubles. It then reads the optional Cumulative flag and, when more arguments
 * follow, builds CDistrExtendedParams for the bounds-mode, min, max and shift arrays. Everything
 * goes to one native call, whose byte result chooses between the error text left in the shared
 * buffer and the computed number.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Threading;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Worksheet function LantarioBurrProb10: returns the density, or the cumulative probability,
    /// at x for the distribution with parameters a, b, c and d, computed by the native library.
    /// </summary>
    public class LantarioBurrProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Arguments are marshalled by position, so this order must match the native export: the
        /// out result, the x array and its count, the four parameters, then pCumulative, the four
        /// extended arrays and the error buffer. Evaluate treats a zero return byte as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Byte LantarioBurrProb10_Core(out double rc, double[] x, int x_count, double a, double b, double c, double d,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every instance and every call of this function shares one buffer. The native
        /// call writes its message here, and Utils.ReturnErrorStr reads it back when the call
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of required arguments (x, a, b, c, d), and also the index of the optional
        /// Cumulative argument. With 5 arguments Cumulative stays false; with 6 it is read from
        /// parameters[5]; with 7 or 8 the extended parameters are built as well.
        /// </summary>
        public static int BaseParametersCount = 5;
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        private string functionName = "LantarioBurrProb10";
        public LantarioBurrProb10()
        {
            // Eight slots in call order: x as a Reference so a range can be passed, four required
            // Numbers, then three Optional Numbers for Cumulative and the extended parameters.
            // ConvertEmptyValueToZero = false stops empty cells from arriving as 0 before the
            // coerce helpers check them.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
                { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                  new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                };
        }
        public string Name => functionName;
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters => functionParameters;
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType => DevExpress.Spreadsheet.Functions.ParameterType.Number;
        bool IFunction.Volatile => false;
        ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrParams = null;

            double[] X;
            Int32 item_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out X, out item_count))
                return "Error: x is not valid";

            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            double c = 0;
            if (!Utils.coerce_to_double(parameters[3], ref c))
                return "Error: c is not valid";

            double d = 0;
            if (!Utils.coerce_to_double(parameters[4], ref d))
                return "Error: d is not valid";

            bool Cumulative = false;
            if (parameters.Count > LantarioBurrProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioBurrProb10.BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > LantarioBurrProb10.BaseParametersCount + 1)
                {
                    // Built only when at least one argument follows Cumulative. It receives the
                    // whole argument list and the base count, and ReflectDistribBounds must
                    // succeed before its arrays are used; otherwise its Error text becomes the
                    // result.
                    distrParams = new CDistrExtendedParams(parameters, LantarioBurrProb10.BaseParametersCount, false);
                    if (!distrParams.ReflectDistribBounds())
                        return (ParameterValue)(distrParams.Error);
                }
            }
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte ret = 0;
            double retVal = 0;
            // Without extended parameters, the four extended arrays go to the native call as null.
            // With them, the shift array is passed only when UseShiftValue is set.
            if (distrParams == null)
            {
                ret = LantarioBurrProb10_Core(out retVal, X, item_count, a, b, c, d, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioBurrProb10_Core(out retVal, X, item_count, a, b, c, d, pCumulative, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, error_buffer);
                distrParams = null;
            }

            // On a zero byte, retVal is not used and the message from error_buffer is returned
            // instead.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            if ((retVal == Utils.EVALUATE_RET_ZERO_PROB)) // The sheet calling routine can't return a 0, so we send it back as a string.
                return Utils.szero;
            else
                return retVal;

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
