/*
 * Registers a spreadsheet custom function that takes four numeric arguments (alpha, beta, lambda
 * and pi) and up to three optional extra arguments, and returns a text formula rather than a
 * number. The constructor fixes the argument layout that the spreadsheet applies to calls.
 * Evaluate reads the four base arguments in order and stops at the first one that cannot be turned
 * into a double. It joins the formatted values between "LantarioZIDelaporte(" and ")". Any extra
 * arguments go to CDistrExtendedParams, whose bounds check can also end the call with its own
 * error text.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /*------------------------------------------------------------------------
    ------------------------------------------------------------------------*/
    public class LantarioZIDelaporteObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZIDelaporteObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[4 + 0 + 3];
            // Slots 0 to 3 are Required, so a call with fewer than four arguments does not fit the
            // declared signature. ConvertEmptyValueToZero is false, so an empty cell reaches
            // Evaluate as empty rather than 0, and coerce_to_double decides whether a blank is
            // accepted.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // Slots 4 to 6 are Optional and are the ones handed to CDistrExtendedParams. The array
            // length 4 + 0 + 3 must match the number of slots filled here, or an index past the
            // end throws.
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        /// <summary>
        /// Must equal the number of Required slots above. Evaluate compares parameters.Count with
        /// it to detect extra arguments, and also passes it as the index where those extras start.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Passed to dbl_to_str_no_lastzeros for each of the four base values, so every value in
        /// the returned text is formatted the same way.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZIDelaporteObject";
        /// <summary>
        /// Returns functionName, which keeps the Object suffix. The text that Evaluate builds
        /// starts with the shorter name, without that suffix.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// The culture argument is ignored, so every locale sees the same function name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Filled once by the constructor. readonly fixes only the array reference; the entries
        /// themselves stay writable through the array returned by Parameters.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        /*------------------------------------------------------------------------
        Parameters property; provides information about the function
        parameters.
        ------------------------------------------------------------------------*/
          ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /*------------------------------------------------------------------------
        ReturnType property; provides information about the function result.
        ------------------------------------------------------------------------*/
        ParameterType IFunction.ReturnType
        {
            // Declares a single-value result. On success the value is the built text; on failure
            // it is an error message, also returned as text.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // Not volatile: the result depends only on the arguments, so the spreadsheet
            // recalculates it only when they change.
            get { return false; }
        }

        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
             string str = "LantarioZIDelaporte(";
             // Shared scratch string: each dbl_to_str_no_lastzeros call overwrites it through ref
             // before it is appended to str.
             string str_val = "";
             // Stays null unless more than four arguments are supplied.
             CDistrExtendedParams _extended_param = null;


             /* get the alpha param */
             double alpha = 0d;
             // Arguments are validated in order, and the first failure returns immediately. For
             // example, a non-numeric alpha returns "Error: alpha is not valid", and beta, lambda
             // and pi are never examined. The message becomes the cell's text value, not a
             // spreadsheet error code.
             if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, alpha, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // list_delimiter follows each of alpha, beta and lambda but not pi, so the four
             // values come out as three separators between four numbers.
             str += Utils.list_delimiter;

             /* get the beta param */
             double beta = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";


             Utils.dbl_to_str_no_lastzeros(ref str_val, beta, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;


             double lambda = 0d;
             if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, lambda, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;

             


             /* get the pi param */
             double pi = 0d;
             if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";


             // pi is the last base value and gets no delimiter, so whatever MakeString returns is
             // appended directly after it.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZIDelaporteObject.BaseParametersCount)
             {
                // For example, five arguments give Count 5, which is above 4, so the full list is
                // passed with start index 4, the first slot past the base arguments. With exactly
                // four arguments this block is skipped and no extended text is added.
                _extended_param = new CDistrExtendedParams(parameters,LantarioZIDelaporteObject.BaseParametersCount, true); 
                // When the bounds check fails, its Error text replaces the whole result and the
                // partly built string is discarded.
                if (!_extended_param.ReflectDistribBounds())
                    return _extended_param.Error;
                str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // The string converts implicitly to ParameterValue. Its shape is the name, "(", the
            // four values with delimiters, any extended text, then ")".
            return str;


        }


    }
}
