using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks three required parameters, mu, sigma and nu, and returns
	/// the text of a LantarioError call, or an error string.
	/// </summary>
	public class LantarioErrorObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Three required parameters here, so the optional bounds or shift start at index 3.
		/// </summary>
		static public int  BaseParametersCount = 3;
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioErrorObject";

		public LantarioErrorObject() {
			// Three required slots then three optional ones; blanks are not converted to zero.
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
		/// Each parameter is coerced to double in order and the first invalid one ends evaluation
		/// with its own message.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

			// Function parameters opening brackets
			string dependent = "LantarioError(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double mu = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref mu)) {
				return "Error: mu is not valid";
			}
			// collects mu value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, mu, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			dependent += Utils.list_delimiter;

			double sigma = 0d;
			
			if (!Utils.coerce_to_double(parameters[1], ref sigma)) {
				return "Error: sigma is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, sigma, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// A delimiter follows mu and sigma but not nu, which is last among the required
			// values.
			dependent += Utils.list_delimiter;

			
			double nu = 0d;
			
			if (!Utils.coerce_to_double(parameters[2], ref nu)) {
				return "Error: nu is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, nu, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// Optional parameters are parsed only if more than three were passed.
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
