/*
 * Provides a spreadsheet function taking x, mu and sigma, which validates them and has a native
 * routine in ModelRisk_CoreForLIB.dll compute the numeric cell result. The arguments are converted
 * in order, and the first failure returns a message string naming it. A fourth argument is the
 * cumulative flag, and a fifth or sixth makes extended bound and shift arrays get built for the
 * native call. A zero return from that call returns the text held in the class's static
 * error_buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLognormalProb : ICustomFunction
    {
        /// <summary>
        /// Declares x as Object so a range can be given, two required numbers, and three optional
        /// numbers after them; empty arguments are not converted to 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// uDF
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalProb_Core(out double rc, double[] x, int x_count,
            double mu, double sigma,
            int[] pCumulative = null,
            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null);

        /// <summary>
        /// One buffer shared by all calls of the class, filled by the native routine only when it
        /// fails.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// x, mu and sigma, so index 3 holds the cumulative flag and is the offset passed to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;
        string functionName = "LantarioLognormalProb";
        public LantarioLognormalProb()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Object, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        // IFunction interface members.
        string IFunction.GetName(CultureInfo culture) { return functionName; }
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams ExtParams = null;
            double[] px;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out x_count))
                return "Error: x is not valid";

            double mu = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";


            bool cumulative = false;

            // Worked example: with 4 arguments, 4 > 3 reads parameters[3] as cumulative, and 4 > 4
            // fails so no extended arrays are built; a fifth argument creates ExtParams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Create ExtParams structure
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Bounds must resolve before the native call; otherwise their Error text is
                    // returned.
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;
                }
            }

            // Sent as a one-element int array holding 1 for cumulative or 0 otherwise.
            int[] p_cumulative = { (cumulative ? 1 : 0) };

            // Call UDF
            byte bResult = 0;
            double rc = 0;

            if (ExtParams == null)
            {
                bResult = LantarioLognormalProb_Core(out rc, px, x_count, mu, sigma, p_cumulative,
                null, null, null, null, error_buffer);
            }
            else
            {
                // The shift slot stays null unless UseShiftValue is set.
                bResult = LantarioLognormalProb_Core(out rc, px, x_count, mu, sigma, p_cumulative,
                ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, (ExtParams.UseShiftValue ? ExtParams.pShift : null), error_buffer);
                ExtParams = null;
            }

            // A zero byte means rc holds no result, so the message from error_buffer is returned.
            if (bResult == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
    }
}
