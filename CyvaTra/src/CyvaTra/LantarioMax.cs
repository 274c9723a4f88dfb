/*
 * Evaluates a distribution given as a formula expression through the native LantarioMax_LIBCore
 * and translates the returned double into a cell value. double.MaxValue becomes +Infinity and
 * double.MinValue becomes -Infinity. Other values Utils.is_infinity flags become Infinity, and any
 * remaining value is returned as a number. A native failure returns the buffer's message text.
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
    public class LantarioMax : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMax_LIBCore(
                            out double rc,
                            string Distr,
                            byte[] error_buffer);

        /// <summary>
        /// This static message buffer is shared by all instances and calls and is filled by the
        /// native routine when it fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioMax";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioMax()
        {
            // One required value argument holds the distribution expression, and an empty cell is
            // kept empty instead of becoming 0.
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

            double rc;
            // A return of 0 means failure, and the buffer text is returned; any other byte counts
            // as success.
            if (0 == LantarioMax_LIBCore(out rc, Distr, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The two extreme doubles are treated as signed infinity markers. They are checked
            // before is_infinity, so they keep their sign in the returned text.
            if (rc == double.MaxValue)
            {
                return "+Infinity";
            }
            if (rc == double.MinValue)
            {
                return "-Infinity";
            }
            if (Utils.is_infinity(rc))
            {
                return "Infinity";
            }

            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
