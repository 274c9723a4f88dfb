/*
 * Exposes a spreadsheet function that returns only the depletion shortfall from the native
 * depletion calculation. Evaluate converts the four arguments into distribution expressions with
 * optional fixed values, makes one native call, and returns the shortfall output; the depletion
 * time that the same call writes does not reach the cell. The class-wide static error buffer is
 * shared by every call and is read only when the call returns zero.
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
	public class LantarioDepletionShortfall : ICustomFunction
	{
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;

		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte LantarioDepletionHelper_LIBCore(out double rc, String DistClaimInterval, double[] pConstInterval, string DistClaimSize, double[] pConstClaimSize,
			string DistResource, double[] pConstResource, string DistHorizon, double[] pConstHorizon, out double DepletionShortfall, int idTwister, byte[] error_buffer);

		string functionName = "LantarioDepletionShortfall";
		public LantarioDepletionShortfall()
		{
			// There are four required arguments, in the order claim interval, claim size, resource
			// and horizon. Empty cells are not turned into 0, so the parsing helpers see them as
			// empty.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			};
		}
		public string Name { get { return functionName; } }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// The function is volatile, so it is re-evaluated on every recalculation rather than only
		/// when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return true; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			bool freezeInterval = false;
			double Interval = 0;
			String DistIntervals;
			// Each failed parse returns its own message and stops before the native call, so later
			// arguments are not checked.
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
			// A fixed value is sent as a one-element array when its freeze flag is set, and as
			// null otherwise.
			int SucceedTransfer = LantarioDepletionHelper_LIBCore(out DepletionTime, DistIntervals, freezeInterval ? new[] { Interval }: null, DistClaimsSize, freezeClaimSize ? new[] { ClaimSize }: null,
				DistResource, freezeResource ? new[] { Resource }: null, DistHorizon, freezeHorizon ? new[] { Horizon }: null, out DepletionShortfall, /*IDTwister*/-1, error_buffer);

			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			};

			// Only the second output of the native call is returned to the cell.
			return DepletionShortfall;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
