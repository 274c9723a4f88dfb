/*
 * Computes one number from an x array, a frequency distribution expression and paired {x} and {p}
 * arrays by calling the native LantarioAggregateDiscreteProb_LIBCore. Evaluate checks and converts
 * the arguments in slot order, returning the first failure as text. Step, MaxP and Cumulative are
 * packed into one-element arrays before the native call. A zero status from the core sends the
 * message it left in the static error buffer back as the cell's text. Otherwise the double it
 * wrote through rc becomes the cell value.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregateDiscreteProb : ICustomFunction
    {
        /// <summary>
        /// Static, so every call of this class shares it: the core fills it on a zero status and
        /// Utils.ReturnErrorStr turns it into the returned text right after that call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of Cumulative, the slot after x, frequency, {x}, {p}, Step and MaxP; arguments
        /// beyond it are extended distribution parameters.
        /// </summary>
        public static int BaseParametersCount = 6;
        readonly private DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point shared with LantarioAggregateDiscreteProb10; UseLog10 is left at 0
        /// here, so the result is a plain probability.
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

        string functionName = "LantarioAggregateDiscreteProb";

        #region Constructor
        public LantarioAggregateDiscreteProb()
        {
            // Nine slots: 0 x array, 1 frequency, 2 {x}, 3 {p}, 4 Step, 5 MaxP, 6 Cumulative, 7
            // and 8 extended parameters. Empty arguments stay empty so the missing checks in
            // Evaluate can detect them.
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
            // Not volatile: the spreadsheet recalculates this only when its inputs change.
            get { return false; }
        }
        #endregion Properties

        #region Main Lantario function
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;
            double[] x;
            int x_count;

            // InitSingleDimArray yields both the values and their count; the count is passed to
            // the core separately from the array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            string lpstrDistribution = "";
            // Only the distribution expression is taken from the frequency argument; a false
            // result ends the call with an error string.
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
            // {x} and {p} pair element by element, so their lengths must match: 3 x values with 2
            // probabilities return this error before the core runs. The shared length is what goes
            // to the core as data_length.
            if (x_values_length != pv_values_length)
                return "Error: a size {x} must be same as a size {p}";

            // A missing Step stays null rather than becoming 0, so the core gets no Step at all; a
            // present one travels as a one-element array. MaxP is handled the same way.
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

            // Cumulative defaults to false when the call stops before slot 6; GetDefaultArgBool
            // can also reject the argument, which ends the call.
            bool bCumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                // The extended parameters object is not passed to the core, so its only effect
                // here is returning its Error text when ReflectDistribBounds fails.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds())
                        return extendedParams.Error;
                }

            }

            // The core takes Cumulative as an int array, 1 for true and 0 for false.
            int[] UseCumulative = new int[1] { (bCumulative ? 1 : 0) };
            Byte bRes = 0;
            double result = 0;

            // A non-zero status means success and the value written through rc is the answer; with
            // a zero status, result is ignored.
            bRes = LantarioAggregateDiscreteProb_LIBCore(out result,
                         x, x_count,
                         lpstrDistribution,
                         x_values,
                         pv_values, x_values_length,
                         myStep, MaxP2,
                         UseCumulative,
                         error_buffer);

            if (bRes == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The double becomes a numeric cell value, while every failure above returns text
            // instead.
            return result;
        }
        #endregion Main Lantario function

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    } // End of LantarioAggregateDiscreteProb
} // End of namespace CyvaTra
