/*
 * Exposes a spreadsheet function that checks an x array and two numeric parameters, alpha and
 * beta, passes them to a native core routine, and returns that routine's double result or an error
 * string. The constructor fixes the argument layout the spreadsheet engine uses, and Evaluate
 * reads arguments in that same order: the required values first, then an optional cumulative flag,
 * then optional bounds wrapped in CDistrExtendedParams. The static error buffer is shared by every
 * call of this class. The native routine writes failure text into it, and Utils.ReturnErrorStr
 * reads that text back when the routine reports failure.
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
    public class LantarioBetaProb10 : ICustomFunction
    {
        /// <summary>
        /// Static and sized by Utils.ERROR_BUFFERS_SIZE, so one buffer serves all instances and
        /// calls; its content is read only after the native call returns 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Count of required arguments (x, alpha, beta); it is also the index of the optional
        /// cumulative argument, and any bounds arguments follow it.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Native entry point: a nonzero return means success with the value in rc, and 0 means
        /// failure with message text in error_bufer; the bounds and shift arrays are null when no
        /// bounds were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaProb10_Core(out Double rc,
                                                                Double[] x, Int32 x_count,
                                                                Double alpha, Double beta,
                                                                Int32[] pCumulative = null,
                                                                Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null
                                                                , Double[] pShiftValue = null,
                                                                Byte[] error_bufer = null);

        private string functionName = "LantarioBetaProb10";
        public LantarioBetaProb10()
        {
            // Order here must match the indexes Evaluate reads: 0 x, 1 alpha, 2 beta, 3
            // cumulative, 4 and 5 bounds; ConvertEmptyValueToZero is false on each, so an empty
            // cell is not handed over as 0.
            this.functionParameters = new ParameterInfo[]{

                // x / double / must not be empty
                new ParameterInfo(ParameterType.ArrayVariant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
				
				// alpha
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

				// beta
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
        /// Returns a string for invalid input or native failure even though ReturnType is Double,
        /// because ParameterValue accepts both; checks run in argument order and the first failing
        /// one decides the message.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            #region arguments processing
            CDistrExtendedParams extParams = null;
            Double[] X; Int32 X_count;
            // Reads the first argument into the one-dimensional array X with its element count; a
            // failure here returns before any other argument is looked at.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out X, out X_count) == false) return "Error: x is not valid";

            Double alpha = 0;
            if (Utils.coerce_to_double(parameters[1], ref alpha) == false) return "Error: alpha is not valid";

            Double beta = 0;
            if (Utils.coerce_to_double(parameters[2], ref beta) == false) return "Error: beta is not valid";

            //OPTIONAL: cumulative
            Boolean cumulative_flag = false;
            // With 3 arguments, cumulative stays false and no bounds are used; with 4, the flag is
            // read; with 5 or 6, the bounds object is built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag) == false) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole argument list with BaseParametersCount as its offset;
                    // when ReflectDistribBounds fails, the object's Error text becomes the cell
                    // value.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (extParams.ReflectDistribBounds() == false) return extParams.Error;
                }
            }

            #endregion arguments processing


            // The core takes the flag as an int array, so TRUE becomes {1} and FALSE or an omitted
            // flag becomes {0}.
            Int32[] pCumul = { cumulative_flag ? 1 : 0 };


            //call core logic
            Byte res;
            Double result = 0;
            // Without bounds, null is passed for bounds mode, min, max and shift.
            if (extParams == null)
            {
                res = LantarioBetaProb10_Core(out result,
                    X, X_count,
                    alpha, beta,
                    pCumul,
                    null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set, otherwise null.
                res = LantarioBetaProb10_Core(out result,
                    X, X_count,
                    alpha, beta,
                    pCumul,
                    extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                    extParams.UseShiftValue ? extParams.pShift : null,
                    error_buffer);
                extParams = null;
            }


            // A zero return from the core means failure, and the message is then taken from
            // error_buffer.
            if (res == 0)
            {//failed
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The core's zero-probability sentinel is mapped to Utils.szero instead of being
                // returned as a number.
                if (result == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;//only for parameter type is double;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Ignores the culture and gives the same name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
