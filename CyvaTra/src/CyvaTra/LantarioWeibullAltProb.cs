/*
 * Wraps a native probability routine as a spreadsheet function. The function takes an x range, two
 * value/probability pairs and a minimum. Evaluate converts the arguments in order and returns an
 * error text at the first one that fails. It then reads an optional cumulative flag, and builds a
 * CDistrExtendedParams when further arguments follow. LantarioWeibullAltProb_Core is called with
 * either null bounds arrays or those extended settings. The result is the number the core writes
 * to rc, or, on a zero status, the message the core left in the static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Registered with the spreadsheet through ICustomFunction; each call goes through
    /// IFunction.Evaluate.
    /// </summary>
    public class LantarioWeibullAltProb : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors, built once in the constructor and handed to the spreadsheet engine
        /// through IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point in the core library. A return of zero signals failure, and the
        /// message for it is then read from error_bufer. Each optional array is passed as a pointer
        /// to its first element, so a one-element array carries a single value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAltProb_Core(
            out Double rc,
            Double[] x,
            int x_count,
            Double value1, Double probability1,
            Double value2, Double probability2,
            Double minimum,
            int[] pCumulative = null,
            int[] pBoundsMode = null,
            Double[] pMin = null, Double[] pMax = null,
            Double[] pShiftValue = null,
            Byte[] error_bufer = null);

        private string functionName = "LantarioWeibullAltProb";

        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this function. The
        /// native call fills it, and ReturnErrorStr reads it right after.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments: x, value1, probability1, value2, probability2 and minimum.
        /// Index 6 is therefore the first optional slot.
        /// </summary>
        public static int BaseParametersCount = 6;


        public LantarioWeibullAltProb()
        {
            // The order here must match the indices read in Evaluate: slot 0 is the x range, slots
            // 1 to 5 are the required numbers, and slots 6 to 8 are optional. Blank cells are not
            // turned into zero, so an empty argument reaches the converters as empty rather than
            // 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
        /// <summary>
        /// Reported as non-volatile to the spreadsheet engine.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        #endregion
        /// <summary>
        /// LantarioWeibullAltProb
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
            // Flattens the x argument into a one-dimensional array and its element count; both go
            // to the core unchanged.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) return "Error: x is not valid";
            Double value1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref value1)) return "Error: value1 is not valid";
            Double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref probability1)) return "Error: probability1 is not valid";
            Double value2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref value2)) return "Error: value2 is not valid";
            Double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref probability2)) return "Error: probability2 is not valid";
            Double minimum = 0;
            if (!Utils.coerce_to_double(parameters[5], ref minimum)) return "Error: minimum is not valid";

            bool cumulative = false;
            // Example: with exactly 6 arguments cumulative stays false. With 7, only the flag at
            // index 6 is read. With 8 or 9, the extended parameters are built as well.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Receives the full argument list plus the base count as an offset, not a
                    // sliced list.
                    pDstrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds cannot be applied, the object's Error value is returned to
                    // the cell instead of a number.
                    if (!pDstrParams.ReflectDistribBounds()) return pDstrParams.Error;
                }
            }

            // The flag travels to the core as a one-element int array: 1 for true, 0 for false.
            int[] cumul_int = new int[] { cumulative ? 1 : 0 };
            Byte res = 0;
            Double rc = 0;

            // Without extended parameters, the bounds mode, min, max and shift pointers are all
            // null.
            if (pDstrParams == null)
            {
                res = LantarioWeibullAltProb_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, cumul_int, null, null, null, null, error_buffer);
                
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise that pointer
                // is null.
                res = LantarioWeibullAltProb_Core(out rc, x, x_count, value1, probability1, value2, probability2, minimum, cumul_int, pDstrParams.pBoundsMode, pDstrParams.pMin, pDstrParams.pMax, pDstrParams.UseShiftValue ? pDstrParams.pShift : null, error_buffer);
                pDstrParams = null;
            }

            // A zero status means the core failed, and rc is not returned.
            if(res==0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // On success the value the core wrote to rc becomes the cell's number.
            return (ParameterValue)(rc);
        }
        /// <summary>
        /// Returns the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
