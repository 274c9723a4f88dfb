/*
 * Computes a two-parameter distribution on a and b as a DevExpress spreadsheet custom function
 * whose values come from native entry points in an imported library. Evaluate reads a and b, then
 * an optional U in the following slot, and sends any later arguments to CDistrExtendedParams. That
 * object can return an error or a fixed static value early. The size of the output range from
 * Utils decides between a scalar native call and an array native call. Failures are reported as
 * text from the static error_buffer, a single buffer shared across every evaluation of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    //============ MODELRISK =====================================================
    //============ RECIPROCAL DISTRIBUTION =======================================
    public class LantarioReciprocalU : ICustomFunction
    {

        //====== TO EASILY CHANGE PARAMETERS TYPE ================================
        private readonly ParameterInfo[] functionParameters;
        //========================================================================

        //===== Declare input precedent parameters ===============================
        public static int BaseParametersCount = 2;
        //========================================================================

        public LantarioReciprocalU()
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
        private string functionName = "LantarioReciprocalU";
        //============================================================================

        //========================= ModelRisk_CoreForLIB.dll ===================
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocal_Core(out double rc, double a, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Multi-cell form: rc is a buffer the caller sizes, with rc_len giving its length.
        /// Evaluate uses it so a block of cells is produced in one native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioReciprocalArray_Core(double[] rc, int rc_len, double a, double b, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        //============ TO EASILY CHANGE PARAMETERS TYPE ======================
        public string Name { get { return functionName; } }
        /// <summary>
        /// Seven slots: a, b, U, then four optional arguments for extended handling.
        /// </summary>
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// Reference allows Evaluate to return a scalar, a message string, or a two-dimensional
        /// CellValue array.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Non-volatile: it recalculates only when its precedents change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        //====================================================================

        //============ MAIN EXECUTION ROUTINE ================================

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];//====== MODELRISK CONSTANTS ====

        /// <summary>
        /// Indexes 0 and 1 hold a and b, index 2 holds U, and index 3 onward is extended, as set by
        /// BaseParametersCount of 2. Validation failures return strings shown in the cell.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            //===== Declare C-Object (proxy) variables ===========================
            CDistrExtendedParams Dextended = null;
            //====================================================================

            //===== Check FIRST parameters - IT CAN BE A SCALAR OR REFERENCED ====
            double a = 0;
            // a is checked before b, so a bad a hides any problem with b. No ordering between a
            // and b is enforced here; that is left to the native routine.
            if (!Utils.coerce_to_double(parameters[0], ref a)) return "Error: a is not valid";
            double b = 0;
            if (!Utils.coerce_to_double(parameters[1], ref b)) return "Error: b is not valid";
            //======================================================================

            //===== CHECK OTHER INPUT VARIABLES E.G. REQUIRED U ====================            
            double U = -1;
            // Needs at least 3 arguments; otherwise U remains -1 and extended handling is skipped.
            // A U slot left missing also keeps -1.
            if (parameters.Count >= BaseParametersCount + 1)
            {

                //=====  LOAD U-PARAMETER ==========================================
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return "Error: U is not valid";

                //===== READ-OUT EXTENDED FUNCTIONS IF ANY IS REQUIRED ==============
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Reached only with at least 4 arguments; the list and BaseParametersCount go
                    // in, and the last argument is false.
                    Dextended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bounds failure returns the object's Error string before the generator is
                    // touched.
                    if (!Dextended.ReflectDistribBounds()) return Dextended.Error;
                    // If a fixed twister is allowed and the arguments make the value static, that
                    // value is returned as is.
                    if (Dextended.IsAllowedFixedTwister())
                        if (Dextended.IsStaticValue())
                            return Dextended.GetStaticValue();
                }

            }
            //======================================================================


            //=============== EVALUATE MODELRISK GENERATOR ========================= 
            int sliceRows = 1;
            int sliceCols = 1;
            // The context supplies the calling range's rows and columns; their cell count selects
            // the path below.
            int slice_size = Utils.GetOutputCellsCount(out sliceRows, out sliceCols, ref context);

            // The native calls return nonzero on success, so 0 stands for failure.
            byte fail = 0;
            if (slice_size == 1)//=====  SINGLE VALUE OUTPUT ========================
            {
                double rc = 0;
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioReciprocal_Core(out rc, a, b, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Bounds mode, min and max are taken from Dextended; the shift array is passed
                    // only with UseShiftValue set, otherwise null, and the twister id stays -1.
                    fail = LantarioReciprocal_Core(out rc, a, b, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    // Releases the reference once its arrays have been handed to the native call.
                    Dextended = null;
                }

                // A zero byte means failure; ReturnErrorStr builds the message from error_buffer,
                // the buffer passed to the call.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Sentinel mapping: exact double.MaxValue becomes INFINITE_POSITIVE and exact
                // double.MinValue becomes INFINITE_NEGATIVE, before is_infinity catches any
                // remaining infinite value as INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;//=== 1.797693E+308 ===
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;//=== -1.797693E+308 ===
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;//===== SUCCESS ================================
            }
            else//=====  ARRAY OUTPUT - SINGLE-CALL VERSION =========================
            {
                // One double per output cell, for example 9 for a 3 by 3 range.
                double[] result_vector = new double[slice_size];
                if (Dextended == null)//===== STANDART (NO EXTENDED FUNCTIONS) =====
                    fail = LantarioReciprocalArray_Core(result_vector, slice_size, a, b, ref U, null, null, null, null, -1, error_buffer);
                else//===== NONSTANDART (THERE ARE EXTENDED FUNCTIONS ==============
                {
                    // Same mapping as the scalar call, with the buffer and its length prepended.
                    fail = LantarioReciprocalArray_Core(result_vector, slice_size, a, b, ref U, Dextended.pBoundsMode, Dextended.pMin, Dextended.pMax, Dextended.UseShiftValue ? Dextended.pShift : null, -1, error_buffer);
                    Dextended = null;
                }

                // Any failure discards the buffer contents and returns only the error message.
                if (fail == 0)//===== SOME ERROR HAPPENED ========================
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Row-major copy: j changes fastest while z counts through the buffer, so in a 2
                // by 2 range result_vector[2] lands in results[1,0]. Each double passes through
                // return_distrib_value.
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
            // Returns the same name for every culture.
            return functionName;
        }

    }
    //============ END OF MODELRISK =========================================

}
