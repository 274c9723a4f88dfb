/*
 * Spreadsheet function that returns text naming a multivariate-normal object instead of computing
 * a value. Each argument becomes either a cell reference, when it is a range, or its values
 * rendered as text. The two pieces are joined with Utils.list_delimiter inside
 * "LantarioMultiNormal(" and ")". An empty argument stops evaluation with an error text; beyond
 * that, shapes and values are not checked here. Volatile is false, so the text only changes when
 * the inputs do.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Globalization;
using DevExpress.Spreadsheet;
using System.Collections.Generic;



namespace CyvaTra
{
    /// <summary>
    /// Builds the text LantarioMultiNormal(means, covariance) describing the distribution, without
    /// calling the native library.
    /// </summary>
    public class LantarioMultiNormalObject : ICustomFunction
    {
        /// <summary>
        /// Matches the two entries declared in functionParameters.
        /// </summary>
        public static int BaseParametersCount = 2;

        private readonly ParameterInfo[] functionParameters;

        public LantarioMultiNormalObject()
        {
            this.functionParameters = new ParameterInfo[2]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ConvertEmptyValueToZero=false}
            };
        }

        private string functionName = "LantarioMultiNormalObject";
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile { get { return false; } }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(
            IList<ParameterValue> parameters, EvaluationContext context)
        {
            string str = "LantarioMultiNormal(";     //for all objects

            //---------------------------------------------------------------------
            if (parameters[0].IsEmpty)
                return "Error: mean is missing";

            // Keeping a range as a reference means the built text points at the cells rather than
            // copying their current values.
            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out string cell_str, parameters[0]);
                str += cell_str;
            }
            else
            {
                string value = "";
                // For an inline array the values themselves are written into the text. A failed
                // conversion ends evaluation with an error text.
                if (false == Utils.arg_to_str_array(out value, parameters[0]))
                    return "Error: means must be a valid array";

                str += value;
            }
            // The separator comes from Utils, so the text between means and matrix follows
            // whatever that setting holds.
            str += Utils.list_delimiter;
            //---------------------------------------------------------------------
            if (parameters[1].IsEmpty)
                return "Error: CovMatrix is missing";

            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out string cell_str, parameters[1]);
                str += cell_str;
            }
            else
            {
                string value = "";
                if (false == Utils.arg_to_str_array(out value, parameters[1]))       //for all distributions
                    return "Error: CovMatrix must be a valid array";

                str += value;
            }
            // With two ranges the result has the form LantarioMultiNormal(<means
            // ref><delimiter><matrix ref>).
            str += ")";

            return str;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
