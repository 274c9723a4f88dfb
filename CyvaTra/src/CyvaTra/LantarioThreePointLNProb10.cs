/*
 * Exposes a spreadsheet custom function that sends an array of x values and four distribution
 * parameters to a native routine and returns that routine's single numeric result. Evaluate turns
 * the first argument into a double array and coerces the four scalars. It then reads an optional
 * cumulative flag and, if still more arguments follow, builds bound and shift settings through
 * CDistrExtendedParams. The native routine signals success through its byte return and writes the
 * value to rc; on failure the class-wide error_buffer supplies the message. Any argument that
 * fails validation ends the evaluation early with an error string naming it.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioThreePointLNProb10 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioThreePointLNProb10";
        /// <summary>
        /// Static, so every instance and every evaluation of this function hands the same buffer to
        /// the native call and reads failure text back from it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments (x plus four scalars), and also the index where the optional
        /// cumulative flag sits.
        /// </summary>
        public static int BaseParametersCount = 5;


        public LantarioThreePointLNProb10()
        {
            // Order must match the index reads in Evaluate: x at 0, alpha, beta, minimum and
            // maximum at 1 to 4, then three optional scalars. Empty cells are not converted to
            // zero, so blanks reach the coercion helpers as empty values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Variant)
                {
                    ConvertEmptyValueToZero = false,       
                },
                new ParameterInfo(ParameterType.Scalar)
                {
                     ConvertEmptyValueToZero = false,                
                },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };

        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }

        /// <summary>
        /// Not volatile, so the spreadsheet recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Options travel as one-element arrays so that null can stand for "not supplied"; Evaluate
        /// passes null for all four bound and shift arrays when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioThreePointLNProb10_Core(out double rc,
         double[] x, // array to process 
         int x_count, // count of x elements
         double alpha,          
         double beta,           
         double minimum,        
         double maximum,        
         int[] pCumulative = null,              
         int[] pBoundsMode = null,
         double[] pMin = null,
         double[] pMax = null,
         double[] pShiftValue = null,
         byte[] error_bufer = null); // returns nonzero if the function succeeded        


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dParams = null;

            // Parameter 0 is a Variant, so x may come from a range or an array; x_count is
            // returned with it and passed unchanged to the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";

            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref minimum))
                return "Error: minimum is not valid";

            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref maximum))
                return "Error: maximum is not valid";


            // Stays false when the call has exactly five arguments.
            bool cumulative = false;

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                {
                    return "Error: Cumulative is not valid";
                }

                // Extended settings need at least seven arguments. With exactly six, only the
                // cumulative flag at index 5 is read and dParams stays null.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds must be resolved before their arrays are used; on failure the
                    // helper's own Error text is returned.
                    if (!dParams.ReflectDistribBounds())
                        return dParams.Error;
                }
            }

            // The flag goes out as a one-element array: true becomes 1, false becomes 0.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0;
            if (dParams == null)
            {
                ret = LantarioThreePointLNProb10_Core(out rc, x, x_count, alpha, beta, minimum, maximum, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is sent only when UseShiftValue is set; otherwise null goes out,
                // as in the branch without extended settings.
                ret = LantarioThreePointLNProb10_Core(out rc, x, x_count, alpha, beta, minimum, maximum, pCumulative,
                dParams.pBoundsMode, dParams.pMin, dParams.pMax, dParams.UseShiftValue ? dParams.pShift : null, error_buffer);
                dParams = null;
            }

            // A zero byte means failure: rc is ignored and the text left in error_buffer is
            // returned.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The native sentinel for a zero-probability result becomes Utils.szero instead of a
            // number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;
        }  // end of ParameterValue Evaluate(IList parameters, EvaluationContext context)
        

        string IFunction.GetName(CultureInfo culture)
        {
            // The culture is ignored, so every locale sees the same name.
            return functionName;
        }
    }
}
