/*
 * Computes a one-parameter distribution with scale-like input b as a DevExpress spreadsheet custom
 * function backed by native entry points in an imported library. Evaluate reads b, then an
 * optional U at the next index, and any arguments after U go into CDistrExtendedParams. That
 * object may return an error or a static value before the generator runs. Otherwise the output
 * range shape from Utils picks a single-value call or an array call. A zero return byte becomes
 * error text taken from the static error_buffer shared by all evaluations of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    //============ MODELRISK =====================================================
    //============ RAYLEIGH DISTRIBUTION =========================================
    public class LantarioRayleighU : ICustomFunction
    {

        //====== TO EASILY CHANGE PARAMETERS TYPE ================================
        private readonly ParameterInfo[] functionParameters;
        //========================================================================
        
        //===== Declare input precedent parameters ===============================
        public static int BaseParametersCount = 1;
        //========================================================================

        public LantarioRayleighU()
        {
            //====== TO EASILY CHANGE PARAMETERS TYPE ============================
            functionParameters = new ParameterInfo[]
            {
                //===== First, mandatory number of input parameters ===========
                new ParameterInfo( ParameterType.Reference ) { ConvertEmptyValueToZero = false },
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
        private string functionName = "LantarioRayleighU";
        //============================================================================

        //========================= ModelRisk_CoreForLIB.dll ===================
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleigh_Core(out double rc, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array entry point: the caller allocates rc and passes its length rc_len. It serves
        /// multi-cell formulas with one native call instead of one per cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioRayleighArray_Core(double[] rc, int rc_len, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        //============ TO EASILY CHANGE PARAMETERS TYPE ======================
        public string Name { get { return functionName; } }
        /// <summary>
        /// Six slots: b, U, then four optional extended arguments.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Reference covers the mixed results of Evaluate: a number, an error string, or a
        /// CellValue block.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Non-volatile, so the result is recomputed only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        //====================================================================

        //============ MAIN EXECUTION ROUTINE ================================

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];//====== MODELRISK CONSTANTS ====

        /// <summary>
        /// With BaseParametersCount of 1, index 0 is b, index 1 is U and index 2 onward is
        /// extended. Each rejection returns a string that appears in the cell as text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            //===== Declare C-Object (proxy) variables ===========================
            CDistrExtendedParams Dextended = null;
            //====================================================================

            //===== Check FIRST parameters - IT CAN BE A SCALAR OR REFERENCED ====
            double b = 0;
            // Only this coercion guards b; the range of b is left to the native routine.
            if (!Utils.coerce_to_double(parameters[0], ref b)) return "Error: b is not valid";
            //======================================================================

            //===== CHECK OTHER INPUT VARIABLES E.G. REQUIRED U ====================            
            double U = -1;
            // Holds for 2 or more arguments. With just b, U stays -1 and extended handling is
            // skipped. A present but empty U slot also keeps -1.
            if (parameters.Count >= BaseParametersCount+1)
            {

                //=====  LOAD U-PARAMETER ==========================================
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";

                //===== READ-OUT EXTENDED FUNCTIONS IF ANY IS REQUIRED ==============
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only if something follows U; the third argument is false, as in the
                    // other functions here.
                    Dextended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If bounds cannot be set up, the object's Error text is returned and nothing
                    // native is called.
                    if (!Dextended.ReflectDistribBounds()) return Dextended.Error;
                    // A static value short-circuits the generator, but only when a fixed twister
                    // is allowed.
                    if (Dextended.IsAllowedFixedTwister())
                        if (Dextended.IsStaticValue())
                            return Dextended.GetStaticValue();
                }

            }                       
            //======================================================================


            //=============== EVALUATE MODELRISK GENERATOR ========================= 
            int sliceRows = 1;
            int sliceCols = 1;
            // Rows, columns and total cell count of the calling range come from the evaluation
            // context; a count of 1 means a single-cell formula.
            int slice_size = Utils.GetOutputCellsCount(out sliceRows, out sliceCols, ref context);

            // Nonzero from the native call means success; 0 means failure.
            byte fail = 0;
            if (slice_size == 1)//=====  SINGLE VALUE OUTPUT ========================
            {
                double rc = 0;
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioRayleigh_Core(out rc, b, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // The shift array is sent only if UseShiftValue is set, otherwise null; bounds
                    // mode, min and max always come from Dextended, and the twister id is fixed at
                    // -1.
                    fail = LantarioRayleigh_Core(out rc, b, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    // The reference is released after the native call has used its arrays.
                    Dextended = null;
                }

                // On a zero byte the text comes from error_buffer, which the native call received
                // as its last argument.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Checked in this order: exact double.MaxValue gives INFINITE_POSITIVE, exact
                // double.MinValue gives INFINITE_NEGATIVE, and any other infinity gives
                // INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;//=== 1.797693E+308 ===
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;//=== -1.797693E+308 ===
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;//===== SUCCESS ================================
            }
            else//=====  ARRAY OUTPUT - SINGLE-CALL VERSION =========================
            {

                // Sized to the whole output range, for example 4 slots for a 4 by 1 column.
                double[] result_vector = new double[slice_size];
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioRayleighArray_Core(result_vector, slice_size, b, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Mirrors the single-value call, with the buffer and length passed first.
                    fail = LantarioRayleighArray_Core(result_vector, slice_size, b, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    Dextended = null;
                }

                // If the native call fails, nothing from the buffer is returned, only the error
                // text.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Filled row by row from the flat buffer: in a 3 by 2 range, result_vector[3] goes
                // to results[1,1]. return_distrib_value converts each double to a cell value.
                CellValue[,] results = new CellValue[sliceRows, sliceCols];
                int z = 0;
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
            // Culture is ignored; one name serves all locales.
            return functionName;
        }

    }
    //============ END OF MODELRISK =========================================

}
