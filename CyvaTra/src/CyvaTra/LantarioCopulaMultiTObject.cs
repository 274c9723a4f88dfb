/*
 * Builds formula text for a LantarioCopulaMultiT object from a degrees-of-freedom value and a
 * covariance matrix. Evaluate handles nu first, formatting it to at most 15 digits and appending
 * the list delimiter. It then appends the matrix, either as reference text or as a literal array,
 * and closes the parenthesis. Any failing step returns an error string in place of the text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices.ComTypes;
using CyvaTra;

namespace CyvaTra
{
    /// <summary>
    /// Builds the text "LantarioCopulaMultiT(nu, matrix)", with the degrees of freedom first and
    /// the covariance matrix second.
    /// </summary>
    public class LantarioCopulaMultiTObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioCopulaMultiTObject";

        public LantarioCopulaMultiTObject()
        {
            // Order matters: index 0 is nu and index 1 is the matrix, and Evaluate reads them by
            // these positions.
            functionParameters = new ParameterInfo[2];
            functionParameters[0] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;

            // Array or reference, so a range can be kept as an address instead of being expanded
            // to values.
            functionParameters[1] = new ParameterInfo(ParameterType.Array | ParameterType.Reference, ParameterAttributes.Required);
            functionParameters[1].ConvertEmptyValueToZero = false;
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
            string strObjectString = "LantarioCopulaMultiT(";
            string strParams = "";
            // Overwritten by coerce_to_double on success; the 0.0 never reaches the text because a
            // failure returns early.
            double nu = 0.0;

            // nu  -------------------------------------------
            if (!Utils.coerce_to_double(parameters[0], ref nu))
                return "Error: nu is not valid";
            else
            {
                Utils.dbl_to_str_no_lastzeros(ref strParams, nu, 15);
                // The list delimiter from Utils is used in place of a fixed comma, so the text
                // follows the separator Utils defines; nu = 4 gives "LantarioCopulaMultiT(4"
                // followed by that separator.
                strObjectString = strObjectString + strParams + Utils.list_delimiter;
            }

            // nu is validated before this check, so an invalid nu is reported even when the matrix
            // is also missing.
            if (parameters[1].IsEmpty)
                return "Error: Covariance matrix is missing";

            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out string strRef, parameters[1]);
                strObjectString += strRef;
            }
            else
            {
                string strMatrix = "";
                // A literal matrix that cannot be turned into text stops evaluation, and the
                // partial text already built for nu is discarded.
                if (!Utils.arg_to_str_array(out strMatrix, parameters[1]))
                    return "Error: Covariance must be a valid matrix";

                strObjectString += strMatrix;
            }

            // Example: nu = 4 with a literal matrix gives "LantarioCopulaMultiT(4", the delimiter,
            // the matrix text and ")".
            strObjectString = strObjectString + ")";

            return strObjectString;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion 
    }
}
