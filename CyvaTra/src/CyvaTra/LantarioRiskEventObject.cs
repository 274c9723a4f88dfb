/*
 * Produces, instead of a number, the text of a LantarioRiskEvent call assembled from the
 * arguments. The probability is formatted as text, the distribution becomes either a cell
 * reference string or converted distribution text, and any bounds are appended by
 * CDistrExtendedParams.MakeString before the closing parenthesis.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
	//LantarioRiskEventObject
	public class LantarioRiskEventObject : ICustomFunction, IFunction {
		#region parameters
		readonly ParameterInfo[] functionParameters;
		#endregion

		/// <summary>
		/// Probability and distribution are required; later arguments are the bounds read by
		/// CDistrExtendedParams starting at this offset.
		/// </summary>
		public static int BaseParametersCount = 2;
		private string functionName = "LantarioRiskEventObject";

		public LantarioRiskEventObject() {
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //Probability
				new ParameterInfo(ParameterType.Reference | ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },   //Distribution or dist string
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //min bound value
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } //max bound value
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
			// Builds formula text of the form LantarioRiskEvent(p, distribution, bounds) and
			// returns that text as the cell value.
			string excel_express = "LantarioRiskEvent(";
			string str = "";
			CDistrExtendedParams sparams = null;

			double Probability = 0;
			str = "";
			//p1
			if (!Utils.param_is_missing(parameters[0])) {
				if (!Utils.coerce_to_double(parameters[0], ref Probability))
					return "Error: Probability must be a value";
				Utils.dbl_to_str_no_lastzeros(ref str, Probability, 15);
				str.Trim();
			}
			excel_express += str;
			// Utils.list_delimiter separates the call's arguments in the built text.
			excel_express += Utils.list_delimiter;

			// Checked first so an empty argument reports a missing distribution rather than an
			// invalid one.
			if(parameters[1].IsEmpty) return "Error: Distribution is missing";

			// A range argument is written as its reference text, so the built call refers to the
			// cell instead of copying its content.
			if (parameters[1].IsRange) {
				string ostr;
				Utils.makeStringReference(out ostr, parameters[1]);
				excel_express += ostr;
			} else if (parameters[1].IsText) { 
				str = parameters[1].TextValue;
				// Text input is rewritten in place before being appended.
				Utils.ConvertDistribToObject(ref str);
				excel_express += str;
				}
			else return "Error: Distribution is not valid";

			//check if optional parameters are used
			if (parameters.Count > BaseParametersCount) {
				sparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
				if (!sparams.ReflectDistribBounds())
					return sparams.Error;
				excel_express += sparams.MakeString();
			}
			excel_express += ")";
			return excel_express;
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
		#endregion
	}
}
