using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function with a single required parameter, beta, returning the text of a
	/// LantarioExpon call or an error string.
	/// </summary>
	public class LantarioExponObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Only one required parameter, so optional bounds or shift begin at index 1.
		/// </summary>
		static public int  BaseParametersCount = 1;
		 // precisions for various double-to-string conversions
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioExponObject";

		public LantarioExponObject() {
			// One required slot followed by three optional ones; blanks are not turned into zero.
			this.functionParameters = new ParameterInfo[] {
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

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

			// Function parameters opening brackets
			string dependent = "LantarioExpon(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double beta = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref beta)) {
				return "Error: beta is not valid";
			}
			// collects beta value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, beta, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			// With one required value no delimiter is written here; any separator before the
			// optional part must come from MakeString.
			if(parameters.Count > BaseParametersCount)
			{
				dist_params = new CDistrExtendedParams(parameters, BaseParametersCount,true);
				// If the optional values fail the bounds check, its error text is returned
				// instead.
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
