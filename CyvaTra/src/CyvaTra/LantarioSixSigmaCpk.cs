/*
 * Defines a volatile DevExpress spreadsheet function that passes a data value, a lower and an
 * upper bound, and an optional simulation ID to a native routine, returning its number or error
 * text. Evaluate rejects multi-cell entry and reads the first argument as a reference (keeping its
 * A1 address) or as a value. It validates the optional fourth argument as a positive whole-number
 * ID, checks both bounds, and calls the native entry point with the formula's cell address. The
 * argument flow matches the other functions in this folder; only the native entry point differs.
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
    public class LantarioSixSigmaCpk : ICustomFunction
    {
        /// <summary>
        /// One static buffer shared by all evaluations of this class. The native routine fills it
        /// on failure and ReturnErrorStr converts it to text.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// A status of 1 means rc holds the result. Otherwise the failure text is in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaCpk_LIBCore", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSixSigmaCpk_LIBCore(out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbUpper, Int32 idSimul, Int32 AllSimuls, byte[] error_buffer = null, Int32 error_len = 0);
        /// <summary>
        /// Index of the optional simulation ID. It must equal the number of required entries in
        /// functionParameters.
        /// </summary>
        public static int BaseParametersCount = 3;

        private readonly string functionName = "LantarioSixSigmaCpk";
        private readonly ParameterInfo[] functionParameters;
        public LantarioSixSigmaCpk()
        {
			// Blank cells are not turned into zero by the engine, so coerce_to_double sees them as
			// they are.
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
        /// Marked volatile so the engine recalculates it on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Only a single output cell is accepted, since the native call returns one value.
			int cellcount = Utils.GetOutputCellsCount(ref context);
			if (cellcount != 1)
				return (ParameterValue)"Error: LantarioSixSigmaCpk cannot be used as an array function";

			// Starting state: no reference name, data valid, simulation 1, and allSimuls 1 unless
			// a valid ID is given.
			string infName = "";
			double dbData = Double.NaN;
			int validData = 1;
			int simID = 1;
			int allSimuls = 1;

			// A thrown exception here is ignored. Values assigned before it are kept, and
			// validData keeps its current value.
			if (parameters[0].IsRange)
			{ //Reference
				try {
					infName = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbData)) validData = 0;}
				catch { ; }
			}
			else 
			{ //Value. Must be number
				// An uncoercible value is still forwarded, with validData 0 telling the native
				// side it is not usable.
				if (!Utils.coerce_to_double(parameters[0], ref dbData)) validData = 0;
			}

			// Worked trace: a fourth argument of 2 gives simID 2 and allSimuls 0. A value of -1
			// fails the >0 check. A non-integral value fails the rounding check first. Exceptions
			// inside fall back to the defaults.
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
			// The bounds are validated after the ID, so ID errors take precedence.
			if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return (ParameterValue)"Error: Lower parameter is not valid";
			double dbUpper = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref dbUpper)) return (ParameterValue)"Error: Upper parameter is not valid";
			double dbTmp;
			int col;
			int row;
		 	string strFncRef;
			// The formula's top-left address becomes strFncRef, which identifies this call site to
			// the native code.
			if (!Utils.GetTopLeftOutputCell(out strFncRef, out col, out row, ref context)) return (ParameterValue)"Error: invalid reference";
			
			byte bError = LantarioSixSigmaCpk_LIBCore(out dbTmp, strFncRef, infName, validData, dbData, dbLower, dbUpper, simID, allSimuls, error_buffer, 200);
 			if (bError == 1) return (ParameterValue)dbTmp;

 			// Any status other than 1 makes the shared buffer's message the cell's result.
 			return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
		}

		/// <summary>
		/// No localization: every culture gets the same name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
