/*
 * Returns the text LantarioNegMultinomial(S, p), so the distribution can be passed to other
 * functions as an expression instead of being sampled. Each argument is written either as a
 * reference via makeStringReference when it is a range, or as array text via arg_to_str_array
 * otherwise. The two parts are joined with the list delimiter. An empty argument, or a non-range
 * value that cannot be read as an array, returns an error text naming S or p.
 */
using System.Collections.Generic;
using System.Globalization;
using System;

using DevExpress.Spreadsheet.Functions;


namespace CyvaTra {
    /// <summary>
    /// Builds the text expression "LantarioNegMultinomial(S, p)"; same argument handling as the
    /// two-parameter object.
    /// </summary>
    public class LantarioNegMultinomialObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNegMultinomialObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        static public int BaseParametersCount = 2;


        public LantarioNegMultinomialObject()
        {
            // Both arguments are declared as ranges; Evaluate still accepts non-range values
            // through the array-text branch.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Range,  ParameterAttributes.None) { ConvertEmptyValueToZero = false},
            };

        }

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string result = "LantarioNegMultinomial(";

            // S is checked before p, so when both are empty the error names S.
            if (parameters [0].IsEmpty)
                return ("Error: S is missing");
            // A range argument contributes its reference text; any other value contributes the
            // text from arg_to_str_array.
            if (parameters [0].IsRange) {
            
                string sRef = "";
                Utils.makeStringReference ( out sRef , parameters [0] );
                result += sRef;
            }
            else
            {
                string sS = "";
                if ( !Utils.arg_to_str_array ( out sS , parameters [0] ) ) return ( "Error: S must be a valid array" );

                result += ( sS );
            }

            // The delimiter is appended before p is checked; on any error return the partly built
            // text is discarded.
            result += Utils.list_delimiter;
            if (parameters [1].IsEmpty)
                return ("Error: p is missing");
            if (parameters [1].IsRange) {
                string pRef = "";
                Utils.makeStringReference ( out pRef , parameters [1] );
                result += pRef;
            }
            else
            {
                string sP = "";
                if ( !Utils.arg_to_str_array ( out sP , parameters [1] ) ) return ( "Error: p must be a valid array" );

                result += ( sP );
            }

            // Nothing is sampled or evaluated here; the call always produces text.
            result += ")";
            return ( result );
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
