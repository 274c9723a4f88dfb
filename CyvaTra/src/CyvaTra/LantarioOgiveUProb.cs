/*
 * Computes a cumulative probability for one or more x values under an ogive built from a data
 * array, as a spreadsheet function backed by the native LantarioOgiveUProb_Core routine. Evaluate
 * converts x, min, max and data, turns data into a native cache pointer through
 * LantarioOgiveU.MakeOgiveCache, then reads the optional flag and bound arguments. It calls the
 * native routine with the extended bound arrays only when bounds were supplied. A zero return byte
 * means failure, and the message is then read from a static error buffer that all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra {
	//LantarioOgiveUProb
	//Calculates the cumulative probability for a value x given an ogive distribution. The distribution is defined by a set of x-data-values 
	//and their cumulative probabilities.
	public class LantarioOgiveUProb : ICustomFunction, IFunction {
		#region parameters
		/// <summary>
		/// Argument descriptors in call order: x, min, max, data, flag, then two bounds; Evaluate
		/// reads parameters by these same indexes.
		/// </summary>
		readonly ParameterInfo[] functionParameters;
		#endregion
		#region dll imports
		/// <summary>
		/// Native evaluator; the flag is passed through pCumulative as a one-element int array, and
		/// a zero return byte is treated as failure with the message left in error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioOgiveUProb_Core(out double rc, double[] x, int x_count, double min, double max, IntPtr values, int bSort, int values_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
		#endregion

		/// <summary>
		/// Number of required arguments; index 4, the flag, is the first optional one, and the same
		/// value is handed to CDistrExtendedParams as its starting position.
		/// </summary>
		public static int BaseParametersCount = 4;
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private string functionName = "LantarioOgiveUProb";

		public LantarioOgiveUProb() {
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
			// Example: with four arguments the flag stays false and no bounds are used; with five
			// only the flag is read; with six or seven the bounds object is built as well.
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
			int[] iarg = new int[] { (bOgiveInter ? 1 : 0) };
			byte rc = 0;
			double cum_prob = 0;

			if (sparams == null) {
				rc = LantarioOgiveUProb_Core(out cum_prob, px, x_count, min, max, ptrOgiveCache, 0, dba_count, iarg, error_bufer: error_buffer);
			} else {
				rc = LantarioOgiveUProb_Core(out cum_prob, px, x_count, min, max, ptrOgiveCache, 0, dba_count, iarg,
				sparams.pBoundsMode, sparams.pMin, sparams.pMax, (sparams.UseShiftValue ? sparams.pShift : null), -1, error_buffer);
				sparams = null;
			}
			// The shared buffer is read only after a zero return, so on success any text left in
			// it is ignored.
			if (rc == 0)
				return Utils.ReturnErrorStr(ref error_buffer);
			return cum_prob;
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
		#endregion
	}
}
