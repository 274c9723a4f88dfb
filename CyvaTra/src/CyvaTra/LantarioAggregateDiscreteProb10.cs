/*
 * Computes one number from an x array, a frequency distribution expression and paired {x} and {p}
 * arrays by calling the native LantarioAggregateDiscreteProb_LIBCore with its log10 flag set.
 * Evaluate checks the arguments in slot order, 0 through 8, and returns the first failure as text.
 * The native call happens only once every check has passed. A zero status turns the message in the
 * class's static error buffer into the returned text. A result equal to
 * Utils.EVALUATE_RET_ZERO_PROB is replaced by Utils.szero; any other double is returned as a
 * number.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Same as LantarioAggregateDiscreteProb, except that the core returns the base-10 logarithm of
    /// the probability.
    /// </summary>
    public class LantarioAggregateDiscreteProb10 : ICustomFunction
    {
        /// <summary>
        /// Static and shared by every call of this class; the core fills it on a zero status, and
        /// it is read only straight after that call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the Cumulative slot; arguments past it are extended distribution parameters.
        /// </summary>
        public static int BaseParametersCount = 6;
        readonly private DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

        /// <summary>
        /// Same native entry point as LantarioAggregateDiscreteProb; the trailing UseLog10 argument
        /// selects log10 output.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateDiscreteProb_LIBCore(out double rc,
                                                                double[] x, int x_count,
                                                                string lpstrFrequency,
                                                                double[] XArray,
                                                                double[] PArray, int data_length,
                                                                double[] pStep = null,
                                                                double[] pMaxP = null,
                                                                int[] pCumulative = null,
                                                                Byte[] error_bufer = null, int UseLog10 = 0);

        string functionName = "LantarioAggregateDiscreteProb10";

        #region Constructor
        public LantarioAggregateDiscreteProb10()
        {
            // Slots: 0 x array, 1 frequency, 2 {x}, 3 {p}, 4 Step, 5 MaxP, 6 Cumulative, 7 and 8
            // extended parameters. Only the first four are required, and empty arguments are not
            // turned into zero.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[9] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion Constructor

        #region Properties
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Not volatile, so recalculation happens only when an input changes.
            get { return false; }
        }
        #endregion Properties

        #region Main Lantario function
        /// <summary>
        /// Argument handling matches LantarioAggregateDiscreteProb step for step; only the core
        /// call and the zero-probability check differ.
        /// </summary>
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;
            double[] x;
            int x_count;

            // The x values and their count come back together; the count is passed to the core as
            // x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            string lpstrDistribution = "";
            // A frequency argument that GetDistributionExpressionOnly cannot turn into an
            // expression ends the call.
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrDistribution))
                return "Error: Frequency Distribution is not valid";

            double[] x_values;
            int x_values_length;
            if (!CDigitsArray.InitSingleDimArray(parameters[2], out x_values, out x_values_length))
                return "Error: {x} is not valid";

            double[] pv_values;
            int pv_values_length;

            if (!CDigitsArray.InitSingleDimArray(parameters[3], out pv_values, out pv_values_length))
                return "Error: {p} is invalid";
            // Equal lengths are required because entries pair by position; for example, 4 {x} and
            // 3 {p} values stop here, and the shared length is passed as data_length.
            if (x_values_length != pv_values_length)
                return "Error: a size {x} must be same as a size {p}";

            // Null marks a missing Step for the core, and a present value goes as a one-element
            // array; a value that coerce_to_double rejects returns an error.
            double[] myStep = null;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    double _step = 0;
                    if (!Utils.coerce_to_double(parameters[4], ref _step))
                        return "Error: Step is not valid";
                    myStep = new double[1] { _step };
                }
            }

            // MaxP follows the Step pattern: null when missing, one-element array when given.
            double[] MaxP2 = null;
            if (parameters.Count > 5)
            {
                if (!Utils.param_is_missing(parameters[5]))
                {
                    double _maxp = 0;
                    if (!Utils.coerce_to_double(parameters[5], ref _maxp))
                        return "Error: MaxP is not valid";
                    MaxP2 = new double[1] { _maxp };
                }
            }

            // Cumulative stays false unless slot 6 is supplied and GetDefaultArgBool accepts it.
            bool bCumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // Extended parameters are checked only for the ReflectDistribBounds failure text;
                // the object is not handed to the core.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds())
                        return extendedParams.Error;
                }

            }

            // The core expects Cumulative as an int array holding 1 or 0.
            int[] UseCumulative = new int[1] { (bCumulative ? 1 : 0) };
            Byte bRes = 0;
            double result = 0;

            // The trailing 1 is the UseLog10 argument, so every other argument matches the plain
            // probability call.
            bRes = LantarioAggregateDiscreteProb_LIBCore(out result,
                         x, x_count,
                         lpstrDistribution,
                         x_values,
                         pv_values, x_values_length,
                         myStep, MaxP2,
                         UseCumulative,
                         error_buffer,
                         1);

            // A zero status means failure, and the core's message in error_buffer becomes the cell
            // text.
            if (bRes == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // This test runs only after a successful call. A result equal to
            // Utils.EVALUATE_RET_ZERO_PROB is returned as Utils.szero instead of as the raw
            // number.
            if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return result;
        }   // End of Evaluate	
        #endregion Main Lantario function

        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    } // End of LantarioAggregateDiscreteProb10
} // End of namespace CyvaTra
