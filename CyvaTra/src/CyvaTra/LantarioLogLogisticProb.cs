/*
 * Exposes a two-parameter spreadsheet function (alpha, beta) evaluated at x by a native routine.
 * Evaluate checks x, alpha and beta, optionally reads Cumulative, and builds CDistrExtendedParams
 * only when more arguments follow. The native call writes its result into rc or reports failure
 * through a static error buffer, which is then turned into the returned string.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLogLogisticProb : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        public LantarioLogLogisticProb()
        {
            // Six slots: the array x, alpha and beta required, then three optional values, with
            // blank cells kept as empty rather than 0.
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
			{ ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
             new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        #region Base Members

        /// <summary>
        /// A byte return of zero marks failure, with the message placed in error_bufer; optional
        /// arrays act as single-value pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        unsafe static public extern byte LantarioLogLogisticProb_Core(out double rc, double[] x, int x_count,
                                            double alpha,
                                            double beta,
                                            int[] pCumulative = null,
                                            int[] pBoundsMode = null,
                                            double[] pMin = null,
                                            double[] pMax = null,
                                            double[] pShiftValue = null,
                                            byte[] error_bufer = null
                                        );

        /// <summary>
        /// Static and shared by every evaluation of this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

         /// <summary>
         /// x, alpha, beta; parameters[3] is Cumulative when given.
         /// </summary>
         public static int BaseParametersCount = 3;

        #endregion
      // =========================================================================================
    
        #region IFunction Members
        string functionName = "LantarioLogLogisticProb";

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
        /// Example: three arguments compute with Cumulative = false; four read Cumulative; five or
        /// six also read bound settings through dp.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
            bool Cumulative = false;
            // Count must exceed 3 before parameters[3] is touched, which keeps the optional slot
            // from being indexed when absent.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset 3 + 0 points at the Cumulative slot; a ReflectDistribBounds failure
                    // returns dp.Error.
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
                // No bound arguments, so all four bound pointers are null.
                valid_arg = LantarioLogLogisticProb_Core(out rc, x, x_count, alpha, beta, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is passed only when dp.UseShiftValue is set.
                valid_arg = LantarioLogLogisticProb_Core(out rc, x, x_count, alpha, beta, pCumulative, dp.pBoundsMode, dp.pMin, dp.pMax, dp.UseShiftValue ? dp.pShift : null, error_buffer);
                dp = null;
            }
            // Zero from the native call means failure; the message comes from the shared buffer.
            if (valid_arg == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        /// <summary>
        /// Culture is ignored; the same name is returned.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
