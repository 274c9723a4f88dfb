/*
 * Exposes a spreadsheet function that takes an x array with theta, minimum and maximum, passes
 * them to a native core routine, and returns its double result or an error string. The constructor
 * sets the argument layout, and Evaluate walks it by index: four required values, then an optional
 * cumulative flag, then optional bounds handled by CDistrExtendedParams. The required minimum and
 * maximum are distribution parameters passed directly to the core. The optional bounds after the
 * flag arrive only through the bounds object's arrays. A static error buffer shared by every call
 * carries native failure text back to Utils.ReturnErrorStr.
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
    public class LantarioBradfordProb10 : ICustomFunction
    {
        /// <summary>
        /// Shared across instances and calls; read only after the native routine reports failure
        /// with 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Four required arguments (x, theta, minimum, maximum); index 4 holds the cumulative flag,
        /// and bounds begin at index 5.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Returns nonzero with the value in rc on success, or 0 with text in error_bufer; the
        /// bounds and shift arrays can be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradfordProb10_Core(out Double rc,
                                                                Double[] x, Int32 x_count,
                                                                Double theta, Double minimum, Double maximum,
                                                                Int32[] pCumulative = null,
                                                                Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null
                                                                , Double[] pShiftValue = null,
                                                                Byte[] error_bufer = null);

        private string functionName = "LantarioBradfordProb10";
        public LantarioBradfordProb10()
        {
            // Indexes: 0 x, 1 theta, 2 minimum, 3 maximum, 4 cumulative, 5 and 6 optional bounds;
            // the two minimum and maximum pairs are separate inputs.
            this.functionParameters = new ParameterInfo[]{

                // x / double / must not be empty
                new ParameterInfo(ParameterType.ArrayVariant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
				
				// theta
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

				// minimum
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

                // maximum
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
        /// Not volatile, so recalculation follows input changes only.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// The first failing check returns its "Error:" string, and the remaining arguments are
        /// then not read.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            #region arguments processing
            CDistrExtendedParams extParams = null;
            Double[] X; Int32 X_count;
            // Reads the first argument into X and X_count; any other shape or content that the
            // helper rejects ends evaluation here.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out X, out X_count) == false) return "Error: x is not valid";

            Double theta = 0;
            if (Utils.coerce_to_double(parameters[1], ref theta) == false) return "Error: theta is not valid";

            Double minimum = 0;
            if (Utils.coerce_to_double(parameters[2], ref minimum) == false) return "Error: minimum is not valid";

            Double maximum = 0;
            if (Utils.coerce_to_double(parameters[3], ref maximum) == false) return "Error: maximum is not valid";

            //OPTIONAL: cumulative
            Boolean cumulative_flag = false;
            // With 4 arguments, the flag stays false; with 5, only the flag is read; with 6 or 7,
            // the bounds object is built too.
            if (parameters.Count > BaseParametersCount)
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag) == false) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Starts from offset BaseParametersCount in the full list; if
                    // ReflectDistribBounds fails, its Error text is returned.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (extParams.ReflectDistribBounds() == false) return extParams.Error;
                }
            }
            #endregion arguments processing


            // Native flag array: {1} when cumulative is true, {0} otherwise.
            Int32[] pCumul = { cumulative_flag ? 1 : 0 };


            //call core logic
            Byte res;
            Double result = 0;
            // Without bounds, null goes in for bounds mode, min, max and shift.
            if (extParams == null)
            {
                res = LantarioBradfordProb10_Core(out result,
                    X, X_count,
                    theta, minimum, maximum,
                    pCumul,
                    null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is forwarded only when UseShiftValue is set.
                res = LantarioBradfordProb10_Core(out result,
                    X, X_count,
                    theta, minimum, maximum,
                    pCumul,
                    extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                    extParams.UseShiftValue ? extParams.pShift : null,
                    error_buffer);
                extParams = null;
            }


            // Zero from the core means failure, with the message in error_buffer.
            if (res == 0)
            {//failed
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The zero-probability sentinel is returned as Utils.szero rather than as a
                // number.
                if (result == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;//only for parameter type is double;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Culture is ignored, so the same name is returned everywhere.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
