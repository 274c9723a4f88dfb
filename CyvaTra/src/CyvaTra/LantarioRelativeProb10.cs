/*
 * Exposes a spreadsheet function that validates an x range, the numbers min and max, and two
 * arrays of values and weights, then passes all of them with their counts to a native routine. The
 * values and weights arrays must have equal element counts, checked before any optional argument
 * is read. After the five required arguments, Cumulative and the extended bound settings are read
 * in order, and a native failure returns the text left in the shared static error_buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioRelativeProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioRelativeProb10";
        /// <summary>
        /// Five required arguments, so Cumulative is parameters[5] and extended settings are built
        /// only when Count exceeds 6.
        /// </summary>
        public static int BaseParametersCount = 5;

        public LantarioRelativeProb10()
        {
            // Eight entries in position order: x, min, max, values, weights, then three optional
            // numbers; values and weights are declared as arrays like x.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.ParameterArray, ParameterAttributes.None) 
                { 
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.ParameterArray, ParameterAttributes.None) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.ParameterArray, ParameterAttributes.None) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) 
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) 
                {
                    ConvertEmptyValueToZero = false
                }
            };
        }

        /// <summary>
        /// Parameter pCumulative receives the flag built in Evaluate; a return of 0 means failure
        /// with the message in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet= CharSet.Unicode)]
	    public static extern byte LantarioRelativeProb10_Core(out double rc, double[] x, int x_count, double min, double max, double[] values, int values_count, double[] weights, int weights_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        bool IFunction.Volatile => false;

	    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

	    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistribParam = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref min)) return "Error: min is not valid";

            double max = 0;
            if (!Utils.coerce_to_double(parameters[2], ref max)) return "Error: max is not valid";

            // InitArray is called with false for both values and weights, and each returns its own
            // count, passed to the native routine next to the array.
            if (!CDigitsArray.InitArray(parameters[3], out double[] values, out int values_count, false))
            {
                return "Error: values is not valid";
            }

            if (!CDigitsArray.InitArray(parameters[4], out double[] weights, out int weights_count, false))
            {
                return "Error: weights is not valid";
            }

            // Example: values {1, 2, 3} with weights {5, 5} gives counts 3 and 2, so this text is
            // returned and the native routine never runs.
            if (values_count != weights_count) return "Error: Values and weights arrays must be same size";

            bool Cumulative = false; //if Cumulative not present set Cumulative to FALSE
            // Example: with six arguments Count is 6, above 5, so Cumulative is read from
            // parameters[5]; 6 is not above 6, so DistribParam stays null.
            if (parameters.Count > LantarioRelativeProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioRelativeProb10.BaseParametersCount], ref Cumulative)) return "Error: Relativetive is not valid";

                if (parameters.Count > LantarioRelativeProb10.BaseParametersCount + 1)
                {
                    // Built only when a seventh argument exists; if ReflectDistribBounds fails,
                    // its Error text is returned before the native call.
                    DistribParam = new CDistrExtendedParams(parameters, LantarioRelativeProb10.BaseParametersCount, false);
                    if (!DistribParam.ReflectDistribBounds()) return DistribParam.Error;       
                }
            }

            int[] cumul =
            [
                Cumulative == true ? 1 : 0,
            ];

		    byte ret_success = 0;
		    double res = 0;

            if (DistribParam == null)
            {
                // The counts passed here were checked equal above; bounds mode, min, max and shift
                // are null on this path.
                ret_success = LantarioRelativeProb10_Core(out res, x, x_count, min, max, values, values_count, weights, weights_count, cumul, null, null, null, null, error_buffer);
            }
            else
            {
                ret_success = LantarioRelativeProb10_Core(out res, x, x_count, min, max, values, values_count, weights, weights_count, cumul,
                    DistribParam.pBoundsMode, DistribParam.pMin, DistribParam.pMax, DistribParam.UseShiftValue == true ? DistribParam.pShift : null, error_buffer);

                DistribParam = null;    
            }

            if (ret_success == 0) 
            {
                // A zero return means failure, and the message comes from the class-wide
                // error_buffer that the call just wrote.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Results equal to the EVALUATE_RET_ZERO_PROB marker become Utils.szero; any other
                // result is returned as the number.
                if (res == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
                return res;    
            }
	    }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
