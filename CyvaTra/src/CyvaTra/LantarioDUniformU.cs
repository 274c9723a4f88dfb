using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /** @class LantarioDUniformU<br>
     * User-defined function in MSExcel for specific distribution
     */
    public class LantarioDUniformU : ICustomFunction
    {
        /** if LantarioXXXXU has 2 constant parameters in the editor yet; usually Values and Probabilities arrays ( Histo and Step are 3; YprobA is 4)) */
        public static int BaseParametersCount = 1; /**< no of constant parameters for distrib in the editor yet (Values only) */
        /// <summary>
        /// Slot 0 is the values array, slot 1 (index BaseParametersCount) is U, and the trailing
        /// optional slots hold the bounds and shift arguments.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Empty cells are not converted to zero, so a blank U can be detected as missing rather
        /// than read as 0.
        /// </summary>
        public LantarioDUniformU()
        {
            functionParameters = new ParameterInfo[] {
              new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 0
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 1
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        
        /// <summary>
        /// Returns the same name as GetName, so registration and lookup agree.
        /// </summary>
        public string Name
        {
            get 
            { 
                return functionName; 
            }
        }

        /// @brief LantarioDUniformU core function
        /// \ingroup group_vba_vdiscrete
        /// @param rc here function result will be writen
        /// @param values Array of accounted values X(i).
        /// @param values_count size of values array
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode pointer to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister ignored
        /// @param error_bufer pointer on the text buffer for log error messages
        /// @return Number of successfull calculated distribution value(-s) in rc array. 0 if error. For Dll functions different from 1 or 0 - value as a ptr on the text buffer for log error messages.  If error code is 0 the function results are undefined
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDUniform_Core(out double rc, double[] values, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// @brief Provide rc double array with values generated from discrete uniform distribution function
        /// \ingroup group_vba_vdiscrete
        /// @param rc pointer on array where distrib results will be set
        /// @param rc_len expected number of generated values (no of elements in rc)
        /// @param values Array of accounted values X(i).
        /// @param values_count size of values array
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode pointer to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister id of the twister which this distribution should use. If < 0 then last active twister will be used
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return number of sucessfully generated elements in rc. Can return 0 if error occured. In this case error_bufer contain error message
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDUniformArray_Core(double[] rc, int rc_len, double[] values, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// The engine checks arguments against this array; its slot indexes must match those
        /// Evaluate reads.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Reference return type lets Evaluate return a number, an error text or a 2-D range.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// Not volatile, so the engine does not force this function to recalculate on every pass.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// The formula name; both Name and GetName return it.
        /// </summary>
        private string functionName = "LantarioDUniformU";
        /// <summary>
        /// Shared by all calls of this function type; the native call writes its message here, and
        /// it is read only when the call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];     //if previous error message was too long don't forget to update this value

        /// <summary>
        /// Reads the values array and U, applies the optional bounds and shift, and samples one
        /// value or fills the whole output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Null means no arguments follow U; the native calls then get nulls for bounds, min,
            // max and shift.
            CDistrExtendedParams pBoundsMode = null;
            double[] values;
            int values_cnt;
            // There is no probabilities array here, so only the values array and its count go to
            // the native core.
            if (!CDigitsArray.InitArray(parameters[0], out values, out values_cnt))
                return "Error: values is not valid";

            // -1 asks the native core for a freshly generated U; it is kept when U is absent or
            // blank.
            double dbl_param = -1;

            // With BaseParametersCount = 1, U is read from index 1.
            if (parameters.Count >= BaseParametersCount + 1)
            {//U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dbl_param))
                        return "Error: U is not valid";
            }

            // Runs only when at least one argument follows U, that is, from index 2 onward.
            if (parameters.Count > BaseParametersCount + 1)
            {//shutter & bounds

                pBoundsMode = new CDistrExtendedParams(parameters, BaseParametersCount); //return type not known in this place. we need to cast to double before return
                // On failure the error text from the bounds parsing is returned and no sampling
                // happens.
                if (!pBoundsMode.ReflectDistribBounds())
                {
                    return pBoundsMode.Error;
                }

                // Returns the static value directly when a fixed U is allowed and one is
                // available, so the native core is not called.
                if (pBoundsMode.IsAllowedFixedTwister())        //if allowed (no range) and not exact shift than we can return static value
                    if (pBoundsMode.IsStaticValue())
                        return pBoundsMode.GetStaticValue();        //prepared Static value (CParamElem::eValueType::tDbl)
            }

            int out_rows, out_cols;
            // The size of the calling range picks the path: exactly one cell uses the single-value
            // core, otherwise the array core.
            int out_cells_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);

            byte res = 0;

            if (1 == out_cells_cnt)
            {
                double rc = 0;
                // Without extended parameters every optional pointer is null, which selects no
                // bounds and no shift.
                if (null == pBoundsMode)
                    res = LantarioDUniform_Core(out rc, values, values_cnt, ref dbl_param, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift pointer is passed only when UseShiftValue is set; otherwise null
                    // means no shift.
                    res = LantarioDUniform_Core(out rc, values, values_cnt, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                    // The reference is dropped after the last use.
                    pBoundsMode = null;
                }
                // 0 means failure with rc undefined; the text in error_buffer is returned instead.
                if (0 == res)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // double.MaxValue and double.MinValue are the markers for positive and negative
                // infinity and become sheet texts.
                if (double.MaxValue == rc)
                    return Utils.INFINITE_POSITIVE;
                if (double.MinValue == rc)
                    return Utils.INFINITE_NEGATIVE;
                // Any other infinite result is returned as the generic infinity text.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            //generated more than 1 value
            double[] outputs = new double[out_cells_cnt];

            // The array core receives out_cells_cnt as rc_len, matching the length of outputs.
            if (null == pBoundsMode)
                res = LantarioDUniformArray_Core(outputs, out_cells_cnt, values, values_cnt, ref dbl_param, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioDUniformArray_Core(outputs, out_cells_cnt, values, values_cnt, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                pBoundsMode = null;
            }

            // On failure nothing from outputs is written to the sheet.
            if (0 == res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //transfer it to output array
            var cellValues = new CellValue[out_rows, out_cols];
            // Row-major copy: in a 3x2 range, outputs[3] lands at row 1, column 1.
            int idx = 0;
            for (int j = 0; j < out_rows; j++)
            {
                for (int i = 0; i < out_cols; i++)
                    cellValues[j, i] = Utils.return_distrib_value(outputs[idx++]);
            }
            return cellValues;
        }

        /// <summary>
        /// The culture argument is not used.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
