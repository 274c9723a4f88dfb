using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function with one required value, theta, that returns the text of a
    /// LantarioLogarithmic formula, or an error message instead.
    /// </summary>
    public class LantarioLogarithmicObject : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLogarithmicObject"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLogarithmicObject() { 
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // theta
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
			// Not volatile, so recalculation happens only when theta or an option changes.
			get { return false; }
		} 

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Only one required argument, so optional ones start at index 1.
		/// </summary>
		public static int BaseParametersCount = 1;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For theta 0.3 the result is "LantarioLogarithmic(0.3)"; no delimiter is needed with a
			// single value.
			string result = "LantarioLogarithmic("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

            
			double val1 = 0;
            // If theta is invalid, only its message is returned.
            if (!Utils.coerce_to_double(parameters[0], ref val1))
				return "Error: theta is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // Every argument after theta is treated as an extended option.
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
