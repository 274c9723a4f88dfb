/*
 * Registers a spreadsheet custom function that takes two numeric arguments, theta and pi, and up
 * to three optional extras, and returns the text formula "LantarioZILogarithmic(...)". The
 * constructor fixes two required and three optional value slots. Evaluate coerces theta and then
 * pi, formatting each into the string, and returns an error message at the first one that fails.
 * Extra arguments, if any, pass through CDistrExtendedParams, whose check can end the call and
 * whose text is appended before ")".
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
    public class LantarioZILogarithmicObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZILogarithmicObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[2 + 0 + 3];
            // Two Required slots, for theta and pi. ConvertEmptyValueToZero false passes blanks
            // through unchanged, so coerce_to_double alone decides whether they are accepted.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // Optional slots 2 to 4 carry the extended arguments. The length 2 + 0 + 3 must equal
            // the number of slots set here.
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };


        }

        /// <summary>
        /// Equal to the two Required slots. Evaluate treats any argument past this count as
        /// extended and passes this value as the index of the first one.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Precision given to dbl_to_str_no_lastzeros for theta and pi.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZILogarithmicObject";
        /// <summary>
        /// Returns the registered name ending in Object; the text Evaluate produces starts with the
        /// name without that suffix.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// No per-culture name: every culture gets functionName.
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
            // Exposes the constructor's array directly rather than a copy.
            get { return functionParameters; }
        }

        /*------------------------------------------------------------------------
        ReturnType property; provides information about the function result.
        ------------------------------------------------------------------------*/
        ParameterType IFunction.ReturnType
        {
            // One value per call: the formula text or an error message.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // Evaluate reads only its arguments, so the function is non-volatile and recalculates
            // only when they change.
            get { return false; }
        }

        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
             string str = "LantarioZILogarithmic(";
             // Holds only the latest formatted value; dbl_to_str_no_lastzeros overwrites it
             // through ref each time.
             string str_val = "";
             // Null unless at least three arguments are passed.
             CDistrExtendedParams _extended_param = null;


             /* get the theta param */
             double theta = 0d;
             // If theta cannot be coerced, "Error: theta is not valid" is returned and pi is not
             // checked.
             if (!Utils.coerce_to_double(parameters[0], ref theta))
                return "Error: theta is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, theta, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // The delimiter separates theta from pi; nothing follows pi.
             str += Utils.list_delimiter;

             /* get the pi param */
             double pi = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref pi))
                return "Error: pi is not valid";


             // pi ends the base list, so MakeString's text, when present, is appended directly
             // after it.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZILogarithmicObject.BaseParametersCount)
             {
                 // For example, four arguments give Count 4, which is above 2, so the list is
                 // passed with start index 2 and the two extras are in range. Two arguments skip
                 // this block.
                 _extended_param = new CDistrExtendedParams(parameters, LantarioZILogarithmicObject.BaseParametersCount, true);
                 // A failed bounds check replaces the whole result with its Error text.
                 if (!_extended_param.ReflectDistribBounds())
                     return _extended_param.Error;
                 str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // Converted implicitly to ParameterValue for the cell.
            return str;


        }


    }
}
