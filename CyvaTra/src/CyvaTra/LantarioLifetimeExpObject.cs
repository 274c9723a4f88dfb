/*
 * Builds the text of a LantarioLifetimeExp formula from alpha and beta, or returns an error
 * message string when either cannot be coerced to a number. Alpha is checked first, then beta, and
 * each is formatted and appended as soon as it passes. A single Utils.list_delimiter separates the
 * two. Extra arguments are checked and formatted by CDistrExtendedParams starting at
 * BaseParametersCount.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    /// <summary>
    /// Spreadsheet function that checks alpha and beta and returns the text of a LantarioLifetimeExp
    /// formula, or an error message instead.
    /// </summary>
    public class LantarioLifetimeExpObject : ICustomFunction{
		private readonly ParameterInfo[] functionParameters; 
		string functionName = "LantarioLifetimeExpObject"; 

		public string Name
		{
			get { return functionName; }
		}
		public LantarioLifetimeExpObject() { 
		    // Alpha and beta must stay at indexes 0 and 1. The three optional entries follow at
		    // index 2, where the extended parameters are read from.
		    functionParameters = new ParameterInfo[] { 
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // alpha
				new ParameterInfo(ParameterType.Float){ConvertEmptyValueToZero = false}, // beta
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

		/// <summary>
		/// Not volatile, so the spreadsheet recalculates the cell only when one of its arguments
		/// changes.
		/// </summary>
		bool IFunction.Volatile {
			get { return false; }
		} 

		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// This is where the optional arguments start in the list given to CDistrExtendedParams. It
		/// must equal the count of required entries, which is two.
		/// </summary>
		public static int BaseParametersCount = 2;
		public static int PARAM_VIEW_PRECISION = 15;
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
	    {
			// For alpha 1.5 and beta 4 with a comma delimiter, the result is
			// "LantarioLifetimeExp(1.5,4)".
			string result = "LantarioLifetimeExp("; 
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

            // анализирем есть ли дополнительные аргументы для функции
            if (parameters.Count > BaseParametersCount)
            {
                // The extended arguments are checked before they are added. If
                // ReflectDistribBounds returns false, the caller gets extendedParams.Error instead
                // of the formula built so far.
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
