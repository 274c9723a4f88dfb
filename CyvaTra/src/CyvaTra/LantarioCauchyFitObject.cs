/*
 * Exposes a spreadsheet function that fits a LantarioCauchy distribution to a data range through a
 * native core routine and returns a fit object for a single cell. Evaluate requires exactly one
 * output cell and converts the first argument to a flat double array. It rejects data with fewer
 * values than fitted parameters. It then reads truncation bounds from Utils and an optional
 * uncertainty flag. The native routine runs once for the best-fit parameters and, only when the
 * flag is true, a second time in uncertainty mode; both result arrays feed
 * Utils.ReturnDistributionFitObject.
 */
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioCauchy distribution to a data range and returns a
    /// fitted-distribution object for one cell.
    /// </summary>
    public class LantarioCauchyFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit entry point. It fills rc in place with rc_len values and returns 1 on
        /// success. Evaluate passes 0 in uncertainty[0] for the best fit and 1 for the uncertainty
        /// run, and leaves the trailing optional arguments at their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioCauchyFitP_Core")]
        public static extern byte LantarioCauchyFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        static byte[] error_buffer= new byte[Utils.ERROR_BUFFERS_SIZE] ;
        /// <summary>
        /// Number of fitted parameters. It sizes both result arrays, is passed to the native call,
        /// and is the minimum data size.
        /// </summary>
        public static int rc_len = 2;

        private string functionName = "LantarioCauchyFitObject";

        public LantarioCauchyFitObject()
        {
            // The data range is required and comes first. The second argument is read as the
            // uncertainty flag. Empty cells are not turned into zero.
            functionParameters = new ParameterInfo[]
            {
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
            // Besides the count, this call supplies CAReference, which is attached to the returned
            // fit object. Any selection other than one cell stops here.
            int numberOfOutputCells = Utils.GetOutputCellsCount(out CAReference, out nRows, out nCols, ref context);
            if (numberOfOutputCells != 1) return "Error: Please select 1 cell";

            double[] data_array;
            int data_len;

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data_array, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len 2, a single data value is rejected and two or more pass. The check runs
            // before any native call.
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool returnUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref returnUncertainty)) return "Error: Uncertainty must boolean";
            }

            double[] rc_params = new double[rc_len];

            // new int[1] holds 0, which selects the best-fit run. A return other than 1 is
            // reported through Utils.GetFitCoreError.
            if (LantarioCauchyFitP_Core(rc_params, rc_len, data_array, data_len, new int[1],  cMin, cMax) != 1)
            {
                return Utils.GetFitCoreError();
            }

            // Left null when uncertainty is not requested, and passed on as null.
            double[] rc_uncert = null;
            if (returnUncertainty)
            {
                rc_uncert = new double[rc_len];
                // The uncertainty run writes to its own array so the best-fit values in rc_params
                // are kept.
                if (LantarioCauchyFitP_Core(rc_uncert, rc_len, data_array, data_len, new int[] { 1 }, cMin, cMax) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            return Utils.ReturnDistributionFitObject(CAReference, "LantarioCauchy", rc_params, rc_uncert, rc_len, data_array, data_len);

        }


        /// <summary>
        /// Returns the same fixed name whatever the culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
