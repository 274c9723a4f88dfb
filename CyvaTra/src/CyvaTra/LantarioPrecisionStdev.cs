/*
 * Implements the volatile spreadsheet function LantarioPrecisionStdev(data, Precision, Confidence,
 * [idSimul]). It passes one variable's current value, a precision and a confidence level to a
 * native routine, then shows the condition flag it returns and, in a two-cell range, its estimate.
 * Evaluate checks the output shape and then parses the optional simulation ID. In test-outputs
 * mode it only registers the formula cell with the native side and stops there. Otherwise it
 * validates the remaining arguments and makes one native call; failures come back as text from the
 * class's static error buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioPrecisionStdev : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success, with the estimate and condition code in the out parameters; any
        /// other value means error_buffer holds a message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",EntryPoint = "LantarioPrecisionStdev_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioPrecisionStdev_LIBCore(out double rc_Estimated, out int rc_Condition, string strFncRef,
            string strVarRef, int bValidData, double data, 
            double Precision, double Confidence, int idSimul, int AllSimuls,
            byte[] error_buffer = null, int error_len = 0);

        /// <summary>
        /// Used only in test-outputs mode to register the formula cell with a function type and
        /// simulation ID. It is declared Cdecl, unlike the StdCall entry above, so each declaration
        /// must match its own export.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "AddPrecisionFuncInfo_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode,
    CallingConvention = System.Runtime.InteropServices.CallingConvention.Cdecl)]
        public static extern void AddPrecisionFuncInfo_LIBCore(string strFncRef, int nFuncType, int idSimul);

        private string functionName = "LantarioPrecisionStdev";

        /// <summary>
        /// ConvertEmptyValueToZero is false on every parameter, so a blank cell is not silently
        /// turned into 0 before coercion.
        /// </summary>
        public LantarioPrecisionStdev()
        {
            //LantarioPrecisionStdev(data, Precision, Confidence, [idSimul])
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Volatile, so the spreadsheet recalculates it on every calculation pass, not only when an
        /// argument changes.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Shared by every evaluation of this class; the native call writes its message here and
        /// ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 2;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int nRows, nCols;
            int output_count = Utils.GetOutputCellsCount(out strRef, out nRows, out nCols, ref context);

            // Only a single cell (flag) or two cells (flag plus estimate) are valid, and any other
            // size fails before any argument is read.
            if (1 != output_count && 2 != output_count) return CPrecisionInfo.AREA_ERROR;

            string strVarRef = "";
            double varData = double.NaN;
	        int bValidData = 1;

            // The defaults mean all simulations; a valid ID switches to that one simulation.
            int idSimul = 1, AllSimuls = 1;
            double confidence = double.NaN;
            double precision = double.NaN;

            int pf_type = 1;
            double rc_est;
            int rc_cond;
            byte bres;

            //Simulation ID if needed
            if (parameters.Count > 3) //Simulation ID
            {
                // For example, 3 gives idSimul = 3 and AllSimuls = 0, while 0 or -2 return the
                // error text. An exception is swallowed, and AllSimuls stays 1 because it is
                // assigned last.
                try
                {
                    double rsimul = -1;
                    if (!Utils.coerce_to_double(parameters[3], ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)rsimul;
                    if (idSimul < 1) return $"Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch { }
            }

            // This check comes after the ID so the registration carries it, and before data
            // validation, which this mode never needs; the cell shows FALSE.
            if (Simulation.g_TestOutputsMode == true)
            {
                AddPrecisionFuncInfo_LIBCore(strRef, pf_type, idSimul);
                return false;
            }
    
	        //Validate data
            if (parameters[0].IsRange)
            {
                // A cell reference sends both its A1 address and its value. A non-numeric value
                // only clears bValidData, and the native call still runs.
                try
                {
                    strVarRef=parameters[0].RangeValue.GetReferenceA1();
	                if (!Utils.coerce_to_double(parameters[0].RangeValue.Value,ref varData)) 
                    {
                        bValidData = 0;
                    }
                }
                catch {}
            }
            else
            {
                if (!Utils.coerce_to_double(parameters[0],ref varData)) 
                {
                    bValidData = 0;
                }
            }

            //validate precision
            if (!Utils.coerce_to_double(parameters[1],ref precision))
            {
                // Unlike the data argument, an unreadable precision or confidence stops evaluation
                // with a message.
                return "Error: Precision is not valid";
            }

            //validate confidence
            if (!Utils.coerce_to_double(parameters[2],ref confidence)) 
            {
                return "Error: Confidence is not valid";
            }

            // rc_est and rc_cond are read only when bres is 1.
            bres = LantarioPrecisionStdev_LIBCore(out rc_est, out rc_cond, strRef, strVarRef, bValidData, varData, precision, confidence, idSimul, AllSimuls, error_buffer, 200);
            if (1 == bres)
            {
                //scalar
                if (1 == output_count)
                {
                    // A single cell shows TRUE only when the condition code is 1; any other code
                    // shows FALSE.
                    return (1 == rc_cond);
                }
                else if(2 == nRows)
                {
                    //vertical result - column vector
                    CellValue[,] ret_buffer = new CellValue [2, 1];
                    // With two rows the condition goes on top and the estimate below it; for
                    // example, rc_cond = 1 with rc_est = NaN shows TRUE over Unknown.
                    ret_buffer[0, 0] = (1 == rc_cond);
                    if (double.IsNaN(rc_est)) ret_buffer[1, 0] = "Unknown";
                    else ret_buffer[1, 0] = rc_est;
                    return ret_buffer;
                }
                else
                {
                    //horizontal result - row vector
                    CellValue[,] ret_buffer = new CellValue[1, 2];
                    // Reached for two cells in one row (nRows = 1): the condition is on the left
                    // and the estimate on the right, with the same Unknown rule.
                    ret_buffer[0, 0] = (1 == rc_cond);
                    if (double.IsNaN(rc_est)) ret_buffer[0, 1] = "Unknown";
                    else ret_buffer[0, 1] = rc_est;
                    return ret_buffer;
                }
            }
            else
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
