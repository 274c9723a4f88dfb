/*
 * Produces the text of a LantarioLifetime2 formula from the required values a and b, or returns an
 * error message string if a value cannot be read as a number. Each value goes through
 * Utils.coerce_to_double and then Utils.dbl_to_str_no_lastzeros, with Utils.list_delimiter between
 * the two. When more than BaseParametersCount arguments arrive, CDistrExtendedParams checks the
 * extra ones, and either its error or its text ends the result.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function that checks a and b and returns the text of a LantarioLifetime2 formula, or
    /// an error message instead.
    /// </summary>
    public class LantarioLifetime2Object : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLifetime2Object"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLifetime2Object() { 
		    // The order here fixes the indexes that Evaluate reads: a is at 0, b is at 1, and the
		    // optional values start at index 2.
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // a
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // b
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
		/// This is the start index passed to CDistrExtendedParams. It must match the two required
		/// entries declared in the constructor.
		/// </summary>
		public static int BaseParametersCount = 2;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For a 2 and b 5 with a comma delimiter, the result is "LantarioLifetime2(2,5)".
			string result = "LantarioLifetime2("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

            
			double val = 0;
            // Checks run in parameter order, so when both a and b are invalid, only "Error: a is
            // not valid" comes back.
            if (!Utils.coerce_to_double(parameters[0], ref val))
				return "Error: a is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;
            result += Utils.list_delimiter;
            double val1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref val1))
                return "Error: b is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // The extended part is appended only after ReflectDistribBounds succeeds. On
                // failure, its Error text replaces the whole formula.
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
