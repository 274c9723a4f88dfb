/*
 * Exposes a second volatile spreadsheet function whose argument handling matches
 * LantarioSimProbability step for step but which returns the complement of the native result. It
 * calls LantarioSimProbability.LantarioSimProbability_LIBCore with the same inputs and, on
 * success, returns 1 - rc, passing NaN back unchanged. This class has its own static error buffer,
 * separate from the one in LantarioSimProbability and shared by all instances of this class. That
 * buffer receives the native error text, which Utils.ReturnErrorStr turns into the returned
 * string.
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
    // LantarioSimProbabilityD formula for DEVELOPER version (internal procedure)  = 1-LantarioSimProbability();
    //-----------------------------------------------------------------------------------------------
    public class LantarioSimProbabilityD : ICustomFunction
    {
        #region ICustomFunction Members
             
        /// <summary>
        /// Static and separate from LantarioSimProbability's buffer, so this function's native
        /// message is read from this class's own array.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Same count of required arguments as LantarioSimProbability: data and x.
        /// </summary>
        public static int BaseParametersCount = 2;
        
        public LantarioSimProbabilityD()
        {
            // Same three arguments as LantarioSimProbability: data cell, x and an optional
            // simulation ID. Empty cells are not turned into zero.
            functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
           };
        }

        string functionName = "LantarioSimProbabilityD";
        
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
        /// Volatile: recomputed on every spreadsheet recalculation.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // A single numeric result is produced, so a multi-cell array formula is refused.
            if (Utils.GetOutputCellsCount(ref context) != 1)
            {
                return "Error: LantarioSimProbabilityD cannot be used as an array function";
            }

            string data_ref_A1 = "";
            double data_val = Double.NaN;
            double x = Double.NaN;
            int bValidData = 1;
            int idSimul = -1;
            int AllSimuls = 1;

            // A range passes its A1 text to the native call as strVarRef. For a plain value the
            // reference stays empty, and only the number and its validity flag are sent.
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
                // x must read as a number. A false result and an exception give the same error
                // text, so a bad x never reaches the native call.
                if (!Utils.coerce_to_double(parameters[1], ref x))
                {
                    return "Error: x value is not valid";
                }
            }
            catch
            {
                return "Error: x value is not valid";
            }

            // The optional third argument switches the native call from all simulations (AllSimuls
            // 1, idSimul -1) to one simulation. The value must be numeric, an integer within 1e-10
            // and at least 1; for example, 3 gives idSimul 3 and AllSimuls 0.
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
            // The calling cell's top-left reference identifies this formula to the native routine;
            // an invalid one stops evaluation before the native call.
            if (!Utils.GetTopLeftOutputCell(out strFncRef, out topleftrow, out topleftcol, ref context)) { return "Error: invalid reference"; }

            double rc;
            // Uses the same native core as LantarioSimProbability. Only the result is
            // post-processed here.
            byte ret_val2 = LantarioSimProbability.LantarioSimProbability_LIBCore(out rc, strFncRef, data_ref_A1, bValidData, data_val, x, idSimul, AllSimuls, error_buffer, 200, 0);
            if (1 == ret_val2)
            {
                // Worked example: a native rc of 0.25 is returned as 0.75, while NaN is returned
                // as NaN.
                if (Double.IsNaN(rc)) return rc; else return (1.0 - rc);
            }
            else
            {
                // On failure the message comes from this class's own error_buffer, the array that
                // was handed to the native call.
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
