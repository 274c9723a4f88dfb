/*
 * Wraps a native routine as a spreadsheet function taking an x range, one required number b and up
 * to three optional arguments. Evaluate converts each argument in turn, returning an error text at
 * the first failure, then builds the one-element Cumulative array and, if extended settings were
 * given, passes their arrays too. The native byte result decides between returning the computed
 * number and the message written to the shared error_buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioRayleighProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioRayleighProb10";
        /// <summary>
        /// Only two arguments are required here, so Cumulative sits at index 2 and extended
        /// settings are considered from a Count of 4 upward.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioRayleighProb10()
        {
            // Five entries: the x array, b, then three optional numbers; ConvertEmptyValueToZero
            // is false on each so blank cells are not read as 0.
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
	    public static extern byte LantarioRayleighProb10_Core(out double rc, double[] x, int x_count, double b, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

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

            double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b)) return "Error: b is not valid";

            bool Cumulative = false; //if Cumulative not present set Cumulative to FALSE
            // Example: with just (x, b) Count is 2, not above 2, so Cumulative is never read,
            // cumul becomes {0} and DistribParam stays null.
            if (parameters.Count > LantarioRayleighProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioRayleighProb10.BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > LantarioRayleighProb10.BaseParametersCount + 1)
                {
                    // The constructor receives the whole argument list plus BaseParametersCount;
                    // ReflectDistribBounds must succeed or its Error text is the cell result.
                    DistribParam = new CDistrExtendedParams(parameters, LantarioRayleighProb10.BaseParametersCount, false);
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
                ret_success = LantarioRayleighProb10_Core(out res, x, x_count, b, cumul, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is included only when UseShiftValue is true; the bounds mode, min and max
                // arrays are forwarded whenever DistribParam exists.
                ret_success = LantarioRayleighProb10_Core(out res, x, x_count, b, cumul,
                    DistribParam.pBoundsMode, DistribParam.pMin, DistribParam.pMax, DistribParam.UseShiftValue == true ? DistribParam.pShift : null, error_buffer);

                DistribParam = null;    
            }

            if (ret_success == 0) 
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // Results equal to the EVALUATE_RET_ZERO_PROB marker are swapped for Utils.szero;
                // all others are returned unchanged as numbers.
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
