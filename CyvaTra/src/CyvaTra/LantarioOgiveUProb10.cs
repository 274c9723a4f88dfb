/*
 * Computes a cumulative probability for x values under an ogive built from a data array, through
 * the native LantarioOgiveUProb10_Core routine. Evaluate validates x, min, max and data in that
 * order, wraps data in a native cache from LantarioOgiveU.MakeOgiveCache, and collects the
 * optional flag and bounds. The native call takes the bound arrays only when a bounds object was
 * built. On success the sentinel Utils.EVALUATE_RET_ZERO_PROB is replaced by Utils.szero; on
 * failure the message comes from a static buffer shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra {
	//LantarioOgiveUProb10
	//Calculates the cumulative probability for a value x given an ogive distribution. The distribution is defined by a set of x-data-values 
	//and their cumulative probabilities.
	public class LantarioOgiveUProb10 : ICustomFunction, IFunction {
		#region parameters
		/// <summary>
		/// Descriptor order fixes the argument indexes used in Evaluate: 0 x, 1 min, 2 max, 3 data,
		/// 4 flag, 5 and 6 bounds.
		/// </summary>
		readonly ParameterInfo[] functionParameters;
		#endregion
		#region dll imports
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioOgiveUProb10_Core(out double rc, double[] x, int x_count, double min, double max, IntPtr values, int bSort, int values_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
		#endregion

		/// <summary>
		/// Index of the first optional argument; CDistrExtendedParams also receives it as its
		/// offset into the argument list.
		/// </summary>
		public static int BaseParametersCount = 4;
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private string functionName = "LantarioOgiveUProb10";

		public LantarioOgiveUProb10() {
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //x
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //min
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //max
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //data
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //UseOgiveUtive
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //min bound
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   //max bound
			};
		}
		#region ICustomFunction implementation
		public string Name { get { return functionName; } }
		#endregion
		#region IFunction implementation
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Marked volatile, so the host recalculates this function on every recalculation pass.
		/// </summary>
		bool IFunction.Volatile { get { return true; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams sparams = null;

			double[] px; int x_count;
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out x_count))
				return "Error: x is not valid";

			double min = 0;
			if (!Utils.coerce_to_double(parameters[1], ref min))
				return "Error: min is not valid";

			double max = 0;
			if (!Utils.coerce_to_double(parameters[2], ref max))
				return "Error: max is not valid";

			double[] dba; int dba_count;
			if (!CDigitsArray.InitArray(parameters[3], out dba, out dba_count, false)) {
				return Utils.ReturnErrorStr("Error: {data} is not valid");
			}
			IntPtr ptrOgiveCache = LantarioOgiveU.MakeOgiveCache(dba, dba_count);

			//only use ogive interpretation
			bool bOgiveInter = false;
			// The flag is read only when a fifth argument exists and bounds need a sixth; for
			// example, five arguments give a flag but no bounds object.
			if (parameters.Count > BaseParametersCount) {   //cumulative
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bOgiveInter))
					return "Error: OgiveUtive is not valid";
				//check if optional parameters are used
				if (parameters.Count > BaseParametersCount + 1) {
					sparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!sparams.ReflectDistribBounds())
						return sparams.Error;
				}
			}
			// The flag becomes {1} or {0} and travels to native code as pCumulative.
			int[] iarg = new int[] { (bOgiveInter ? 1 : 0) };
			byte rc = 0;
			double cum_prob = 0;

			if (sparams == null) {
				// bSort is 0; bounds, shift and twister take their defaults, and the error buffer
				// is passed by name because the arguments before it are skipped.
				rc = LantarioOgiveUProb10_Core(out cum_prob, px, x_count, min, max, ptrOgiveCache, 0, dba_count, iarg, error_bufer: error_buffer);
			} else {
				rc = LantarioOgiveUProb10_Core(out cum_prob, px, x_count, min, max, ptrOgiveCache, 0, dba_count, iarg,
				sparams.pBoundsMode, sparams.pMin, sparams.pMax, (sparams.UseShiftValue ? sparams.pShift : null), -1, error_buffer);
				sparams = null;
			}
			if (rc == 0)
				return Utils.ReturnErrorStr(ref error_buffer);
			// A native result equal to the sentinel is returned as Utils.szero rather than as a
			// number; any other value is returned unchanged.
			if (cum_prob == Utils.EVALUATE_RET_ZERO_PROB)
				return Utils.szero;
			else return cum_prob;
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
		#endregion
	}
}
