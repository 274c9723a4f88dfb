using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks a and b and returns the text of a LantarioExtValueMax call,
	/// or an error string.
	/// </summary>
	public class LantarioExtValueMaxObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Two required parameters; optional bounds or shift start at index 2.
		/// </summary>
		static public int  BaseParametersCount = 2;
		 // precisions for various double-to-string conversions
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioExtValueMaxObject";

		public LantarioExtValueMaxObject() {
			// Two required slots then three optional ones; ConvertEmptyValueToZero is false so
			// blanks stay distinct from 0.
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
			string dependent = "LantarioExtValueMax(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double a = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref a)) {
				return "Error: a is not valid";
			}
			// collects a value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, a, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			// Delimiter between a and b only; b is last among the required values.
			dependent += Utils.list_delimiter;

			
			double b = 0d;
			
			if (!Utils.coerce_to_double(parameters[1], ref b)) {
				return "Error: b is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, b, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// The optional part is built only when more than two parameters were supplied.
			if(parameters.Count > BaseParametersCount)
			{
				dist_params = new CDistrExtendedParams(parameters, BaseParametersCount,true);
				// A failed bounds check returns the error text from CDistrExtendedParams rather
				// than a partial call.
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
