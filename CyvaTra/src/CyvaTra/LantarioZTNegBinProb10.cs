/*
 * Exposes a spreadsheet function that validates an x range and the numbers s and p, then calls the
 * native LantarioZTNegBinProb10_Core routine for the result. Evaluate checks the arguments in a
 * fixed order and returns a naming error text at the first failure. An optional cumulative flag
 * and, when more arguments follow, bound and shift settings from CDistrExtendedParams are passed
 * on as arrays. A return code of 0 turns the result into the message from the static error_buffer
 * shared by all instances, and one sentinel result becomes Utils.szero.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

#nullable enable

namespace CyvaTra
{
    public class LantarioZTNegBinProb10: ICustomFunction
    {
        /// <summary>
        /// Filled by the native routine on failure and read back by Utils.ReturnErrorStr; every
        /// instance and call share it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// rc receives the result; the byte return is tested against 0 by Evaluate, which passes
        /// null for any optional array it lacks.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTNegBinProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTNegBinProb10_Core(out double rc, double[] x, int x_count, double s, double p, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// Counts x, s and p, and doubles as the index of the cumulative flag: 4 arguments put the
        /// flag in parameters[3], and 5 or 6 also bring bound settings.
        /// </summary>
        public static int BaseParametersCount = 2 + 1;

        string functionName = "LantarioZTNegBinProb10";

        public LantarioZTNegBinProb10() 
        {
            // Six slots: x range, s, p and three optional numbers, none of which turn an empty
            // cell into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ArrayOfValuesOrReferences){ConvertEmptyValueToZero = false},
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


            // The order of these checks sets which error text the user sees when several arguments
            // are invalid at once.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double s = 0;
            if (!Utils.coerce_to_double(parameters[1], ref s))
                return "Error: s is not valid";

            double p = 0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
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


            // A one-element array holding 1 or 0, because the native routine takes the flag by
            // pointer.
            int[] argCummulative = new int[1] { bCumulative ? 1 : 0 };
            byte retCode = 0;
            double result = 0;
            // Bound and shift arrays are all null when no extended settings were parsed; otherwise
            // the shift array goes only if UseShiftValue is set.
            if (distrExtendedParams == null)
            {
                retCode = LantarioZTNegBinProb10_Core(out result, x, x_count, s, p, argCummulative, null, null, null, null, error_buffer);
            }
            else
            {
                retCode = LantarioZTNegBinProb10_Core(out result, x, x_count, s, p, argCummulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, (distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null), error_buffer);
                distrExtendedParams = null;
            }

            // 0 marks a failed call, and the error_buffer text is returned in place of the number.
            if (retCode == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // This sentinel result is replaced by Utils.szero instead of being returned as a
            // number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return result;
        }

        /// <summary>
        /// The name does not vary with the culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
