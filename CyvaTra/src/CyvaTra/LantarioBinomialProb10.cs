/*
 * Exposes a spreadsheet function that reads an x array, n and p, hands them to a native core
 * routine, and returns either that routine's double result or an error string. The constructor
 * defines the argument order, and Evaluate consumes arguments in that order: the three required
 * values, then an optional cumulative flag, then optional bounds that CDistrExtendedParams checks
 * before the call. Both n and p are coerced as doubles and passed to the core as doubles. Native
 * failures are reported through a static byte buffer that every call of this class shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using NLog;

namespace CyvaTra
{
    public class LantarioBinomialProb10 : ICustomFunction
    {
        /// <summary>
        /// Static and shared by all instances; the native call writes error text here, and it is
        /// read only when that call returns 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Three required arguments (x, n, p); the cumulative flag sits at this index, and bounds
        /// follow it.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// A nonzero return means rc holds the value; 0 means error_bufer holds a message; the
        /// bounds and shift arrays are null when unused.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomialProb10_Core(out Double rc,
                                                                Double[] x, Int32 x_count,
                                                                Double n, Double p,
                                                                Int32[] pCumulative = null,
                                                                Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null
                                                                , Double[] pShiftValue = null,
                                                                Byte[] error_bufer = null);

        private string functionName = "LantarioBinomialProb10";
        public LantarioBinomialProb10()
        {
            // Index order read by Evaluate: 0 x, 1 n, 2 p, 3 cumulative, 4 and 5 bounds; empty
            // cells are not turned into 0 because ConvertEmptyValueToZero is false.
            this.functionParameters = new ParameterInfo[]{

                // x / double / must not be empty
                new ParameterInfo(ParameterType.ArrayVariant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
				
				// n
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

				// p
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

                // cumulative distribution
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},

                // minimum
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},

                // maximum
                new ParameterInfo(ParameterType.Double,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},


			};
        }

        #region IFunction Members

        public string Name { get { return this.functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Double; }
        }

        /// <summary>
        /// Not volatile, so the engine only needs to recalculate it when its inputs change.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Invalid input returns an "Error:" string from the first failing check; ParameterValue
        /// holds either that string or the numeric result.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            #region arguments processing
            CDistrExtendedParams extParams = null;
            Double[] X; Int32 X_count;
            // Fills X and X_count from the first argument and stops with an error if it is not a
            // usable single-dimension array.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out X, out X_count) == false) return "Error: x is not valid";

            Double n = 0;
            if (Utils.coerce_to_double(parameters[1], ref n) == false) return "Error: n is not valid";

            Double p = 0;
            if (Utils.coerce_to_double(parameters[2], ref p) == false) return "Error: p is not valid";

            //OPTIONAL: cumulative
            Boolean cumulative_flag = false;
            // With 3 arguments, cumulative is false and there are no bounds; with 4, the flag is
            // read; with 5 or 6, bounds are parsed too.
            if (parameters.Count > BaseParametersCount)
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag) == false) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset BaseParametersCount tells the object where its arguments begin; a
                    // failed ReflectDistribBounds returns its Error text.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (extParams.ReflectDistribBounds() == false) return extParams.Error;
                }
            }

            #endregion arguments processing


            // Wraps the flag for the native call: true gives {1}, false gives {0}.
            Int32[] pCumul = { cumulative_flag ? 1 : 0 };


            //call core logic
            Byte res;
            Double result = 0;
            // No bounds object means null for bounds mode, min, max and shift.
            if (extParams == null)
            {
                res = LantarioBinomialProb10_Core(out result,
                    X, X_count,
                    n, p,
                    pCumul,
                    null, null, null, null, error_buffer);
            }
            else
            {
                // Shift goes to the core only if UseShiftValue is set.
                res = LantarioBinomialProb10_Core(out result,
                    X, X_count,
                    n, p,
                    pCumul,
                    extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                    extParams.UseShiftValue ? extParams.pShift : null,
                    error_buffer);
                extParams = null;
            }


            // The core returns 0 on failure, and error_buffer then carries the text.
            if (res == 0)
            {//failed
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Maps the core's zero-probability sentinel to Utils.szero.
                if (result == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;//only for parameter type is double;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
