/*
 * Turns three required numeric arguments, alpha1, alpha2 and beta, plus optional extras into the
 * formula text of a distribution call. Evaluate reads the arguments by fixed index and coerces and
 * formats each in order, with a Utils.list_delimiter between consecutive values. When more than
 * three arguments arrive it builds a CDistrExtendedParams from index 3, and ReflectDistribBounds
 * must pass before its MakeString output is appended. The first failure at any step becomes the
 * returned text.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function returning "LantarioPearson6(alpha1, alpha2, beta[, extras])" after
	/// numeric checks on all three.
	/// </summary>
	public class LantarioPearson6Object : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioPearson6Object";

		public LantarioPearson6Object()
		{
			// The entry order here fixes which argument Evaluate treats as alpha1, alpha2 and
			// beta, so inserting an entry before them would shift those indexes.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	alpha1
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	alpha2
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },	//	beta
				// ---------------------------- Optional --------------------
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Graph
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },	//	Bounds
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }	//	Truncate
			};
		}

		public string Name { get { return functionName; } }

		/// <summary>
		/// With 6 arguments passed, Count 6 &gt; 3, so CDistrExtendedParams receives indexes 3 to
		/// 5.
		/// </summary>
		public static int BaseParametersCount = 3;

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		bool IFunction.Volatile { get { return false; } }

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		public static int PARAM_VIEW_PRECISION = 15;

		/// <summary>
		/// Parameters are validated left to right, and the first failure returns its message as
		/// text. For example, alpha1=2, alpha2=3 and beta=1 give "LantarioPearson6(2,3,1)" with a
		/// comma delimiter.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// The name written into the text lacks the Object suffix that functionName carries.
			string func_def = "LantarioPearson6(";
			string str = "";
			CDistrExtendedParams xp = null;

			double alpha1 = 0; if (!Utils.coerce_to_double(parameters[0], ref alpha1)) return "Error: alpha1 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, alpha1, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			double alpha2 = 0; if (!Utils.coerce_to_double(parameters[1], ref alpha2)) return "Error: alpha2 is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, alpha2, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;
			func_def += Utils.list_delimiter;

			// No delimiter is appended after beta, so whatever MakeString returns is joined
			// directly to it.
			double beta = 0; if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";
			Utils.dbl_to_str_no_lastzeros(ref str, beta, PARAM_VIEW_PRECISION); str.Trim(); func_def += str;

			if (parameters.Count > BaseParametersCount) {
				xp	= new CDistrExtendedParams(parameters, BaseParametersCount, true);
				if (!xp.ReflectDistribBounds()) return xp.Error;
				func_def	+= xp.MakeString();
			}

			func_def += ")";
			return func_def;
		}

		/// <summary>
		/// Culture is ignored, so the name stays the same in every locale.
		/// </summary>
		string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

	}
}
