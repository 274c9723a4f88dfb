/*
 * Creates the text of a LantarioLogGamma formula from the three required values alpha, beta and
 * lambda, or returns an error message string naming the first value that fails
 * Utils.coerce_to_double. Each accepted value is formatted and appended before the next is
 * checked. Utils.list_delimiter goes between values but not after lambda. Arguments beyond the
 * first three go to CDistrExtendedParams, which either rejects them with its Error or adds its
 * text before the closing parenthesis.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function that checks alpha, beta and lambda and returns the text of a
    /// LantarioLogGamma formula, or an error message instead.
    /// </summary>
    public class LantarioLogGammaObject : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLogGammaObject"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLogGammaObject() { 
		    // The three required entries come first and the optional ones follow at index 3.
		    // Evaluate reads the required values by fixed index, so reordering these entries
		    // changes which value each check sees.
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // alpha
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // beta
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // lambda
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
		/// Set to 3 to match the three required entries. This value decides both whether extended
		/// handling runs (more than 3 arguments) and where CDistrExtendedParams starts reading.
		/// </summary>
		public static int BaseParametersCount = 3;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For alpha 2, beta 1 and lambda 0.5 with a comma delimiter, the result is
			// "LantarioLogGamma(2,1,0.5)".
			string result = "LantarioLogGamma("; 
			string str = ""; 
			CDistrExtendedParams extendedParams = null;

            // альфа
			double val1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref val1))
				return "Error: alpha is not valid";       
			Utils.dbl_to_str_no_lastzeros(ref str, val1, PARAM_VIEW_PRECISION);
            str.Trim();
			result += str;
            result += Utils.list_delimiter;

            // бэта
            double val2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref val2))
                return "Error: beta is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val2, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;
            // A delimiter is added because lambda still follows. With a comma delimiter, the text
            // at this point is, for example, "LantarioLogGamma(2,1,".
            result += Utils.list_delimiter;


            // лямбда
            double val3 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref val3))
                return "Error: lambda is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str, val3, PARAM_VIEW_PRECISION);
            str.Trim();
            result += str;

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // Runs only when at least one optional argument is present. A failed
                // ReflectDistribBounds makes the call return extendedParams.Error instead of the
                // formula.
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

	    /// <summary>
	    /// The culture is ignored, so the function has the same name in every locale.
	    /// </summary>
	    string IFunction.GetName(System.Globalization.CultureInfo culture) {
			return functionName; 
		} 

	}

}
