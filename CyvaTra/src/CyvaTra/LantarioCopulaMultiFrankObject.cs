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
    /// Spreadsheet function that returns the text "LantarioCopulaMultiFrank(theta)" for use in
    /// later formulas; it computes nothing itself and always returns a string, either the object
    /// text or an error message.
    /// </summary>
    public class LantarioCopulaMultiFrankObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioCopulaMultiFrankObject";

        public LantarioCopulaMultiFrankObject()
        {
            functionParameters = new ParameterInfo[1];
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            // Keeps a blank cell from being read as zero, so an empty theta reaches the coercion
            // step and is reported as not valid.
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
            get { return false; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double theta = 0.0;

            // theta  -------------------------------------------
            if (!Utils.coerce_to_double(parameters[0], ref theta))
                return "Error: Theta is not valid";


            // The text differs from the function name: the "Object" suffix is dropped, so the
            // result names the copula itself.
            string strObjectString = "LantarioCopulaMultiFrank(";
            string strParams = "";

            // Theta is written with up to 15 digits and no trailing zeros, so 2.5 becomes "2.5"
            // and the result reads "LantarioCopulaMultiFrank(2.5)".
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
