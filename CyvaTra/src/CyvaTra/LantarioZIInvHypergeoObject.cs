/*
 * Registers a spreadsheet custom function that accepts four required numeric arguments and up to
 * three optional extras, and returns the text "LantarioZIInvHypergeo(...)" built from them. The
 * constructor declares that layout. Evaluate coerces each base argument to double in slot order,
 * formats and appends it, and returns a message naming the argument at the first failure. If extra
 * arguments are present, CDistrExtendedParams checks them, and its rendered text is appended
 * before the closing parenthesis.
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
    public class LantarioZIInvHypergeoObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZIInvHypergeoObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[4 + 0 + 3];
            // Slots 0 to 3 are Required. With ConvertEmptyValueToZero false, an empty cell is
            // passed through as empty, and coerce_to_double determines whether that is valid.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // Three Optional slots for extended arguments. The array length 4 + 0 + 3 must match
            // how many slots are assigned.
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        /// <summary>
        /// Must stay equal to the four Required slots. Evaluate uses it to detect extras and as the
        /// start index given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// Shared precision for formatting every base value into the result.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZIInvHypergeoObject";
        /// <summary>
        /// Returns the registered name with its Object suffix, which differs from the prefix
        /// written into the result text.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// The same name is returned whatever culture is requested.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        readonly ParameterInfo[] functionParameters;
        /*------------------------------------------------------------------------
        Parameters property; provides information about the function
        parameters.
        ------------------------------------------------------------------------*/
          ParameterInfo[] IFunction.Parameters
        {
            // Hands out the constructor's array itself, so any change to its entries changes what
            // the spreadsheet sees.
            get { return functionParameters; }
        }

        /*------------------------------------------------------------------------
        ReturnType property; provides information about the function result.
        ------------------------------------------------------------------------*/
        ParameterType IFunction.ReturnType
        {
            // Result is a single value, either the formula text or an error message.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // Output depends only on the arguments, so marking the function non-volatile limits
            // recalculation to argument changes.
            get { return false; }
        }


        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
             string str = "LantarioZIInvHypergeo(";
             // Reused for every base value; each formatting call replaces its contents through
             // ref.
             string str_val = "";
             // Created only when more than four arguments are supplied.
             CDistrExtendedParams _extended_param = null;


             /* get the s param */
             double n = 0d;
             // Slot 0 is held in n, and its failure message names s. Checking stops at the first
             // failing slot, so a bad slot 0 returns at once without reading slots 1 to 3.
             if (!Utils.coerce_to_double(parameters[0], ref n))
                return "Error: s is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, n, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // A delimiter follows the first three base values only.
             str += Utils.list_delimiter;

             /* get the d param */
             double d = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref d))
                return "Error: d is not valid";


             Utils.dbl_to_str_no_lastzeros(ref str_val, d, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;


             // Slot 2 is read into m only after slots 0 and 1 have coerced successfully.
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


             // pi is last and gets no delimiter, so extended text from MakeString is appended
             // right after it.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZIInvHypergeoObject.BaseParametersCount)
             {
                 // For example, seven arguments give Count 7, which is above 4, so all three
                 // optional slots reach CDistrExtendedParams, starting at index 4.
                 _extended_param = new CDistrExtendedParams(parameters, LantarioZIInvHypergeoObject.BaseParametersCount, true);
                 // If the bounds check fails, its Error text is the result and nothing from the
                 // base arguments is returned.
                 if (!_extended_param.ReflectDistribBounds())
                     return _extended_param.Error;
                 str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // Converted implicitly to ParameterValue. On success it has the form
            // "LantarioZIInvHypergeo(", four delimited values, optional extended text, then ")".
            return str;


        }


    }
}
