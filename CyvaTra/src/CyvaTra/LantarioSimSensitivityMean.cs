/*
 * Exposes a volatile spreadsheet array function that asks a native routine for a table of
 * per-input results for one data cell, then lays that table out over the calling range. Evaluate
 * reads the data cell, a bin count, an optional simulation ID and an optional caption flag, and
 * checks the height of the calling range. It then hands the native routine a flat buffer of three
 * doubles per output row. Each returned triple holds a variable index and two numbers. The index
 * is turned into a name through the current simulation container, and each row is written as name,
 * Low, High and rank. The static error buffer and Caption array are shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Runtime;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet.Commands;
using System.Globalization;

namespace CyvaTra
{
	// ModelRisk's Simulation functions
    // LantarioSimSensitivity 

    public class LantarioSimSensitivityMean : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// The caller sizes result as rows*3 and passes rows as output_rows; inputs_cnt comes back
        /// as the number of triples reported. Bins is 64-bit here, so the Int32 bin count is
        /// widened on the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimSensitivityMean_LIBCore(
           double[] result,
            Int32 output_rows,
            out int inputs_cnt,
            string strFncRef,
            string strVarRef,
            int bValidData,
            double target_data,
            Int64 Bins,
            int idSimul,
            int AllSimuls,
            byte[] error_buffer = null,
            int error_len = 0
            );

        /// <summary>
        /// These two helpers use cdecl, unlike the stdcall LIBCore entry point. A return of 0 from
        /// SIM_GetCurrentSimulationContainer is treated as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SIM_GetCurrentSimulationContainer(out IntPtr pSC);
        /// <summary>
        /// A return of 1 means pVarName points at a name that CMRString.IntPtrToString can read;
        /// any other value leaves the name cell empty.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte SIM_GetVarName(IntPtr pSC, int IndexVar, out IntPtr pVarName);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Header row written across the first four columns when the caption flag is set. Its order
        /// matches the columns filled for each row: name, result[i*3+1], result[i*3+2], rank.
        /// </summary>
        static string[] Caption = { "Input Name", "Low", "High", "Rank" };
        
        private readonly ParameterInfo[] functionParameters;



        public LantarioSimSensitivityMean()
        {
            // Arguments: data cell, bin count, optional simulation ID and optional caption flag.
            functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
           };
        }

        string functionName = "LantarioSimSensitivityMean";
        
        public string Name
        {
            get { return functionName; }
        }

        #endregion



        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Returns an array, so there is no single-output-cell check here; the height of the
        /// calling range decides how many rows are filled.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }

        Boolean IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string data_ref_A1 = "";
            double data_val = Double.NaN;
            int bValidData = 1;
            int idSimul = -1;
            int AllSimuls = 1;
            Int32 Bins = 0;
            bool retRanges = false;

            if (parameters[0].IsRange)
            {
                try
                {
                    data_ref_A1 = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data_val)) { bValidData = 0; }
                }
                catch { }
            }
            else
                if (!Utils.coerce_to_double(parameters[0], ref data_val)) { bValidData = 0; }

            try
            {
                // The bin count only has to convert through coerce_to_int; its value is passed to
                // the native call as entered.
                if (!Utils.coerce_to_int(parameters[1], ref Bins))
                {
                    return "Error: NumBins must be a valid integer > 0";
                }
            }
            catch
            {
                return "Error: percentile value is not valid";
            }

            if (parameters.Count > 2)
            {
                try
                {
                    // A missing third argument keeps idSimul at -1 and AllSimuls at 1, which lets
                    // the caption flag be given as the fourth argument while the ID is skipped.
                    if (!Utils.param_is_missing(parameters[2]))
                    {
                        double tmpD = -1;
                        if (!Utils.coerce_to_double(parameters[2], ref tmpD)) return "Error: Simulation ID must be a valid integer >0";
                        if (1 != Utils.round_if_its_integer_core(ref tmpD, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                        idSimul = (int)(tmpD);
                        if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                        AllSimuls = 0;
                    }
                }
                catch { }
            }

            if (parameters.Count > 3)
            {
                try
                {
                    // retRanges stays false unless GetDefaultArgBool sets it; an exception here is
                    // swallowed.
                    Utils.GetDefaultArgBool(parameters[3], ref retRanges);
                }
                catch { }
            }

            int rows, cols;
            Utils.GetOutputCellsCount(out rows, out cols, ref context);
            // With the caption row the range needs at least two rows, one header and one data row.
            // Without it, one row is enough.
            if (retRanges)
            {
                if (rows <= 1) return "Error: this array function must cover a height > 1 rows";
            }
            else
            {
                if (rows < 1) return "Error: this array function must cover a height >= 1 rows";
            }

            string strFncRef;
            // The calling reference comes from GetCallingRef here, not from GetTopLeftOutputCell
            // as in the single-value functions.
            if (!Utils.GetCallingRef(out strFncRef, ref context)) return "Error: Invalid reference";

            // Three doubles per output row: result[i*3] is the variable index, and result[i*3+1]
            // and result[i*3+2] are the Low and High values. For rows = 4 this is 12 doubles.
            Double[] result = new Double[rows*3];
            Int32 d_rows_count; //number of result
            byte ret_val2 = LantarioSimSensitivityMean_LIBCore(result, rows, out d_rows_count, strFncRef, data_ref_A1, bValidData, data_val, Bins, idSimul, AllSimuls, error_buffer, 200);
            if (1 == ret_val2)
            {

                // At least four columns are allocated even when the range is narrower. If the
                // range is wider, columns after the fourth stay empty.
                CellValue[,] dummy_values = new CellValue[rows, Math.Max(cols, 4)];
                // When the native side reports no rows, the empty array is returned without the
                // caption row.
                if (d_rows_count > 0)
                {
                        IntPtr pSC;
                        //Get Caption vector with the variable names
                        if (SIM_GetCurrentSimulationContainer(out pSC) == 0) return "Error: invalid parameters";

                        if (retRanges)
                        {
                            for (int i = 0; i < 4; ++i) { dummy_values[0, i] = Caption[i]; }                        
                        }        
                        // The rows written are limited by both the space under the optional header
                        // and the count reported. Example: rows 5 with captions and d_rows_count
                        // 10 gives cnt = min(4, 10) = 4, filling rows 1 to 4 with ranks 1 to 4.
                        // Without captions and with d_rows_count 2, cnt = min(5, 2) = 2, and rows
                        // 2 to 4 stay empty.
                        int cnt = Math.Min(rows - (retRanges ? 1 : 0), d_rows_count);
                        string strTmp = "";
                        for (int i = 0; i < cnt; ++i)
                        {
                            int i2 = i + (retRanges ? 1 : 0);

                            strTmp = "";                            
                            IntPtr pVarName;
                            // The index is stored as a double and cast to int. If the name lookup
                            // fails, the name cell is an empty string and the rest of the row is
                            // still written.
                            if (1 == SIM_GetVarName(pSC, (int)result[i * 3], out pVarName))
                            {                                       
                                    strTmp = CMRString.IntPtrToString(pVarName);                              
                            }
                            dummy_values[i2, 0] = strTmp;
                            dummy_values[i2, 1] = result[i * 3 + 1];
                            dummy_values[i2, 2] = result[i * 3 + 2];
                            // Rank is the 1-based position in the order the native routine
                            // returned the triples; it is not computed from Low or High here.
                            dummy_values[i2, 3] = i+1;
                        }
                }

                return dummy_values;
            }
            else
            {
                // On a failed native call the whole array is replaced by the error text from the
                // static buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
        }

        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

    }
}
