/*
 * Exposes a spreadsheet function that samples a zero-inflated beta-binomial distribution from n,
 * alpha, beta and pi by calling a native core library. Evaluate converts the four required inputs
 * to doubles, including n, and reads an optional U. Any arguments after U are handed to
 * CDistrExtendedParams, which may stop evaluation with an error or a static value, or else supply
 * bounds and shift arrays. The count of output cells then decides between one scalar native call
 * and one array native call. Both native calls signal failure with a zero byte and leave their
 * message in a class-wide static buffer.
 */
using System.Collections.Generic;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.PInvoke;

using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Computes a random sample from a zero-inflated beta-binomial distribution.
    /// Syntax
    /// LantarioZIBetaBinomial(n, alpha, beta, pi, [U], [pBoundsMode], [pMin], [pMax], [pShiftValue])
    /// or equivalently: LantarioZIBetaBinomial(Par.,[U])
    /// where Par.={n, alpha, beta, pi}
    /// </summary>
    public class LantarioZIBetaBinomial : ICustomFunction
    {
        //The number of base parameters used by the function
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Nine descriptors: the four required inputs, then U and four extended arguments as
        /// optional entries.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //The name of the custom function
        string functionName = "LantarioZIBetaBinomial";

        /// <summary>
        /// Scalar native sampler. It returns zero on failure and otherwise writes the sample to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomial_Core(
            out double rc,
            double n,
            double alpha,
            double beta,
            double pi,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native sampler that fills rc_len entries of rc under the same failure convention.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomialArray_Core(
            double[] rc,
            int rc_len,
            double n,
            double alpha,
            double beta,
            double pi,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        public LantarioZIBetaBinomial()
        {
            // The index layout must agree with Evaluate: 0-3 are n, alpha, beta and pi, 4 is U,
            // and 5-8 are read by CDistrExtendedParams. ConvertEmptyValueToZero=false keeps blank
            // cells from becoming zero before Evaluate runs.
            functionParameters = new ParameterInfo[]
            { // Constructs the ParameterInfo object that describes the function's parameter.
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        //Function name
        public string Name { get { return functionName; } }
        //Function parameters of type 'ParameterInfo'
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        //Function return type
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        //here we can control what data do we want - if returns FALSE, we will not get all dependencies!!!
        bool IFunction.Volatile {
            get
            {
                // Volatile, so the function is evaluated again on every recalculation and produces
                // a new draw.
                return true;
            }
        }

        //Main function body - evaluation
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Left null unless extended arguments exist. The later null checks use it to choose
            // between the two native call forms.
            CDistrExtendedParams cDistrExtendedParams = null;

            double n = 0;
            // n is read as a double like the other inputs and passed as one to the native code.
            // Any failed conversion returns a named error at once.
            if (!Utils.coerce_to_double(parameters[0], ref n)) { return "Error: n is not valid"; }
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) { return "Error: alpha is not valid"; }
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) { return "Error: beta is not valid"; }
            double pi = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) { return "Error: pi is not valid"; }

            // The native code sees -1 when no U is supplied or the slot is blank. Passing U by ref
            // lets the native call write back to it.
            double U = -1;
            // With four base inputs, a count of 5 means a U slot is present, and a count of 6 or
            // more adds extended arguments. For example, 5 arguments read only U, while 8
            // arguments read U and build CDistrExtendedParams from indexes 5-7.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When bounds cannot be reflected, the Error text from the extended parameters
                    // is returned as the result.
                    if (!cDistrExtendedParams.ReflectDistribBounds()) { return cDistrExtendedParams.Error; }

                    // If a fixed twister is allowed and the value is static, GetStaticValue is the
                    // result and the native sampler is never called.
                    if (cDistrExtendedParams.IsAllowedFixedTwister())
                        if (cDistrExtendedParams.IsStaticValue())
                            return cDistrExtendedParams.GetStaticValue();
                }
            }

            //get the number of output cells and their layout
            int rows; int cols;
            // retCount covers every cell the formula returns into, and rows and cols describe that
            // block.
            int retCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;

            //if the return is a single value
            if (retCount == 1)
            {
                double rc = 0;
                if (cDistrExtendedParams == null)
                {
                    // Passes null for all four arrays and -1 for idTwister when no extended
                    // arguments were given.
                    ret = LantarioZIBetaBinomial_Core(out rc, n, alpha, beta, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true; otherwise null
                    // is sent.
                    ret = LantarioZIBetaBinomial_Core(out rc, n, alpha, beta, pi, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }

                // A zero byte means the native call failed, and Utils.ReturnErrorStr turns
                // error_buffer into the returned message.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                // The two exact extremes, double.MaxValue and double.MinValue, are matched before
                // the general infinity test, so they map to the signed results.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else
            {
                // Sized to the output cell count so the array sampler fills every slot in one
                // call.
                double[] rcs = new double[retCount];
                if (cDistrExtendedParams == null)
                {
                    ret = LantarioZIBetaBinomialArray_Core(rcs, retCount, n, alpha, beta, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioZIBetaBinomialArray_Core(rcs, retCount, n, alpha, beta, pi, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }
                // The same zero-byte failure rule applies here, and only the message is returned.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                //create returning array
                CellValue[,] returnArray = new CellValue[rows, cols];
                // j steps through rcs in row-major order. For a 2 by 2 block, rcs[0],rcs[1] fill
                // row 0 and rcs[2],rcs[3] fill row 1. rows*cols must stay within retCount for j to
                // stay in range.
                int j = 0;
                for (int r = 0; r < rows; r++)
                {
                    // Array cells are converted with Utils.return_distrib_value rather than the
                    // explicit checks used on the single-value path.
                    for (int c = 0; c < cols; c++)
                        returnArray[r, c] = Utils.return_distrib_value(rcs[j++]);
                }

                return returnArray;
            }
        }

        //Function name as a string
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// Static, so every evaluation of this class passes this same buffer of
        /// Utils.ERROR_BUFFERS_SIZE bytes to the native calls.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    } //end of class 
} //end of Namespace
