/*
 * Computes a distribution defined by min, max and paired value and weight arrays as a DevExpress
 * spreadsheet custom function, delegating to native entry points in an imported library. Evaluate
 * reads min and max, turns the third and fourth arguments into double arrays through CDigitsArray,
 * and requires both arrays to have the same length. It then reads an optional U and, if more
 * arguments follow, builds CDistrExtendedParams, which can return an error or a static value
 * early. The calling range's shape from Utils picks the scalar or array native call. Failures come
 * back as text from the static error_buffer, which every evaluation of this class shares.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    //============ MODELRISK =====================================================
    //============ RELATIVE DISTRIBUTION =========================================
    public class LantarioRelativeU : ICustomFunction
    {

        //====== TO EASILY CHANGE PARAMETERS TYPE ================================
        private readonly ParameterInfo[] functionParameters;
        //========================================================================
        
        //===== Declare input precedent parameters ===============================
        public static int BaseParametersCount = 4;//4
        //========================================================================

        public LantarioRelativeU()
        {
            //====== TO EASILY CHANGE PARAMETERS TYPE ============================
            functionParameters = new ParameterInfo[]
            {
                //===== First, 4 input parameters =============================
                new ParameterInfo( ParameterType.Reference ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Reference ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.ArrayOfReference ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.ArrayOfReference ) { ConvertEmptyValueToZero = false },
                //===== U parameter ===========================================
                new ParameterInfo( ParameterType.Reference ) { ConvertEmptyValueToZero = false },
                //=============================================================
                new ParameterInfo( ParameterType.Reference, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Reference, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Reference, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },
                new ParameterInfo( ParameterType.Reference, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false },

            };
        }

        //===== Function Name ========================================================
        private string functionName = "LantarioRelativeU";
        //============================================================================

        //========================= ModelRisk_CoreForLIB.dll ===================

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRelative_Core(out double rc, double min, double max, double[] values, int values_count, double[] weights, int weights_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array form: rc is a caller-sized buffer of length rc_len. The weights array is passed
        /// into the slot this signature names probabilities, with its count beside it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRelativeArray_Core(double[] rc, int rc_len, double min, double max, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        //============ TO EASILY CHANGE PARAMETERS TYPE ======================
        public string Name { get { return functionName; } }
        /// <summary>
        /// Nine slots: min, max, the values and weights arrays (declared ArrayOfReference so ranges
        /// can be passed), U, then four optional arguments.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Reference return type, since Evaluate may return a number, an error string or a
        /// CellValue block.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Not volatile: it recalculates only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        //====================================================================

        //============ MAIN EXECUTION ROUTINE ================================

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];//====== MODELRISK CONSTANTS ====

        /// <summary>
        /// BaseParametersCount is 4, so indexes 0 to 3 are min, max, values and weights, index 4 is
        /// U, and index 5 onward is extended. All rejections return strings that the cell shows as
        /// text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            //===== Declare C-Object (proxy) variables ===========================
            CDistrExtendedParams Dextended = null;
            //====================================================================

            //===== Check FIRST parameters - IT CAN BE A SCALAR OR REFERENCED ====
            double min = 0;
            // min and max are only coerced; their ordering against each other or against the
            // values is not checked here.
            if (!Utils.coerce_to_double(parameters[0], ref min)) return "Error: min is not valid";
            double max = 0;
            if (!Utils.coerce_to_double(parameters[1], ref max)) return "Error: max is not valid";
            // Converts the values range into a flat double array and its count; failure returns
            // the values message before weights are looked at.
            if (!CDigitsArray.InitArray(parameters[2], out double[] values_array, out int values_count, false))
                return "Error: values is not valid";
            // Same conversion for weights, with the same false flag.
            if (!CDigitsArray.InitArray(parameters[3], out double[] weights_array, out int weights_count, false))
                return "Error: weights is not valid";
            // Lengths must match, because each value is paired with the weight at the same index.
            // For example, 3 values with 2 weights stop here with this message, before U is read.
            if(!(values_count==weights_count)) return "Error: Values and weights arrays must be same size";
            //======================================================================

            //===== CHECK OTHER INPUT VARIABLES E.G. REQUIRED U ====================            
            double U = -1;
            // Requires at least 5 arguments; otherwise U stays -1 and extended handling is
            // skipped. A U slot that is present but missing keeps -1 too.
            if (parameters.Count >= BaseParametersCount + 1)
            {

                //=====  LOAD U-PARAMETER ==========================================
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";

                //===== READ-OUT EXTENDED FUNCTIONS IF ANY IS REQUIRED ==============
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when an argument follows U, which means 6 or more in total; the
                    // third argument is false.
                    Dextended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bounds failure returns Dextended.Error before any native call.
                    if (!Dextended.ReflectDistribBounds()) return Dextended.Error;
                    // When a fixed twister is allowed and the value is static, it is returned
                    // without running the generator or using the arrays.
                    if (Dextended.IsAllowedFixedTwister())
                        if (Dextended.IsStaticValue())
                            return Dextended.GetStaticValue();
                }

            }
            //======================================================================


            //=============== EVALUATE MODELRISK GENERATOR ========================= 
            int sliceRows = 1;
            int sliceCols = 1;
            // The context gives rows, columns and cell count of the calling range; a count of 1
            // takes the scalar path.
            int slice_size = Utils.GetOutputCellsCount(out sliceRows, out sliceCols, ref context);

            // Nonzero from the native call means success; 0 means failure.
            byte fail = 0;
            if (slice_size == 1)//=====  SINGLE VALUE OUTPUT ========================
            {
                double rc = 0;
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioRelative_Core(out rc, min, max, values_array, values_count, weights_array, weights_count, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Both arrays go in with their counts; bounds mode, min and max come from
                    // Dextended, the shift array only when UseShiftValue is set (otherwise null),
                    // and the twister id is -1.
                    fail = LantarioRelative_Core(out rc, min, max, values_array, values_count, weights_array, weights_count, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    // Releases the reference after the native call has used its arrays.
                    Dextended = null;
                }

                // A zero byte means the native call failed; its message is read from error_buffer,
                // the buffer passed as the last argument.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Exact double.MaxValue and double.MinValue are mapped to INFINITE_POSITIVE and
                // INFINITE_NEGATIVE first; any other infinite value then becomes INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;//=== 1.797693E+308 ===
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;//=== -1.797693E+308 ===
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;//===== SUCCESS ================================
            }
            else//=====  ARRAY OUTPUT - SINGLE-CALL VERSION =========================
            {
                // One slot per output cell, for example 10 for a 5 by 2 range.
                double[] result_vector = new double[slice_size];
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioRelativeArray_Core(result_vector, slice_size, min, max, values_array, values_count, weights_array, weights_count, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Same arguments as the scalar call, with the output buffer and its length in
                    // front.
                    fail = LantarioRelativeArray_Core(result_vector, slice_size, min, max, values_array, values_count, weights_array, weights_count, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    Dextended = null;
                }

                // On failure the buffer is dropped and only the error text goes back.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Filled row-major from the flat buffer: in a 5 by 2 range, result_vector[3] lands
                // in results[1,1].
                CellValue[,] results = new CellValue[sliceRows, sliceCols];
                int z = 0;
                // Each double passes through return_distrib_value on its way into the cell grid.
                for (int i = 0; i < sliceRows; i++)
                    for (int j = 0; j < sliceCols; j++)
                        results[i, j] = Utils.return_distrib_value(result_vector[z++]);

                return results;//===== SUCCESS ================================
            }

        }

        //================ END OF MAIN EXECUTION ROUTINE =====================

        //============= Function Name In Excel Language ==========
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The name does not vary with culture.
            return functionName;
        }

    }
    //============ END OF MODELRISK =========================================

}
