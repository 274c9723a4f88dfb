/*
 * Defines a volatile DevExpress spreadsheet function that passes a data value, a single upper
 * bound, and an optional simulation ID to a native routine. It returns the routine's number or its
 * error text. Evaluate rejects array entry and reads the first argument as a reference (with its
 * A1 address) or as a value. It validates the optional third argument as a positive whole-number
 * ID, checks the upper bound at index 1, and calls the native entry point with the formula's own
 * cell address.
 */
using System;
using System.Globalization;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.Intrinsics;
using System.Runtime;
using System.Runtime.CompilerServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


using Microsoft.Win32;
using NLog;
using NLog.Targets;
using NLog.Config;
using static System.Runtime.InteropServices.JavaScript.JSType;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioSixSigmaCpkUpper : ICustomFunction
    {
        /// <summary>
        /// One static buffer per class, reused on every call. It receives the native error message
        /// when the call fails.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Takes an upper bound only. A return of 1 means rc holds the result, and any other value
        /// means error_buffer has the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaCpkUpper_LIBCore", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSixSigmaCpkUpper_LIBCore(out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbUpper, Int32 idSimul, Int32 AllSimuls, byte[] error_buffer = null, Int32 error_len = 0);
        /// <summary>
        /// Two required arguments, so the optional simulation ID is at index 2.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly string functionName = "LantarioSixSigmaCpkUpper";
        private readonly ParameterInfo[] functionParameters;
        public LantarioSixSigmaCpkUpper()
        {
			// Blank cells are not converted to zero, so coerce_to_double decides how to treat
			// them.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Volatile: the engine recalculates it every time.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Multi-cell entry is refused because the native call returns a single value.
			int cellcount = Utils.GetOutputCellsCount(ref context);
			if (cellcount != 1)
				return (ParameterValue)"Error: LantarioSixSigmaCpkUpper cannot be used as an array function";

			// These defaults stand unless overwritten. allSimuls becomes 0 only after a valid ID
			// is accepted.
			string infName = "";
			double dbData = Double.NaN;
			int validData = 1;
			int simID = 1;
			int allSimuls = 1;

			// An exception from the range is swallowed, and values assigned before it stay as they
			// are.
			if (parameters[0].IsRange)
			{ //Reference
				try {
					infName = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbData)) validData = 0;}
				catch { ; }
			}
			else 
			{ //Value. Must be number
				// Bad data is not an error here. validData 0 passes the decision to the native
				// routine.
				if (!Utils.coerce_to_double(parameters[0], ref dbData)) validData = 0;
			}

			// Trace: an argument of 4 gives simID 4 and allSimuls 0. An argument of 0 is rejected
			// by the >0 check. Exceptions here leave the defaults unchanged.
			if (parameters.Count > BaseParametersCount)
			{
				try 
				{
					double dbTmpID = -1.0;
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dbTmpID)) return (ParameterValue)"Error: Simulation ID must be a valid integer >0";
					if (1 != Utils.round_if_its_integer_core(ref dbTmpID, 0.0000000001)) return (ParameterValue)"Error: Simulation ID must be a valid integer >0";

					simID = (int)dbTmpID;
					if (1 > simID) return (ParameterValue)"Error: Simulation ID must be a valid integer >0";

					allSimuls = 0;
				}
				catch { ; }
			}

			double dbUpper = 0.0;
			// In this variant, index 1 holds the upper bound.
			if (!Utils.coerce_to_double(parameters[1], ref dbUpper)) return (ParameterValue)"Error: Upper parameter is not valid";
			double dbTmp;
			int col;
			int row;
		 	string strFncRef;
			// The top-left output cell's address is passed as strFncRef to identify this formula
			// instance.
			if (!Utils.GetTopLeftOutputCell(out strFncRef, out col, out row, ref context)) return (ParameterValue)"Error: invalid reference";
			
			byte bError = LantarioSixSigmaCpkUpper_LIBCore(out dbTmp, strFncRef, infName, validData, dbData, dbUpper, simID, allSimuls, error_buffer, 200);
 			if (bError == 1) return (ParameterValue)dbTmp;

 			// A status other than 1 sends the buffered native error text back as the cell's
 			// result.
 			return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
		}

		/// <summary>
		/// Culture is ignored when returning the name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
