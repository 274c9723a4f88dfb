/*
 * Turns one covariance-matrix argument into formula text for a LantarioCopulaMultiNormal object,
 * with no numeric work. Evaluate rejects an empty argument first. It then copies a range's address
 * through makeStringReference, or writes a literal array as text through arg_to_str_array, and
 * closes the parenthesis.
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
    /// Builds the text "LantarioCopulaMultiNormal(matrix)", where the covariance matrix is either a
    /// cell reference or a literal array written as text.
    /// </summary>
    public class LantarioCopulaMultiNormalObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioCopulaMultiNormalObject";

        public LantarioCopulaMultiNormalObject()
        {
            functionParameters = new ParameterInfo[1];
            // Allowing Reference as well as Array lets a cell range arrive as a range, so its
            // address can be copied into the text instead of its values.
            functionParameters[0] = new ParameterInfo(ParameterType.Array | ParameterType.Reference, ParameterAttributes.Required);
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
            string strObjectString = "LantarioCopulaMultiNormal(";

            // Checked before IsRange so a missing matrix gets its own message rather than falling
            // into the array conversion.
            if (parameters[0].IsEmpty)
                return "Error: Covariance matrix is missing";

            if (parameters[0].IsRange)
            {
                // The matrix is kept as whatever reference text makeStringReference builds, so the
                // text points at the cells rather than copying their current values.
                Utils.makeStringReference(out string strRef, parameters[0]);
                strObjectString += strRef;
            }
            else
            {
                string strMatrix = "";
                // A literal array that cannot be written out as text ends evaluation with an error
                // string; on success strMatrix holds the whole array text.
                if (!Utils.arg_to_str_array(out strMatrix, parameters[0]))
                    return "Error: Covariance must be a valid matrix";

                strObjectString += strMatrix;
            }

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
