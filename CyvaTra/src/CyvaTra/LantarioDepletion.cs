/*
 * Exposes a spreadsheet array function that runs one native depletion calculation and lays out its
 * three results as a labelled 3x2 block. Evaluate checks the size of the caller's output range,
 * turns each of the four arguments into a distribution expression plus an optional fixed value,
 * and makes a single call into the native core library. It then returns either the error text the
 * library left or the table. The static error buffer is shared by every instance and call of this
 * class, and it is read only after a failed native call.
 */
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using DevExpress.Data;

using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	public class LantarioDepletion : ICustomFunction
	{
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// This native entry point returns zero on failure, and the caller then reads error_buffer.
		/// On success it writes the depletion time to rc and the shortfall to DepletionShortfall.
		/// Each pConst array is either null or holds one fixed value.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte LantarioDepletionHelper_LIBCore(out double rc, String DistClaimInterval, double[] pConstInterval, string DistClaimSize, double[] pConstClaimSize,
			string DistResource, double[] pConstResource, string DistHorizon, double[] pConstHorizon, out double DepletionShortfall, int idTwister, byte[] error_buffer);

		string functionName = "LantarioDepletion";
		public LantarioDepletion()
		{
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			};
		}
		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			//outputs
			int nRows;
			int nCols;
			// Only a minimum size is enforced, so a 5x4 range passes the check, but the function
			// still returns a 3x2 array.
			int number_of_cells = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);

			if (nRows < 3 || nCols < 2)
				return "Error: The output array must be 3x2";

			bool freezeInterval = false;
			double Interval = 0;
			String DistIntervals;
			// Each argument yields an expression, a freeze flag and a value. When the flag is set,
			// the value goes to the native call as a one-element array; otherwise null fills that
			// slot.
			if (!Utils.GetDistributionExpression(parameters[0], out DistIntervals, out freezeInterval, out Interval, false))
			{
				return "Error: ClaimInterval is not valid. Please refer to the help file for allowed options";
			}

			bool freezeClaimSize = false;
			double ClaimSize = 0;
			String DistClaimsSize;
			if (!Utils.GetDistributionExpression(parameters[1], out DistClaimsSize, out freezeClaimSize, out ClaimSize, false))
			{
				return "Error: ClaimSize is not valid. Please refer to the help file for allowed options";
			}

			bool freezeResource = false;
			double Resource = 0;
			String DistResource;
			if (!Utils.GetDistributionExpression(parameters[2], out DistResource, out freezeResource, out Resource, false))
			{
				return "Error: Resource is not valid. Please refer to the help file for allowed options";
			}

			bool freezeHorizon = false;
			double Horizon = 0;
			String DistHorizon;
			if (!Utils.GetDistributionExpression(parameters[3], out DistHorizon, out freezeHorizon, out Horizon, false))
			{
				return "Error: Horizon is not valid. Please refer to the help file for allowed options";
			}

			double DepletionShortfall;
			double DepletionTime;
			int SucceedTransfer = LantarioDepletionHelper_LIBCore(out DepletionTime, DistIntervals, freezeInterval ? new[] { Interval }: null, DistClaimsSize, freezeClaimSize ? new[] { ClaimSize }: null,
				DistResource, freezeResource ? new[] { Resource }: null, DistHorizon, freezeHorizon ? new[] { Horizon }: null, out DepletionShortfall, /*IDTwister*/-1, error_buffer);

			// A zero return byte means failure, and the library's message replaces the whole
			// table.
			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			};

			// The flag is derived here rather than by the library: a time of zero or more gives 1
			// and a negative time gives 0, so -1 → 0 and 3.2 → 1.
			var DepletionFlag = DepletionTime >= 0 ? 1d : 0d;

			CellValue[,] returnedArray = new CellValue[3, 2];

			// Column 0 holds the labels and column 1 the values, in the row order time, flag,
			// shortfall.
			returnedArray[0, 0] = "DepletionTime";
			returnedArray[0, 1] = DepletionTime;
			returnedArray[1, 0] = "DepletionFlag";
			returnedArray[1, 1] = DepletionFlag;
			returnedArray[2, 0] = "DepletionShortfall";
			returnedArray[2, 1] = DepletionShortfall;

			return returnedArray;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
