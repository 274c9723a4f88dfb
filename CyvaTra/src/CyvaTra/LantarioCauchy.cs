/*
 * Exposes a native core routine as a volatile spreadsheet custom function taking two required
 * scalars a and b, an optional U, and up to four more optional scalars. Evaluate coerces a and b,
 * reads U when it is present, and gives any later arguments to CDistrExtendedParams. That object
 * can end evaluation with its error text or with a static value. Otherwise Utils reports how many
 * cells the formula spans, and that count picks the single-value or the array native call. Both
 * calls share the class's static error_buffer, and their return byte decides between an error
 * string and the converted results.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioCauchy : ICustomFunction
    {
        /// <summary>
        /// Two required entries followed by five optional ones. ConvertEmptyValueToZero is false
        /// throughout, so empty cells are not passed on as 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioCauchy";
        /// <summary>
        /// Shared by every instance and call because it is static. ReturnErrorStr reads it only
        /// after a native call has reported failure by returning 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Returns 0 on failure, with the message placed in error_bufer, and otherwise the value in
        /// rc. Evaluate always passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",  EntryPoint = "LantarioCauchy_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioCauchy_Core(out double rc, double a, double b,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Fills rc with rc_len values from the same inputs as the single-value entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioCauchyArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioCauchyArray_Core(double[] rc, int rc_len, double a, double b,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// This is the required argument count and the index of U. With 2, U is parameters[2] and
        /// the extended arguments start at parameters[3].
        /// </summary>
        public static int BaseParametersCount = 2;
        public LantarioCauchy()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar) {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Scalar) {
                    ConvertEmptyValueToZero = false
                },
               new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false
                },

               new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false
                },
                   new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false
                },
                   new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false
                },
                   new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {
                    ConvertEmptyValueToZero = false
                }
           };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Scalar;

        /// <summary>
        /// Volatile, so the function is re-evaluated on every recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams pValue = null;
            //Retrieve a
            double a = 0.0;
            // A failed coercion returns an error string right away, before any native call.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";
            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";
            //The default U if not provided
            double U = -1.0;
            //Optional parameters
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                //Read U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // Without a usable slot, U keeps its default of -1.0. A present value that
                    // cannot be coerced is an error.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                //Read extended params
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only when at least one argument follows U, that is, when Count is
                    // greater than 3.
                    pValue = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // When the bounds check fails, the object's Error text is returned and no
                    // native call is made.
                    if (!pValue.ReflectDistribBounds())
                        return pValue.Error;
                    // When both checks hold, the static value is returned directly, bypassing the
                    // output-size query and the native library.
                    if (pValue.IsAllowedFixedTwister())
                        if (pValue.IsStaticValue())
                            return (ParameterValue)pValue.GetStaticValue();
                }
            }
            int arrRows = 1; int arrCols = 1;
            // Replaces the initial 1 values of arrRows and arrCols through the out parameters.
            int intOutputCellsExpected = Utils.GetOutputCellsCount(out arrRows, out arrCols, ref context);
            byte rc_byte = 0;
            //Call the final function
            if (intOutputCellsExpected == 1)
            {
                double dblRC = 0.0;
                //Single value result
                if (pValue == null)
                {
                    // No extended arguments: the four arrays are null. U goes by reference, but
                    // its value after the call is not used.
                    rc_byte = LantarioCauchy_Core(out dblRC, a, b, ref U, null, null,
                        null, null, -1, error_buffer);
                }
                else
                {

                    // The shift array is passed only if UseShiftValue is set; otherwise null.
                    rc_byte = LantarioCauchy_Core(out dblRC, a, b, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    // pValue is not read again after this call.
                    pValue = null;
                }
                // Failure is checked first. On success, double.MaxValue and double.MinValue each
                // map to their own marker before the general infinity test.
                if (rc_byte == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (dblRC == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (dblRC == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(dblRC))
                    return Utils.INFINITE_ALL;
                else
                    return dblRC;
            }
            else
            {
                //Array result
                double[] rc = new double[intOutputCellsExpected];
                if (pValue == null)
                {
                    // The cell count both sizes rc and is passed as rc_len.
                    rc_byte = LantarioCauchyArray_Core(rc, intOutputCellsExpected, a, b, ref U, null, null,
                      null, null, -1, error_buffer);
                }
                else
                {
                    rc_byte = LantarioCauchyArray_Core(rc, intOutputCellsExpected, a, b, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    pValue = null;
                }
                if (rc_byte == 0)
                {
                    // One error string replaces the whole output when the array call fails.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Fills the grid row by row from the flat result. For 2 by 2, rc[0] and rc[1]
                    // go to row 0 and rc[2] and rc[3] go to row 1. Each value passes through
                    // return_distrib_value with no MaxValue or MinValue checks.
                    CellValue[,] outputArr = new CellValue[arrRows, arrCols];
                    int intIndex = 0;
                    for (int iRow = 0; iRow < arrRows; iRow++)
                    {
                        for (int iCol = 0; iCol < arrCols; iCol++)
                            outputArr[iRow, iCol] = Utils.return_distrib_value(rc[intIndex++]);
                    }
                    return outputArr;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The name is returned unchanged for any culture.
            return functionName;
        }
    }
}
