using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /** @class LantarioErlangU<br>
     * User-defined function in MSExcel for specific distribution
     */
    public class LantarioErlangU : ICustomFunction
    {
        /** if LantarioXXXXU has 2 constant parameters in the editor yet; usually Values and Probabilities arrays ( Histo and Step are 3; YprobA is 4)) */
        public static int BaseParametersCount = 2; /**< no of constant parameters for distrib in the editor yet (m, beta) */
        /// <summary>
        /// Slots 0 and 1 are m and beta, slot 2 (index BaseParametersCount) is U, and the trailing
        /// optional slots hold the bounds and shift arguments.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Empty cells are not converted to zero, so a blank U is treated as missing instead of 0.
        /// </summary>
        public LantarioErlangU()
        {
            functionParameters = new ParameterInfo[] {
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 0
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 1
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 2
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        
        /// <summary>
        /// Returns the same name as GetName, so both agree.
        /// </summary>
        public string Name
        {
            get 
            { 
                return functionName; 
            }
        }

        /// @brief LantarioErlangU core function
        /// \ingroup group_vba_vcontinuous
        /// @param rc here function result will be writen
        /// @param m m
        /// @param beta beta
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode poiner to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister ignored
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return Number of successfull calculated distribution value(-s) in rc array. 0 if error. For Dll functions different from 1 or 0 - value as a ptr on the text buffer for log error messages.  If error code is 0 the function results are undefined
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErlang_Core(out double rc, double m, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// @brief Provide rc double array with values generated from Erlang distribution function
        /// \ingroup group_vba_vcontinuous
        /// @param rc pointer on array where distrib results will be set
        /// @param rc_len expected number of generated values (no of elements in rc)
        /// @param m m
        /// @param beta beta
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode poiner to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister id of the twister which this distribution should use. If < 0 then last active twister will be used
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return number of sucessfully generated elements in rc. Can return 0 if error occured. In this case error_bufer contain error message
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErlangArray_Core(double[] rc, int rc_len, double m, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// These slots must match the indexes Evaluate reads: m at 0, beta at 1, U at 2.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Reference lets Evaluate return a number, an error text or a 2-D range.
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
        /// The formula name used by both Name and GetName.
        /// </summary>
        private string functionName = "LantarioErlangU";
        /// <summary>
        /// Shared by all calls of this function type; it holds the native error text and is read
        /// only when a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];     //if previous error message was too long don't forget to update this value

        /// <summary>
        /// Coerces m, beta and U, applies the optional bounds and shift, and samples one value or
        /// fills the whole output range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pBoundsMode = null;
            double m = 0;
            // m and beta are coerced in order, so an invalid m is reported even when beta is also
            // invalid.
            if (!Utils.coerce_to_double(parameters[0], ref m))
                return "Error: m is not valid";

            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            // -1 asks the native core to generate U itself; it is kept when U is absent or blank.
            double dbl_param = -1;

            // With BaseParametersCount = 2, U is read from index 2.
            if (parameters.Count >= BaseParametersCount + 1)
            {//U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dbl_param))
                        return "Error: U is not valid";
            }

            // The extended arguments start after U, from index 3.
            if (parameters.Count > BaseParametersCount + 1)
            {//shutter & bounds

                pBoundsMode = new CDistrExtendedParams(parameters, BaseParametersCount); //return type not known in this place. we need to cast to double before return
                // On failure the parsing error text is returned and no sample is drawn.
                if (!pBoundsMode.ReflectDistribBounds())
                {
                    return pBoundsMode.Error;
                }

                // The static-value shortcut applies only when a fixed U is allowed and a static
                // value is available.
                if (pBoundsMode.IsAllowedFixedTwister())        //if allowed (no range) and not exact shift than we can return static value
                    if (pBoundsMode.IsStaticValue())
                        return pBoundsMode.GetStaticValue();        //prepared Static value (CParamElem::eValueType::tDbl)
            }

            int out_rows, out_cols;
            // One output cell selects the scalar core; a larger range selects the array core.
            int out_cells_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);

            byte res = 0;

            if (1 == out_cells_cnt)
            {
                double rc = 0;
                // With no extended parameters every optional pointer is null: no bounds and no
                // shift.
                if (null == pBoundsMode)
                    res = LantarioErlang_Core(out rc, m, beta, ref dbl_param, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift pointer is passed only when UseShiftValue is set.
                    res = LantarioErlang_Core(out rc, m, beta, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                    pBoundsMode = null;
                }

                // 0 means failure and rc is undefined.
                if (0 == res)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The native infinity markers become sheet texts: MaxValue for positive, MinValue
                // for negative.
                if (double.MaxValue == rc)
                    return Utils.INFINITE_POSITIVE;
                if (double.MinValue == rc)
                    return Utils.INFINITE_NEGATIVE;
                // Any other infinite value becomes the generic infinity text.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            //generated more than 1 value
            double[] outputs = new double[out_cells_cnt];
            // rc_len equals the length of outputs, so the native core writes exactly the range
            // size.
            if (null == pBoundsMode)
                res = LantarioErlangArray_Core(outputs, out_cells_cnt, m, beta, ref dbl_param, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioErlangArray_Core(outputs, out_cells_cnt, m, beta, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                pBoundsMode = null;
            }

            // On failure only the error text is returned.
            if (0 == res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //transfer it to output array
            var cellValues = new CellValue[out_rows, out_cols];
            // Row-major copy: in a 2x2 range, outputs[2] goes to row 1, column 0.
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
