/*
 * Registers a volatile spreadsheet function that samples from a native core, built from two
 * required numbers, theta and a, by calling into a native library through P/Invoke. Evaluate
 * validates theta, a and the optional U. When more arguments follow, it loads them into
 * CDistrExtendedParams, which can reject the bounds or return a static value without sampling.
 * Utils then reports how many cells the formula spans. One cell calls the scalar core and maps
 * extreme results to infinity markers; a larger range calls the array core and copies the samples
 * into a CellValue grid row by row. A static error buffer shared by the class carries the native
 * message whenever a core returns 0.
 */
using System;
using System.Runtime.InteropServices;  // for DllImport - needed to call external DLL-s
using System.Globalization;
using System.Reflection;
using System.Collections;

using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that draws samples from the native LantarioPareto core, either as one
    /// value or as a rows-by-cols array.
    /// </summary>
    public class LantarioPareto : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Returns 0 on failure and writes the sample to rc on success. The optional arrays are
        /// null when Evaluate has no extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPareto_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto_Core(out double rc, double theta, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Same contract as the scalar core, but it fills rc_len doubles of rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioParetoArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioParetoArray_Core(double[] rc, int rc_len, double theta, double a, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static and sized by Utils.ERROR_BUFFERS_SIZE, so every instance and call of
        /// LantarioPareto shares it. It is read only after a native call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Implementation of ICustomFunction
        /// <summary>
        /// Returned unchanged by Name and by GetName for any culture.
        /// </summary>
        private string functionName = "LantarioPareto";

        /// <summary>
        /// Seven slots: theta and a are required, and U plus four further arguments are optional.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Required-argument count, which doubles as the index of U (2 here). The extended
        /// arguments begin at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioPareto()
        {
            // No slot converts empty input to zero, so param_is_missing can tell an omitted U from
            // an explicit 0.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.None){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                                        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}
                 };
        }

        // Implement ICustomFunction
        public string Name { get { return functionName; } }

        // Implement IFunction.Parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        // Implement IFunction.ReturnType
        DevExpress.Spreadsheet.Functions.ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // Implement IFunction.Volatile
        bool IFunction.Volatile { get { return true; } }

        // Implement IFunction.Evaluate()
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Built only when arguments past U exist; its null state later selects the plain or
            // the bounded native call.
            CDistrExtendedParams pDistrExtendedParams = null;

            double theta = 0;

            // Any argument that cannot be coerced returns an error string to the cell instead of a
            // sample.
            if (!Utils.coerce_to_double(parameters[0], ref theta))
                return "Error: theta is not valid";

            double a = 0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            // Stays -1 when the third argument is missing or empty. Because it is passed by ref,
            // the native core may overwrite it, but the value is not used afterwards.
            double U = -1;
            // Three or more arguments mean a U slot is present; with exactly two, U stays -1 and
            // no extended parameters are built.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";

                // A fourth argument or more (Count > 3) triggers the extended bound and shift
                // handling.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Invalid bounds stop evaluation here with the object's Error text, so no
                    // native call is made.
                    if (!pDistrExtendedParams.ReflectDistribBounds())
                        return pDistrExtendedParams.Error;

                    // If a fixed twister is allowed and the value is static, GetStaticValue is
                    // returned without sampling.
                    if (pDistrExtendedParams.IsAllowedFixedTwister())
                        if (pDistrExtendedParams.IsStaticValue())
                            return pDistrExtendedParams.GetStaticValue();
                }
            }

            int rows = 1, cols = 1;
            // count selects the output shape: exactly 1 takes the scalar path, and any other value
            // takes the array path with rows and cols for the grid.
            int count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte result = 0;

            if (count == 1)
            {
                double rc;

                if (pDistrExtendedParams == null)
                {
                    // Plain call: null bound, min, max and shift arrays, and twister id -1.
                    result = LantarioPareto_Core(out rc, theta, a, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set; otherwise null
                    // is sent in its place.
                    result = LantarioPareto_Core(out rc, theta, a, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
                                                , pDistrExtendedParams.UseShiftValue ? pDistrExtendedParams.pShift : null
                                                , -1, error_buffer);
                    pDistrExtendedParams = null;
                }

                if (result == 0)
                {
                    // On failure the text in the shared error buffer becomes the cell's value
                    // through ReturnErrorStr.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Exact Double.MaxValue and Double.MinValue results become INFINITE_POSITIVE
                    // and INFINITE_NEGATIVE, and any other value that is_infinity accepts becomes
                    // INFINITE_ALL. The order matters because the exact comparisons run before
                    // is_infinity.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                        else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                    // Ordinary results are returned as a number through the implicit conversion to
                    // ParameterValue.
                    return rc;
                }
            }
            else
            {
                // One slot per output cell, filled by a single array call.
                double[] rc = new double[count];

                if (pDistrExtendedParams == null)
                {
                    result = LantarioParetoArray_Core(rc, count, theta, a, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioParetoArray_Core(rc, count, theta, a, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
                                , pDistrExtendedParams.UseShiftValue ? pDistrExtendedParams.pShift : null
                                , -1, error_buffer);
                    pDistrExtendedParams = null;
                }
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Elements are converted one by one with return_distrib_value instead of the
                    // scalar branch's checks.
                    var retVal = new CellValue[rows, cols];
                    // Populate the array to pass back
                    int count2 = 0;
                    // Row-major copy: in a 3-by-2 range, rc[0] and rc[1] fill row 0 and rc[4] and
                    // rc[5] fill row 2. The loop reads rows*cols elements from an array of length
                    // count.
                    for (int i = 0; i < rows; i++)
                        for (int j = 0; j < cols; j++)
                            retVal[i, j] = Utils.return_distrib_value(rc[count2++]);
                    // The grid keeps the rows-by-cols shape of the range the formula was entered
                    // over.
                    return retVal;
                }
            }
        }

        // Implement IFunction.GetName()
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // culture is ignored, so the name does not depend on locale.
            return functionName;
        }
        #endregion
    }
}
