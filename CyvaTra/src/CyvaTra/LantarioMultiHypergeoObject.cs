using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

using System.Globalization;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    //**************************************************
    //
    // functions
    //
    //**************************************************

    public class LantarioMultiHypergeoObject : ICustomFunction
    {
        // Create an array for holding parameters.
        readonly ParameterInfo[] functionParameters;
        public static int BaseParametersCount = 2;

        // The function's name is displayed in the Insert function dialog.
        string functionName = "LantarioMultiHypergeoObject";

        /// <summary>
        /// Only N and D are accepted, because this function only builds the formula text.
        /// </summary>
        public LantarioMultiHypergeoObject()
        {
            // Initialize the array of parameters.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.SingleReference) { ConvertEmptyValueToZero = false},
            };
        }
        // Implement the IFunction.Name property.
        public string Name
        {
            get { return functionName; }
        }


        // Implement the IFunction.Parameters property to return an array of parameters.
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile, since the text depends only on its arguments and draws nothing random.
        /// </summary>
        bool IFunction.Volatile => false;

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Implement the Evaluate method to calculate the IFunction value.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string str      = "LantarioMultiHypergeo(";
            double n        = 0;
            string str_n    = "";
            string D        = "";

            // Convert the parameter values to doubles.
            if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n is not valid";
            Utils.dbl_to_str_no_lastzeros(ref str_n, n, Utils.PARAM_VIEW_PRECISION);
            // The result of Trim is discarded, so str_n is appended unchanged.
            str_n.Trim();
            str += str_n;
            str += Utils.list_delimiter;

            if (parameters[1].IsEmpty) return "Error: D is missing";
            // A range is written as its address so the formula keeps pointing at the cells; any
            // other value is written out as a literal array.
            if (parameters[1].IsRange)
            {
                // Obtaining the reference address in string form.
                Utils.makeStringReference(out D, parameters[1]);
                str += D;
            }
            else
            {
                if (!Utils.arg_to_str_array(out D, parameters[1])) return "Error: D must be a valid array";
                str += D;
            }
            // Example: n = 10 with D in A1:A3 gives "LantarioMultiHypergeo(10" + delimiter +
            // "A1:A3)".
            str += ")";

            return str;
        }

        // Implement the IFunction.GetName method.
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


}
