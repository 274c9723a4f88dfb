/*
 * Exposes a spreadsheet function that reads an x array and two rates, Lambda1 and Lambda2, passes
 * them to a native core routine, and returns that routine's double result or an error string. The
 * constructor lays out the arguments, and Evaluate reads them in that order: the required values,
 * then an optional cumulative flag, then optional bounds validated by CDistrExtendedParams. Which
 * native call shape is used depends only on whether bounds arguments were given. A static byte
 * buffer, shared by every call of this class, carries the native error message back when the core
 * reports failure.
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
    public class LantarioBurntFingerPoissonProb10 : ICustomFunction
    {
        /// <summary>
        /// One buffer for all instances and calls; the core writes into it, and
        /// Utils.ReturnErrorStr reads it only after a 0 return.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Three required arguments (x, Lambda1, Lambda2); this index is the cumulative flag, and
        /// any bounds come after it.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Success is a nonzero return with the value in rc; failure is 0 with text in error_bufer;
        /// the bounds and shift arrays are null when no bounds were supplied.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoissonProb10_Core(out Double rc,
                                                                Double[] x, Int32 x_count,
                                                                Double Lambda1, Double Lambda2,
                                                                Int32[] pCumulative = null,
                                                                Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null
                                                                , Double[] pShiftValue = null,
                                                                Byte[] error_bufer = null);

        private string functionName = "LantarioBurntFingerPoissonProb10";
        public LantarioBurntFingerPoissonProb10()
        {
            // Evaluate reads 0 x, 1 Lambda1, 2 Lambda2, 3 cumulative, 4 and 5 bounds; with
            // ConvertEmptyValueToZero false, empty cells are not passed in as 0.
            this.functionParameters = new ParameterInfo[]{

                // x / double / must not be empty
                new ParameterInfo(ParameterType.ArrayVariant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
				
				// Lambda1
				new ParameterInfo(ParameterType.Double,ParameterAttributes.None){ConvertEmptyValueToZero=false},

				// Lambda2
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
        /// Each check returns its own "Error:" string on failure, so the first bad argument in
        /// order decides the message.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            #region arguments processing
            CDistrExtendedParams extParams = null;
            Double[] X; Int32 X_count;
            // X and X_count come from the first argument; if it is rejected, evaluation stops
            // before the rates are read.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out X, out X_count) == false) return "Error: x is not valid";

            Double Lambda1 = 0;
            if (Utils.coerce_to_double(parameters[1], ref Lambda1) == false) return "Error: Lambda1 is not valid";

            Double Lambda2 = 0;
            if (Utils.coerce_to_double(parameters[2], ref Lambda2) == false) return "Error:  Lambda2 is not valid";

            //OPTIONAL: cumulative
            Boolean cumulative_flag = false;
            // With 3 arguments, the flag is false and there are no bounds; with 4, the flag is
            // read; with 5 or 6, the bounds object is built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag) == false) return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole list and BaseParametersCount as its starting offset; a
                    // false ReflectDistribBounds returns its Error text.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (extParams.ReflectDistribBounds() == false) return extParams.Error;
                }
            }
            #endregion arguments processing


            // The flag reaches the core as a one-element int array: {1} or {0}.
            Int32[] pCumul = { cumulative_flag ? 1 : 0 };


            //call core logic
            Byte res;
            Double result = 0;
            // In the no-bounds case, bounds mode, min, max and shift are all null.
            if (extParams == null)
            {
                res = LantarioBurntFingerPoissonProb10_Core(out result,
                    X, X_count,
                    Lambda1, Lambda2,
                    pCumul,
                    null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is passed only when UseShiftValue is set.
                res = LantarioBurntFingerPoissonProb10_Core(out result,
                    X, X_count,
                    Lambda1, Lambda2,
                    pCumul,
                    extParams.pBoundsMode, extParams.pMin, extParams.pMax,
                    extParams.UseShiftValue ? extParams.pShift : null,
                    error_buffer);
                extParams = null;
            }


            // A 0 return marks failure, and error_buffer then holds the message.
            if (res == 0)
            {//failed
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The core's zero-probability sentinel becomes Utils.szero.
                if (result == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;//only for parameter type is double;
                return result;
            }
        }
        #endregion

        /// <summary>
        /// Returns the same name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
