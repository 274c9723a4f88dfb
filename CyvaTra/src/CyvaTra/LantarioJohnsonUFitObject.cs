/*
 * Fits a four-parameter LantarioJohnsonU distribution to a row or column of spreadsheet data and
 * returns a fit-object reference. Evaluate requires a single output cell and converts argument 0
 * to doubles. It rejects samples shorter than rc_len, then reads the cutoffs and an optional
 * uncertainty flag. It calls the native fitter for the best fit and, when asked, a second time for
 * an uncertainty sample. Utils.ReturnDistributionFitObject turns the results, data and cell
 * address into the returned value.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Exposes the fit as a DevExpress custom spreadsheet function; the spreadsheet queries the
    /// properties below before calling Evaluate.
    /// </summary>
    public class LantarioJohnsonUFitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// A return of 1 means success; rc is read back as rc_len fitted values, and the
        /// one-element uncertainty array carries 0 for the best fit or 1 for an uncertainty sample.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonUFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                                            double cMin = 1e+100,
                                                            double cMax = 1e+100,
                                                            double[] Shift = null,
                                                            byte[] UseStartValues = null,
                                                            double[] StartVal = null,
                                                            byte bCahingFunction = 0);

        string functionName = "LantarioJohnsonUFitObject";
        public LantarioJohnsonUFitObject()
        {
            // Slot 0 is the required data and slot 1 the uncertainty flag, matched by position in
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
        /// Volatile, so the spreadsheet recomputes the fit on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string firstCellAddress;

            int rows = 0, cols = 0;
            // Rejects formulas spanning more than one cell and captures the first cell's address
            // for the fit object.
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
                // Four parameters are estimated, so at least four values are needed: three fail,
                // four pass.
                if (rowCountData < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax; // Cutoffs:
                // Cutoffs come from Utils, not from formula arguments.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyOutput = false;
                if (parameters.Count > 1)
                {
                    // A missing argument leaves the flag false; an unreadable one ends evaluation
                    // with an error message.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyOutput))
                        return "Error: Uncertainty must boolean";
                }

                //fitted parameters
                double[] output_Array = new double[rc_len];

                // new int[1] is zero-filled, selecting the best-fit run; any return other than 1
                // becomes the Utils.GetFitCoreError result.
                if (1 != LantarioJohnsonUFitP_Core(output_Array, rc_len, inputData, rowCountData, new int[1], cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }

                double[] output_Array_unc = null;
                if (bUncertaintyOutput)
                {
                    output_Array_unc = new double[rc_len];
                    // Same data and cutoffs with the flag set to 1; a failure here returns the
                    // core error even though the best fit succeeded.
                    if (1 != LantarioJohnsonUFitP_Core(output_Array_unc, rc_len, inputData, rowCountData, new int[] { 1 }, cMin, cMax, null, null, null, 0))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // final
                return Utils.ReturnDistributionFitObject(firstCellAddress, "LantarioJohnsonU", output_Array, output_Array_unc, rc_len, inputData, rowCountData);

            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
      
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Fitted-parameter count, used for buffer sizes, the core's rc_len and the minimum sample
        /// size; as a public static it applies to all instances.
        /// </summary>
        public static int rc_len = 4;

    }
}
