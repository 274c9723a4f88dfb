/*
 * Builds the formula text for a LantarioCopulaMultiGumbel object from one theta value and returns
 * it as the cell result, without calling the native engine. The constructor fixes a single
 * required value parameter. Evaluate coerces that parameter to a number, formats it and wraps it
 * in the prefix and closing parenthesis. A failed coercion returns an error string instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;
using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text "LantarioCopulaMultiGumbel(theta)" for use in later formulas; it computes
    /// nothing itself and always returns a string, either the object text or an error message.
    /// </summary>
    public class LantarioCopulaMultiGumbelObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioCopulaMultiGumbelObject";

        public LantarioCopulaMultiGumbelObject()
        {
            functionParameters = new ParameterInfo[1];
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            // Keeping this false means an empty cell reaches coerce_to_double as empty instead of
            // being turned into 0 first, so whether an empty theta counts as valid is left to that
            // helper.
            functionParameters[0].ConvertEmptyValueToZero = false;
        }

        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Non-volatile: the text depends only on theta, so it is recomputed only when that
            // argument changes.
            get { return false; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Starting value only; coerce_to_double overwrites it by reference when it succeeds,
            // and a failure returns before it is used.
            double theta = 0.0;

            // theta  -------------------------------------------
            if (!Utils.coerce_to_double(parameters[0], ref theta))
                return "Error: Theta is not valid";


            string strObjectString = "LantarioCopulaMultiGumbel(";
            string strParams = "";

            // Theta is written with at most 15 digits and no trailing zeros, so 1.50 gives
            // "LantarioCopulaMultiGumbel(1.5)".
            Utils.dbl_to_str_no_lastzeros(ref strParams, theta, 15);
            strObjectString = strObjectString + strParams + ")";

            return strObjectString;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion 
    }
}
