/*
 * Registers a volatile spreadsheet function that returns an array. It sends a data array, a low
 * and a high distribution name and a splice point to the native core, then spills the results over
 * the calling cell range. Evaluate sizes the output from the caller's range and reads the data,
 * the two names, and the optional splice point, uncertainty flag and U value. It takes truncation
 * bounds from Utils.CheckTruncData and calls the core once. The flat result buffer is then laid
 * out row by row into a CellValue matrix the shape of the caller's range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	public class LantarioSpliceFit : ICustomFunction
	{
        private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Native entry point. rc is filled in place with up to rc_len values, and pU may be null
		/// when no U argument was given. Evaluate treats a return of 0 as failure and then reads
		/// error_buffer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSpliceFit_LIBCore", CharSet = CharSet.Unicode)]
		public static extern Byte LantarioSpliceFit_LIBCore(
		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1), In, Out]Double[] rc,
		Int32 rc_len,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 3)]Double[] data,
		Int32 data_len,

		[MarshalAs(UnmanagedType.LPWStr)]String lpstrLowDistribution,
		[MarshalAs(UnmanagedType.LPWStr)]String lpstrHiDistribution,
		Double SplicePoint,
		Int32 Uncertainty,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 9), In, Out]Double[] pU,
		Double cMin,
		Double cMax,

		Int32 idTwister,

		[MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1, SizeParamIndex = 12)]Byte[] error_buffer
		);

		/// <summary>
		/// Static, so one buffer is shared by every instance and call of this class.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		string functionName = "LantarioSpliceFit";

		public LantarioSpliceFit() 
		{
            // Three required arguments come first, then four optional ones. Evaluate reads indices
            // up to 5, each optional one only when parameters.Count reaches it.
            functionParameters = new ParameterInfo[]
			{
				// PARAM 0 Data
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
			};
		}

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Volatile, so it runs on every recalculation, not only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			String thisCellName;

			int InRows = 0, InCols = 0;
			// cellsCount, InRows and InCols come from the range the formula occupies. They size
			// both the native output buffer and the returned matrix.
			Int32 cellsCount = Utils.GetOutputCellsCount(out thisCellName, out InRows, out InCols, ref context);

			Double[] data = null;
			Int32 data_len = 0;

			// [ PARAM 0 ] data
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
				return Utils.ReturnErrorStr("Error: {data} array is not valid");

				String lowDistrib = "";
				if (!Utils.coerce_to_string( parameters[1], ref lowDistrib ))
					return "Error: Low Distribution Name is not valid";

				String hiDistrib = "";
				if (!Utils.coerce_to_string( parameters[2], ref hiDistrib ))
					return "Error: Hi Distribution Name is not valid";

				// Stays NaN when argument 3 is absent or missing, and is then passed to the core
				// unchanged.
				Double SplicePoint = Double.NaN;

				if (parameters.Count > 3 ) {
					if (!Utils.param_is_missing(parameters[3]) ) {
						if (!Utils.coerce_to_double( parameters[3], ref SplicePoint ))
							return "Error: SplicePoint is not valid";
					}
				}

				Boolean uncertainty = false;
				if (parameters.Count > 4 ) {
					// Unlike SplicePoint, argument 4 is coerced whenever it is present, with no
					// missing-value check first.
					if (!Utils.coerce_to_bool( parameters[4], ref uncertainty ))
						return "Error: Uncertainty must TRUE or FALSE(default) or 1 or 0";
				}

				// Stays null when fewer than six arguments are given, so the core receives no U
				// array. Otherwise it holds one value that starts at Utils.FITPARAM_INFINITY
				// before GetDefaultArgDouble reads argument 5.
				Double[] U_Param = null;
				if (parameters.Count > 5 ) {
					Double U =  Utils.FITPARAM_INFINITY;
					if (!Utils.GetDefaultArgDouble(parameters[5], ref U))
						return "Error: U must be value in [0,1]";
					U_Param = new Double[] { U};
				}


				Double cMin, cMax;
				// The truncation bounds come from Utils, not from this function's arguments.
				Utils.CheckTruncData(out cMin, out cMax);


				// output
					Double[] outValues = new Double[cellsCount];

			// The uncertainty flag is passed as 1 or 0, and idTwister is fixed at -1.
			Byte rc = LantarioSpliceFit_LIBCore(
				outValues, cellsCount, 
				data, data_len, lowDistrib, hiDistrib, SplicePoint, uncertainty ? 1 : 0,
				U_Param,
				cMin, cMax, -1,
				error_buffer 
				);

			if (rc == 0)
			{
				return Utils.ReturnErrorStr( ref error_buffer ); 
			}

				DevExpress.Spreadsheet.CellValue[,] return_matrix = new DevExpress.Spreadsheet.CellValue[InRows, InCols]; // El número de filas y columnas del resultado que se escribirá en las hojas de cálc

				// Row-major fill. With InRows 2 and InCols 3, outValues[0..2] fill row 0 and
				// outValues[3..5] fill row 1. The loop returns as soon as cellsCount values are
				// placed, leaving any later cells unset.
				int idx = 0;
				for (int ir = 0; ir < InRows; ir++)
				{
					for (int ic = 0; ic < InCols; ic++)
						{
							return_matrix[ir, ic] = outValues[idx++];
							if (idx == cellsCount)
								return return_matrix;
						}
				}
				return return_matrix;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
