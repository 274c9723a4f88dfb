/*
 * Reports the kurtosis of a distribution given as a formula expression. Evaluate extracts the
 * expression text and calls the native LantarioMoments_LIBCore to fill four statistics, then
 * returns the fourth. double.MaxValue comes back as Infinity, and values Utils.is_infinity flags
 * come back as Undefined. A native failure returns the text from error_buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace CyvaTra
{
    public class LantarioKurtosis : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(
                        double[] stats,
                        string Distr,
                        int idTwister,
                        byte[] error_buffer);

        /// <summary>
        /// Because this buffer is static, one buffer serves every instance and call. The native
        /// routine writes its message here before ReturnErrorStr reads it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioKurtosis";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioKurtosis()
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

            // Four slots are given to the native statistics, and only index 3 is read. The -1
            // idTwister argument is passed as it stands.
            double[] rc = new double[4];
            // A return of 0 means failure; any other byte is taken as success.
            if (LantarioMoments_LIBCore(rc, Distr, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double kurtosis = rc[3];

            // This check comes before is_infinity, so double.MaxValue always reports Infinity
            // rather than Undefined.
            if (kurtosis == double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(kurtosis))
            {
                return "Undefined";
            }

            return kurtosis;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
