/*
 * Provides a volatile spreadsheet function that samples from a native core, built from two
 * required numbers, b and q, through P/Invoke into a native library. Evaluate coerces b, q and the
 * optional U, and loads any trailing arguments into CDistrExtendedParams, which can stop
 * evaluation with an error or a static value. Utils then gives the number of output cells. That
 * number chooses between the scalar core, whose extreme results are mapped to infinity markers,
 * and the array core, whose samples are copied row by row into a CellValue grid. Failures from
 * either core come back as 0 and are read from a static error buffer shared by the class.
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
    /// Spreadsheet function that draws samples from the native LantarioPareto2 core, either as one
    /// value or as a rows-by-cols array.
    /// </summary>
    public class LantarioPareto2 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        /// <summary>
        /// Writes one sample to rc and returns 0 on failure, with the message in error_bufer. The
        /// bound and shift arrays are null when Evaluate has no extended arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPareto2_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto2_Core(out double rc, double b, double q, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array form: it fills the first rc_len elements of rc, with the same 0-on-failure result
        /// as the scalar core.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPareto2Array_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto2Array_Core(double[] rc, int rc_len, double b, double q, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// One static buffer for the whole class, so it is shared across every instance and every
        /// evaluation. It is read only after a core returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Implementation of ICustomFunction
        /// <summary>
        /// Used as the registered name by Name and by GetName.
        /// </summary>
        private string functionName = "LantarioPareto2";

        /// <summary>
        /// Seven slots: b and q are required, then U and four optional extended arguments.
        /// </summary>
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Both the required count and the index of U. Changing it also moves where the extended
        /// arguments are read from.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioPareto2()
        {
            // With ConvertEmptyValueToZero off, empty arguments are not turned into 0, so a blank
            // U counts as missing instead of as zero.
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
            // Null unless extra arguments follow U; it decides which pair of native arguments is
            // sent.
            CDistrExtendedParams pDistrExtendedParams = null;

            double b = 0;
            // A b or q that cannot be read as a double ends the call with an error string instead
            // of a number.
            if (!Utils.coerce_to_double(parameters[0], ref b))
                return "Error: b is not valid";

            double q = 0;
            if (!Utils.coerce_to_double(parameters[1], ref q))
                return "Error: q is not valid";

            // Keeps -1 when the third argument is absent or empty. It is passed by ref, so the
            // core may change it, but the result is never read back here.
            double U = -1;
            // At least three arguments means a U slot exists to inspect.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";

                // A fourth argument or more (Count > 3) creates the extended parameters from the
                // same list.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Rejected bounds end evaluation with the object's Error message before any
                    // sampling.
                    if (!pDistrExtendedParams.ReflectDistribBounds())
                        return pDistrExtendedParams.Error;

                    // A static value, where fixed twisters are allowed, short-circuits to
                    // GetStaticValue with no native call.
                    if (pDistrExtendedParams.IsAllowedFixedTwister())
                        if (pDistrExtendedParams.IsStaticValue())
                            return pDistrExtendedParams.GetStaticValue();
                }
            }

            int rows = 1, cols = 1;
            // A count of 1 means a single cell; any other count takes the array branch, sized by
            // count and shaped by rows and cols.
            int count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte result = 0;

            if (count == 1)
            {
                double rc;

                if (pDistrExtendedParams == null)
                {
                    // Without extended parameters, all four trailing arrays are null and the
                    // twister id is -1.
                    result = LantarioPareto2_Core(out rc, b, q, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is sent only when UseShiftValue is true; otherwise the slot receives
                    // null.
                    result = LantarioPareto2_Core(out rc, b, q, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
                                                , pDistrExtendedParams.UseShiftValue ? pDistrExtendedParams.pShift : null
                                                , -1, error_buffer);
                    pDistrExtendedParams = null;
                }

                if (result == 0)
                {
                    // A 0 from the core means failure, and ReturnErrorStr converts the shared
                    // buffer into the cell's error value.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Exact Double.MaxValue maps to INFINITE_POSITIVE and exact Double.MinValue to
                    // INFINITE_NEGATIVE; only after those checks does is_infinity decide on
                    // INFINITE_ALL.
                    if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                        else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                    // Any other sample is returned as a plain double.
                    return rc;
                }
            }
            else
            {
                // A buffer of count doubles for the array core to fill in one call.
                double[] rc = new double[count];

                if (pDistrExtendedParams == null)
                {
                    result = LantarioPareto2Array_Core(rc, count, b, q, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result = LantarioPareto2Array_Core(rc, count, b, q, ref U, pDistrExtendedParams.pBoundsMode, pDistrExtendedParams.pMin, pDistrExtendedParams.pMax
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
                    // Unlike the scalar branch, each element here passes through
                    // return_distrib_value.
                    var retVal = new CellValue[rows, cols];
                    // Populate the array to pass back
                    int count2 = 0;
                    // Fills row by row: with rows 2 and cols 2, rc[0] and rc[1] go to row 0 and
                    // rc[2] and rc[3] to row 1. The loop reads rows*cols entries of rc.
                    for (int i = 0; i < rows; i++)
                        for (int j = 0; j < cols; j++)
                            retVal[i, j] = Utils.return_distrib_value(rc[count2++]);
                    // The rows-by-cols grid is the function's result for the whole range.
                    return retVal;
                }
            }
        }

        // Implement IFunction.GetName()
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The same name is returned whatever culture is requested.
            return functionName;
        }
        #endregion
    }
}
