/*
 * Computes a two-parameter distribution (alpha, beta) as a DevExpress spreadsheet custom function,
 * passing the work to native entry points in an imported library. Evaluate reads alpha and beta,
 * then optionally U from the next argument. If any arguments follow U, it wraps them in
 * CDistrExtendedParams, which can end the call early with an error or a static value. It then asks
 * Utils for the shape of the output range and calls either the single-value or the array entry
 * point. A zero return byte becomes error text read from the static error_buffer, which every
 * evaluation of this class shares.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    //============ MODELRISK =====================================================
    //============ POLYA DISTRIBUTION ============================================
    public class LantarioPolyaU : ICustomFunction
    {

        //====== TO EASILY CHANGE PARAMETERS TYPE ================================
        private readonly ParameterInfo[] functionParameters;
        //========================================================================

        //===== Declare input precedent parameters ===============================
        public static int BaseParametersCount = 2;
        //========================================================================

        public LantarioPolyaU()
        {
            //====== TO EASILY CHANGE PARAMETERS TYPE ============================
            functionParameters = new ParameterInfo[]
            {
                //===== First, 2 input parameters =============================
                new ParameterInfo( ParameterType.Reference ) { ConvertEmptyValueToZero = false },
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
        private string functionName = "LantarioPolyaU";
        //============================================================================

        //========================= ModelRisk_CoreForLIB.dll ===================
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolya_Core(out double rc, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array variant of the call above: it takes a caller-allocated buffer rc with its length
        /// rc_len. Evaluate uses it when the formula spans several cells, so the whole block comes
        /// from one native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPolyaArray_Core(double[] rc, int rc_len, double alpha, double beta, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        //============ TO EASILY CHANGE PARAMETERS TYPE ======================
        public string Name { get { return functionName; } }
        /// <summary>
        /// Seven slots: alpha, beta, U, then four optional arguments that Evaluate hands on to
        /// CDistrExtendedParams.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Declared as Reference because Evaluate can return a number, an error string or a
        /// two-dimensional CellValue array.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Not volatile, so the result is recomputed when its inputs change rather than on every
        /// recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        //====================================================================

        //============ MAIN EXECUTION ROUTINE ================================

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];//====== MODELRISK CONSTANTS ====

        /// <summary>
        /// Argument positions follow BaseParametersCount: indexes 0 and 1 are alpha and beta, index
        /// 2 is U, and index 3 onward is extended. Every failure path returns a plain string, which
        /// the cell then shows in place of a number.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            //===== Declare C-Object (proxy) variables ===========================
            CDistrExtendedParams Dextended = null;
            //====================================================================

            //===== Check FIRST parameters - IT CAN BE A SCALAR OR REFERENCED ====
            double alpha = 0;
            // Checks run in order, so with both alpha and beta invalid only the alpha message
            // comes back.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: alpha is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta is not valid";
            //======================================================================

            //===== CHECK OTHER INPUT VARIABLES E.G. REQUIRED U ====================            
            double U = -1;
            // True when the U slot exists, meaning at least 3 arguments. With only alpha and beta,
            // U keeps -1 and no extended arguments are read. A U slot that is present but missing
            // also leaves U at -1.
            if (parameters.Count >= BaseParametersCount + 1)
            {

                //=====  LOAD U-PARAMETER ==========================================
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";

                //===== READ-OUT EXTENDED FUNCTIONS IF ANY IS REQUIRED ==============
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when at least one argument follows U; it receives the full list
                    // plus BaseParametersCount, and truncation is turned off for this function.
                    Dextended = new CDistrExtendedParams(parameters, BaseParametersCount, allow_truncations: false);
                    // A failed bounds step returns the object's own Error text before any native
                    // call is made.
                    if (!Dextended.ReflectDistribBounds()) return Dextended.Error;
                    // When a fixed twister is allowed and the extended arguments describe a static
                    // value, that value is returned directly and the generator never runs.
                    if (Dextended.IsAllowedFixedTwister())
                        if (Dextended.IsStaticValue())
                            return Dextended.GetStaticValue();
                }

            }
            //======================================================================


            //=============== EVALUATE MODELRISK GENERATOR ========================= 
            int sliceRows = 1;
            int sliceCols = 1;
            // Reads the rows and columns of the range the formula occupies from the context; the
            // returned count picks the single or array path below.
            int slice_size = Utils.GetOutputCellsCount(out sliceRows, out sliceCols, ref context);

            // The native calls signal success with a nonzero byte, so 0 would read as failure if
            // no call assigned it.
            byte fail = 0;
            if (slice_size == 1)//=====  SINGLE VALUE OUTPUT ========================
            {
                double rc = 0;
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioPolya_Core(out rc, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Bounds mode, min and max always come from Dextended, but the shift array
                    // goes in only when UseShiftValue is set; otherwise the native side gets null.
                    // The twister id is always -1 here.
                    fail = LantarioPolya_Core(out rc, alpha, beta, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    // Drops the local reference once its arrays have been handed to the native
                    // call.
                    Dextended = null;
                }

                // A zero byte means the native call failed; the message is read back from
                // error_buffer, the static buffer that was passed in.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Extreme doubles become Utils infinity markers: exact double.MaxValue and
                // double.MinValue are checked first, then any true infinity via is_infinity. For
                // example, rc equal to double.MaxValue returns INFINITE_POSITIVE, not the raw
                // number.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;//=== 1.797693E+308 ===
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;//=== -1.797693E+308 ===
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;//===== SUCCESS ================================
            }
            else//=====  ARRAY OUTPUT - SINGLE-CALL VERSION =========================
            {

                // One slot per output cell, for example 6 for a formula spanning 2 rows by 3
                // columns.
                double[] result_vector = new double[slice_size];
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioPolyaArray_Core(result_vector, slice_size, alpha, beta, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Same argument mapping as the single-value call, with the buffer and its
                    // length added in front.
                    fail = LantarioPolyaArray_Core(result_vector, slice_size, alpha, beta, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    Dextended = null;
                }

                // On failure the buffer is discarded and only the error text is returned.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // The copy is row-major: z walks the flat buffer while j runs fastest, so in a 2
                // by 3 range result_vector[4] lands in results[1,1]. Each value passes through
                // return_distrib_value before it becomes a cell.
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
            // The same name is returned whatever the culture.
            return functionName;
        }

    }
    //============ END OF MODELRISK =========================================

}
