/*
 * Spreadsheet custom function that evaluates a weighted mix of distributions at the given x values
 * through the native LantarioCombinedProb_LIBCore, always with UseLog10 set to 1. Evaluate checks
 * x, the distributions, the weights and the optional names, then requires the three lists to have
 * the same length. It then reads an optional Cumulative flag and validates any extended bound
 * arguments before calling the native core. Every failure comes back to the sheet as an error
 * string rather than an exception. The native error text goes through one static buffer that all
 * instances share.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioCombinedProb10 : ICustomFunction
    {
        #region Fields

        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioCombinedProb10";
        /// <summary>
        /// Static and shared by all instances; the native call writes its error text here, and
        /// Utils.ReturnErrorStr reads it back when the call returns 0.
        /// </summary>
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the Cumulative argument; any arguments after it are read as extended
        /// parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion Fields

        #region External methods
        /// <summary>
        /// A return of 0 means failure; the probability is written to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombinedProb_LIBCore(out double rc,
        double[] x, int x_count,
        string[] lpstrDistributionArray,
        double[] Weights,
        int DistributionsCount,
        int[] pCumulative = null,
        Byte[] error_bufer = null,
        int UseLog10 = 0);
        #endregion External methods

        public LantarioCombinedProb10()
        {
            // Seven slots: x, distributions and weights are required arrays, names is an optional
            // array, and slot 4 (Cumulative) plus slots 5 and 6 (extended parameters) are optional
            // values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
            CDistrExtendedParams extParams = null;

            double[] xValues;
            int xCount;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out xValues, out xCount))
                return "Error: x is not valid";

            string[] distributions;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out distributions))
                return "Error: Distributions array is not valid";
            if (distributions == null)
                return "Error: Distributions array is not valid";
            int distributionsCount = distributions.Length;

            int weightsCount = 0;
            double[] weights;
            if (!CDigitsArray.InitArray(parameters[2], out weights, out weightsCount, false))
                return "Error: {Weights} array not valid";

            string[] names;
            // When names are omitted, namesCount equals distributionsCount, so the size check
            // below tests only the weights.
            int namesCount = distributionsCount;
            if (parameters.Count > 3)
            {
                // Names are used only for the size check and are not passed to the native core.
                if (!Utils.coerce_to_string_array(parameters[3], out names))
                    return "Error: Namess array is not valid";
                if (names == null)
                    return "Error: Namess array is not valid";
                namesCount = names.Length;
            }

            // For example, 3 distributions with 3 weights and 2 names fail here.
            if (distributionsCount != namesCount || distributionsCount != weightsCount)
                return "Error: Arrays Distribution, Weights and Names must be of same size";

            bool cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                // If Cumulative is given but fails to convert, evaluation stops with an error.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built only when more arguments follow Cumulative; if ReflectDistribBounds
                    // fails, its error string is returned.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The native core takes the flag as a one-element int array: 1 for true, 0 for false.
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            Byte result = 0;
            double rc = 0d;
            // The final argument 1 is UseLog10.
            result = LantarioCombinedProb_LIBCore(out rc, xValues, xCount, distributions, weights, distributionsCount, pCumulative, error_buffer, 1);
            if (result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            // The native zero-probability sentinel is returned as Utils.szero instead of the raw
            // number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
