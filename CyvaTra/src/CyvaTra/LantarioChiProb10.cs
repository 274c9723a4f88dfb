/*
 * Exposes a one-parameter distribution, taking x and nu, as a DevExpress spreadsheet function that
 * returns the density or the cumulative probability. Arguments are converted and checked in order,
 * followed by the optional Cumulative flag and extended parameters. A single native call then
 * produces the result. On a zero return byte it fills the shared error buffer instead, and that
 * text becomes the cell value.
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
    /// Worksheet function LantarioChiProb10: density or cumulative probability at x for the
    /// distribution with parameter nu, computed by the native library.
    /// </summary>
    public class LantarioChiProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Binding is by position. After the out result come x and its count, then nu, then
        /// pCumulative, the bounds-mode, min, max and shift arrays, and finally the error buffer,
        /// in that order.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern Byte LantarioChiProb10_Core(out double rc, double[] x, int x_count, double nu,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// One static buffer for all calls of this class. The native call writes to it, and it is
        /// read back on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x and nu are required, so index 2 is Cumulative, and an argument at index 3 or 4
        /// triggers the extended parameters. With only 2 arguments the call computes the density
        /// with no extras.
        /// </summary>
        public static int BaseParametersCount = 2;
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        private string functionName = "LantarioChiProb10";
        public LantarioChiProb10()
        {
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[]
                { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
            // The local a holds nu; only the error text names it.
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: nu is not valid";

            bool Cumulative = false;
            if (parameters.Count > LantarioChiProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioChiProb10.BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > LantarioChiProb10.BaseParametersCount + 1)
                {
                    // If ReflectDistribBounds fails, its Error text is returned and the native
                    // code is never called.
                    distrParams = new CDistrExtendedParams(parameters, LantarioChiProb10.BaseParametersCount, false);
                    if (!distrParams.ReflectDistribBounds())
                        return (ParameterValue)(distrParams.Error);
                }
            }
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte ret = 0;
            double retVal = 0;
            if (distrParams == null)
            {
                ret = LantarioChiProb10_Core(out retVal, X, item_count, a, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is true. Otherwise that slot
                // is null even though the other extended arrays are set.
                ret = LantarioChiProb10_Core(out retVal, X, item_count, a, pCumulative, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, error_buffer);
                distrParams = null;
            }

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
