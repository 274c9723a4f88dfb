/*
 * Implements a spreadsheet function that checks an x range and a lambda value and hands them to
 * the native LantarioZTPoissonProb10_Core routine. Evaluate validates the arguments in order,
 * reads an optional cumulative flag and, when further arguments are present, lets
 * CDistrExtendedParams supply bound and shift arrays. The result comes back through an out
 * parameter; a return code of 0 instead returns the message held in the static error_buffer, which
 * all instances share, and one sentinel result is replaced by Utils.szero.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;

#nullable enable

namespace CyvaTra
{
    public class LantarioZTPoissonProb10: ICustomFunction
    {
        /// <summary>
        /// Written by the native routine and read only when it returns 0; the same buffer serves
        /// every instance.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The routine fills rc and returns a byte that Evaluate checks against 0; unused optional
        /// arrays are passed as null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTPoissonProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPoissonProb10_Core(out double rc, double[] x, int x_count, double lambda, int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, byte[]? error_bufer = null);

        /// <summary>
        /// x and lambda. This value is also where the cumulative flag sits, so 3 arguments read the
        /// flag from parameters[2] and 4 or 5 add the bound settings.
        /// </summary>
        public static int BaseParametersCount = 1 + 1;

        string functionName = "LantarioZTPoissonProb10";

        public LantarioZTPoissonProb10() 
        {
            // Five slots: x range, lambda, then three optional numbers; empty cells stay empty
            // instead of becoming 0.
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

        /// <summary>
        /// Not volatile, so it is recomputed only when its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? distrExtendedParams = null;


            // The first argument that fails its check ends the call with a text naming it.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double lambda = 0;
            if (!Utils.coerce_to_double(parameters[1], ref lambda))
                return "Error: lambda is not valid";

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


            // Sent by pointer as a single int, 1 for cumulative and 0 otherwise.
            int[] argCummulative = new int[1] { bCumulative ? 1 : 0 };
            byte retCode = 0;
            double result = 0;
            // With no extended settings every bound and shift array is null; with them, the shift
            // array is null unless UseShiftValue is set.
            if (distrExtendedParams == null)
            {
                retCode = LantarioZTPoissonProb10_Core(out result, x, x_count, lambda, argCummulative, null, null, null, null, error_buffer);
            }
            else
            {
                retCode = LantarioZTPoissonProb10_Core(out result, x, x_count, lambda, argCummulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, (distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null), error_buffer);
                distrExtendedParams = null;
            }

            // A 0 return code means failure, so the error_buffer message is returned as text.
            if (retCode == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The sentinel is mapped to Utils.szero rather than returned as a number.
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
