using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /** @brief LantarioErfU<br>
     * User-defined function in MSExcel for static distribution
     */
    public class LantarioErfU : ICustomFunction
    {
        /** if LantarioXXXXU has 2 constant parameters in the editor yet; usually Values and Probabilities arrays ( Histo and Step are 3; YprobA is 4)) */
        public static int BaseParametersCount = 1; /**< no of constant parameters for distrib in the editor yet (h only) */
        /// <summary>
        /// Slot 0 is h, slot 1 (index BaseParametersCount) is U, and the rest are the optional
        /// bounds and shift arguments.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Empty cells are not converted to zero, so an omitted U is seen as missing and keeps the
        /// -1 default.
        /// </summary>
        public LantarioErfU()
        {
            functionParameters = new ParameterInfo[] {
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 0
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 1
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        
        /// <summary>
        /// Returns the same name as GetName.
        /// </summary>
        public string Name
        {
            get 
            { 
                return functionName; 
            }
        }

        /// @brief LantarioErfU core function
        /// \ingroup group_vba_vstatic
        /// @param rc here function result will be writen
        /// @param h h value
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode poiner to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister ignored
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return Number of successfull calculated distribution value(-s) in rc array. 0 if error. For Dll functions different from 1 or 0 - value as a ptr on the text buffer for log error messages.  If error code is 0 the function results are undefined
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErf_Core(out double rc, double h, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// @brief Provide rc double array with values generated from Erf distribution function
        /// \ingroup group_vba_vstatic
        /// @param rc pointer on array where distrib results will be set
        /// @param rc_len expected number of generated values (no of elements in rc)
        /// @param h h value
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode poiner to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister id of the twister which this distribution should use. If < 0 then last active twister will be used
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return number of sucessfully generated elements in rc. Can return 0 if error occured. In this case error_bufer contain error message
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErfArray_Core(double[] rc, int rc_len, double h, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Slot indexes here must match those Evaluate reads.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Reference lets Evaluate return a number, an error text or a range.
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
        private string functionName = "LantarioErfU";
        /// <summary>
        /// One buffer shared by all calls of this function; it is read only after a native call
        /// returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];     //if previous error message was too long don't forget to update this value

        /// <summary>
        /// Coerces h and U, applies the optional bounds and shift, then samples one value or fills
        /// the output range through the native core.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pBoundsMode = null;
            // h is a scalar, so it is coerced instead of read as an array; a value that cannot be
            // coerced is reported before any native call.
            double h = 0;
            if (!Utils.coerce_to_double(parameters[0], ref h))
                return "Error: h is not valid";

            // -1 is the native "generate a new U" marker and is kept when U is absent or blank.
            double dbl_param = -1;

            if (parameters.Count >= BaseParametersCount + 1)
            {//U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dbl_param))
                        return "Error: U is not valid";
            }

            // Parsed only when at least one argument follows U.
            if (parameters.Count > BaseParametersCount + 1)
            {//shutter & bounds

                pBoundsMode = new CDistrExtendedParams(parameters, BaseParametersCount); //return type not known in this place. we need to cast to double before return
                // A parsing failure returns its own error text and stops here.
                if (!pBoundsMode.ReflectDistribBounds())
                {
                    return pBoundsMode.Error;
                }

                // When a fixed U applies and a static value is ready, it is returned without
                // sampling.
                if (pBoundsMode.IsAllowedFixedTwister())        //if allowed (no range) and not exact shift than we can return static value
                    if (pBoundsMode.IsStaticValue())
                        return pBoundsMode.GetStaticValue();        //prepared Static value (CParamElem::eValueType::tDbl)
            }

            int out_rows, out_cols;
            // One output cell selects the scalar core; any other count selects the array core.
            int out_cells_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);

            byte res = 0;

            if (1 == out_cells_cnt)
            {
                double rc = 0;
                // Null pointers here mean no bounds and no shift.
                if (null == pBoundsMode)
                    res = LantarioErf_Core(out rc, h, ref dbl_param, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift is passed only when UseShiftValue is set.
                    res = LantarioErf_Core(out rc, h, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                    pBoundsMode = null;
                }

                // On 0 rc is undefined, so the buffered message is returned.
                if (0 == res)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue are infinity markers from the native side.
                if (double.MaxValue == rc)
                    return Utils.INFINITE_POSITIVE;
                if (double.MinValue == rc)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            //generated more than 1 value
            double[] outputs = new double[out_cells_cnt];
            // outputs length and rc_len are both out_cells_cnt.
            if (null == pBoundsMode)
                res = LantarioErfArray_Core(outputs, out_cells_cnt, h, ref dbl_param, null, null, null, null, -1, error_buffer);
            else
            {
                res = LantarioErfArray_Core(outputs, out_cells_cnt, h, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                pBoundsMode = null;
                }

            // On failure the contents of outputs are discarded.
            if (0 == res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //transfer it to output array
            var cellValues = new CellValue[out_rows, out_cols];
            // Row-major fill: idx equals j * out_cols + i.
            int idx = 0;
            for (int j = 0; j < out_rows; j++)
            {
                for (int i = 0; i < out_cols; i++)
                    cellValues[j, i] = Utils.return_distrib_value(outputs[idx++]);
            }
            return cellValues;
        }

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
