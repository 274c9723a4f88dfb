/*
 * Wraps a native core routine as a volatile spreadsheet custom function with four required scalars
 * a, b, c and d, an optional U, and up to four further optional scalars. Evaluate coerces the four
 * required values, reads U if it is present, and hands any later arguments to
 * CDistrExtendedParams. That object may reject the bounds or return a static value at once.
 * Otherwise the number of cells covered by the formula decides between the single-value and the
 * array native entry point. Both entry points write failure text into one static error_buffer
 * shared by the class, and the result comes back as a number, an infinity marker, an error string
 * or a CellValue grid.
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
    public class LantarioBurr : ICustomFunction
    {
        /// <summary>
        /// Has nine entries: four required, then five optional. ConvertEmptyValueToZero is false on
        /// all of them, so an empty cell does not arrive as 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBurr";
        /// <summary>
        /// This buffer is static and therefore shared across instances and calls. Its contents are
        /// read through Utils.ReturnErrorStr only when a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Writes one result into rc and returns 0 on failure. Evaluate passes idTwister as -1 in
        /// both of its calls, and passes null arrays when there are no extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",  EntryPoint = "LantarioBurr_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBurr_Core(out double rc, double a, double b, double c, double d, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array form of the entry point above: rc receives rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurrArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBurrArray_Core(double[] rc, int rc_len, double a, double b, double c, double d, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Four required arguments, so parameters[4] is U and parameters[5] onward are the extended
        /// arguments read by CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        public LantarioBurr()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar) {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Scalar) {
                    ConvertEmptyValueToZero = false
                },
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
        /// Marks the function volatile, so it is recalculated on every recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams pValue = null;
            //Retrieve a
            double a = 0.0;
            // Each required argument is coerced in order. The first one that fails returns its own
            // error string, and the remaining arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref a))
                return "Error: a is not valid";
            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";
            double c = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref c))
                return "Error: c is not valid";
            double d = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref d))
                return "Error: d is not valid";
            //The default U if not provided
            double U = -1.0;
            //Optional parameters
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                //Read U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // U stays -1.0 unless a non-missing value is given there. A present value that
                    // cannot be coerced is reported as an error.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                //Read extended params
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when Count exceeds 5, meaning at least one argument follows U. It
                    // receives the full list and the index of U.
                    pValue = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // A false result sends pValue.Error back as the formula result.
                    if (!pValue.ReflectDistribBounds())
                        return pValue.Error;
                    // When both checks hold, the static value from pValue is returned, and neither
                    // GetOutputCellsCount nor the native library is called.
                    if (pValue.IsAllowedFixedTwister())
                        if (pValue.IsStaticValue())
                            return (ParameterValue)pValue.GetStaticValue();
                }
            }
            int arrRows = 1; int arrCols = 1;
            // Both out parameters are assigned by the call, so the initial values of 1 are always
            // replaced.
            int intOutputCellsExpected = Utils.GetOutputCellsCount(out arrRows, out arrCols, ref context);
            byte rc_byte = 0;
            //Call the final function
            if (intOutputCellsExpected == 1)
            {
                double dblRC = 0.0;
                //Single value result
                if (pValue == null)
                {
                    // Without extended arguments, null is passed for the bounds mode, min, max and
                    // shift arrays. U is passed by reference and is not read again afterwards.
                    rc_byte = LantarioBurr_Core(out dblRC, a, b, c, d, ref U, null, null,
                        null, null, -1, error_buffer);
                }
                else
                {

                    // The shift array is passed only when UseShiftValue is true; otherwise null.
                    rc_byte = LantarioBurr_Core(out dblRC, a, b, c, d, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    // pValue is not used after this call.
                    pValue = null;
                }
                // A zero byte takes priority over dblRC. After a success, double.MaxValue and
                // double.MinValue map to the positive and negative markers before
                // Utils.is_infinity is consulted.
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
                    // rc is allocated with intOutputCellsExpected slots, and the same number goes
                    // in as rc_len.
                    rc_byte = LantarioBurrArray_Core(rc, intOutputCellsExpected, a, b, c, d, ref U, null, null,
                      null, null, -1, error_buffer);
                }
                else
                {
                    // Here too the shift array is passed only when UseShiftValue is true.
                    rc_byte = LantarioBurrArray_Core(rc, intOutputCellsExpected, a, b, c, d, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    pValue = null;
                }
                if (rc_byte == 0)
                {
                    // When the native call fails, one error string replaces the whole array.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled from the flat result with the inner index varying fastest; rc must
                    // hold arrRows*arrCols values.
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
            // The culture is ignored, so the name is the same in every locale.
            return functionName;
        }
    }
}
