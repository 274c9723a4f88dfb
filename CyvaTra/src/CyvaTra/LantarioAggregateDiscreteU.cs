/*
 * Fills one cell or a whole output range with values from the native
 * LantarioAggregateDiscrete_LIBCore. The inputs are a frequency distribution expression, paired
 * {x} and {p} arrays, and optional Step, MaxP, U and extended parameters. Evaluate validates
 * arguments in order and returns the first failure as text. Extended parameters can also
 * short-circuit with a static value before any native call. The evaluation context sets the output
 * size: a single cell gets one number, with extreme values mapped to Utils infinity results. A
 * larger range gets an r by c grid filled from one native call.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregateDiscreteU : ICustomFunction
    {
        /// <summary>
        /// Static and shared by every call of this class; the core fills it on a zero status and
        /// ReturnErrorStr reads it right after.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the U slot, the first after frequency, {x}, {p}, Step and MaxP; later slots
        /// hold extended parameters.
        /// </summary>
        public static int BaseParametersCount = 5;
        readonly private DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;

        /// <summary>
        /// rc must hold rc_len doubles for the core to fill; this class always passes pU as a
        /// one-element array and idTwister as -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioAggregateDiscrete_LIBCore(double[] rc, int rc_len,
                                                                string lpstrFrequency, 
                                                                double[] XArray, 
                                                                double[] PArray, int data_length, 
                                                                double[] pStep = null, 
                                                                double[] pMaxP = null,
                                                                double[] pU = null, int idTwister = -1, Byte[] error_bufer = null);
        string functionName = "LantarioAggregateDiscreteU";

        #region Constructor
        public LantarioAggregateDiscreteU()
        {
            // Slots: 0 frequency, 1 {x}, 2 {p}, 3 Step, 4 MaxP, 5 U, 6 to 8 extended parameters;
            // empty arguments stay empty.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[9] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
            // Volatile, so every recalculation re-evaluates this function even when no argument
            // changed.
            get { return true; }
        }
        #endregion Properties


        #region Main Lantario function
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extendedParams = null;
            string lpstrDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrDistribution))
                return "Error: Frequency Distribution is not valid";

            double[] x_values;
            int x_values_length;
            if (!CDigitsArray.InitSingleDimArray(parameters[1], out x_values, out x_values_length))
                return "Error: {x} is not valid";


            double[] pv_values;
            int pv_values_length;

            if (!CDigitsArray.InitSingleDimArray(parameters[2], out pv_values, out pv_values_length))
                return "Error: {p} is invalid";

            // {x} and {p} pair by position, so for example 5 x values with 4 probabilities stop
            // here before the core runs.
            if (x_values_length != pv_values_length)
                return "Error: a size {x} must be same as a size {p}";

            // Step and MaxP are null when missing, so the core can tell absent from zero, and a
            // one-element array when given.
            double[] myStep = null;
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    double _step = 0;
                    if (!Utils.coerce_to_double(parameters[3], ref _step))
                        return "Error: Step is not valid";
                    myStep = new double[1] { _step };
                }
            }

            double[] MaxP2 = null;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    double _maxp = 0;
                    if (!Utils.coerce_to_double(parameters[4], ref _maxp))
                        return "Error: MaxP is not valid";
                    MaxP2 = new double[1] { _maxp };
                }
            }

            // U defaults to -1 and, unlike Step and MaxP, is always sent as a one-element array,
            // so the core receives -1 whenever U is missing or not supplied.
            double pU = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The third argument is false here, as in the probability functions and unlike
                    // the expression-building function.
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extendedParams.ReflectDistribBounds())
                        return extendedParams.Error;
                    // When the extended parameters allow a fixed twister and report a static
                    // value, that value is returned and the core is never called.
                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue())
                        return extendedParams.GetStaticValue();
                }
            }

            int r = 1;
            int c = 1;
            // r and c receive the output's rows and columns from the context, and n is the number
            // of values to request from the core.
            int n = Utils.GetOutputCellsCount(out r, out c, ref context);

            double[] UArray2 = new double[1] { pU };
            Byte bRes = 0;
            // A single cell needs one value, which is checked for the extreme sentinels below
            // before being returned as a number.
            if (n == 1)
            {
                double[] result_mat = new double[1];
                bRes = LantarioAggregateDiscrete_LIBCore(result_mat, 1,
                         lpstrDistribution, x_values,
                         pv_values, x_values_length,
                         myStep, MaxP2,
                         UArray2, -1, error_buffer);
                UArray2 = null;
                if (bRes == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Double.MaxValue and Double.MinValue become the positive and negative infinity
                // results from Utils, and any other value is_infinity accepts becomes
                // INFINITE_ALL.
                if (result_mat[0] == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (result_mat[0] == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(result_mat[0]))
                    return Utils.INFINITE_ALL;

                return result_mat[0];
            }

            double[] result_array;

            result_array = new double[n];
            // One native call fills all n values at once with the same U array as the single-cell
            // path; a zero status returns the buffered message as text for the whole range.
            bRes = LantarioAggregateDiscrete_LIBCore(result_array, n,
                         lpstrDistribution, x_values,
                         pv_values, x_values_length,
                         myStep, MaxP2,
                         UArray2, -1, error_buffer);
            UArray2 = null;
            if (bRes == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            int R = 0;
            DevExpress.Spreadsheet.CellValue[,] a = new CellValue[r, c];

            // Entries are laid out row by row, so a[i, j] takes result_array[i*c + j]: with r = 2
            // and c = 3, cell (1, 0) takes index 3. The loop reads r*c values, so n must be at
            // least r*c.
            for (int i = 0; i < r; i++)
            {
                for (int j = 0; j < c; j++)
                    a[i, j] = Utils.return_distrib_value(result_array[R++]);
            }

            return a;
        }   // End of Evaluate	
        #endregion Main Lantario function

        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    } // End of LantarioAggregateDiscreteU
} // End of namespace CyvaTra
