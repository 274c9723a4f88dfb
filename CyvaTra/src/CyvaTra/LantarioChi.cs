/*
 * Defines a volatile spreadsheet custom function with a single required scalar nu, an optional U
 * and up to four further optional scalars. It calls native entry points that take alpha, beta and
 * nu, fixing alpha at 0.0 and beta at 1.0. Evaluate coerces nu, reads U if it is present, and
 * builds CDistrExtendedParams when later arguments exist, which may end evaluation early.
 * Otherwise the cell count from Utils picks the single-value or the array native call. Both calls
 * share one static error_buffer, and a zero return byte turns into an error string.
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
    public class LantarioChi : ICustomFunction
    {
        /// <summary>
        /// Six entries: nu is required, and the other five are optional. ConvertEmptyValueToZero is
        /// false on each, so empty cells are not fed in as 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioChi";
        /// <summary>
        /// Static, so it is shared across instances and calls. It is read through ReturnErrorStr
        /// only after a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// The native routine takes alpha and beta as well as nu, but Evaluate always supplies 0.0
        /// and 1.0 for them, and -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioChi_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioChi_Core(out double rc, double alpha, double beta, double nu, 
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array version of the entry point above: it fills rc_len values of rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",  EntryPoint = "LantarioChiArray_Core", CharSet = CharSet.Unicode)]
        public extern static byte LantarioChiArray_Core(double[] rc, int rc_len, double alpha, double beta, double nu,
            ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
             int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Only nu is required, so parameters[1] is U and parameters[2] onward go to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 1;
        public LantarioChi()
        {
            functionParameters = new ParameterInfo[]
            {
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
        /// Volatile, so the function is recalculated on every recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams pValue = null;
            //Retrieve nu
            double nu = 0.0;
            // If nu cannot be coerced, evaluation stops here with an error string.
            if (!Utils.coerce_to_double(parameters[0], ref nu))
                return "Error: nu is not valid";
            //The default U if not provided
            double U = -1.0;
            //Optional parameters
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                //Read U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    // U stays -1.0 when its slot is absent or missing. A present value that cannot
                    // be coerced is an error.
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                //Read extended params
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only when Count exceeds 2, that is, when at least one argument
                    // follows U.
                    pValue = new CDistrExtendedParams(parameters, BaseParametersCount);
                    // If the bounds check fails, its Error text is returned instead of calling the
                    // native library.
                    if (!pValue.ReflectDistribBounds())
                        return pValue.Error;
                    // When both checks pass, the static value is returned, and neither the cell
                    // count nor a native call is needed.
                    if (pValue.IsAllowedFixedTwister())
                        if (pValue.IsStaticValue())
                            return (ParameterValue)pValue.GetStaticValue();
                }
            }
            int arrRows = 1; int arrCols = 1;
            // Both out parameters are assigned by the call, replacing the initial 1 values.
            int intOutputCellsExpected = Utils.GetOutputCellsCount(out arrRows, out arrCols, ref context);
            byte rc_byte = 0;
            //Call the final function
            if (intOutputCellsExpected == 1)
            {
                double dblRC = 0.0;
                //Single value result
                if (pValue == null)
                {
                    // Here 0.0 and 1.0 fill the alpha and beta slots. With no extended arguments
                    // the four arrays are null, and U, passed by reference, is not read
                    // afterwards.
                    rc_byte = LantarioChi_Core(out dblRC, 0.0, 1.0, nu, ref U,null, null,
                        null, null, -1, error_buffer);
                }
                else
                {

                    // The shift array is passed only when UseShiftValue is true; otherwise null.
                    rc_byte = LantarioChi_Core(out dblRC, 0.0, 1.0,nu, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    pValue = null;
                }
                // The return byte is checked before dblRC. After a success, double.MaxValue and
                // double.MinValue are mapped before the general infinity check.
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
                    // The same fixed 0.0 and 1.0 are used, and rc's length is passed as rc_len.
                    rc_byte = LantarioChiArray_Core(rc, intOutputCellsExpected, 0.0,1.0, nu, ref U,null, null,
                      null, null, -1, error_buffer);
                }
                else
                {
                    // Here too the shift array is passed only when UseShiftValue is true.
                    rc_byte = LantarioChiArray_Core(rc, intOutputCellsExpected, 0.0, 1.0, nu, ref U, pValue.pBoundsMode, pValue.pMin, pValue.pMax,
                                pValue.UseShiftValue ? pValue.pShift : null, -1, error_buffer);
                    pValue = null;
                }
                if (rc_byte == 0)
                {
                    // A failed array call gives one error string for the whole formula.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // rc is copied with the second index fastest, so arrRows*arrCols must equal
                    // intOutputCellsExpected.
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
            // The culture argument is ignored, so the same name is returned in every locale.
            return functionName;
        }
    }
}
