/*
 * Provides a spreadsheet function that validates its cell arguments and passes them to the native
 * LantarioBernoulliProb_Core routine, returning its number or an error text. Evaluate turns the x
 * range into a double array, coerces p, reads an optional cumulative flag and, when more arguments
 * follow, builds bound and shift settings through CDistrExtendedParams. A native return code of 0
 * is treated as failure, and the message is then read from the static error_buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

#nullable enable

namespace CyvaTra
{
    public class LantarioBernoulliProb: ICustomFunction
    {
        /// <summary>
        /// Shared by every instance and every evaluation; it is read back only after a native call
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBernoulliProb_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliProb_Core(out double rc, double[] x, int x_count, double p, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// Count of leading arguments, x and p, which is also the index of the cumulative flag:
        /// with 3 arguments parameters[2] is the flag, and with 4 or 5 the bound settings are
        /// parsed too.
        /// </summary>
        public static int BaseParametersCount = 1 + 1;

        string functionName = "LantarioBernoulliProb";

        public LantarioBernoulliProb() 
        {
            // Empty cells are not turned into 0, so they reach the checks in Evaluate as empty.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ArrayOfValuesOrReferences){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
            };
        }

        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExtendedParams = null;


            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";

            bool bCumulative = false;

            if (parameters.Count > BaseParametersCount) //!< 0 item is an array not a parameter
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                        return distrExtendedParams.Error;
                }
            }


            // The native signature takes the flag by pointer, so it travels as a one-element array
            // holding 1 or 0.
            int[] argCummulative = new int[1] { bCumulative ? 1 : 0 };
            byte retCode = 0;
            double result = 0;
            // Without extended settings all four bound and shift arrays go as null; with them, the
            // shift array is sent only when UseShiftValue is set.
            if (distrExtendedParams == null)
            {
                retCode = LantarioBernoulliProb_Core(out result, x, x_count, p, argCummulative, null, null, null, null, error_buffer);
            }
            else
            {
                retCode = LantarioBernoulliProb_Core(out result, x, x_count, p, argCummulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, (distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null), error_buffer);
                distrExtendedParams = null;
            }

            // A return code of 0 means the call failed, so the message left in error_buffer is
            // returned as text instead of the number.
            if (retCode == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
