/*
 * Registers LantarioPrincipleEsscher as a spreadsheet function backed by the native
 * LantarioPrincipleEsscher_LIBCore. Evaluate reads the first argument as a distribution expression
 * through Utils.GetDistributionExpressionOnly, coerces h to a double and hands both to the core.
 * When the core returns zero, the message left in the shared static error buffer is returned
 * instead of a number.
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
    /// Esscher premium principle: E[X exp(hX)] / E[exp(hX)] of the distribution.
    /// </summary>
    public class LantarioPrincipleEsscher : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        public LantarioPrincipleEsscher()
        {
            // The first parameter is a Reference, so the distribution cell itself reaches
            // GetDistributionExpressionOnly. h is a required value, and ConvertEmptyValueToZero =
            // false keeps an empty h cell from silently becoming 0.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioPrincipleEsscher";

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// Called with idTwister -1 by Evaluate, which treats a zero return byte as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPrincipleEsscher_LIBCore(out double rc, string Distribution, double h,
                                                               int idTwister = -1,
                                                               byte[] error_buffer = null);

        #endregion

        /// <summary>
        /// Static: one buffer for all instances, overwritten by each failing call.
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
        /// Volatile, so the result is recalculated on every sheet recalculation.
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

            double h = 0;
            if (!Utils.coerce_to_double(parameters[1], ref h))
                return "Error: h is not valid";

            double rc;
            // The order matters: the error check comes before rc is inspected, because rc carries
            // no meaning when the core fails.
            if (0 == LantarioPrincipleEsscher_LIBCore(out rc, sDistr, h, -1, error_buffer))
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
