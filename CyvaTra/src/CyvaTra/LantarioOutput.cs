/*
 * Registers the calling cell with the native model as an output variable, as a spreadsheet custom
 * function that works only while Simulation.g_TestOutputsMode is set. Evaluate follows the same
 * path as LantarioInput: single-cell check, optional name, units, range-name and position
 * arguments, packed row/column key, then RV_AddModelVariable_ExcelStyleW, here with the input flag
 * 0. Two steps differ. Simulation.m_OutputRefsSet is consulted so each cell reference is
 * registered once. A "¤" in the number format is turned into "$" before the format string is
 * built. A successful registration is recorded in both m_OutputRefsList and m_OutputRefsSet.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;

namespace CyvaTra
{
    public class LantarioOutput : ICustomFunction
    {
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Four optional reference arguments (name, units, range name, position in range); empty
        /// values are not converted to 0, so they can be seen as missing.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new [] {
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
        };
        /// <summary>
        /// Native import; Unicode marshals the strings as UTF-16 and Cdecl names the export's
        /// calling convention.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern int RV_AddModelVariable_ExcelStyleW(ulong ModelPtr, int bInput, string csRef, string name, string units = "", string range_name = "", int position_in_range = 0, long PosInSheet = 0, string cswCellFormat = "");

        private string functionName = "LantarioOutput";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Outside test-outputs mode nothing is registered and the cell shows 0.
            if (!Simulation.g_TestOutputsMode)
                return 0;

            if (1 != Utils.GetOutputCellsCount(ref context))
            {
                //The function must have exactly 1 cell
                return "Error: LantarioOutput cannot be used as an array function";
            }

            int row, col;
            string strRef = Utils.GetCallingRef(ref context);
            Cell cell;
            // Any exception while reading the calling cell becomes an error text.
            try
            {
                row = context.Row;
                col = context.Column;
                cell = context.Sheet[row, col];
            }
            catch
            {
                return "Error: invalid reference";
            }

            string xlRef = "";
            if (!Utils.cell_to_str(out xlRef, ref cell))
                return "Error: invalid reference";

            // A later recalculation of an already registered cell returns 0 here without calling
            // the native model again. The set is filled only after a successful native call, so a
            // failed registration is tried again on the next evaluation.
            if (Simulation.m_OutputRefsSet.Contains(xlRef))
                return 0;

            // Same packing as LantarioInput: row in the high 32 bits, column in the low 32, e.g.
            // row 3, column 5 gives 12884901893.
            long ixlCell = (System.Int64)row << 32 | (System.UInt32)(col);

            int nParamsCount = parameters.Count;
            string sName = "";
            string sUnits = "";
            string sRangeName = "";
            int nPosInRange = 0;
            string sCellFormat = "";

            // Each argument is read only when present and not missing; otherwise the empty string
            // or 0 default is sent.
            if (nParamsCount > 0)
                if (!Utils.param_is_missing(parameters[0]))
                    if (!Utils.coerce_to_string(parameters[0], ref sName))
                        return "Error: Name must be a string";

            if (nParamsCount > 1)
                if (!Utils.param_is_missing(parameters[1]))
                    if (!Utils.coerce_to_string(parameters[1], ref sUnits))
                        return "Error: Units must be a string";

            if (nParamsCount > 2)
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_string(parameters[2], ref sRangeName))
                        return "Error: CellRange Name must be a string";

            if (nParamsCount > 3)
                if (!Utils.param_is_missing(parameters[3]))
                {
                    double tmpPos = 0;
                    if (!Utils.coerce_to_double(parameters[3], ref tmpPos))
                        return "Error: PosInRange must be a string";

                    Utils.round_if_its_integer_core(ref tmpPos);
                    // Truncates any fraction left after the rounding call and clamps values above
                    // Int32.MaxValue, so 5e9 becomes 2147483647.
                    nPosInRange = tmpPos <= System.Int32.MaxValue ? ((int)tmpPos) : (System.Int32.MaxValue);
                }

            int nCellFormat = Simulation.detect_custom_var_type(ref cell);

            string sCurrentFormat = cell.NumberFormat;
            // Example: a format "#,##0.00 ¤" becomes "#,##0.00 $" before it is joined with the
            // type code.
            if (sCurrentFormat.IndexOf("¤") > (-1))
            {
                //French find "¤" and replace with "$"
                sCurrentFormat = sCurrentFormat.Replace("¤", "$");
            }

            // Type code and number format joined by "&&", e.g. "0&&0.00".
            sCellFormat = $"{nCellFormat}&&{sCurrentFormat}";

            int nSuccess = RV_AddModelVariable_ExcelStyleW(Simulation.m_ModelPtr, 0, strRef, sName, sUnits, sRangeName, nPosInRange, ixlCell, sCellFormat);

            // The list keeps the order of registration; the set serves the duplicate check above.
            if (nSuccess != 0)
            {
                Simulation.m_OutputRefsList.Add(xlRef);
                Simulation.m_OutputRefsSet.Add(xlRef);
            }

            return 0;
        }
    }
}
