/*
 * Fits a two-value distribution to a range of data through a native core library and returns a fit
 * object for one cell. Evaluate runs a chain of checks and returns an error string at the first
 * failure: single output cell, a valid data array, data length at least rc_len, and a boolean
 * uncertainty flag. It then calls the core without uncertainty and, if asked, a second time with
 * uncertainty. Both result arrays are passed to Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioBetaGeometricFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Both result arrays have this length, and the data must hold at least this many values.
        /// </summary>
        public static int rc_len = 2; /*alpha1, alpha2*/
        /// <summary>
        /// A result of 1 means the fit succeeded. Evaluate passes only the values up to cMax and
        /// relies on the defaults for the rest.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBetaGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null
            , byte[] UseStartValues = null, double[] StartVal = null
            , byte bCahingFunction = 0);

        public String Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        string functionName = "LantarioBetaGeometricFitObject";

        public LantarioBetaGeometricFitObject()
        {

            // Slot 0 is a data reference and slot 1 the uncertainty flag. Empty cells stay empty
            // instead of becoming zero.
            functionParameters = new ParameterInfo[] {  new ParameterInfo(ParameterType.LogicalReference, ParameterAttributes.Pointer) { ConvertEmptyValueToZero = false },
                                    new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                    new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                    new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //5 parameters expected and 1 array:
            string cell_str;
            int rows = 0, cols = 0;
            // More than one selected output cell is rejected.
            int outputCellsNumber = Utils.GetOutputCellsCount(out cell_str, out rows, out cols, ref context);
            if (outputCellsNumber != 1)
                return "Error: Please select 1 cell";

            //PARAMETER 1: data
            //---------------------
            double[] data;
            int data_len;
            if (!(CDigitsArray.InitSingleDimArray(parameters[0],out data, out data_len)))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Example: a two-value range passes and a one-value range fails, because rc_len is 2.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            //PARAMETER 4: Truncation parameters:
            //--------------
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            //PARAMETER 2: UNCERTAINTY:
            //------------------------
            bool bCalculateUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bCalculateUncertainty))
                    return "Error: Uncertainty must boolean";
            }
            //---------------------

            //we are about to build results array:
            double[] rc_array = new double[rc_len];
            //---------------------
            if (LantarioBetaGeometricFitP_Core(rc_array, rc_len, data, data_len, new int[1], cMin, cMax) != 1)
            {
                // The first call has uncertainty 0 in its one-element array. If the core does not
                // return 1, its error is returned through Utils.GetFitCoreError.
                return Utils.GetFitCoreError();
            }

            double[] uncertainty_array = null;
            // Only when requested, a second call with uncertainty 1 fills a separate array.
            // Otherwise the array stays null.
            if (bCalculateUncertainty)
            {
                uncertainty_array = new double[rc_len];
                if (LantarioBetaGeometricFitP_Core(uncertainty_array, rc_len, data, data_len, new int[] { 1 }, cMin, cMax) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The tag string, both arrays and the raw data make up the fit object.
            return Utils.ReturnDistributionFitObject(cell_str, "LantarioBetaGeometric", rc_array, uncertainty_array, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
