/*
 * Rebuilds the text of a LantarioAggregateDePril formula call from the arguments given to this
 * function. Probabilities and N are written as a range reference when they come from a range, and
 * as array text otherwise. Base is validated and formatted as a number, and K is added only when
 * present. CDistrExtendedParams then appends the text of any further arguments before the closing
 * parenthesis. An invalid required argument stops the build and returns an error message instead.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text of a LantarioAggregateDePril formula from its arguments, so it is not
    /// volatile.
    /// </summary>
    public class LantarioAggregateDePrilObject : ICustomFunction
    {
        public static int BaseParametersCount = 4;
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioAggregateDePrilObject";

        public LantarioAggregateDePrilObject()
        {
            // Six arguments instead of the calculating function's nine. U is not read separately
            // here, so everything from index 4 on goes to CDistrExtendedParams.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleValue, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
            };
        }

        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.SingleValue; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result_string = "LantarioAggregateDePril(";
            string tmp_str = "";
            CDistrExtendedParams extended_params = null;


            if (parameters[0].IsEmpty)
                return "Error: probabilities is missing";

            // A range keeps its reference in the formula text, so the built formula still follows
            // those cells. Only a literal array is converted to text, and only that conversion can
            // fail.
            if (parameters[0].IsRange)
            {
                string prob_range_str;
                Utils.makeStringReference(out prob_range_str, parameters[0]);
                result_string += prob_range_str;
            }
            else
            {
                string arr_str = "";
                if (!Utils.arg_to_str_array(out arr_str, parameters[0]))
                    return "Error: probabilities must be a valid array";
                result_string += arr_str;
            }
            result_string += Utils.list_delimiter;


            if (parameters[1].IsEmpty)
                return "Error: {n} is missing";
            if (parameters[1].IsRange)
            {
                string digits_range_str;
                Utils.makeStringReference(out digits_range_str, parameters[1]);
                result_string += digits_range_str;
            }
            else
            {
                string arr_str = "";
                if (!Utils.arg_to_str_array(out arr_str, parameters[1]))
                    return "Error: {n} must be a valid array";
                result_string += arr_str;
            }
            result_string += Utils.list_delimiter;


            // Base is validated as in the calculating function, then written with at most
            // Utils.PARAM_VIEW_PRECISION digits through Utils.dbl_to_str_no_lastzeros.
            double val2 = 0.0;

            if (Utils.param_is_missing(parameters[2]))
                return "Error: Base is missing";

            if (!Utils.coerce_to_double(parameters[2], ref val2))
                return "Error: Base is not valid";

            
            Utils.dbl_to_str_no_lastzeros(ref tmp_str, val2, Utils.PARAM_VIEW_PRECISION);
            tmp_str.Trim();
            result_string += tmp_str;
            // The delimiter after Base is always added, so when K is missing the text still keeps
            // an empty slot for it.
            result_string += Utils.list_delimiter;

            tmp_str = "";
            if (parameters.Count >= 4)
                if (!Utils.param_is_missing(parameters[3]))
                {
                    int K = 0;
                    if (!Utils.coerce_to_int(parameters[3], ref K))
                        return "Error: \"K\" is not valid";
                    // K is first validated as an integer and then formatted through the same
                    // double formatter as Base.
                    Utils.dbl_to_str_no_lastzeros(ref tmp_str, K, Utils.PARAM_VIEW_PRECISION);
                    tmp_str.Trim();
                }
            result_string += tmp_str;


            if (parameters.Count > BaseParametersCount)
            {
                // The flag is true here, while the calculating function passes false. The extended
                // arguments are turned into text with MakeString only after their bounds pass
                // ReflectDistribBounds.
                extended_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extended_params.ReflectDistribBounds())
                    return extended_params.Error;
                result_string += extended_params.MakeString();
            }

            result_string += ")";
            return result_string;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
