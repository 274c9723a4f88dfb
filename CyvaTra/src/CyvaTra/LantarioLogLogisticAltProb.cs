/*
 * Wraps a native routine as a spreadsheet function taking x, two value/probability pairs and a
 * minimum, plus an optional Cumulative flag and optional bound settings. Evaluate converts each
 * argument in slot order and stops at the first bad one with an "Error: ..." string. It then
 * builds a one-element Cumulative array and calls the native routine, with or without bound arrays
 * depending on whether CDistrExtendedParams was created. A zero native return is turned into an
 * error string from the static buffer; otherwise the computed double is returned.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLogLogisticAltProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        public LantarioLogLogisticAltProb()
        {
            // Nine slots: the array x, five required numbers, then three optional values. Blank
            // cells are not turned into 0, so a missing required number reaches coerce_to_double
            // as empty.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
			{ ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        #region Base Members

        /// <summary>
        /// The parameter order here must match the native signature exactly; minimum is passed by
        /// value after the second pair.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe static public extern byte LantarioLogLogisticAltProb_Core(out double rc, double[] x, int x_count,
                                            double value1,
                                            double probability1,
                                            double value2,
                                            double probability2,
                                            double minimum,
                                            int[] pCumulative = null,
                                            int[] pBoundsMode = null,
                                            double[] pMin = null,
                                            double[] pMax = null,
                                            double[] pShiftValue = null,
                                            byte[] error_bufer = null
                                        );

        /// <summary>
        /// One buffer per class, shared by all instances and evaluations, passed to every native
        /// call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

         /// <summary>
         /// x plus five numbers; parameters[6] is therefore Cumulative when present.
         /// </summary>
         public static int BaseParametersCount = 6;

        #endregion
      // =========================================================================================
    
        #region IFunction Members
        string functionName = "LantarioLogLogisticAltProb";

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Example: six arguments mean Cumulative = false and no bounds; seven read Cumulative;
        /// eight or nine also create dp.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            // Rejects x before any scalar is read, so an invalid range reports only the x error.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double value1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref value1)) return "Error: value1 is not valid";
            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref probability1)) return "Error: probability1 is not valid";
            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref value2)) return "Error: value2 is not valid";
            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref probability2)) return "Error: probability2 is not valid";
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[5], ref minimum)) return "Error: minimum is not valid";
            bool Cumulative = false;
            // Checks run from left to right, so the error text always names the first argument
            // that failed.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset passed is 6 + 0, the Cumulative slot; a failed ReflectDistribBounds
                    // returns its own message.
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount + 0, false);
                    if (!dp.ReflectDistribBounds()) return dp.Error;
                }
            }
            // =========================================
            //       call worker function
            // =========================================

            int[] pCumulative = new[] { Cumulative ? 1 : 0 };
            byte valid_arg = 0;
            double rc = 0;
            if (dp == null)
            {
                // Without dp, the bounds mode, min, max and shift pointers are all null.
                valid_arg = LantarioLogLogisticAltProb_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is sent only when dp.UseShiftValue is true.
                valid_arg = LantarioLogLogisticAltProb_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, pCumulative, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, error_buffer);
                dp = null;
            }
            // A zero result flag means rc is not used and the buffer's message is returned
            // instead.
            if (valid_arg == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        /// <summary>
        /// Returns functionName whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
