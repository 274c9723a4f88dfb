/*
 * Exposes a volatile single-cell spreadsheet function that reads a data cell, a target value, a
 * below flag and an optional simulation ID, then calls the native LantarioSimSemiVariance_LIBCore
 * routine once. Each argument is checked in order, and the first one that fails to convert returns
 * an error string. Conversion exceptions for the target and the flag are caught and reported with
 * the same text as a failed conversion. On success a NaN result becomes the text N/A. On failure
 * the message the native routine wrote into this class's static error buffer is returned through
 * Utils.ReturnErrorStr.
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
	// ModelRisk's Simulation functions
    // LantarioSimSemiVariance 
    //-----------------------------------------------------------------------------------------------

    public class LantarioSimSemiVariance : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Same shape as the semi-stdev entry point: Below is passed as an int, and a return of 1
        /// means rc holds the result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimSemiVariance_LIBCore(out double rc, string strFncRef, string strVarRef,
            int bValidData, double data, double TargetValue, int Below, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0, int SaveDataOnly = 0);
            
        /// <summary>
        /// One static buffer shared by every instance and evaluation of this class, written by the
        /// native call and read back on failure.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        
        public LantarioSimSemiVariance()
        {
            // Four arguments: data cell, target value, below flag and optional simulation ID at
            // index 3. Empty cells are not converted to zero.
            functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
           };
        }

        string functionName = "LantarioSimSemiVariance";
        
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
        /// Volatile, so the cell is recomputed on every recalculation rather than only when its
        /// inputs change.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The native call yields one double, so a formula spanning several output cells is
            // refused up front.
            if (Utils.GetOutputCellsCount(ref context) != 1)
            {
                return "Error: LantarioSimSemiVariance cannot be used as an array function";
            }

            string data_ref_A1 = "";
            double data_val = Double.NaN;
            double x = Double.NaN;
            bool below = false;
            // Starts at 1 and is cleared only when the data value fails to read as a number. The
            // native call is still made with the flag at 0.
            int bValidData = 1;
            int idSimul = -1;
            int AllSimuls = 1;

            // For a range, both the A1 text (sent as strVarRef) and the cell value are taken; for
            // a plain value only the value is sent.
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

            // A false result and an exception from coerce_to_double both end in the same error
            // text, so a bad target never reaches the native call.
            try
            {
                if (!Utils.coerce_to_double(parameters[1], ref x))
                {
                    return "Error: Target value is not valid";
                }
            }
            catch
            {
                return "Error: Target value is not valid";
            }

            // The flag is converted the same way, and both failure paths return one message. A
            // true value is later sent as Below = 1.
            try
            {
                if (!Utils.coerce_to_bool(parameters[2], ref below))
                {
                    return "Error: Below value is not valid";
                }
            }
            catch 
            {
                return "Error: Below value is not valid";
            }

            // A simulation ID given at index 3 must be numeric, an integer within 1e-10 and at
            // least 1, so 0 and -1 are rejected. AllSimuls is cleared only after all checks pass,
            // so an exception keeps the call on all simulations.
            if (parameters.Count > 3)
            {
                try
                {
                    double tmpD = -1;
                    if (!Utils.coerce_to_double(parameters[3], ref tmpD)) return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref tmpD, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)tmpD;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch { }
            }

            int topleftrow, topleftcol;
            string strFncRef;
            // The top-left output cell reference is sent as strFncRef so the native routine can
            // tell which formula is calling.
            if (!Utils.GetTopLeftOutputCell(out strFncRef, out topleftrow, out topleftcol, ref context)) { return "Error: invalid reference"; }

            double rc;
            // x is sent as TargetValue and below as 1 or 0.
            byte ret_val2 = LantarioSimSemiVariance_LIBCore(out rc, strFncRef, data_ref_A1, bValidData, data_val, x, below ? 1 : 0, idSimul, AllSimuls, error_buffer, 200, 0);
            if (1 == ret_val2)
            {
                // NaN from a successful call is shown as the string N/A; any other double is
                // returned as a number.
                if (Double.IsNaN(rc)) return "N/A"; else return rc;

            }
            else
            {
                // The returned text is whatever the native call wrote into error_buffer.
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
