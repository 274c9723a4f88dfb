/*
 * Turns three required spreadsheet values into the text of a LantarioLifetime3 formula, or into an
 * error message string when a value is not numeric. The values are checked and formatted one at a
 * time in index order, and the first failure ends the call. Utils.list_delimiter separates them.
 * Arguments beyond BaseParametersCount (3) go to CDistrExtendedParams, which can reject them with
 * its own Error or add its text before the ")".
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
   /// <summary>
   /// Spreadsheet function with three required values that returns the text of a LantarioLifetime3
   /// formula, or an error message instead.
   /// </summary>
   public class LantarioLifetime3Object : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLifetime3Object"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLifetime3Object() { 
		    // This file has three required entries, unlike the two-value functions, so the
		    // optional values start at index 3. BaseParametersCount below has to stay in step with
		    // this layout.
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // a
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // b
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // shift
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
		/// Set to 3 to match the three required entries. With a lower value, CDistrExtendedParams
		/// would read the third required value as its first optional one.
		/// </summary>
		public static int BaseParametersCount = 3;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For 1, 2 and 0.5 with a comma delimiter, the result is "LantarioLifetime3(1,2,0.5)".
			string result = "LantarioLifetime3("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

			double val1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref val1))
				return "Error: a is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;
            result += Utils.list_delimiter;

            double val2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref val2))
                return "Error: b is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val2, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;
            // A delimiter is added after b because a third value follows. No delimiter comes after
            // the last required value, so any extended text follows it directly.
            result += Utils.list_delimiter;

            double val3 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref val3))
                return "Error: c is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val3, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // Runs only when at least one optional argument was passed. A failed
                // ReflectDistribBounds returns its Error in place of the formula.
                extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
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
