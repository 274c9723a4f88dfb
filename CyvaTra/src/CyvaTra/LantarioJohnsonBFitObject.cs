/*
 * Fits a LantarioJohnsonB distribution to spreadsheet sample data and returns a fit-object
 * reference, optionally with fixed Min and Max bounds. Evaluate checks for a single output cell,
 * converts argument 0 to doubles, reads the cutoffs, the uncertainty flag and the two bounds, then
 * derives the minimum sample size from how many bounds were given. It calls the native fitter for
 * the best fit and, on request, again for an uncertainty sample. It passes both results to
 * Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioJohnsonBFitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Unlike the two-parameter fitters, this entry also takes Min and Max ahead of the
        /// uncertainty flag; rc receives rc_len fitted values and a return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBFitP_Core(double[] rc, int rc_len, double[] data, int data_len,
                                                            double Min, double Max, int[] uncertainty,
                                                            double cMin = 1e+100,
                                                            double cMax = 1e+100,
                                                            double[] Shift = null,
                                                            byte[] UseStartValues = null,
                                                            double[] StartVal = null,
                                                            byte bCahingFunction = 0);

        string functionName = "LantarioJohnsonBFitObject";
        public LantarioJohnsonBFitObject()
        {
            // Six slots: 0 data, 1 uncertainty flag, 2 Min, 3 Max; Evaluate reads them by
            // position, so the order is part of the formula's meaning.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Value | ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Volatile, so every recalculation reruns both native fits.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string firstCellAddress;

            int rows = 0, cols = 0;
            // Only a single-cell formula is accepted; the first cell's address is kept for the
            // returned fit object.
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
                double cMin, cMax; // Cutoffs:
                // Cutoffs are taken from Utils and reach both native calls unchanged.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyOutput = false;
                if (parameters.Count > 1)
                {
                    // Without the argument the flag stays false; an unreadable value returns an
                    // error instead of defaulting.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyOutput))
                        return "Error: Uncertainty must boolean";
                }

                // get max count of possible py fitting py shift
                int maxCount = 4;

                // Min
                double Min = Utils.FITPARAM_INFINITY;
                // maxCount starts at four, the values to estimate when neither bound is given, and
                // each bound that is present and readable lowers it by one; data plus Min needs
                // three values, data plus Min and Max needs two.
                if (parameters.Count > 2)
                {
                    // When the argument is absent, Min stays Utils.FITPARAM_INFINITY, and that
                    // value is passed to the core as is.
                    if (!Utils.GetDefaultArgDouble(parameters[2], ref Min))
                    {
                        return "Error: Min is invalid";
                    }
                    --maxCount;
                }

                // Max
                double Max = Utils.FITPARAM_INFINITY;
                if (parameters.Count > 3)
                {
                    // Max is index 3, so reaching this branch means index 2 was also read, leaving
                    // maxCount at 2 on success.
                    if (!Utils.GetDefaultArgDouble(parameters[3], ref Max))
                    {
                        return "Error: Max is invalid";
                    }
                    --maxCount;
                }

                // This check waits until both bounds are read because maxCount depends on them;
                // with no bounds, three data values fail.
                if (rowCountData < maxCount)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                //fitted parameters
                double[] output_Array = new double[rc_len];
                // The zero-filled int[1] selects the best-fit run, and any return other than 1
                // yields Utils.GetFitCoreError.
                if (1 != LantarioJohnsonBFitP_Core(output_Array, rc_len, inputData, rowCountData, Min, Max, new int[1], cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }

                double[] output_Array_unc = null;
                if (bUncertaintyOutput)
                {
                    output_Array_unc = new double[rc_len];
                    // The uncertainty run gets its own buffer and the same bounds; its failure
                    // discards the best fit as well.
                    if (1 != LantarioJohnsonBFitP_Core(output_Array_unc, rc_len, inputData, rowCountData, Min, Max, new int[] { 1 }, cMin, cMax, null, null, null, 0))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // final
                return Utils.ReturnDistributionFitObject(firstCellAddress, "LantarioJohnsonB", output_Array, output_Array_unc, rc_len, inputData, rowCountData);

            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
      
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Size of both output buffers and the count sent to the core; it stays four even when
        /// given bounds lower maxCount.
        /// </summary>
        public static int rc_len = 4;

    }
}
