/*
 * Computes a ratio for a distribution given as a formula expression. Evaluate extracts the
 * expression text and asks the native LantarioMoments_LIBCore for four statistics. It then divides
 * the square root of the second statistic by the first. A sentinel or infinite first value, or a
 * zero first value, yields text instead of a number.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace CyvaTra
{
    public class LantarioCofV : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(
                        double[] stats,
                        string Distr,
                        int idTwister,
                        byte[] error_buffer);

        /// <summary>
        /// This static buffer is shared across all instances and receives the native routine's
        /// message when it returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCofV";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioCofV()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr)) return "Error: Distribution is not valid";

            // The native routine fills four slots; only slot 0, the mean, and slot 1, the
            // variance, are read here. The -1 idTwister argument is passed as it stands.
            double[] rc = new double[4];
            if (LantarioMoments_LIBCore(rc, Distr, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // For example, a mean of 4 and a variance of 4 give sqrt(4) / 4 = 0.5. A mean of
            // exactly 0 returns Undefined, so there is never a division by zero.
            double mean = rc[0];

            // double.MaxValue is checked first and reported as Infinity; only after that do values
            // Utils.is_infinity flags become Undefined.
            if (mean == double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(mean))
            {
                return "Undefined";
            }

            // calculate CofV = Standard deviation (square root of the variance) divided by the Mean
            if (rc[0] == 0) return "Undefined"; else return Math.Sqrt(rc[1]) / rc[0];
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
