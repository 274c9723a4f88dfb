using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function that checks mu and sigma and returns the text of a LantarioLaplace formula
    /// for the risk engine, or an error message instead.
    /// </summary>
    public class LantarioLaplaceObject : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLaplaceObject"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLaplaceObject() { 
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // mu
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // sigma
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
			// Not volatile, so the spreadsheet recalculates it only when an argument changes.
			get { return false; }
		} 

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// Optional arguments start at this index; it must equal the number of required entries in
		/// the parameter array.
		/// </summary>
		public static int BaseParametersCount = 2;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// The formula is built left to right. With mu 1, sigma 2 and a comma delimiter, the
			// result is "LantarioLaplace(1,2)".
			string result = "LantarioLaplace("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

            
			double val = 0;
            // Any failing argument stops the build and returns only its message, never a partial
            // formula.
            if (!Utils.coerce_to_double(parameters[0], ref val))
				return "Error: mu is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;
            result += Utils.list_delimiter;
            double val1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref val1))
                return "Error: sigma is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // Mean, standard deviation and multiples are handed over by position, starting
                // right after the two required values.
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
