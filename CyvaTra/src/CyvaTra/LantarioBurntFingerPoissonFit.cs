/*
 * Defines the LantarioBurntFingerPoissonFit spreadsheet function, which passes a data array to a
 * native fitting core and spreads the returned numbers over the formula's range. Evaluate gets the
 * range dimensions, validates and converts the data argument, and reads the optional uncertainty
 * flag and U. It fetches truncation bounds from Utils.CheckTruncData and calls the core once with
 * a buffer sized to the range. It finishes by copying that buffer into a grid, or returns an error
 * value if any step fails.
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
	public class LantarioBurntFingerPoissonFit : ICustomFunction
	{
        /// <summary>
        /// The native routine writes its fitted values into rc, which is marshalled in and out, and
        /// returns 1 when it succeeds. bCahingFunction is left at its default of 0 by Evaluate.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoissonFit_Core(Int32 idTwister, [In, Out] Double[] rc, [In] Double[] data, Int32 data_len, [In] Int32[] uncertainty,
            Double cMin = 1e100, Double cMax = 1e100, Double U = 1e100, Int32 rc_len = 1, byte bCahingFunction = (byte)0);


		string functionName = "LantarioBurntFingerPoissonFit";
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



		// info about function parameters
		readonly ParameterInfo[] functionParameters;

		public LantarioBurntFingerPoissonFit()
		{
			// Positions here fix the argument order: data, Uncertainty, U, cMin, cMax. Only data
			// must be given.
			functionParameters = new ParameterInfo[]
			{
				// data
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				// Uncertainty
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				// U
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
		/// Volatile: the sheet recalculates this function on every pass.
		/// </summary>
		bool IFunction.Volatile => true;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
            string strRef;
			// Get output cells count and ranges
			int rowsCount = 0, colsCount = 0;
			// The output range size drives both the buffer allocation and the grid dimensions
			// below.
			int outCellsCount = Utils.GetOutputCellsCount(out strRef, out rowsCount, out colsCount, ref context);

			// Convert argument to double[]
			double[] data;
			int data_len;
            // Fails with an error message when the first argument cannot be converted to a
            // one-dimensional double array. data_len then carries the count passed to the core.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
				return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            // Uncertinaty
            bool bUncertainty = false;
            // Reads the flag only if the call includes a second argument. Otherwise it remains
            // false.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            // U determinacy index
            double U = Utils.FITPARAM_INFINITY;
            // A third argument, when present, must parse as a number to replace the
            // Utils.FITPARAM_INFINITY default.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

			double[] rc = new double[outCellsCount];

            // Passes idTwister -1, the flag as a one-element int array of 1 or 0, and
            // outCellsCount as the buffer length. Any result other than 1 becomes an error from
            // Utils.GetFitCoreError.
            if (LantarioBurntFingerPoissonFit_Core(-1, rc, data, data_len, new int[] { bUncertainty ? 1:0 }, cMin, cMax, U, outCellsCount) != 1)
            {
                return Utils.GetFitCoreError();
            }

			// Copies rc into the grid row-major and returns as soon as outCellsCount values are
			// placed. For example, a 1×4 range receives rc[0] through rc[3] across one row.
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
