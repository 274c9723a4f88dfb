/*
 * Defines a volatile DevExpress spreadsheet function that passes a data value, lower and upper
 * bounds, a target, and an optional simulation ID to a native routine. It returns the routine's
 * number or its error text. Evaluate rejects array entry and reads the first argument as a
 * reference (with its A1 address) or as a value. It validates the optional fifth argument as a
 * positive whole-number ID, then the lower bound, upper bound and target in that order. Finally it
 * calls the native entry point with the formula's own cell address. The shared static error buffer
 * carries the native failure message back.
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
    public class LantarioSixSigmaCpm : ICustomFunction
    {
        /// <summary>
        /// Static, so all evaluations of this class write into the same buffer. The native routine
        /// stores its error text here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Adds dbTarget after the two bounds. A return of 1 means rc is the result, and any other
        /// value points to error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSixSigmaCpm_LIBCore", CharSet = CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSixSigmaCpm_LIBCore(out double rc, string strFncRef, string strVarRef, Int32 bValidData, double data, double dbLower, double dbUpper, double dbTarget, Int32 idSimul, Int32 AllSimuls, byte[] error_buffer = null, Int32 error_len = 0);
        /// <summary>
        /// Four required arguments, so the optional simulation ID is at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly string functionName = "LantarioSixSigmaCpm";
        private readonly ParameterInfo[] functionParameters;
        public LantarioSixSigmaCpm()
        {
			// Five parameter slots: four required and the last optional. Blank cells are not
			// converted to zero by the engine.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        /// <summary>
        /// Volatile, so it is recalculated on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Array entry over several cells is refused, because one native call produces one
			// value.
			int cellcount = Utils.GetOutputCellsCount(ref context);
			if (cellcount != 1)
				return (ParameterValue)"Error: LantarioSixSigmaCpm cannot be used as an array function";

			// Defaults: no reference name, valid data, simulation 1, and allSimuls 1 until a valid
			// ID sets it to 0.
			string infName = "";
			double dbData = Double.NaN;
			int validData = 1;
			int simID = 1;
			int allSimuls = 1;

			// If reading the range throws, the exception is discarded and any values already
			// assigned remain.
			if (parameters[0].IsRange)
			{ //Reference
				try {
					infName = parameters[0].RangeValue.GetReferenceA1();
					if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbData)) validData = 0;}
				catch { ; }
			}
			else 
			{ //Value. Must be number
				// A non-numeric value is still sent, marked by validData 0.
				if (!Utils.coerce_to_double(parameters[0], ref dbData)) validData = 0;
			}

			// Example: a fifth argument of 7 gives simID 7 and allSimuls 0. An argument of -2
			// fails the >0 check. A fractional value fails the rounding test before the cast. An
			// exception here leaves the defaults.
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

			// The three numeric settings are checked in order: lower, upper, target. The first
			// invalid one decides the error message.
			double dbLower = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return (ParameterValue)"Error: Lower parameter is not valid";
			double dbUpper = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref dbUpper)) return (ParameterValue)"Error: Upper parameter is not valid";
			double dbTarget = 0.0;
			if (!Utils.coerce_to_double(parameters[3], ref dbTarget)) return (ParameterValue)"Error: Target parameter is not valid";
			double dbTmp;
			int col;
			int row;
		 	string strFncRef;
			// strFncRef holds the address of the formula's top-left cell, which identifies the
			// call site to the native library.
			if (!Utils.GetTopLeftOutputCell(out strFncRef, out col, out row, ref context)) return (ParameterValue)"Error: invalid reference";
			
			// The argument order must follow the native signature exactly, with the target placed
			// after both bounds.
			byte bError = LantarioSixSigmaCpm_LIBCore(out dbTmp, strFncRef, infName, validData, dbData, dbLower, dbUpper, dbTarget, simID, allSimuls, error_buffer, 200);
 			if (bError == 1) return (ParameterValue)dbTmp;

 			// Any status other than 1 returns the native error message from the shared buffer.
 			return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
		}

		/// <summary>
		/// Every culture sees the same function name.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
