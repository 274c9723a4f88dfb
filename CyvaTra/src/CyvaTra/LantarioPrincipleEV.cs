/*
 * Registers LantarioPrincipleEV as a spreadsheet function whose value comes from the native
 * LantarioPrincipleEV_LIBCore. Evaluate turns the first argument into a distribution expression
 * string through Utils.GetDistributionExpressionOnly, coerces theta to a double, and passes both
 * to the core. A zero return byte sends back the message in the static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Expected value premium principle: the mean of the distribution loaded by theta, (1 + theta) * E[X].
    /// </summary>
    public class LantarioPrincipleEV : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        public LantarioPrincipleEV()
        {
            // The distribution is declared as a Reference, so it arrives as a cell reference for
            // GetDistributionExpressionOnly to read rather than as a plain value. Both arguments
            // are required, and empty cells are not turned into 0.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioPrincipleEV";

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// Evaluate always passes idTwister as -1 and treats a zero return byte as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPrincipleEV_LIBCore(out double rc, string Distribution, double theta,
                                                               int idTwister = -1,
                                                               byte[] error_buffer = null);

        #endregion

        /// <summary>
        /// Static, so all instances share this one buffer, which every failing call overwrites.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Volatile, so the premium is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string sDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out sDistr))
                return "Error: Distribution is not valid";

            double theta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref theta))
                return "Error: theta is not valid";

            double rc;
            // rc is only used after a nonzero return. On failure, the text in error_buffer becomes
            // the cell value.
            if (0 == LantarioPrincipleEV_LIBCore(out rc, sDistr, theta, -1, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            // An infinite premium is shown as "Undefined" instead of a number.
            if (Utils.is_infinity(rc))
                return "Undefined";
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
