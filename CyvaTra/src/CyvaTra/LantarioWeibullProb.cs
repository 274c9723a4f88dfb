/*
 * Exposes a native probability routine, parameterised by alpha and beta, as a spreadsheet function
 * over an x range. Evaluate converts x, alpha and beta and returns a named error text at the first
 * failure. It then reads an optional cumulative flag and optional extended bounds settings. The
 * core is called with the flag and either null bounds arrays or the CDistrExtendedParams arrays.
 * Its rc value is returned, or the text from the class-wide error buffer when the status byte is
 * zero.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioWeibullProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine. It writes the result to rc and returns a status byte that is zero on
        /// failure. Optional arrays are passed as pointers to their first element.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullProb_Core(
         out Double rc,
         Double[] x, int x_count,
         Double alpha,
         Double beta,
         int[] pCumulative = null,
         int[] pBoundsMode = null,
         Double[] pMin = null, Double[] pMax = null,
         Double[] pShiftValue = null,
         Byte[] error_bufer = null);

        private string functionName = "LantarioWeibullProb";

        /// <summary>
        /// One static buffer for all instances and calls; the core writes error text here and
        /// ReturnErrorStr reads it.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Required arguments are x, alpha and beta, so optional arguments start at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;


        public LantarioWeibullProb()
        {
            // Slot 0 is the x range, slots 1 and 2 are alpha and beta, and slots 3 to 5 are
            // optional. Blank cells stay empty instead of becoming 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
        /// LantarioWeibullProb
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
            // Turns the x argument into a flat double array and its length for the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";
            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";

            bool cumulative = false;
            // Example: with 3 arguments the flag stays false. With 4, only cumulative is read from
            // index 3. With 5 or 6, the extended parameters are built too.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Gets the whole argument list and the base count, not a sub-list.
                    pDstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds cannot be applied, the Error text is returned in place of a
                    // number.
                    if (!pDstrParams.ReflectDistribBounds()) return pDstrParams.Error;
                }
            }

            // Passed by pointer as a single int, 1 or 0.
            int[] cumul_int = new int[] { cumulative ? 1 : 0 };
            Byte res = 0;
            Double rc = 0;

            if (pDstrParams == null)
            {
                // Without extended settings, every bounds pointer is null.
                res = LantarioWeibullProb_Core(out rc, x, x_count, alpha, beta, cumul_int, null, null, null, null, error_buffer);
                
            }
            else
            {
                // Shift values go to the core only when UseShiftValue is true.
                res = LantarioWeibullProb_Core(out rc, x, x_count, alpha, beta, cumul_int, pDstrParams.pBoundsMode, pDstrParams.pMin, pDstrParams.pMax, pDstrParams.UseShiftValue ? pDstrParams.pShift : null, error_buffer);
                pDstrParams = null;
            }

            // A zero status is treated as failure, and the error buffer supplies the cell text.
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
