/*
 * Provides a volatile spreadsheet function that returns one double from the native
 * LantarioSmallest_LIBCore for a distribution expression, a count N and an optional U. Evaluate
 * has the same shape as LantarioLargest's. It validates the distribution, then N, then U if
 * present, and returns either the native result or the error text left in the static error_buffer,
 * which all instances share.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioSmallest : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSmallest_LIBCore(out double rc, string Distribution, int N, 
            ref double U, int idTwister = -1, byte[] error_bufer = null);


        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;
        public LantarioSmallest()
        {
            // Distribution and N are required, and U is optional. ConvertEmptyValueToZero is false
            // so that blanks are seen as missing.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };

        }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioSmallest";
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
            get { return ParameterType.Array; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string Dist;
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Dist))
                return "Error: Distribution is not valid. Please refer to the help file for allowed options";

            // A missing N is reported before coercion is tried, so it gets its own message.
            int count_N = 0;
            if (Utils.param_is_missing(parameters[1])) return "Error: N is missing";
            if (!Utils.coerce_to_int(parameters[1], ref count_N)) return "Error: N must be a positive integer";


            // Without a third argument, or with an empty one, U is passed as -1.
            double U = -1;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!Utils.coerce_to_double(parameters[2], ref U)) return "Error: U is not valid";
                }
            }
            byte rcb = 0;
            double rc = double.NaN;
            // idTwister is fixed at -1. U is passed by ref but not read afterwards, and rc is
            // filled through out.
            rcb = LantarioSmallest_LIBCore(out rc, Dist, count_N, ref U, -1, error_buffer);
            // A zero return is treated as failure, and the text in error_buffer is returned in
            // place of rc.
            if (rcb == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
        
            return rc;


        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        

    }
}
