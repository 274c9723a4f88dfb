using System.Collections.Generic;
using CyvaTra;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Returns formula text that calls LantarioCopulaMultiClayton with the given alpha, instead of
    /// a sample. It is not volatile because the text depends only on alpha.
    /// </summary>
    public class LantarioCopulaMultiClaytonObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiClaytonObject";

        public LantarioCopulaMultiClaytonObject()
        {
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
            };
        }

        public string Name
        {
            get { return functionName; }
        }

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


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double alpha = 0.0;

            // Non-numeric input is rejected, but the range of alpha is not checked.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: Alpha is not valid";

            string plucString = "LantarioCopulaMultiClayton(";
            string param = "";
            // Alpha is written to 15 digits with trailing zeros trimmed, so for example 2.5
            // becomes "LantarioCopulaMultiClayton(2.5)".
            Utils.dbl_to_str_no_lastzeros(ref param, alpha, 15);
            plucString += param + ")";

            return plucString;
            
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
