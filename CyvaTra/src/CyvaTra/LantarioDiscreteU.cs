using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /** @class LantarioDiscreteU<br>
     * User-defined function in MSExcel for specific distribution
     */
    public class LantarioDiscreteU : ICustomFunction
    {
        /** if LantarioXXXXU has 2 constant parameters in the editor yet; usually Values and Probabilities arrays ( Histo and Step are 3; YprobA is 4)) */
        public static int BaseParametersCount = 2; /**< no of constant parameters for distrib in the editor yet (Values and probabilities in the editor yet) */
        /// <summary>
        /// Parameter layout the spreadsheet engine uses for this function: slots 0 and 1 are the
        /// value and probability arrays, slot 2 (index BaseParametersCount) is U, and the trailing
        /// optional slots are passed on to CDistrExtendedParams.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Empty cells are not converted to zero, so a blank argument stays distinguishable from an
        /// explicit 0 and can be treated as missing.
        /// </summary>
        public LantarioDiscreteU()
        {
            functionParameters = new ParameterInfo[] { 
              new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 0
              new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 1
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},  //parameter 2
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
              new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }
        
        /// <summary>
        /// The same name is returned here and by GetName, so the function is registered under one
        /// name for every culture.
        /// </summary>
        public string Name
        {
            get 
            { 
                return functionName; 
            }
        }

        /// @brief LantarioDiscreteU core function
        /// \ingroup group_vba_vdiscrete
        /// @param rc here function result will be writen
        /// @param values Array of accounted values X(i). If a value in this array is not present in probabilities the final probability for this value is equal 0
        /// @param values_count size of values array
        /// @param probabilities Array of coresponding probabilities for values
        /// @param probabilities_count size of probabilities array
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode pointer to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister ignored
        /// @param error_bufer pointer on the text buffer for log error messages
        /// @return Number of successfull calculated distribution value(-s) in rc array. 0 if error. For Dll functions different from 1 or 0 - value as a ptr on the text buffer for log error messages.  If error code is 0 the function results are undefined
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscrete_Core(out double rc, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// @brief Provide rc double array with values generated from discrete distribution function
        /// \ingroup group_vba_vdiscrete
        /// @param rc pointer on array where distrib results will be set
        /// @param rc_len expected number of generated values (no of elements in rc)
        /// @param values Array of accounted values X(i). If a value in this array is not present in probabilities the final probability for this value is equal 0
        /// @param values_count size of values array
        /// @param probabilities Array of coresponding probabilities for values
        /// @param probabilities_count size of probabilities array
        /// @param fixed_U  this value pass directly to external distributions funtion. Can be -1 (in this case will be endered new pseudo-randomly generated U)
        /// @param pBoundsMode pointer to analytical integer, set Min/Max bounds mode. if equals NULL then will be used NoBounds mode. Pointer Bounds mode content: 0-no bounds; 1-left; 2-right; 3-both.
        /// @param pMin pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pMax pointer to double array respectivelly for left/right bounds. Setup it in NULL if BoundsMode is set to NoBounds
        /// @param pShiftValue pointer to double analytical value which defines shift for whole distribution. NULL if no shifting expected
        /// @param idTwister id of the twister which this distribution should use. If < 0 then last active twister will be used
        /// @param error_bufer Pointer to the error buffer. can be NULL (set NULL only if you know that function will not report any errors)
        /// @return number of sucessfully generated elements in rc. Can return 0 if error occured. In this case error_bufer contain error message
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteArray_Core(double[] rc, int rc_len, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// The engine reads this array to know how many arguments are accepted and which are
        /// required; it must stay in step with the indexes read in Evaluate.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Declared as Reference so Evaluate can return a single number, an error text or a whole
        /// CellValue range through one return type.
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
        /// Must match the name the spreadsheet formulas use, because both Name and GetName return
        /// it.
        /// </summary>
        private string functionName = "LantarioDiscreteU";
        /// <summary>
        /// Static, so every call of this function type writes into the same 400-byte buffer;
        /// ReturnErrorStr reads it only after a native call has returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];     //if previous error message was too long don't forget to update this value

        /// <summary>
        /// Validates the arrays and U, takes the optional bounds and shift, then calls the
        /// single-value native core for a one-cell output or the array core for a multi-cell range,
        /// and returns a number, an error text or a CellValue range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null when no arguments follow U; the native calls then get null bounds, min,
            // max and shift, which selects the no-bounds, no-shift mode.
            CDistrExtendedParams pBoundsMode = null;
            double[] values;
            int values_cnt;
            // Both arrays are converted before any native call, so an invalid array is reported as
            // text and never reaches the native engine.
            if (!CDigitsArray.InitArray(parameters[0], out values, out values_cnt))
                return "Error: values is not valid";

            double[] probabilities;
            int probabilities_cnt;
            if (!CDigitsArray.InitArray(parameters[1], out probabilities, out probabilities_cnt))
                return "Error: probabilities is not valid";

            // The native core takes the two arrays with separate counts; rejecting a mismatch here
            // keeps values and probabilities paired one to one, e.g. 3 values with 2 probabilities
            // is refused.
            if (values_cnt != probabilities_cnt)
                return "Error: Values and Probabilities arrays must be same size";

            // -1 is the value the native core takes as "draw a new pseudo-random U"; it is kept
            // when U is absent or blank.
            double dbl_param = -1;

            // Runs only when the U slot exists; a blank U keeps the -1 default instead of failing
            // coercion.
            if (parameters.Count >= BaseParametersCount + 1)
            {//U
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dbl_param))
                        return "Error: U is not valid";
            }

            // Strictly greater: only when at least one argument follows U are the bounds and shift
            // parsed from index BaseParametersCount onward.
            if (parameters.Count > BaseParametersCount + 1)
            {//shutter & bounds

                pBoundsMode = new CDistrExtendedParams(parameters, BaseParametersCount); //return type not known in this place. we need to cast to double before return
                // Bounds must be reflected first; if this fails its Error text is returned, and
                // the static-value check below is never reached.
                if (!pBoundsMode.ReflectDistribBounds())
                {
                    return pBoundsMode.Error;
                }

                // When a fixed U applies and the result is a known static value, it is returned
                // without any native call.
                if (pBoundsMode.IsAllowedFixedTwister())        //if allowed (no range) and not exact shift than we can return static value 
                    if (pBoundsMode.IsStaticValue())
                        return pBoundsMode.GetStaticValue();        //prepared Static value (CParamElem::eValueType::tDbl)
            }

            int out_rows, out_cols;
            // The size of the range the formula fills decides the path: exactly one cell uses the
            // single-value core, any other count uses the array core.
            int out_cells_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);

            byte res = 0;

            // Single-cell path: one native call writes a single value into rc.
            if (1 == out_cells_cnt)
            {
                double rc = 0;
                // No extended parameters: pass nulls for bounds, min, max and shift, and -1 so the
                // native side picks the twister.
                if (null == pBoundsMode)
                    res = LantarioDiscrete_Core(out rc, values, values_cnt, probabilities, probabilities_cnt, ref dbl_param, null, null, null, null, -1, error_buffer);
                else
                {
                    // Shift is passed only when UseShiftValue is set; null here tells the native
                    // core not to shift the distribution.
                    res = LantarioDiscrete_Core(out rc, values, values_cnt, probabilities, probabilities_cnt, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                    // The extended parameters are no longer needed after the native call, so the
                    // reference is dropped.
                    pBoundsMode = null;
                }

                // A result of 0 means the native call failed and rc is undefined, so only the
                // message in error_buffer is returned.
                if (0 == res)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The native side reports infinities as double.MaxValue and double.MinValue; these
                // are turned into the text the sheet shows for positive and negative infinity.
                if (double.MaxValue == rc)
                    return Utils.INFINITE_POSITIVE;
                if (double.MinValue == rc)
                    return Utils.INFINITE_NEGATIVE;
                // Any remaining infinite value, not caught by the two markers above, is returned
                // as the generic infinity text.
                if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            //generated more than 1 value
            double[] outputs = new double[out_cells_cnt];
            // Multi-cell path: outputs is sized to the range, and out_cells_cnt is passed as
            // rc_len so the native core fills at most that many values.
            if (null == pBoundsMode)
                res = LantarioDiscreteArray_Core(outputs, out_cells_cnt, values, values_cnt, probabilities, probabilities_cnt, ref dbl_param, null, null, null, null, -1, error_buffer);
            else
            {
                // Same argument handling as the single-cell call: the shift is passed only when
                // UseShiftValue is set.
                res = LantarioDiscreteArray_Core(outputs, out_cells_cnt, values, values_cnt, probabilities, probabilities_cnt, ref dbl_param, pBoundsMode.pBoundsMode, pBoundsMode.pMin, pBoundsMode.pMax, pBoundsMode.UseShiftValue ? pBoundsMode.pShift : null, -1, error_buffer);
                pBoundsMode = null;
            }
            // On 0 the contents of outputs are not used; only the error text is returned.
            if (0 == res)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            //transfer it to output array
            var cellValues = new CellValue[out_rows, out_cols];
            // Fills the range row by row: in a 2x3 range, outputs[4] goes to row 1, column 1,
            // since idx equals j * out_cols + i.
            int idx = 0;
            for (int j = 0; j < out_rows; j++)
            {
                for (int i = 0; i < out_cols; i++)
                    cellValues[j, i] = Utils.return_distrib_value(outputs[idx++]);
            }
            return cellValues;
        }

        /// <summary>
        /// The culture is ignored; every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
