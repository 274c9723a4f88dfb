/*
 * Fits a two-parameter LantarioLaplace distribution to a row or column of spreadsheet data and
 * returns a fit-object reference. Evaluate rejects multi-cell formulas, converts argument 0 to
 * doubles, and requires at least rc_len values. It reads the cutoffs and an optional uncertainty
 * flag, calls the native fitter for the best fit, and calls it again for an uncertainty sample
 * when the flag is set. Utils.ReturnDistributionFitObject combines results, data and cell address
 * into the returned value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Implements DevExpress ICustomFunction; the spreadsheet uses the properties below to validate
    /// and dispatch calls to Evaluate.
    /// </summary>
    public class LantarioLaplaceFitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Evaluate reads rc back as rc_len fitted values and accepts only a return of 1; the
        /// one-element uncertainty array is 0 for the best fit and 1 for an uncertainty sample.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLaplaceFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                                            double cMin = 1e+100,
                                                            double cMax = 1e+100,
                                                            double[] Shift = null,
                                                            byte[] UseStartValues = null,
                                                            double[] StartVal = null,
                                                            byte bCahingFunction = 0);

        string functionName = "LantarioLaplaceFitObject";
        public LantarioLaplaceFitObject()
        {
            // Slot 0 holds the required data and slot 1 the uncertainty flag, read by position in
            // Evaluate.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Value | ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Volatile, so each recalculation refits the data.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string firstCellAddress;

            int rows = 0, cols = 0;
            // Only a one-cell formula proceeds, and its first address is kept for the fit object.
            int rows_cols = Utils.GetOutputCellsCount(out firstCellAddress, out rows, out cols, ref context);
            if (rows_cols != 1)
                return "Error: Please select 1 cell";
            
            double[] inputData;
            int rowCountData;

            // start code here if every input needed is passed in
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out inputData, out rowCountData))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // Two parameters are estimated, so one value fails and two pass.
                if (rowCountData < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax; // Cutoffs:
                // Cutoffs come from Utils and feed both native calls unchanged.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyOutput = false;
                if (parameters.Count > 1)
                {
                    // The flag stays false without the argument; an unreadable value returns an
                    // error.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyOutput))
                        return "Error: Uncertainty must boolean";
                }

                //fitted parameters
                double[] output_Array = new double[rc_len];

                // new int[1] holds 0, selecting the best-fit run; a return other than 1 is
                // replaced by Utils.GetFitCoreError.
                if (1 != LantarioLaplaceFitP_Core(output_Array, rc_len, inputData, rowCountData, new int[1], cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }

                double[] output_Array_unc = null;
                if (bUncertaintyOutput)
                {
                    output_Array_unc = new double[rc_len];
                    // A separate buffer holds the uncertainty sample; if this run fails, the best
                    // fit is discarded and the core error is returned.
                    if (1 != LantarioLaplaceFitP_Core(output_Array_unc, rc_len, inputData, rowCountData, new int[] { 1 }, cMin, cMax, null, null, null, 0))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // final
                return Utils.ReturnDistributionFitObject(firstCellAddress, "LantarioLaplace", output_Array, output_Array_unc, rc_len, inputData, rowCountData);

            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
      
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Fitted-parameter count shared by all instances; it sizes both buffers and sets the
        /// minimum number of data values.
        /// </summary>
        public static int rc_len = 2;

    }
}
