/*
 * Exposes a spreadsheet function that fits a LantarioBetaSubj distribution to a data range through
 * a native core routine and returns a fit object for a single cell. Evaluate first requires
 * exactly one output cell and converts the first argument into a flat double array. It then reads
 * truncation bounds from Utils, an optional uncertainty flag, and optional fixed Min and Max
 * values. Each fixed bound lowers the number of estimated parameters, and that number sets the
 * minimum data size. The native routine runs once for the best-fit parameters and, if requested,
 * again in uncertainty mode, and both result arrays go to Utils.ReturnDistributionFitObject.
 */
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioBetaSubj distribution to a range of data and
    /// returns a fitted-distribution object for one cell.
    /// </summary>
    public class LantarioBetaSubjFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit entry point. It fills rc in place with rc_len values and returns 1 on
        /// success. Evaluate passes 0 in uncertainty[0] for the best fit and 1 for the uncertainty
        /// run, and leaves the trailing optional arguments at their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioBetaSubjFitP_Core")]
        public static extern byte LantarioBetaSubjFitP_Core(double[] rc, int rc_len, double[] data, int data_len, double Min, double Max, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        static byte[] error_buffer= new byte[Utils.ERROR_BUFFERS_SIZE] ;
        /// <summary>
        /// Sizes both result arrays and is the length handed to the native call, so the managed
        /// arrays and this count must agree.
        /// </summary>
        public static int rc_len = 4;

        private string functionName = "LantarioBetaSubjFitObject";

        public LantarioBetaSubjFitObject()
        {
            // The data range is required and comes first. Evaluate reads the next three optional
            // values by position as the uncertainty flag, Min and Max. Empty cells are not
            // converted to zero.
            functionParameters = new ParameterInfo[]
            {
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        //We are declaring the function as volatile to force its calculation every time the worksheet is recalculated.
        //We do this because the EvaluationContext.CacheKey property, that the function can use to determine if it needs re-calculation,
        //is hard-coded to always return 0.        
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Calculate string with CA reference - if more than 1 cell is selected returns error
            string CAReference;
            int nRows = 0;
            int nCols = 0;
            // Besides the count, this call supplies CAReference, which is later attached to the
            // fit object. Any selection other than one cell stops here.
            int numberOfOutputCells = Utils.GetOutputCellsCount(out CAReference, out nRows, out nCols, ref context);
            if (numberOfOutputCells != 1) return "Error: Please select 1 cell";

            double[] data_array;
            int data_len;

            // A false return means the first argument could not be turned into a one-dimensional
            // double array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data_array, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool returnUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref returnUncertainty)) return "Error: Uncertainty must boolean";
            }

            //Fixed parameters: minimum and maximum
            int nrEstimatedParams = 4;
            // FITPARAM_INFINITY is passed when no bound is fixed. A supplied Min or Max replaces
            // it and removes one parameter from the estimate.
            double FitMin = Utils.FITPARAM_INFINITY;
            double FitMax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref FitMin))
                {
                    return "Error: Min is invalid";
                }

                nrEstimatedParams--;
            }

            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref FitMax))
                {
                    return "Error: Max is invalid";
                }

                nrEstimatedParams--;
            }

            // This check runs after Min and Max are read because the count depends on them. With
            // neither bound fixed, 4 values are needed; with both fixed, 2. For example, 3 data
            // points pass only if at least one bound is given.
            if (data_len < nrEstimatedParams) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double[] rc_params = new double[rc_len];

            // A fresh new int[1] holds 0, which selects the best-fit run. Any return other than 1
            // is reported through Utils.GetFitCoreError.
            if (LantarioBetaSubjFitP_Core(rc_params, rc_len, data_array, data_len, FitMin, FitMax , new int[1], cMin, cMax) != 1)
            {
                return Utils.GetFitCoreError();
            }

            // Stays null unless uncertainty is requested, so ReturnDistributionFitObject receives
            // null in that case.
            double[] rc_uncert = null;
            if (returnUncertainty)
            {
                rc_uncert = new double[rc_len];
                // Uses the same data and bounds as the best-fit call, but uncertainty[0] is 1.
                // Results go to a separate array so rc_params is kept.
                if (LantarioBetaSubjFitP_Core(rc_uncert, rc_len, data_array, data_len, FitMin, FitMax, new int[] { 1 }, cMin, cMax) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            return Utils.ReturnDistributionFitObject(CAReference, "LantarioBetaSubj", rc_params, rc_uncert, rc_len, data_array, data_len);

        }


        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
