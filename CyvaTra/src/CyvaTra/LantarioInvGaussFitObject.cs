/*
 * Fits a two-parameter LantarioInvGauss distribution to a row or column of sample data from a
 * spreadsheet formula and returns a fit-object reference. Evaluate first checks that the formula
 * sits in one cell. It then turns argument 0 into doubles, reads the cutoffs and an optional
 * uncertainty flag, and calls the native fitter once for the best fit. If the flag is set, it
 * calls the fitter a second time for an uncertainty sample. Both results, the data and the cell
 * address go to Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Implements the DevExpress ICustomFunction contract: the spreadsheet reads Name, Parameters,
    /// ReturnType and Volatile, then calls Evaluate with the arguments in declared order.
    /// </summary>
    public class LantarioInvGaussFitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Evaluate treats rc as an output buffer of rc_len doubles filled by the core, and a
        /// return of 1 as success. The single int in uncertainty picks the run: 0 for the best fit,
        /// 1 for an uncertainty sample. Evaluate passes every trailing argument explicitly, with no
        /// shift, no start values and caching off.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGaussFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                                            double cMin = 1e+100,
                                                            double cMax = 1e+100,
                                                            double[] Shift = null,
                                                            byte[] UseStartValues = null,
                                                            double[] StartVal = null,
                                                            byte bCahingFunction = 0);

        string functionName = "LantarioInvGaussFitObject";
        public LantarioInvGaussFitObject()
        {
            // Index 0 is the required data range and index 1 the uncertainty flag; Evaluate reads
            // arguments by position, so reordering these slots breaks it.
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
        /// Volatile, so the fit is recomputed on every recalculation, not only when the data range
        /// changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string firstCellAddress;

            int rows = 0, cols = 0;
            // Yields the number of cells the formula occupies and the first cell's address, which
            // is later stored with the fit object; array formulas over several cells are rejected.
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
                // A sample shorter than the number of fitted parameters is rejected before any
                // native call; with rc_len 2, one value fails and two pass.
                if (rowCountData < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax; // Cutoffs:
                // The cutoffs come from Utils rather than from the formula arguments, and both
                // native calls receive them unchanged.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyOutput = false;
                if (parameters.Count > 1)
                {
                    // The flag stays false when the argument is absent; a value that cannot be
                    // read as a boolean ends evaluation with an error.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyOutput))
                        return "Error: Uncertainty must boolean";
                }

                //fitted parameters
                double[] output_Array = new double[rc_len];

                // new int[1] is zero-filled, so this is the best-fit run; any return other than 1
                // is replaced by the message from Utils.GetFitCoreError.
                if (1 != LantarioInvGaussFitP_Core(output_Array, rc_len, inputData, rowCountData, new int[1], cMin, cMax, null, null, null, 0))
                {
                    return Utils.GetFitCoreError();
                }

                double[] output_Array_unc = null;
                if (bUncertaintyOutput)
                {
                    output_Array_unc = new double[rc_len];
                    // A separate buffer keeps the best fit intact, but if this run fails, the
                    // whole call returns the core error and the best fit is dropped.
                    if (1 != LantarioInvGaussFitP_Core(output_Array_unc, rc_len, inputData, rowCountData, new int[] { 1 }, cMin, cMax, null, null, null, 0))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                // final
                return Utils.ReturnDistributionFitObject(firstCellAddress, "LantarioInvGauss", output_Array, output_Array_unc, rc_len, inputData, rowCountData);

            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
      
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of fitted parameters: it sets the size of both output buffers, the count passed
        /// to the core and the minimum sample size, and as a public static it applies to every
        /// instance.
        /// </summary>
        public static int rc_len = 2;

    }
}
