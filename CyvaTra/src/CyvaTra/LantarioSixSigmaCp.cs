/*
 * Defines a volatile DevExpress spreadsheet function that passes a data value, a lower and an
 * upper bound, and an optional simulation ID to a native routine, then returns the routine's
 * number or its error text. Evaluate first checks that the formula fills one cell. It reads the
 * first argument either as a reference, keeping its A1 address, or as a plain value. It then
 * validates the optional ID and the bounds, and makes the native call with the formula's own cell
 * address.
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
    public class LantarioSixSigmaCp : ICustomFunction
    {
        /// <summary>
        /// Static, so one buffer serves every instance and call of this class. The native routine
        /// writes its error message here, and ReturnErrorStr reads it back after a failed call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// A return of 1 means success with the result in rc. Any other value means error_buffer
        /// holds the failure text. bValidData and AllSimuls are passed as 0/1 integers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaCp_LIBCore", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSixSigmaCp_LIBCore(out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbUpper, Int32 idSimul, Int32 AllSimuls, byte[] error_buffer = null, Int32 error_len = 0);
        /// <summary>
        /// Count of required arguments. An argument at this index is the optional simulation ID, so
        /// the value must match the non-optional entries in functionParameters.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly string functionName = "LantarioSixSigmaCp";
        private readonly ParameterInfo[] functionParameters;
        public LantarioSixSigmaCp()
        {
			// Blank cells are not converted to zero by the engine, which leaves coerce_to_double
			// to judge them.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Volatile makes the engine recalculate this function on every recalculation, not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Rejects array entry because the native call yields one value for one output cell.
			int cellcount = Utils.GetOutputCellsCount(ref context);
			if (cellcount != 1)
				return (ParameterValue)"Error: LantarioSixSigmaCp cannot be used as an array function";

			// Defaults: no reference name, data treated as valid, simulation 1, and allSimuls 1
			// until a valid ID switches it to 0.
			string infName = "";
			double dbData = Double.NaN;
			int validData = 1;
			int simID = 1;
			int allSimuls = 1;

			// Exceptions while reading the range are swallowed. Whatever infName and dbData held
			// before the throw is kept.
			if (parameters[0].IsRange)
			{ //Reference
				try {
					infName = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbData)) validData = 0;}
				catch { ; }
			}
			else 
			{ //Value. Must be number
				// A failed coercion does not stop evaluation. It only sends validData 0, and the
				// native side decides how to treat the value.
				if (!Utils.coerce_to_double(parameters[0], ref dbData)) validData = 0;
			}

			// For example, an ID of 3 gives simID 3 and allSimuls 0. An ID of 0 fails the >0 test,
			// and a non-integral ID fails the rounding check. Exceptions here are swallowed, which
			// leaves the defaults in place.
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

			double dbLower = 0.0;
			// The bounds are checked after the ID, so an invalid ID is reported before an invalid
			// bound.
			if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return (ParameterValue)"Error: Lower parameter is not valid";
			double dbUpper = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref dbUpper)) return (ParameterValue)"Error: Upper parameter is not valid";
			double dbTmp;
			int col;
			int row;
		 	string strFncRef;
			// strFncRef, the address of the formula's top-left cell, tells the native library
			// which call this is.
			if (!Utils.GetTopLeftOutputCell(out strFncRef, out col, out row, ref context)) return (ParameterValue)"Error: invalid reference";
			
			byte bError = LantarioSixSigmaCp_LIBCore(out dbTmp, strFncRef, infName, validData, dbData, dbLower, dbUpper, simID, allSimuls, error_buffer, 200);
 			if (bError == 1) return (ParameterValue)dbTmp;

 			// Any status other than 1 turns the text in the shared buffer into the cell's string
 			// result.
 			return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
		}

		/// <summary>
		/// The same name is returned for every culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
