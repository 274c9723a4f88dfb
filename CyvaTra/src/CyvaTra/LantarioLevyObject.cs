/*
 * Builds the text of a LantarioLevy formula from two spreadsheet values, c and a. Evaluate checks
 * the values in order with Utils.coerce_to_double and stops at the first one that fails, returning
 * an error message string instead of a formula. Values that pass are formatted with
 * Utils.dbl_to_str_no_lastzeros and joined with Utils.list_delimiter. Any arguments past the first
 * BaseParametersCount go to CDistrExtendedParams, and its text is placed just before the closing
 * parenthesis.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function that checks c and a and returns the text of a LantarioLevy formula, or an
    /// error message instead.
    /// </summary>
    public class LantarioLevyObject : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLevyObject"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLevyObject() { 
		    // Evaluate reads c at index 0 and a at index 1, and treats everything from index
		    // BaseParametersCount onward as the optional tail, so the required entries must stay
		    // first. ConvertEmptyValueToZero false means an empty cell reaches the checks as empty
		    // rather than as 0.
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // c
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // a
				new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, // calculate_mean
				new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, // calculate_stddev
				new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}  // stddev_multiples
			}; 
		}

		ParameterInfo[] IFunction.Parameters {
			get { return functionParameters; }
		} 

		ParameterType IFunction.ReturnType {
			get { return ParameterType.Float; }
		} 

		bool IFunction.Volatile {
			get { return false; }
		} 

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// This is the index where the optional arguments begin. It has to equal the number of
		/// required entries above, or CDistrExtendedParams would read a required value as an
		/// optional one.
		/// </summary>
		public static int BaseParametersCount = 2;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For c 3 and a 0.5 with a comma delimiter, the result is "LantarioLevy(3,0.5)".
			string result = "LantarioLevy("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

            
			double val = 0;
            if (!Utils.coerce_to_double(parameters[0], ref val))
				return "Error: c is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;
            result += Utils.list_delimiter;
            double val1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref val1))
                return "Error: a is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                // The tail is checked before any of its text is added. If ReflectDistribBounds
                // fails, the call returns only extendedParams.Error and no partial formula.
                if (!extendedParams.ReflectDistribBounds())
                    return extendedParams.Error;

                // добавляем формулу со словарем в результирующую формулу
                result += extendedParams.MakeString();

            }
            // формируем формулу
            result += ")";


            return result;


	    }

	    string IFunction.GetName(System.Globalization.CultureInfo culture) {
			return functionName; 
		} 
	}

}
