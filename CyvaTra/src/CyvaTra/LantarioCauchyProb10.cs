/*
 * Publishes a two-parameter distribution function to the DevExpress spreadsheet that returns the
 * density or the cumulative probability at x. Evaluate checks x, a and b in order, then reads the
 * optional Cumulative flag and any extended parameters. It makes one native call; a zero result
 * returns the shared buffer's error text instead of a number.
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
    /// Worksheet function LantarioCauchyProb10: density or cumulative probability at x for the
    /// distribution with parameters a and b, computed by the native library.
    /// </summary>
    public class LantarioCauchyProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Byte LantarioCauchyProb10_Core(out double rc, double[] x, int x_count, double a, double b,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Required-argument count for x, a and b, and also the index of Cumulative. With 3
        /// arguments the call computes the density with no extras; a 4th argument is read from
        /// parameters[3] as Cumulative; a 5th or 6th also builds CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        private string functionName = "LantarioCauchyProb10";
        public LantarioCauchyProb10()
        {
            // Six slots matching Evaluate's indices 0 to 5. x is a Reference so a range of cells
            // can be passed, and the last three slots are Optional.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
                { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        /// <summary>
        /// False, so the spreadsheet recalculates the result only when the arguments change.
        /// </summary>
        bool IFunction.Volatile => false;
        ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrParams = null;

            double[] X;
            Int32 item_count;
            // If the first argument fails to convert, evaluation stops before a or b is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out X, out item_count))
                return "Error: x is not valid";

            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";

            bool Cumulative = false;
            if (parameters.Count > LantarioCauchyProb10.BaseParametersCount)
            {
                // GetDefaultArgBool decides how the argument maps to true or false; a value it
                // rejects ends evaluation with an error string.
                if (!Utils.GetDefaultArgBool(parameters[LantarioCauchyProb10.BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > LantarioCauchyProb10.BaseParametersCount + 1)
                {
                    distrParams = new CDistrExtendedParams(parameters, LantarioCauchyProb10.BaseParametersCount, false);
                    if (!distrParams.ReflectDistribBounds())
                        return (ParameterValue)(distrParams.Error);
                }
            }
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte ret = 0;
            double retVal = 0;
            if (distrParams == null)
            {
                // The four extended arrays are passed as null, which reaches the native call as
                // null pointers.
                ret = LantarioCauchyProb10_Core(out retVal, X, item_count, a, b, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioCauchyProb10_Core(out retVal, X, item_count, a, b, pCumulative, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, error_buffer);
                distrParams = null;
            }

            // Checked before retVal is used, because on failure the out value is not treated as a
            // result.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            if ((retVal == Utils.EVALUATE_RET_ZERO_PROB)) // The sheet calling routine can't return a 0, so we send it back as a string.
                return Utils.szero;
            else
                return retVal;
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
