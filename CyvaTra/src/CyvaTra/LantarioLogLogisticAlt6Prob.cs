/*
 * Registers a non-volatile spreadsheet function that checks its worksheet arguments and passes
 * them to a native routine, returning that routine's number or an error string. Evaluate reads x
 * as a one-dimensional array, then six required numbers (three value/probability pairs), then an
 * optional Cumulative flag and, after that, optional bound settings gathered by
 * CDistrExtendedParams. The first failed check returns an "Error: ..." string, so the native call
 * runs only with fully converted inputs. Native failures come back through a static error buffer
 * that every call of this class shares.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLogLogisticAlt6Prob : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        public LantarioLogLogisticAlt6Prob()
        {
            // Slot 0 takes a range or array for x, slots 1–6 are the required numbers, and the
            // last three are optional: Cumulative, then bound settings. ConvertEmptyValueToZero =
            // false makes blank cells reach the coercion helpers as empty rather than as 0.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
			{ ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
        /// Evaluate treats a zero return as failure and then reads the message from error_bufer;
        /// otherwise rc holds the result. Cumulative and each bound setting are passed as
        /// one-element arrays, and null is passed for the bound arrays when no extended arguments
        /// were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe static public extern byte LantarioLogLogisticAlt6Prob_Core(out double rc, double[] x, int x_count,
                                            double value1,
                                            double probability1,
                                            double value2,
                                            double probability2,
                                            double value3,
                                            double probability3,
                                            int[] pCumulative = null,
                                            int[] pBoundsMode = null,
                                            double[] pMin = null,
                                            double[] pMax = null,
                                            double[] pShiftValue = null,
                                            byte[] error_bufer = null
                                        );

        /// <summary>
        /// Static, so every instance and every evaluation of this function uses this one buffer; it
        /// is handed to each native call and read back only when that call reports failure.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

         /// <summary>
         /// Number of required arguments (x plus six numbers), so index 7 is the first optional
         /// slot, Cumulative.
         /// </summary>
         public static int BaseParametersCount = 7;

        #endregion
      // =========================================================================================
    
        #region IFunction Members
        string functionName = "LantarioLogLogisticAlt6Prob";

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
        /// Example: with seven arguments only the required ones are read; eight also read
        /// Cumulative; nine or ten also build CDistrExtendedParams.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            // x_count is the element count of the array and is passed next to it, because the
            // native side receives a bare array.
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
            double value3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref value3)) return "Error: value3 is not valid";
            double probability3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref probability3)) return "Error: probability3 is not valid";
            bool Cumulative = false;
            // With exactly seven arguments Cumulative stays false and no bound settings are read.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole argument list and the Cumulative index (7 + 0); a failure
                    // from ReflectDistribBounds is returned as dp.Error unchanged.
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
                valid_arg = LantarioLogLogisticAlt6Prob_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3, probability3, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The bound arrays come straight from dp, but the shift is forwarded only when
                // dp.UseShiftValue is set, otherwise null.
                valid_arg = LantarioLogLogisticAlt6Prob_Core(out rc, x, x_count, value1, probability1, value2, probability2, value3, probability3, pCumulative, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, error_buffer);
                dp = null;
            }
            // Zero means the native routine rejected the inputs; Utils.ReturnErrorStr turns the
            // buffer contents into the returned value.
            if (valid_arg == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        /// <summary>
        /// The name is the same for every culture; the culture argument is not used.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
