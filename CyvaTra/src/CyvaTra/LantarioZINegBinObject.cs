/*
 * Registers a spreadsheet custom function that validates three numeric arguments, s, p and pi, and
 * up to three optional extras, and returns the text "LantarioZINegBin(...)". The constructor
 * declares three required and three optional value slots. Evaluate coerces each base argument to
 * double in turn, appends its formatted value, and returns an error message at the first failure.
 * When extras are present, CDistrExtendedParams checks them and contributes text ahead of the
 * closing parenthesis.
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
    public class LantarioZINegBinObject : ICustomFunction
    {
        /* aux buffers */
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /*------------------------------------------------------------------------
        constructor; initialize function parameters
        ------------------------------------------------------------------------*/
        public LantarioZINegBinObject()
        {
            /* allocate parameters */
            functionParameters = new ParameterInfo[3 + 0 + 3];
            // Slots 0 to 2 are Required, for s, p and pi. ConvertEmptyValueToZero false means a
            // blank cell is not turned into 0 before coerce_to_double examines it.
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false };
            // Slots 3 to 5 are the Optional extended arguments. The size 3 + 0 + 3 must match the
            // six slots filled here.
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };


        }

        /// <summary>
        /// Must equal the three Required slots. Evaluate compares parameters.Count with it and
        /// passes it to CDistrExtendedParams as the first extended index.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Precision applied when each of s, p and pi is written into the result.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /*------------------------------------------------------------------------
        Name property; provides the name for the function.
        ------------------------------------------------------------------------*/
        string functionName = "LantarioZINegBinObject";
        /// <summary>
        /// Returns functionName, which carries the Object suffix missing from the formula text.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }
        /// <summary>
        /// The culture is ignored, so the name is the same everywhere.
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
            // Returns the array created in the constructor, shared with the spreadsheet.
            get { return functionParameters; }
        }

        /*------------------------------------------------------------------------
        ReturnType property; provides information about the function result.
        ------------------------------------------------------------------------*/
        ParameterType IFunction.ReturnType
        {
            // One value comes back: the built formula or an error text.
            get { return ParameterType.Value; }
        }

        /*------------------------------------------------------------------------
        Volatile property; indicates whether the function is volatile.
        ------------------------------------------------------------------------*/
        bool IFunction.Volatile
        {
            // Non-volatile because the result is a pure function of the arguments.
            get { return false; }
        }

        /*------------------------------------------------------------------------
        Evaluate method; provides the function logic.
        ------------------------------------------------------------------------*/
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* local vars */
             string str = "LantarioZINegBin(";
             // Overwritten by each formatting call through ref before its contents are appended.
             string str_val = "";
             // Only created when more than three arguments are supplied.
             CDistrExtendedParams _extended_param = null;


             /* get the s param */
             double s = 0d;
             // Checks stop at the first failure. For example, a numeric s with a non-numeric p
             // returns "Error: p is not valid" without reading pi.
             if (!Utils.coerce_to_double(parameters[0], ref s))
                return "Error: s is not valid";

             Utils.dbl_to_str_no_lastzeros(ref str_val, s, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             // s and p are each followed by list_delimiter, giving two separators between the
             // three base values.
             str += Utils.list_delimiter;

             /* get the p param */
             double p = 0d;
             if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";


             Utils.dbl_to_str_no_lastzeros(ref str_val, p, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;
             str += Utils.list_delimiter;


             


             /* get the pi param */
             double pi = 0d;
             if (!Utils.coerce_to_double(parameters[2], ref pi))
                return "Error: pi is not valid";


             // pi is last and has no delimiter after it, so MakeString output is appended right
             // after it.
             Utils.dbl_to_str_no_lastzeros(ref str_val, pi, PARAM_VIEW_PRECISION);
             str_val.Trim();
             str += str_val;

             /* 2023-07-14: extended params
             at least one extended param must be supplied */

             if (parameters.Count > LantarioZINegBinObject.BaseParametersCount)
             {
                 // For example, four arguments give Count 4, which is above 3, so the full list
                 // goes in with start index 3, the single extra slot used. Exactly three arguments
                 // skip this block.
                 _extended_param = new CDistrExtendedParams(parameters, LantarioZINegBinObject.BaseParametersCount, true);
                 // If ReflectDistribBounds fails, its Error text is returned instead of the
                 // formula.
                 if (!_extended_param.ReflectDistribBounds())
                     return _extended_param.Error;
                 str += _extended_param.MakeString();
             }

            /* the end */
            str += ")";

            // The string converts implicitly to ParameterValue. Its shape is "LantarioZINegBin(",
            // three delimited values, optional extended text, then ")".
            return str;


        }


    }
}
