/*
 * Evaluates a custom worksheet function that takes x, a minimum, three x values and three p
 * values, checking the arguments in C# and calling the native LantarioThreePercentilesProb10_Core
 * export. The first argument becomes a double array plus its count. Seven further numbers are
 * coerced one by one in a fixed order, stopping at the first invalid one. An optional Cumulative
 * flag and, past it, bound settings parsed by CDistrExtendedParams are forwarded as nullable
 * arrays. A zero native return reports failure through the message in a static buffer; otherwise
 * the out value rc becomes the result.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioThreePercentilesProb10 : ICustomFunction
    {
        /// <summary>
        /// Eight required arguments followed by three optional ones, so eight to eleven arguments
        /// are accepted.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioThreePercentilesProb10";

        public LantarioThreePercentilesProb10()
        {
            functionParameters = new ParameterInfo[]
                {
                    new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                };
        }

        /// <summary>
        /// A single static message buffer serves all instances of this class and is read only after
        /// a zero native return.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Eight required arguments. parameters[8] is Cumulative, and parameters[9] and [10] feed
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 8;

        #region External functions

        /// <summary>
        /// Values cross to native code in worksheet order: MinimumX, x1, x2, x3, then p1, p2, p3,
        /// followed by the optional arrays and the error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioThreePercentilesProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioThreePercentilesProb10_Core(out double rc, double[] x, int x_count, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3,
                                                    [Optional, In] int[]? pCumulative,
                                                    [Optional, In] int[]? pBoundsMode, [Optional, In] double[]? pMin, [Optional, In] double[]? pMax, [Optional, In] double[]? pShiftValue, [Optional, Out] byte[]? error_bufer);
        #endregion

        #region ICustomFunction Members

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
            // Not volatile, so the cell is recalculated only when its inputs change.
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,  // never null
            EvaluationContext context)  // never null
        {
            CDistrExtendedParams ext_param = null;

            double[] x_arr;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_arr, out x_count))
                return "Error: x is not valid";

            // Each of the seven numbers is only coerced to double. No order among x1, x2 and x3,
            // and no range on p1, p2 and p3, is checked here, so such values reach the native call
            // as given.
            double MinimumX = 0;
            if (!Utils.coerce_to_double(parameters[1], ref MinimumX))
                return "Error: MinimumX is not valid";

            double x1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref x1))
                return "Error: x1 is not valid";

            double x2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref x2))
                return "Error: x2 is not valid";

            double x3 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref x3))
                return "Error: x3 is not valid";

            double p1 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref p1))
                return "Error: p1 is not valid";

            double p2 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref p2))
                return "Error: p2 is not valid";

            double p3 = 0;
            if (!Utils.coerce_to_double(parameters[7], ref p3))
                return "Error: p3 is not valid";

            bool Cumulative = false;   // default value
            // With eight arguments neither optional part is read; with nine only Cumulative is
            // read; with ten or eleven ext_param is built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount+1) {
                    // If ReflectDistribBounds fails, its Error text is returned before any native
                    // call.
                    ext_param = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_param.ReflectDistribBounds())
                        return ext_param.Error;
                }
            }

            //call C function
            int[] pCumulative = [Cumulative ? 1 : 0];

            byte core_ret_val = 0;
            double rc = 0.0;
            // When ext_param was not built, the bound, minimum, maximum and shift slots are null.
            // The shift slot is also null when UseShiftValue is false. Cumulative is passed as a
            // one-element array holding 1 or 0.
            if (ext_param == null)
                core_ret_val = LantarioThreePercentilesProb10_Core(out rc, x_arr, x_count, MinimumX, x1, x2, x3, p1, p2, p3, pCumulative, null, null, null, null, error_buffer);
            else
            {
                core_ret_val = LantarioThreePercentilesProb10_Core(out rc, x_arr, x_count, MinimumX, x1, x2, x3, p1, p2, p3, pCumulative, ext_param.pBoundsMode, ext_param.pMin, ext_param.pMax, ext_param.UseShiftValue ? ext_param.pShift : null, error_buffer);
                ext_param = null;
            }
            //call C function END

            if (core_ret_val == 0)
                return Utils.ReturnErrorStr(ref error_buffer);    //return an error if core_ret_val=0 (failure)
            else
            {
                // A result equal to the sentinel constant is returned as Utils.szero instead of
                // the raw double.
                if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;
                else
                    return rc;
            }
        }

        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
