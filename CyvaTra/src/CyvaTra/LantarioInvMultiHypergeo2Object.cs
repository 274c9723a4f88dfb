/*
 * Builds the formula text LantarioInvMultiHypergeo2(S, D) from two arguments without computing
 * anything. For each argument in turn, Evaluate rejects an empty value, then copies a range as
 * reference text or writes a literal array as text. The list delimiter separates the two, and a
 * parenthesis closes the text. The first failing check returns its error string, so D is never
 * looked at when S is bad.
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
    /// Builds the text "LantarioInvMultiHypergeo2(S, D)", where each argument is kept as a cell
    /// reference or written out as a literal array.
    /// </summary>
    public class LantarioInvMultiHypergeo2Object : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioInvMultiHypergeo2Object";
        /// <summary>
        /// Equals the number of parameters the constructor creates.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioInvMultiHypergeo2Object()
        {
            functionParameters = new ParameterInfo[2];
            // Array or reference for both, so a range stays a reference in the text instead of
            // being expanded into its values.
            functionParameters[0] = new ParameterInfo(ParameterType.Array | ParameterType.Reference, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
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
            // Non-volatile: the text is rebuilt only when its arguments change.
            get { return false; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The prefix drops "Object", so the text names the array-returning sampler
            // LantarioInvMultiHypergeo2.
            string strObjectString = "LantarioInvMultiHypergeo2(";

            // Emptiness is tested first, so a missing S gets its own message instead of reaching
            // the array conversion.
            if (parameters[0].IsEmpty)
                return "Error: S is missing";

            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out string strRef, parameters[0]);
                strObjectString += strRef;
            }
            else
            {
                string strA = "";
                if (!Utils.arg_to_str_array(out strA, parameters[0]))
                    return "Error: S must be a valid array";

                strObjectString += strA;
            }

            // The delimiter comes from Utils rather than a fixed comma, the same separator the
            // other object builders here use.
            strObjectString += Utils.list_delimiter;

            if (parameters[1].IsEmpty)
                return "Error: D is missing";

            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out string strRef, parameters[1]);
                strObjectString += strRef;
            }
            else
            {
                string strB = "";
                if (!Utils.arg_to_str_array(out strB, parameters[1]))
                    return "Error: D must be a valid array";

                strObjectString += strB;
            }

            // Example: ranges for both give the prefix, S's reference, the delimiter, D's
            // reference and ")".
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
