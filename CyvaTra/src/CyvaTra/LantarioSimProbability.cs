/*
 * Registers a volatile spreadsheet function that sends one data cell, a numeric x and an optional
 * simulation ID to the native LantarioSimProbability_LIBCore routine, and returns that routine's
 * double result. Evaluate checks its inputs in a fixed order: single output cell, data value, x,
 * simulation ID, then the calling cell reference. It returns an error string at the first check
 * that fails and otherwise makes one P/Invoke call. The native routine signals failure through its
 * byte return code and writes its message into the static error buffer, which Utils.ReturnErrorStr
 * turns into the returned text. LantarioSimProbabilityD calls the same native entry point.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet.Commands;
using System.Globalization;

namespace CyvaTra
{
	// ModelRisk's Distribution Function for Simulation Outputs
    //-----------------------------------------------------------------------------------------------
    // LantarioSimProbability 
    //-----------------------------------------------------------------------------------------------
    public class LantarioSimProbability : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Native entry point, called with stdcall and Unicode strings. A return of 1 means rc
        /// holds the result; any other value means error_buffer holds a message. Evaluate always
        /// passes SaveDataOnly as 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimProbability_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data, double x, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0, int SaveDataOnly = 0);

        private readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Static, so every instance and evaluation of this class shares one buffer. The native
        /// call writes into it, and ReturnErrorStr reads it right after a failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts the two required arguments in functionParameters; the third one is optional.
        /// </summary>
        public static int BaseParametersCount = 2;
        
        public LantarioSimProbability()
        {
            // Argument order is data cell, x, then an optional simulation ID. Empty cells are not
            // converted to zero, so an empty data cell reaches coerce_to_double as empty rather
            // than as 0.
            functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
           };
        }

        string functionName = "LantarioSimProbability";
        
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

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        /// <summary>
        /// Volatile, so the engine recomputes this cell on every recalculation, not only when its
        /// arguments change.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The result is one value, so a formula entered over more than one output cell is
            // rejected.
            if (Utils.GetOutputCellsCount(ref context) != 1)
            {
                return "Error: LantarioSimProbability cannot be used as an array function";
            }

            string data_ref_A1 = "";
            double data_val = Double.NaN;
            double x = Double.NaN;
            // Starts at 1 and drops to 0 when the data value cannot be read as a number. The
            // native call still goes ahead in that case.
            int bValidData = 1;
            int idSimul = -1;
            int AllSimuls = 1;

            // A range argument supplies both its A1 reference text, which is passed as strVarRef,
            // and its value. A plain value leaves data_ref_A1 empty.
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
                if (!Utils.coerce_to_double(parameters[1], ref x))
                {
                    return "Error: percentile value is not valid";
                }
            }
            catch
            {
                    return "Error: percentile value is not valid";
            }

            // An explicit simulation ID must read as a number and pass the integer check with
            // tolerance 1e-10; tmpD is passed by ref, so the check can adjust it before the cast.
            // It must also be at least 1, so 0 or -2 are rejected. AllSimuls is cleared last, so
            // if anything in this block throws, the call falls back to all simulations.
            if (parameters.Count > 2)
            {
                try
                {
                    double tmpD = -1;
                    if (!Utils.coerce_to_double(parameters[2], ref tmpD)) return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref tmpD, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)(tmpD);
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch { }
            }

            int topleftrow, topleftcol;
            string strFncRef;
            // The calling cell's reference goes to the native call as strFncRef; the row and
            // column outputs are not used here.
            if (!Utils.GetTopLeftOutputCell(out strFncRef, out topleftrow, out topleftcol, ref context)) { return "Error: invalid reference"; }

            double rc;
            byte ret_val2 = LantarioSimProbability_LIBCore(out rc, strFncRef, data_ref_A1, bValidData, data_val, x, idSimul, AllSimuls, error_buffer, 200, 0);
            // Only a return value of 1 counts as success, and rc is then returned as is, NaN
            // included.
            if (1 == ret_val2)
            {
                return rc;
            }
            else
            {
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
