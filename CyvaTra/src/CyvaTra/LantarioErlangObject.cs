using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that checks the two required parameters and returns the text of a
	/// LantarioErlang call, or an error string naming the first bad parameter.
	/// </summary>
	public class LantarioErlangObject : ICustomFunction
	{
		static byte[]  error_buffer = new byte [Utils.ERROR_BUFFERS_SIZE] ;
		/// <summary>
		/// Number of required leading parameters; anything past this index is passed to
		/// CDistrExtendedParams as optional bounds or shift.
		/// </summary>
		static public int  BaseParametersCount = 2;
		 // precisions for various double-to-string conversions
		public static   int  PARAM_VIEW_PRECISION = 15;
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioErlangObject";

		public LantarioErlangObject() {
			// Two required slots then three optional ones; ConvertEmptyValueToZero is false so a
			// blank cell is not silently read as 0.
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
		/// Parameters are checked in order and the first failure returns at once, so later ones are
		/// not checked.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

			// Function parameters opening brackets
			string dependent = "LantarioErlang(";

			// numbers converted to strings
			string S = "";

			// actual distrib. extended params object to be filled in
			CDistrExtendedParams dist_params = null;

			double m = 0d;
			if (!Utils.coerce_to_double(parameters[0], ref m)) {
				return "Error: m is not valid";
			}
			// collects m value as character string to display
		
			Utils.dbl_to_str_no_lastzeros(ref S, m, PARAM_VIEW_PRECISION); 
	
			//even if it is already N0-string we have to trim it
			S.Trim();
			// compose list-delimited string of destributions
			dependent += S;
			// The delimiter goes between parameters only, never after the last required one.
			dependent += Utils.list_delimiter;

			
			double beta = 0d;
			
			if (!Utils.coerce_to_double(parameters[1], ref beta)) {
				return "Error: beta is not valid";
			}
			
			Utils.dbl_to_str_no_lastzeros(ref S, beta, PARAM_VIEW_PRECISION); 
			S.Trim();
			dependent += S;
			// Optional parameters are handled only when the caller supplied more than the required
			// count.
			if(parameters.Count > BaseParametersCount)
			{
				dist_params = new CDistrExtendedParams(parameters, BaseParametersCount,true);
				// A failed bounds check returns the error text from CDistrExtendedParams instead
				// of a partial call.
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
