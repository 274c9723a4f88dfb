/*
 * Provides a spreadsheet function that converts its cell arguments into numbers and arrays, passes
 * them to a native routine and returns that routine's number or an error text. Evaluate checks x,
 * Min and Max in order and returns at the first one that fails to convert. An optional Cumulative
 * flag and, when more arguments follow it, a CDistrExtendedParams object supply the remaining
 * native inputs. Native failures are reported through the class-wide error_buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioPoissonUniformProb10 : ICustomFunction
    {
        /// <summary>
        /// Argument layout in position order: an x array, two required numbers, then three optional
        /// numbers; empty cells stay empty instead of becoming 0, so Evaluate's converters see them
        /// as they are.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioPoissonUniformProb10";
        public static int BaseParametersCount = 3;

        public LantarioPoissonUniformProb10()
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
	    public static extern byte LantarioPoissonUniformProb10_Core(out double rc, double[] x, int x_count, double Min, double Max, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        bool IFunction.Volatile => false;

	    /// <summary>
	    /// Static, so a single buffer serves every evaluation of this class; the native call writes
	    /// its message into it and ReturnErrorStr reads it when the call returns 0.
	    /// </summary>
	    static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

	    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistribParam = null;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
            {
                return "Error: x is not valid";
            }

            double Min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref Min)) return "Error: Min is not valid";

            double Max = 0;
            if (!Utils.coerce_to_double(parameters[2], ref Max)) return "Error:  Max is not valid";

            bool Cumulative = false; //if Cumulative not present set Cumulative to FALSE
            // Example: with four arguments (x, Min, Max, TRUE) Count is 4, so Cumulative comes
            // from parameters[3]; since 4 is not greater than 4, DistribParam stays null and the
            // native call gets null bounds and shift.
            if (parameters.Count > LantarioPoissonUniformProb10.BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[LantarioPoissonUniformProb10.BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";

                if (parameters.Count > LantarioPoissonUniformProb10.BaseParametersCount + 1)
                {
                    DistribParam = new CDistrExtendedParams(parameters, LantarioPoissonUniformProb10.BaseParametersCount, false);
                    if (!DistribParam.ReflectDistribBounds()) return DistribParam.Error;       
                }
            }

            // The native routine takes the flag as a one-element int array: 1 for TRUE, 0 for
            // FALSE.
            int[] cumul =
            [
                Cumulative == true ? 1 : 0,
            ];

		    byte ret_success = 0;
		    double res = 0;

            if (DistribParam == null)
            {
                ret_success = LantarioPoissonUniformProb10_Core(out res, x, x_count, Min, Max, cumul, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds arrays are forwarded on this path, but the shift array only when
                // UseShiftValue is true; otherwise null goes in its place.
                ret_success = LantarioPoissonUniformProb10_Core(out res, x, x_count, Min, Max, cumul,
                    DistribParam.pBoundsMode, DistribParam.pMin, DistribParam.pMax, DistribParam.UseShiftValue == true ? DistribParam.pShift : null, error_buffer);

                DistribParam = null;    
            }

            if (ret_success == 0) 
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // A result equal to the EVALUATE_RET_ZERO_PROB marker is returned as Utils.szero
                // instead of the raw number.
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
