/*
 * Provides a volatile spreadsheet custom function that takes two required scalars, Lambda1 and
 * Lambda2, an optional U and up to four further optional scalars, and passes them to a native core
 * library. Evaluate checks each input and, when arguments follow U, builds a CDistrExtendedParams
 * from them, which can supply a static value with no native call. Otherwise it asks Utils how many
 * cells the formula covers and calls either the single-value or the array entry point. Both entry
 * points share the class-wide error_buffer for failure text. A zero return byte becomes an error
 * string; a success becomes a number, an infinity marker or a CellValue grid.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Security.AccessControl;

namespace CyvaTra
{
    public class LantarioBurntFingerPoisson : ICustomFunction
    {
        /// <summary>
        /// Holds one entry per argument, in order: the first BaseParametersCount are required and
        /// the rest optional. ConvertEmptyValueToZero is false on each, so an empty cell is not
        /// silently turned into 0 before Evaluate sees it.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBurntFingerPoisson";
        /// <summary>
        /// This buffer is static, so one buffer serves every instance and every call of this class.
        /// Each native call receives it, and Utils.ReturnErrorStr reads it only after a call has
        /// returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Produces one value in rc. A return of 0 means failure, with the message written into
        /// error_bufer. Evaluate always passes -1 for idTwister, and passes null for the four
        /// arrays when no extended arguments exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",  EntryPoint = "LantarioBurntFingerPoisson_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBurntFingerPoisson_Core(out double rc, double Lambda1, double Lambda2,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Takes the same inputs as the single-value entry point, but fills rc with rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurntFingerPoissonArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBurntFingerPoissonArray_Core(double[] rc, int rc_len, double Lambda1, double Lambda2,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// This is the number of required arguments, and also the index of U and the offset handed
        /// to CDistrExtendedParams. With 2 here, parameters[2] is U, and index 3 onward holds the
        /// extended arguments.
        /// </summary>
        public static int BaseParametersCount = 2;
        public LantarioBurntFingerPoisson()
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
        /// True, so the spreadsheet recalculates this function on every recalculation and not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams pValue = null;
            //Retrieve Lambda1
            double lambda1 = 0.0;
            // Any argument that Utils.coerce_to_double rejects ends evaluation with an error
            // string before the native library is called.
            if (!Utils.coerce_to_double(parameters[0], ref lambda1))
                return "Error: Lambda1 is not valid";
            double lambda2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref lambda2))
                return "Error:  Lambda2 is not valid";
            //The default U if not provided
            double U = -1.0;
            //Optional parameters
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                //Read U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // U keeps -1.0 when its slot is absent or marked missing. Only a value that is
                    // present but cannot be coerced is an error.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                //Read extended params
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // This runs only when at least one argument follows U, for example a Count of
                    // 4 with BaseParametersCount 2. The constructor receives the whole list
                    // together with the index of U.
                    pValue = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // On a false result, the object's Error text becomes the cell value and no
                    // native call is made.
                    if (!pValue.ReflectDistribBounds())
                        return pValue.Error;
                    // Both checks must pass to take the shortcut. The value then comes from
                    // pValue, skipping both the output-size query and the native call.
                    if (pValue.IsAllowedFixedTwister())
                        if (pValue.IsStaticValue())
                            return (ParameterValue)pValue.GetStaticValue();
                }
            }
            int rows = 1; int cols = 1;
            // Number of cells the formula occupies. For an array formula over 3 by 2 cells this
            // returns 6, and rows and cols receive the two extents.
            int intOutputCellsExpected = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte rc_byte = 0;
            //Call the final function
            if (intOutputCellsExpected == 1)
            {
                double dblRC = 0.0;
                //Single value result
                if (pValue == null)
                {
                    // With no extended arguments, the four arrays are null. U goes by reference,
                    // so the native code may change it, but Evaluate does not read U afterwards.
                    rc_byte = LantarioBurntFingerPoisson_Core(out dblRC, lambda1, lambda2, ref U, null, null,
                        null, null, -1, error_buffer);
                }
                else
                {

                    // The shift array is passed only when UseShiftValue is set; otherwise null
                    // goes in its place, as in the plain call.
                    rc_byte = LantarioBurntFingerPoisson_Core(out dblRC, lambda1, lambda2, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    // pValue is not read after this point.
                    pValue = null;
                }
                // The return byte is tested before dblRC, so a failed call never yields a number.
                // double.MaxValue and double.MinValue are tested before the general infinity
                // check, so each of those two exact values gets its own marker.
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
                    // rc is sized to the cell count, and that same count is passed as rc_len so
                    // the native side knows the buffer length.
                    rc_byte = LantarioBurntFingerPoissonArray_Core(rc, intOutputCellsExpected, lambda1, lambda2, ref U, null, null,
                      null, null, -1, error_buffer);
                }
                else
                {
                    rc_byte = LantarioBurntFingerPoissonArray_Core(rc, intOutputCellsExpected, lambda1, lambda2, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    pValue = null;
                }
                if (rc_byte == 0)
                {
                    // On failure, the whole formula receives one error string instead of a grid.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Each element goes through Utils.return_distrib_value. Unlike the single-cell
                    // path, there are no MaxValue or MinValue checks here. For 2 rows by 3 cols,
                    // rc[0..2] fill row 0 and rc[3..5] fill row 1.
                    CellValue[,] outputArr = new CellValue[rows, cols];
                    int intIndex = 0;
                    for (int iRow = 0; iRow < rows; iRow++)
                    {
                        for (int iCol = 0; iCol < cols; iCol++)
                            outputArr[iRow, iCol] = Utils.return_distrib_value(rc[intIndex++]);
                    }
                    return outputArr;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The same name is returned for every culture.
            return functionName;
        }
    }
}
