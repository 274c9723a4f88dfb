/*
 * Draws values from an ogive distribution defined by a data array, for a single cell or for every
 * cell of an array formula, through native routines. Evaluate reads U first, then the optional
 * bounds, which may return a static value before min, max and data are parsed. Data is then turned
 * into a native cache pointer by the MakeOgiveCache import declared here. The output cell count
 * picks the single-value or array routine; single results map double.MaxValue, double.MinValue and
 * infinities to dedicated cell values, while array results go through Utils.return_distrib_value.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra {
	//LantarioOgiveUU
	//Select a applicable ogive distribution based data array. 
	public class LantarioOgiveUU : ICustomFunction, IFunction {
		#region parameters
		readonly ParameterInfo[] functionParameters;
		#endregion
		#region dll imports
		/// <summary>
		/// Single-value routine; U is passed by reference and bSort is always 0 here, with a zero
		/// return byte treated as failure.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioOgive_Core(out double rc, double min, double max, IntPtr values, int bSort, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
		/// <summary>
		/// Array routine; fills rc_len entries of rc in one call.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioOgiveArray_Core(double[] rc, int rc_len, double min, double max, IntPtr values, int bSort, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
		/// <summary>
		/// Builds the native cache for Values and returns it as an opaque pointer, later passed as
		/// values together with Values_length as values_count.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern IntPtr MakeOgiveCache(double[] Values, int Values_length);
		#endregion

		/// <summary>
		/// Required arguments are min, max, data and U, so index 3 holds U; this value is also the
		/// offset given to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 3;
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private string functionName = "LantarioOgiveUU";

		public LantarioOgiveUU() {
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //min
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //max
				new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //{x}
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //U
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //min bound
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //max bound
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   //shift
			};
		}
		#region ICustomFunction implementation
		public string Name { get { return functionName; } }
		#endregion
		#region IFunction implementation
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams sparams = null;

			// Stays -1 when U is omitted or blank; otherwise the converted value replaces it.
			double U = -1;
			if (parameters.Count >= BaseParametersCount + 1) {
				if (!Utils.param_is_missing(parameters[BaseParametersCount])) {
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
						return "Error: U is not valid";
				}
			}
			//check if optional parameters are used
			if (parameters.Count > BaseParametersCount + 1) {
				sparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
				if (!sparams.ReflectDistribBounds())
					return sparams.Error;
				// When a fixed twister is allowed and a static value is available, that value is
				// returned before min, max and data are validated.
				if (sparams.IsAllowedFixedTwister() && sparams.IsStaticValue()) {
					return sparams.GetStaticValue();
				}
			}
			double min = 0;
			if (!Utils.coerce_to_double(parameters[0], ref min))
				return "Error: min is not valid";

			double max = 0;
			if (!Utils.coerce_to_double(parameters[1], ref max))
				return "Error: max is not valid";

			double[] dba; int dba_count;
			if (!CDigitsArray.InitArray(parameters[2], out dba, out dba_count, false)) {
				return Utils.ReturnErrorStr("Error: {data} is not valid");
			}
			IntPtr ptrOgiveCache = MakeOgiveCache(dba, dba_count);

			int out_rows = 1, out_cols = 1;
			// The fill loop below reads out_rows times out_cols entries from an array of out_cnt
			// values, so this count must be at least that product.
			int out_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);
			byte rc = 0;
			if (out_cnt == 1) {
				double ret = 0;

				if (sparams == null) {
					rc = LantarioOgive_Core(out ret, min, max, ptrOgiveCache, 0, dba_count, ref U, error_bufer: error_buffer);
				} else {
					rc = LantarioOgive_Core(out ret, min, max, ptrOgiveCache, 0, dba_count, ref U,
					sparams.pBoundsMode, sparams.pMin, sparams.pMax, (sparams.UseShiftValue ? sparams.pShift : null), -1, error_buffer);
					sparams = null;
				}
				if (rc == 0) {
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				// double.MaxValue and double.MinValue come back as the positive and negative
				// infinity cell values; any other infinite result becomes Utils.INFINITE_ALL.
				if (ret == double.MaxValue)return Utils.INFINITE_POSITIVE;
				if (ret == double.MinValue) return Utils.INFINITE_NEGATIVE;
				if (Utils.is_infinity(ret)) return Utils.INFINITE_ALL;

				return ret;
			} else {
				double[] val = new double[out_cnt];

				if (sparams == null) {
					rc = LantarioOgiveArray_Core(val, out_cnt, min, max, ptrOgiveCache, 0, dba_count, ref U, error_bufer: error_buffer);
				} else {
					rc = LantarioOgiveArray_Core(val, out_cnt, min, max, ptrOgiveCache, 0, dba_count, ref U,
					sparams.pBoundsMode, sparams.pMin, sparams.pMax, (sparams.UseShiftValue ? sparams.pShift : null), -1, error_buffer);
					sparams = null;
				}
				if (rc == 0) {
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				// Filled row by row: for a 2 by 3 output, val[0..2] go to the first row and
				// val[3..5] to the second.
				CellValue[,] range = new CellValue[out_rows, out_cols];
				int ii = 0;
				for (int x = 0; x < out_rows; x++) {
					for (int y = 0; y < out_cols; y++) {
						range[x, y] = Utils.return_distrib_value(val[ii++]);
					}
				}
				return range;
			}
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
		#endregion
	}
}
