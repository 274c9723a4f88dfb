/*
 * Evaluates a risk event from a probability and a distribution expression, for one cell or for
 * each cell of an array formula, through native routines. Evaluate converts the probability,
 * extracts the distribution as text, reads an optional U, and when further arguments exist builds
 * a bounds object that can short-circuit with a static value. The output cell count selects the
 * single-value or array native call, and both receive U as a one-element array. Results and errors
 * are then mapped to cell values, with failure messages read from a static error buffer shared by
 * all instances.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra {
	//LantarioRiskEvent
	public class LantarioRiskEvent : ICustomFunction, IFunction {
		#region parameters
		readonly ParameterInfo[] functionParameters;
		#endregion
		#region dll imports
		/// <summary>
		/// Single-value routine; the distribution is passed as a wide string, and a zero return
		/// byte is treated as failure.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioRiskEvent_LIBCore(out double rc, double Probability, [MarshalAs(UnmanagedType.LPWStr)] string lpstrDistr, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);
		/// <summary>
		/// Array routine writing rc_len values into rc.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioRiskEvent_Array_LIBCore(double[] rc, int rc_len, double Probability, [MarshalAs(UnmanagedType.LPWStr)] string lpstrDistr, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);
		#endregion

		/// <summary>
		/// Probability and distribution are required; index 2 holds U and is the offset passed to
		/// CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 2;
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private string functionName = "LantarioRiskEvent";

		public LantarioRiskEvent() {
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //Probability
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //Distribution or dist string
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },   //U
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //bound_tipe
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //min bound value
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //max bound value
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }   //shift value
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
			double Probability = 0;
			if (!Utils.coerce_to_double(parameters[0], ref Probability))
				return "Error: Probability is not valid";

			string distr_str = "";
			// Only the distribution's expression text is kept; the native routine receives it as
			// lpstrDistr.
			if (!Utils.GetDistributionExpressionOnly(parameters[1], out distr_str))
				return "Error: Distribution is not valid";

			// Stays -1 when U is absent or blank.
			double u_val = -1;
			// Example: three arguments read only U; four or more also build the bounds object.
			if (parameters.Count > BaseParametersCount) {   //u_val
				if (!Utils.param_is_missing(parameters[BaseParametersCount])) { 
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref u_val))
						return "Error: U is not valid";
				}
				//check if optional parameters are used
				if (parameters.Count > BaseParametersCount + 1) {
					sparams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!sparams.ReflectDistribBounds())
						return sparams.Error;
					// A static value ends evaluation here, so no native call is made.
					if (sparams.IsAllowedFixedTwister() && sparams.IsStaticValue()) {
						return sparams.GetStaticValue();
					}
				}
			}

			int out_rows = 1, out_cols = 1;
			int out_cnt = Utils.GetOutputCellsCount(out out_rows, out out_cols, ref context);
			// U goes to native code as a one-element array, for example {-1} when omitted.
			double[] u_vals= { u_val };
			byte rc = 0;

			if (out_cnt == 1) {
				double ret = 0;

				if (sparams == null) {
					rc = LantarioRiskEvent_LIBCore(out ret, Probability, distr_str, u_vals, -1, error_buffer);
				} else {
					rc = LantarioRiskEvent_LIBCore(out ret, Probability, distr_str, u_vals, -1, error_buffer);
					sparams = null;
				}
				u_vals= null;
				if (rc == 0) {
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				// Extreme finite results become the signed infinity cell values, and other
				// infinities become Utils.INFINITE_ALL.
				if (ret == double.MaxValue) return Utils.INFINITE_POSITIVE;
				if (ret == double.MinValue) return Utils.INFINITE_NEGATIVE;
				if (Utils.is_infinity(ret)) return Utils.INFINITE_ALL;

				return ret;
			} else {
				double[] val = new double[out_cnt];

				if (sparams == null) {
					rc = LantarioRiskEvent_Array_LIBCore(val, out_cnt, Probability, distr_str, u_vals, -1, error_buffer);
				} else {
					rc = LantarioRiskEvent_Array_LIBCore(val, out_cnt, Probability, distr_str, u_vals, -1, error_buffer);
					sparams = null;
				}
				u_vals= null;
				if (rc == 0) {
					return Utils.ReturnErrorStr(ref error_buffer);
				}
				// Cells are filled row by row in the order the native routine wrote val.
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
