/*
 * Fits a two-parameter LantarioKumaraswamy distribution to a row or column of spreadsheet data and
 * returns a fit-object reference. Evaluate confirms the formula occupies one cell, converts
 * argument 0 to doubles, and rejects samples shorter than rc_len. It then reads the cutoffs and
 * the optional uncertainty flag and runs the native best fit, with a second run for an uncertainty
 * sample when requested. Utils.ReturnDistributionFitObject packages the results with the data and
 * the cell address.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// A DevExpress custom spreadsheet function; the spreadsheet reads its metadata properties and
    /// then calls Evaluate.
    /// </summary>
    public class LantarioKumaraswamyFitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// The core fills rc with rc_len fitted values and returns 1 on success; the single
        /// uncertainty int is 0 for the best fit and 1 for an uncertainty sample.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamyFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                                            double cMin = 1e+100,
                                                            double cMax = 1e+100,
                                                            double[] Shift = null,
                                                            byte[] UseStartValues = null,
                                                            double[] StartVal = null,
                                                            byte bCahingFunction = 0);

        string functionName = "LantarioKumaraswamyFitObject";
        public LantarioKumaraswamyFitObject()
        {
            // Argument 0 is the required data and argument 1 the uncertainty flag; Evaluate
            // indexes them by position.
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
        /// Volatile, so the fit is recomputed at every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string firstCellAddress;

            int rows = 0, cols = 0;
            // Gives the cell count and first address of the formula's range; anything other than
            // one cell stops here.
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
                // With rc_len 2, a single data value is rejected and two are accepted.
                if (rowCountData < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax; // Cutoffs:
                // The cutoffs are read from Utils rather than from the formula.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyOutput = false;
                if (parameters.Count > 1)
                {
                    // An absent argument leaves the flag false; a non-boolean one returns an
                    // error.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyOutput))
                        return "Error: Uncertainty must boolean";
                }

                //fitted parameters
                double[] output_Array = new double[rc_len];

                // A zero-filled int[1] asks for the best fit; any return other than 1 becomes the
                // Utils.GetFitCoreError result.
                if (1 != LantarioKumaraswamyFitP_Core(output_Array, rc_len, inputData, rowCountData, new int[1], cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }

                double[] output_Array_unc = null;
                if (bUncertaintyOutput)
                {
                    output_Array_unc = new double[rc_len];
                    // The uncertainty run writes to its own buffer; if it fails, the function
                    // returns the core error instead of the best fit.
                    if (1 != LantarioKumaraswamyFitP_Core(output_Array_unc, rc_len, inputData, rowCountData, new int[] { 1 }, cMin, cMax, null, null, null, 0))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // final
                return Utils.ReturnDistributionFitObject(firstCellAddress, "LantarioKumaraswamy", output_Array, output_Array_unc, rc_len, inputData, rowCountData);

            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
      
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Fitted-parameter count, shared by all instances, that sizes the outputs and sets the
        /// minimum sample size.
        /// </summary>
        public static int rc_len = 2;

    }
}
