/*
 * Provides a spreadsheet function that checks an x range and the numbers a and b, then hands them
 * to a native routine along with an optional cumulative flag and optional extended bound settings.
 * Each check returns its own error text, so the first bad argument decides the message. The native
 * routine's byte return selects between its numeric result and the message it wrote into the
 * class's static error_buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioReciprocalProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioReciprocalProb10";
        /// <summary>
        /// Required argument count (x, a, b); Cumulative is read from parameters[3] and
        /// CDistrExtendedParams is built only when Count is at least 5.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioReciprocalProb10()
        {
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
        /// Unicode marshalling; rc receives the result, the optional arrays may be null, and a
        /// return value of 0 signals failure with a message in error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet= CharSet.Unicode)]
	    public static extern byte LantarioReciprocalProb10_Core(out double rc, double[] x, int x_count, double a, double b, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        bool IFunction.Volatile => false;

	    /// <summary>
	    /// Shared by all evaluations of this class, since it is static; it is the only channel
	    /// through which native error text reaches ReturnErrorStr.
	    /// </summary>
	    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

	    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistribParam = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a)) return "Error: a is not valid";

            double b = 0;
            if (!Utils.coerce_to_double(parameters[2], ref b)) return "Error: b is not valid";

            bool Cumulative = false; //if Cumulative not present set Cumulative to FALSE
            if (parameters.Count > LantarioReciprocalProb10.BaseParametersCount)
            {
                // GetDefaultArgBool fills Cumulative from the fourth argument; if that argument
                // cannot be read as a boolean, evaluation stops with an error text.
                if (!Utils.GetDefaultArgBool(parameters[LantarioReciprocalProb10.BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > LantarioReciprocalProb10.BaseParametersCount + 1)
                {
                    DistribParam = new CDistrExtendedParams(parameters, LantarioReciprocalProb10.BaseParametersCount, false);
                    if (!DistribParam.ReflectDistribBounds()) return DistribParam.Error;       
                }
            }

            // Example: Cumulative TRUE gives cumul = {1}, FALSE gives {0}; the array form matches
            // the native int[] parameter.
            int[] cumul =
            [
                Cumulative == true ? 1 : 0,
            ];

		    byte ret_success = 0;
		    double res = 0;

            if (DistribParam == null)
            {
                ret_success = LantarioReciprocalProb10_Core(out res, x, x_count, a, b, cumul, null, null, null, null, error_buffer);
            }
            else
            {
                ret_success = LantarioReciprocalProb10_Core(out res, x, x_count, a, b, cumul,
                    DistribParam.pBoundsMode, DistribParam.pMin, DistribParam.pMax, DistribParam.UseShiftValue == true ? DistribParam.pShift : null, error_buffer);

                DistribParam = null;    
            }

            if (ret_success == 0) 
            {
                // Zero from the native call means failure; ReturnErrorStr receives the buffer by
                // reference and its result is returned as the cell value.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                if (res == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
                return res;    
            }
	    }

        /// <summary>
        /// Ignores the culture argument and returns the same name as Name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
