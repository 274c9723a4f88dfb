/*
 * Registers a spreadsheet custom function that checks four numeric arguments, n, d, m and pi, and
 * up to three optional extras, and returns the text formula "LantarioZIHypergeo(...)". The
 * constructor declares four required and three optional value slots. Evaluate walks the four base
 * arguments in order, coercing each to double, formatting it and appending it, and returns an
 * error text at the first failure. Extra arguments are then validated and rendered by
 * CDistrExtendedParams before the closing parenthesis is added.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using System;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;

namespace CyvaTra
{
    /*------------------------------------------------------------------------
    ------------------------------------------------------------------------*/
    public class LantarioZIHypergeoObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZIHypergeoObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[4 + 0 + 3];
            // Slots 0 to 3 are Required, one for each of n, d, m and pi. ConvertEmptyValueToZero
            // false keeps blank cells from silently becoming 0 before coerce_to_double sees them.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // Slots 4 to 6 are Optional extended arguments. The array size 4 + 0 + 3 has to equal
            // the count of slots filled.
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };


        }

        /// <summary>
        /// Kept equal to the number of Required slots. Evaluate relies on it to tell base arguments
        /// from extras and to give CDistrExtendedParams the index of the first extra.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Precision used when formatting n, d, m and pi into the result text.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZIHypergeoObject";
        /// <summary>
        /// Yields functionName with its Object suffix; the formula text Evaluate returns uses the
        /// name without it.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// Culture is not consulted, so the name is identical in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Set once in the constructor and exposed as-is through Parameters.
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
            // A single value: the formula text on success, or an error text.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // False because Evaluate uses only its arguments, so there is no need to recalculate
            // on every sheet change.
            get { return false; }
        }

        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
             string str = "LantarioZIHypergeo(";
             // Scratch buffer that each dbl_to_str_no_lastzeros call fills through ref before it
             // is appended.
             string str_val = "";
             // Remains null when exactly four arguments are passed.
             CDistrExtendedParams _extended_param = null;


             /* get the n param */
             double n = 0d;
             // Validation is sequential and stops at the first bad argument. For example, numeric
             // n and d with a non-numeric m return "Error: m is not valid", and pi is never read.
             if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: n is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, n, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // Each of n, d and m is followed by list_delimiter; pi is not.
             str += Utils.list_delimiter;

             /* get the d param */
             double d = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref d))
                return "Error: d is not valid";


             Utils.dbl_to_str_no_lastzeros(ref str_val, d, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;


             // m is read from slot 2 and is checked only after n and d have passed.
             double m = 0d;
             if (!Utils.coerce_to_double(parameters[2], ref m))
                return "Error: m is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, m, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;

             


             /* get the pi param */
             double pi = 0d;
             if (!Utils.coerce_to_double(parameters[3], ref pi))
                return "Error: pi is not valid";


             // No delimiter is written after pi, so any text from MakeString starts immediately
             // after it.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZIHypergeoObject.BaseParametersCount)
             {
                 // For example, six arguments give Count 6, which is above 4, so
                 // CDistrExtendedParams receives the whole list and start index 4, covering slots
                 // 4 and 5.
                 _extended_param = new CDistrExtendedParams(parameters, LantarioZIHypergeoObject.BaseParametersCount, true);
                 // On a failed bounds check, its Error text is returned and the formula built so
                 // far is dropped.
                 if (!_extended_param.ReflectDistribBounds())
                     return _extended_param.Error;
                 str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // The finished text converts implicitly to ParameterValue. Its shape is
            // "LantarioZIHypergeo(", four delimited values, optional extended text, then ")".
            return str;


        }


    }
}
