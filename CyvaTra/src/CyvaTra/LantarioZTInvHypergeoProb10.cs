/*
 * Provides a spreadsheet function that checks its x range and the numbers s, d and m, then asks
 * the native LantarioZTInvHypergeoProb10_Core routine for a single number. Evaluate validates the
 * arguments in order and stops at the first invalid one, returning a text that names it. Optional
 * trailing arguments set a cumulative flag and, through CDistrExtendedParams, bound and shift
 * arrays. The native result comes back through an out parameter; a return code of 0 switches to
 * the message stored in the static error_buffer, and one sentinel value is swapped for
 * Utils.szero.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

#nullable enable

namespace CyvaTra
{
    public class LantarioZTInvHypergeoProb10: ICustomFunction
    {
        /// <summary>
        /// One buffer for all instances, filled by the native routine and read only when its return
        /// code is 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Results come back through rc and the byte return code; for each optional array Evaluate
        /// has no value for, it passes null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTInvHypergeoProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTInvHypergeoProb10_Core(out double rc, double[] x, int x_count, double s, double d, double m, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// x plus the three required numbers s, d and m. Because this is also the index of the
        /// cumulative flag, a call with 5 arguments reads the flag from parameters[4], and 6 or 7
        /// arguments add the bound settings.
        /// </summary>
        public static int BaseParametersCount = 2 + 1 + 1;

        string functionName = "LantarioZTInvHypergeoProb10";

        public LantarioZTInvHypergeoProb10() 
        {
            // Seven slots in call order: the x range, s, d, m, then three optional numbers, with
            // empty cells kept empty rather than turned into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ArrayOfValuesOrReferences){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number){ConvertEmptyValueToZero = false},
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


            // Any failed check returns a text value at once, so the native routine is reached only
            // when every argument parsed.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double s = 0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";

            double d = 0;
            if (!Utils.coerce_to_double(parameters[2], ref d))
                return "Error: d is not valid";

            double m = 0;
            if (!Utils.coerce_to_double(parameters[3], ref m))
                return "Error: m is not valid";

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


            // Passed by pointer as a one-element array: 1 for cumulative, 0 otherwise.
            int[] argCummulative = new int[1] { bCumulative ? 1 : 0 };
            byte retCode = 0;
            double result = 0;
            // The shift array is sent only when UseShiftValue is set; otherwise it goes as null,
            // like all four arrays when no extended settings were given.
            if (distrExtendedParams == null)
            {
                retCode = LantarioZTInvHypergeoProb10_Core(out result, x, x_count, s, d, m, argCummulative, null, null, null, null, error_buffer);
            }
            else
            {
                retCode = LantarioZTInvHypergeoProb10_Core(out result, x, x_count, s, d, m, argCummulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, (distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null), error_buffer);
                distrExtendedParams = null;
            }

            // A return code of 0 signals failure; the text in error_buffer replaces the number.
            if (retCode == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The sentinel value is not returned as a number; Utils.szero is returned in its
            // place.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
