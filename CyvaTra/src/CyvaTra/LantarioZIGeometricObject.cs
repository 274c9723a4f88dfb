/*
 * Registers a spreadsheet custom function that validates two numeric arguments, p and pi, plus up
 * to three optional extras, and returns the text "LantarioZIGeometric(...)" built from them. The
 * constructor fixes the argument layout. Evaluate coerces and formats each base value in order,
 * returning an error message at the first bad one. It then lets CDistrExtendedParams check any
 * extra arguments and append its own text before the closing parenthesis.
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
    public class LantarioZIGeometricObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZIGeometricObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[2 + 0 + 3];
            // The two Required slots mean a call needs at least p and pi. With
            // ConvertEmptyValueToZero false, a blank cell arrives as empty instead of 0, so
            // coerce_to_double makes the decision about blanks.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // The three Optional slots hold the extended arguments. The length 2 + 0 + 3 must stay
            // equal to the number of slots assigned here.
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };


        }

        /// <summary>
        /// Must match the two Required slots. Evaluate uses it both as the threshold for detecting
        /// extras and as their start index.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Format precision shared by p and pi when they are written into the result text.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZIGeometricObject";
        /// <summary>
        /// Returns the registered name, which ends in Object, unlike the prefix Evaluate writes
        /// into its result.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// Same name for every culture.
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
            // Returns the array built in the constructor, not a copy, so the spreadsheet and this
            // class share the same ParameterInfo entries.
            get { return functionParameters; }
        }

        /*------------------------------------------------------------------------
        ReturnType property; provides information about the function result.
        ------------------------------------------------------------------------*/
        ParameterType IFunction.ReturnType
        {
            // A single value comes back: either the formula text or an error message.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // Returning false means the result is recomputed only when an argument changes, which
            // holds because Evaluate reads nothing but its arguments.
            get { return false; }
        }


        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
            string str = "LantarioZIGeometric(";
             // Overwritten through ref by each formatting call, so it always holds only the most
             // recent value.
             string str_val = "";
             // Assigned only when parameters.Count exceeds 2.
             CDistrExtendedParams _extended_param = null;


            /* get the p param */
            double p = 0d;
            // The first argument that fails coercion ends the call. For example, a non-numeric p
            // returns "Error: p is not valid" and pi is never read.
            if (!Utils.coerce_to_double(parameters[0], ref p))
                return "Error: p is not valid";

            Utils.dbl_to_str_no_lastzeros(ref str_val, p, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // A delimiter separates p from pi; none is added after pi.
             str += Utils.list_delimiter;

             /* get the pi param */
             double pi = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref pi))
                return "Error: pi is not valid";


             // pi is the last base value, so the extended text from MakeString, if any, follows it
             // with no delimiter added here.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZIGeometricObject.BaseParametersCount)
             {
                 // For example, three arguments give Count 3, which is above 2, so the list goes
                 // in with start index 2. With exactly two arguments this block is skipped.
                 _extended_param = new CDistrExtendedParams(parameters, LantarioZIGeometricObject.BaseParametersCount, true);
                 // A failed bounds check returns its Error text in place of the formula.
                 if (!_extended_param.ReflectDistribBounds())
                     return _extended_param.Error;
                 str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // The string converts implicitly to the ParameterValue the spreadsheet stores in the
            // cell.
            return str;


        }


    }
}
