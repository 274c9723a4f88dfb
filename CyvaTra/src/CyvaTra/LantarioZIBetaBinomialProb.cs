/*
 * Makes a native zero-inflated beta-binomial probability routine available as a spreadsheet
 * function over an x range. Evaluate converts x, n, alpha, beta and pi in that order and stops
 * with a named error text at the first invalid one. Extra arguments supply a cumulative flag and,
 * beyond it, bounds and shift settings held in a CDistrExtendedParams.
 * LantarioZIBetaBinomialProb_Core receives these as arrays or nulls and writes its result to rc. A
 * zero status instead returns the message stored in the static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaBinomialProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine. The byte result is its status, and zero means failure. Optional settings
        /// are passed as arrays, each seen natively as a pointer to its first element.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaBinomialProb_Core(
         out Double rc,
         Double[] x, int x_count,
         Double n,
         Double alpha, Double beta,
         Double pi,
         int[] pCumulative = null,
         int[] pBoundsMode = null,
         Double[] pMin = null, Double[] pMax = null,
         Double[] pShiftValue = null,
         Byte[] error_bufer = null);

        private string functionName = "LantarioZIBetaBinomialProb";

        /// <summary>
        /// Shared by every instance and call of this class; the core fills it on failure and
        /// ReturnErrorStr turns it into the returned text.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Five required arguments (x, n, alpha, beta, pi), so index 5 is the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 5;


        public LantarioZIBetaBinomialProb()
        {
            // Indices must line up with Evaluate: slot 0 is the x range, slots 1 to 4 are numbers,
            // and slots 5 to 7 are optional. Blank cells are kept as empty values, not zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        public string Name { get { return functionName; } }
        #region IFunction interface

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        #endregion
        /// <summary>
        /// LantarioZIBetaBinomialProb
        /// </summary>
        /// <param name="parameters"></param>
        /// <param name="context"></param>
        /// <returns></returns>
        ParameterValue IFunction.Evaluate(
             IList<ParameterValue> parameters,
             EvaluationContext context)
        {
            CDistrExtendedParams pDstrParams = null;
            Double[] x;
            int x_count;
            // Produces the flat x array and its count that the core receives.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
            Double n = 0;
            if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[3], ref beta)) return "Error: beta is not valid";
            Double pi = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pi)) return "Error: pi is not valid";

            bool cumulative = false;
            // Example: with 5 arguments, non-cumulative and unbounded. With 6, the flag is read
            // from index 5. With 7 or 8, the bounds object is created as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Constructed from the full list with the base count as offset.
                    pDstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Bounds that cannot be reflected return the object's Error text.
                    if (!pDstrParams.ReflectDistribBounds()) return pDstrParams.Error;
                }
            }

            // The flag is wrapped in a one-element int array so it crosses as a pointer: 1 for
            // true, 0 for false.
            int[] cumul_int = new int[] { cumulative ? 1 : 0 };
            Byte res = 0;
            Double rc = 0;

            if (pDstrParams == null)
            {
                // No extended settings: the bounds mode, min, max and shift are all null.
                res = LantarioZIBetaBinomialProb_Core(out rc, x, x_count, n, alpha, beta, pi, cumul_int, null, null, null, null, error_buffer);
                
            }
            else
            {
                // The shift pointer is non-null only when UseShiftValue is set.
                res = LantarioZIBetaBinomialProb_Core(out rc, x, x_count, n, alpha, beta, pi, cumul_int, pDstrParams.pBoundsMode, pDstrParams.pMin, pDstrParams.pMax, pDstrParams.UseShiftValue ? pDstrParams.pShift : null, error_buffer);
                pDstrParams = null;
            }

            // Zero from the core means failure; rc is ignored and the buffered message is
            // returned.
            if(res==0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return (ParameterValue)(rc);
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
