/*
 * Exposes a volatile single-cell spreadsheet function that sends a data cell, a target value, a
 * below flag and an optional simulation ID to the native LantarioSimSemiStdev_LIBCore routine.
 * Evaluate checks each argument in turn and returns an error string at the first bad one. It
 * converts the boolean flag to 1 or 0 for the native call. A successful call whose result is NaN
 * is shown as the text N/A rather than a number. A failed call returns the message the native code
 * wrote into this class's static error buffer.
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
    // LantarioSimSemiStdev 

    public class LantarioSimSemiStdev : ICustomFunction
    {
        #region ICustomFunction Members

        /// <summary>
        /// Below is an int here, so the managed bool is mapped to 1 or 0 before the call. A return
        /// of 1 means rc holds the result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimSemiStdev_LIBCore(out double rc, string strFncRef, string strVarRef,
            int bValidData, double data, double TargetValue, int Below, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0, int SaveDataOnly = 0);
            
        /// <summary>
        /// Shared by every instance and evaluation of this class; the native call writes its
        /// message here, and ReturnErrorStr reads it after a failure.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        
        public LantarioSimSemiStdev()
        {
            // Four arguments: data cell, target value, below flag and optional simulation ID. The
            // ID therefore sits at index 3 here, not at index 2.
            functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
           };
        }

        string functionName = "LantarioSimSemiStdev";
        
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
        /// Volatile, so the value is recomputed on every recalculation.
        /// </summary>
        Boolean IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // Only one output cell is allowed because the native call yields a single double.
            if (Utils.GetOutputCellsCount(ref context) != 1)
            {
                return "Error: LantarioSimSemiStdev cannot be used as an array function";
            }

            string data_ref_A1 = "";
            double data_val = Double.NaN;
            double x = Double.NaN;
            bool below = false;
            // This flag starts at 0 and is raised to 1 only after the data value reads as a
            // number. Any failure along the way, including an exception in the range branch,
            // leaves it at 0.
            int bValidData = 0;
            int idSimul = -1;
            int AllSimuls = 1;

            // A range argument contributes its A1 reference text as strVarRef as well as its
            // value; a plain value sends no reference.
            if (parameters[0].IsRange)
            {
                try
                {
                    data_ref_A1 = parameters[0].RangeValue.GetReferenceA1();
                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data_val)) { bValidData = 1; }
                }
                catch { }
            }
            else
                if (Utils.coerce_to_double(parameters[0], ref data_val)) { bValidData = 1; }


            // The target value x is required, and a non-numeric value ends evaluation with an
            // error string before any native call.
            if (!Utils.coerce_to_double(parameters[1], ref x))
            {
                return "Error: Target value is not valid";
            }

            // The third argument goes through coerce_to_bool; true later becomes Below = 1 and
            // false becomes 0.
            if (!Utils.coerce_to_bool(parameters[2], ref below))
            {
                return "Error: Below value is not valid";
            }

            // An ID given at index 3 must be numeric, an integer within 1e-10 and at least 1. For
            // example, 2 selects simulation 2 and clears AllSimuls. Because AllSimuls is cleared
            // last, an exception here leaves the call covering all simulations.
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
            // The top-left output cell's reference is what the native routine receives as
            // strFncRef.
            if (!Utils.GetTopLeftOutputCell(out strFncRef, out topleftrow, out topleftcol, ref context)) { return "Error: invalid reference"; }

            double rc;
            byte ret_val2 = LantarioSimSemiStdev_LIBCore(out rc, strFncRef, data_ref_A1, bValidData, data_val, x, below ? 1 : 0, idSimul, AllSimuls, error_buffer, 200, 0);
            if (1 == ret_val2)
            {
                // A NaN result is turned into the text N/A, so the cell shows a string instead of
                // a numeric NaN.
                if (Double.IsNaN(rc)) return "N/A"; else return rc;

            }
            else
            {
                // Error text comes from the static buffer the native call just wrote into.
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
