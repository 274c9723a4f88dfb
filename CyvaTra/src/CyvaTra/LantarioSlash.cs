/*
 * Exposes a volatile spreadsheet function that takes two required numbers, mode and scale, plus an
 * optional U and optional extended bound arguments, and gets its result from a native library.
 * Evaluate coerces the inputs in order and can return a static value early. Otherwise it asks the
 * evaluation context how many cells the formula fills and calls the scalar entry point for one
 * cell or the array entry point for several. A zero return from either means failure, and the
 * message is then read from a static byte buffer the native call writes into.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;


namespace CyvaTra
{
    public class LantarioSlash : ICustomFunction
    {
        /// <summary>
        /// Seven slots: two required doubles, then five optional ones. Slot 2 is U, and
        /// CDistrExtendedParams reads from slot 2 on.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns zero on failure with its message in error_bufer; on success rc holds one value.
        /// Null bounds, min, max and shift arrays are what Evaluate passes when no extended
        /// arguments exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSlash_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSlash_Core(out Double rc, double mode, double scale,
           ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Writes rc_len values into rc; Evaluate always allocates rc with that length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSlashArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSlashArray_Core(Double[] rc, int rc_len, double mode, double scale,
           ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
                // Constructor
        string functionName = "LantarioSlash";
public LantarioSlash()
        {
            functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional)
        };
            // Without this, an empty U cell would arrive as zero and could not be detected as
            // missing.
            for (int l = 0; l < functionParameters.Length; ++l)
                functionParameters[l].ConvertEmptyValueToZero = false;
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
            get { return ParameterType.Double; }
        }

        /// <summary>
        /// Marks the formula for re-evaluation on every recalculation rather than only on input
        /// changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        /// <summary>
        /// Failures come back as string values placed in the cell rather than as exceptions.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
{

         
            CDistrExtendedParams specialParametersObj = null;
            Double mode = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mode))
                return "Error: mode is not valid";



            Double scale = 0;
            if (!Utils.coerce_to_double(parameters[1], ref scale))
                return "Error: scale is not valid";


            // get U now
            Double U = -1;
            // BaseParametersCount is 2, so a third argument is U, and a fourth or later argument
            // is what triggers the extended-parameter block. For example, three arguments set U
            // only; five arguments set U and build CDistrExtendedParams.
            if (parameters.Count >= BaseParametersCount + 1)  // are there some more parameters?
            {
            // here the U parameter can be empty
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)  //  are there some additional xtended params U, Bounds etc?
                {
                    // Given the whole list and offset 2, so it covers U as well as the bound
                    // arguments after it.
                    specialParametersObj = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be converted, the object's Error text is the result.
                    // When a fixed value is both allowed and present, it is returned before the
                    // output size is read or any native call is made.
                    if (!specialParametersObj.ReflectDistribBounds())
                        return specialParametersObj.Error; // there were some problem in the special parameters convert
                    // check if we need static value - can we have fixed U here? in that case we return the static value
                    if (specialParametersObj.IsAllowedFixedTwister())
                        if (specialParametersObj.IsStaticValue())
                            return specialParametersObj.GetStaticValue();
                }
            }

            int row_high;
            int column_high;
            // Fills row_high and column_high with the output shape; the returned count chooses
            // between the scalar and array paths.
            int count = Utils.GetOutputCellsCount(out row_high, out column_high, ref context);

            byte rc_corr = 0;

if (count == 1)
            {
                Double rc = 0;

                if (specialParametersObj == null)
                {
                    // idTwister is fixed at -1. U goes by reference, so native code may change it;
                    // nothing here reads it afterwards.
                    rc_corr = LantarioSlash_Core(out rc, mode, scale, ref U, null, null, null, null, -1, error_buffer
                        );
                }
                else
                {
                    // The shift array reaches native code only when UseShiftValue is true;
                    // otherwise null is passed in its place.
                    rc_corr = LantarioSlash_Core(out rc, mode, scale, ref U, specialParametersObj.pBoundsMode,
                         specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                // After a nonzero return, Double.MaxValue becomes INFINITE_POSITIVE,
                // Double.MinValue becomes INFINITE_NEGATIVE, any remaining infinity becomes
                // INFINITE_ALL, and a finite value is returned unchanged.
                if (rc_corr == 0)  // an error
                {
                    // Converts the bytes the failed call left in error_buffer into the returned
                    // error text.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                else return rc;
            }
            else
            {
                // Sized to count so it matches rc_len on the native side.
                Double[] rc = new Double[count];
                if (specialParametersObj == null)
                {
                    rc_corr = LantarioSlashArray_Core(rc, count, mode, scale, ref U, null, null, null, null, -1, error_buffer
                    );
                }
                else
                {
                    rc_corr = LantarioSlashArray_Core(rc, count, mode, scale, ref U, specialParametersObj.pBoundsMode,
                  specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                if (rc_corr == 0)  // an error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // rc is consumed in row-major order: with 3 rows and 2 columns, rc[0] and
                    // rc[1] fill row 0, and rc[4] and rc[5] fill row 2. This relies on count being
                    // row_high times column_high. Elements go through return_distrib_value instead
                    // of the scalar checks.
                    CellValue[,] value = new CellValue[row_high, column_high];
                    int index = 0;
                    for (int i = 0; i < row_high; i++)
                        for (int j = 0; j < column_high; j++)
                            value[i, j] = Utils.return_distrib_value(rc[index++]);
                    return value;
                }
            }
}
        /// <summary>
        /// A single static buffer shared across all instances and calls of this class; a failed
        /// call's message is whatever was last written there.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Returns the same name whatever culture is passed.
        /// </summary>
        public string GetName(CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// Both the number of required arguments and the position of U. Changing it without
        /// changing the constructor's slots would shift where U and the extended arguments are read
        /// from.
        /// </summary>
        public static int BaseParametersCount = 2;
    }
}
