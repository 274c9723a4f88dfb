/*
 * Exposes a spreadsheet function that fits data with the LantarioBetaSubjFit routine in a native
 * library and spills the fitted values over the calling range. Evaluate sizes the output from the
 * formula's cell range and converts the first argument to a double array. It reads the optional
 * uncertainty flag, U, Min and Max, and takes cMin and cMax from Utils.CheckTruncData. It then
 * hands everything to the native call, which fills a buffer with one double per output cell, and
 * lays that buffer out row by row. A bad argument or a native failure returns an error value
 * instead of numbers.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	public class LantarioBetaSubjFit : ICustomFunction
	{
        /// <summary>
        /// Native entry point. rc is marshalled in and out so the core writes its results into the
        /// managed array, and Evaluate treats any return value other than 1 as failure. The 1e100
        /// and rc_len 1 values are only the defaults used when a caller omits those arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubjFit_Core(Int32 idTwister, [In, Out] Double[] rc, [In] Double[] data, Int32 data_len, Double Min = 1e100,
            Double Max = 1e100, [In] Int32[] uncertainty = null, Double cMin = 1e100, Double cMax = 1e100, Double U = 1e100, Int32 rc_len = 1, byte bCahingFunction = (byte)0);


		string functionName = "LantarioBetaSubjFit";
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



		// info about function parameters
		readonly ParameterInfo[] functionParameters;

		public LantarioBetaSubjFit()
		{
			// Argument order as the sheet sees it: data, Uncertainty, U, Min, Max, cMin, cMax.
			// Evaluate reads arguments by these positions, so reordering this list means changing
			// the indexes there too; only data is required.
			functionParameters = new ParameterInfo[]
			{
				// data
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				// Uncertainty
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				// U
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				// Min
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				// Max
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                // cMin
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                // cMax
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
			};
		}


		public string Name => functionName;

		ParameterInfo[] IFunction.Parameters => functionParameters;

		ParameterType IFunction.ReturnType => ParameterType.Value;

		/// <summary>
		/// Volatile makes the engine re-run this function on every recalculation, not only when its
		/// inputs change.
		/// </summary>
		bool IFunction.Volatile => true;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            string strRef;
			// Get output cells count and ranges
			int rowsCount = 0, colsCount = 0;
			// outCellsCount sizes the native result buffer, and rowsCount and colsCount shape the
			// grid that is returned.
			int outCellsCount = Utils.GetOutputCellsCount(out strRef, out rowsCount, out colsCount, ref context);

			// Convert argument to double[]
			double[] data;
			int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            double cMin, cMax;
            // The truncation bounds cMin and cMax are filled by this helper before the native
            // call.
            Utils.CheckTruncData(out cMin, out cMax);

            // Uncertinaty
            bool bUncertainty = false;
            // An optional argument is read only when the call supplied that many arguments. If it
            // is omitted, it keeps its default: false for the flag, and Utils.FITPARAM_INFINITY
            // for U, Min and Max.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            // U determinacy index
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            // Min
            double Min = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref Min))
                {
                    return "Error: Min is invalid";
                }
            }

            // Max
            double Max = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 4)
            {
                if (!Utils.GetDefaultArgDouble(parameters[4], ref Max))
                {
                    return "Error: Max is invalid";
                }
            }

			double[] rc = new double[outCellsCount];

            // The uncertainty flag goes to the core as a one-element int array holding 1 or 0, and
            // rc_len tells the core how long rc is. A failed fit is reported through
            // Utils.GetFitCoreError.
            if (LantarioBetaSubjFit_Core(-1, rc, data, data_len, Min, Max, new int[] { bUncertainty ? 1:0 }, cMin, cMax, U, outCellsCount) != 1)
            {
                return Utils.GetFitCoreError();
            }

			// Fills the grid row by row and returns as soon as outCellsCount values are placed.
			// For example, a 2×3 range with outCellsCount 6 puts rc[0..2] in row 0 and rc[3..5] in
			// row 1; with outCellsCount 4, row 1 would receive only rc[3] before the early return.
			CellValue[,] relativeRangeValues = new CellValue[rowsCount, colsCount];
			int index = 0;
			for (int row = 0; row < rowsCount; row++)
			{
				for (int col = 0; col < colsCount; col++)
				{
					relativeRangeValues[row, col] = rc[index++];
					if (index == outCellsCount)
						return relativeRangeValues;
				}
			}

			return relativeRangeValues;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
