/*
 * Registers a spreadsheet function that validates an x range plus the numbers alpha and beta,
 * forwards them with optional settings to a native routine, and returns either its numeric result
 * or a text message. The checks run in argument order and stop at the first invalid input.
 * Cumulative and the extended bound settings are read only when enough arguments are present, and
 * a zero native return becomes text taken from the shared error_buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioPolyaProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPolyaProb10";
        /// <summary>
        /// Count of required arguments (x, alpha, beta) and therefore the position of Cumulative; a
        /// Count above BaseParametersCount + 1 is what triggers building CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioPolyaProb10()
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

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet= CharSet.Unicode)]
	    public static extern byte LantarioPolyaProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// False tells the engine this cell depends only on its arguments, so it is recalculated
        /// when they change rather than on every recalculation.
        /// </summary>
        bool IFunction.Volatile => false;

	    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

	    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistribParam = null;

            // InitSingleDimArray yields the values and their count together; both go to the native
            // call, which gets no other length for x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            bool Cumulative = false; //if Cumulative not present set Cumulative to FALSE
            if (parameters.Count > LantarioPolyaProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioPolyaProb10.BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                // Example: LantarioPolyaProb10(x, 2, 3, FALSE, 1) has Count 5, which exceeds 4, so
                // extended settings are built from the argument list; a failed
                // ReflectDistribBounds returns its Error text before any native call.
                if (parameters.Count > LantarioPolyaProb10.BaseParametersCount + 1)
                {
                    DistribParam = new CDistrExtendedParams(parameters, LantarioPolyaProb10.BaseParametersCount, false);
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
                // Without extended settings only the Cumulative flag is passed; bounds mode, min,
                // max and shift are all null.
                ret_success = LantarioPolyaProb10_Core(out res, x, x_count, alpha, beta, cumul, null, null, null, null, error_buffer);
            }
            else
            {
                ret_success = LantarioPolyaProb10_Core(out res, x, x_count, alpha, beta, cumul,
                    DistribParam.pBoundsMode, DistribParam.pMin, DistribParam.pMax, DistribParam.UseShiftValue == true ? DistribParam.pShift : null, error_buffer);

                DistribParam = null;    
            }

            if (ret_success == 0) 
            {
                // The native routine signals success with a nonzero byte, so 0 means the message
                // it left in error_buffer becomes the result.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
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
