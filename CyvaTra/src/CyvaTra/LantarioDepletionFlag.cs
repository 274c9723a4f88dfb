/*
 * Exposes a spreadsheet function that returns a single 1 or 0, computed from the same native
 * depletion calculation that the array form uses. Evaluate parses the four distribution arguments,
 * calls the native helper once, and keeps only a sign test on the depletion time; the shortfall
 * that the call also writes is not returned. No output-range check is made, because the result is
 * one value. The static error buffer is shared by all calls of this class and is read only when
 * the native call reports failure.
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
	public class LantarioDepletionFlag : ICustomFunction
	{
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// This has the same native entry point and signature as in the array function, and a zero
		/// return byte signals failure.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern byte LantarioDepletionHelper_LIBCore(out double rc, String DistClaimInterval, double[] pConstInterval, string DistClaimSize, double[] pConstClaimSize,
			string DistResource, double[] pConstResource, string DistHorizon, double[] pConstHorizon, out double DepletionShortfall, int idTwister, byte[] error_buffer);

		string functionName = "LantarioDepletionFlag";
		public LantarioDepletionFlag()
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
		/// <summary>
		/// The return type is Value, not Array, because the result is the single flag cell.
		/// </summary>
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return true; } }
		/// <summary>
		/// The input parsing repeats LantarioDepletion, so the same arguments give the same error
		/// messages there.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			bool freezeInterval = false;
			double Interval = 0;
			String DistIntervals;
			// When the freeze flag is true, the parsed value is sent to the native call as a
			// one-element array; otherwise null fills that slot.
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

			// On failure, the library's message from the shared buffer replaces the flag.
			if (SucceedTransfer == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			};

			// Zero or any positive time gives 1 and a negative time gives 0; for example, -1 → 0
			// and 0 → 1.
			var DepletionFlag = DepletionTime >= 0 ? 1d : 0d;

			return DepletionFlag;
		}
		string IFunction.GetName(CultureInfo culture) { return functionName; }
	}
}
