using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks alpha, beta and gamma and returns the text of a
	/// LantarioFatigue call, or an error string.
	/// </summary>
	public class LantarioFatigueObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Three required parameters, so optional bounds or shift start at index 3.
		/// </summary>
		static public int  BaseParametersCount = 3;
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioFatigueObject";

		public LantarioFatigueObject() {
			// Three required slots then three optional ones; ConvertEmptyValueToZero is false so
			// blank cells are not taken as 0.
			this.functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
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
		/// Each parameter is coerced in order and the first invalid one ends evaluation with its
		/// own message.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

			// Function parameters opening brackets
			string dependent = "LantarioFatigue(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double alpha = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref alpha)) {
				return "Error: alpha is not valid";
			}
			// collects alpha value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, alpha, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			dependent += Utils.list_delimiter;

			double beta = 0d;
			
			if (!Utils.coerce_to_double(parameters[1], ref beta)) {
				return "Error: beta is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, beta, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// Delimiters follow alpha and beta; gamma, the last required value, gets none.
			dependent += Utils.list_delimiter;

			
			double gamma = 0d;
			
			if (!Utils.coerce_to_double(parameters[2], ref gamma)) {
				return "Error: gamma is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, gamma, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// The optional part is parsed only when more than three parameters were given.
			if(parameters.Count > BaseParametersCount)
			{
				dist_params = new CDistrExtendedParams(parameters, BaseParametersCount,true);
				// A failed bounds check returns the error text from CDistrExtendedParams instead
				// of the call.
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
