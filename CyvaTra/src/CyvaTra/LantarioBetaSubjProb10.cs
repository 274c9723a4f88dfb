/*
 * Exposes a spreadsheet function that takes an x array plus mode, mean, minimum and maximum,
 * passes them to a native core routine, and returns its double result or an error string. The
 * constructor declares the argument layout, and Evaluate reads the five required values by index,
 * then an optional cumulative flag, then optional bounds through CDistrExtendedParams. The
 * required minimum and maximum go straight to the core as distribution parameters. The optional
 * bounds after the cumulative flag reach it only through the bounds object. Failure text comes
 * back through a static buffer shared by every call of the class.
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
    public class LantarioBetaSubjProb10 : ICustomFunction
    {
        /// <summary>
        /// One static buffer for all instances, filled by the native routine and read by
        /// Utils.ReturnErrorStr only when that routine returns 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Five required arguments (x, mode, mean, minimum, maximum); index 5 is the cumulative
        /// flag, and bounds start at index 6.
        /// </summary>
        public static int BaseParametersCount = 5;

        /// <summary>
        /// Returns nonzero on success with the value in rc, or 0 on failure with text in
        /// error_bufer; the bounds and shift arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubjProb10_Core(out Double rc,
                                                                Double[] x, Int32 x_count,
                                                                Double mode, Double mean, Double minimum, Double maximum,
                                                                Int32[] pCumulative = null,
                                                                Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null
                                                                , Double[] pShiftValue = null,
                                                                Byte[] error_bufer = null);

        private string functionName = "LantarioBetaSubjProb10";
        public LantarioBetaSubjProb10()
        {
            // Indexes: 0 x, 1 mode, 2 mean, 3 minimum, 4 maximum, 5 cumulative, 6 and 7 optional
            // bounds; the two minimum and maximum pairs are different inputs despite sharing
            // labels.
            this.functionParameters = new ParameterInfo[]{

                // x / double / must not be empty
                new ParameterInfo(ParameterType.ArrayVariant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
				
				// mode
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

                // mean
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
        /// Not volatile, so recalculation depends on input changes only.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Any failing check returns a string immediately, and later arguments are not read;
        /// ParameterValue lets the string stand in for the declared Double return.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            #region arguments processing
            CDistrExtendedParams extParams = null;
            Double[] X; Int32 X_count;
            // X and X_count come from the first argument; if it cannot be read as a
            // single-dimension array, nothing else is processed.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out X, out X_count) == false) return "Error: x is not valid";

            Double mode = 0;
            if (Utils.coerce_to_double(parameters[1], ref mode) == false) return "Error: mode is not valid";

            Double mean = 0;
            if (Utils.coerce_to_double(parameters[2], ref mean) == false) return "Error: mean is not valid";

            Double minimum = 0;
            if (Utils.coerce_to_double(parameters[3], ref minimum) == false) return "Error: minimum is not valid";

            Double maximum = 0;
            if (Utils.coerce_to_double(parameters[4], ref maximum) == false) return "Error: maximum is not valid";
            //OPTIONAL:  cumulative
            Boolean cumulative_flag = false;
            // With 5 arguments, the flag stays false; with 6, only the flag is read; with 7 or 8,
            // the bounds object is also built.
            if (parameters.Count > BaseParametersCount)
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag) == false) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Uses BaseParametersCount as the offset into the full list; a false
                    // ReflectDistribBounds returns the object's Error text as the result.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (extParams.ReflectDistribBounds() == false) return extParams.Error;
                }
            }
            #endregion arguments processing


            // The core expects the flag in a one-element int array: {1} for true, {0} otherwise.
            Int32[] pCumul = { cumulative_flag ? 1 : 0 };


            //call core logic
            Byte res;
            Double result = 0;
            // With no bounds object, all four bounds and shift pointers are passed as null.
            if (extParams == null)
            {
                res = LantarioBetaSubjProb10_Core(out result,
                    X, X_count,
                    mode, mean, minimum, maximum,
                    pCumul,
                    null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is forwarded only when UseShiftValue is set.
                res = LantarioBetaSubjProb10_Core(out result,
                    X, X_count,
                    mode, mean, minimum, maximum,
                    pCumul,
                    extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                    extParams.UseShiftValue ? extParams.pShift : null,
                    error_buffer);
                extParams = null;
            }


            // Zero signals failure, and the message then lives in error_buffer.
            if (res == 0)
            {//failed
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The zero-probability sentinel from the core is replaced by Utils.szero.
                if (result == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;//only for parameter type is double;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Culture is ignored, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
