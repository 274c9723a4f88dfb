using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks nu1 and nu2 and returns the text of a LantarioF call, or an
	/// error string.
	/// </summary>
	public class LantarioFObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Two required parameters; optional bounds or shift start at index 2.
		/// </summary>
		static public int  BaseParametersCount = 2;
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioFObject";

		public LantarioFObject() {
			// Two required slots then three optional ones; blanks stay distinct from zero.
			this.functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } , 
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } , 
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  
			};
		}

		#region IFunction implementation

		public string Name {
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters {
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType {
			get { return ParameterType.Value; } 
		}

		bool IFunction.Volatile {
			get { return false; }
		}

		/// <summary>
		/// The first parameter that cannot be coerced to double ends evaluation with a message
		/// naming it.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

			// Function parameters opening brackets
			string dependent = "LantarioF(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double nu1 = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref nu1)) {
				return "Error: nu1 is not valid";
			}
			// collects nu1 value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, nu1, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			// Delimiter between nu1 and nu2 only; nu2 is last among the required values.
			dependent += Utils.list_delimiter;

			
			double nu2 = 0d;
			
			if (!Utils.coerce_to_double(parameters[1], ref nu2)) {
				return "Error: nu2 is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, nu2, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// Optional values are handled only when more than two parameters were supplied.
			if(parameters.Count > BaseParametersCount)
			{
				dist_params = new CDistrExtendedParams(parameters, BaseParametersCount,true);
				// On a failed bounds check the error text from CDistrExtendedParams is returned in
				// place of the call.
				if(!dist_params.ReflectDistribBounds())
					return dist_params.Error;
				
				dependent += dist_params.MakeString();
			}
			// add closing bracket
			dependent += ")";
			
			return dependent;
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}

		#endregion
		//=================================================================
	}
}
