/*
 * Publishes a native zero-inflated beta-geometric probability routine as a spreadsheet function.
 * Evaluate converts the x range, alpha, beta and pi, and returns a specific error text when any of
 * them fails. Optional arguments add a cumulative flag and then bounds and shift settings through
 * CDistrExtendedParams. LantarioZIBetaGeometricProb_Core computes rc from these. A zero status
 * byte makes the function return the text left in the static error buffer instead.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioZIBetaGeometricProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine returning a status byte, zero on failure. Optional inputs are arrays
        /// passed as pointers to their first element.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaGeometricProb_Core(
         out Double rc,
         Double[] x, int x_count,
         Double alpha, Double beta,
         Double pi,
         int[] pCumulative = null,
         int[] pBoundsMode = null,
         Double[] pMin = null, Double[] pMax = null,
         Double[] pShiftValue = null,
         Byte[] error_bufer = null);

        private string functionName = "LantarioZIBetaGeometricProb";

        /// <summary>
        /// Static and shared by all instances and calls; written by the core on failure and read by
        /// ReturnErrorStr.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Required arguments are x, alpha, beta and pi, so the cumulative flag sits at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;


        public LantarioZIBetaGeometricProb()
        {
            // Slot 0 is the x range, slots 1 to 3 are required numbers, and slots 4 to 6 are
            // optional. Empty cells are not converted to 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
        /// LantarioZIBetaGeometricProb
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
            // Flattens x into a double array plus count for the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
            Double pi = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pi)) return "Error: pi is not valid";

            bool cumulative = false;
            // Example: with 4 arguments the flag stays false. With 5, cumulative is read from
            // index 4. With 6 or 7, the extended parameters are built.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Gets the full argument list and the base count rather than a slice.
                    pDstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failure here returns the Error text of the bounds object.
                    if (!pDstrParams.ReflectDistribBounds()) return pDstrParams.Error;
                }
            }

            // A single int by pointer: 1 for cumulative, 0 otherwise.
            int[] cumul_int = new int[] { cumulative ? 1 : 0 };
            Byte res = 0;
            Double rc = 0;

            if (pDstrParams == null)
            {
                // Plain call: every bounds-related pointer is null.
                res = LantarioZIBetaGeometricProb_Core(out rc, x, x_count, alpha, beta, pi, cumul_int, null, null, null, null, error_buffer);
                
            }
            else
            {
                // Shift is passed only when UseShiftValue is true, otherwise null.
                res = LantarioZIBetaGeometricProb_Core(out rc, x, x_count, alpha, beta, pi, cumul_int, pDstrParams.pBoundsMode, pDstrParams.pMin, pDstrParams.pMax, pDstrParams.UseShiftValue ? pDstrParams.pShift : null, error_buffer);
                pDstrParams = null;
            }

            // The core signals failure with zero; the buffered message then replaces the number.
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
