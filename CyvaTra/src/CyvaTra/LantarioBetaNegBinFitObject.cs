/*
 * Fits a three-value distribution to a range of data through a native core library and returns a
 * fit object in one cell. One of the three values can be fixed with an optional s argument.
 * Evaluate checks for a single output cell and reads the data range, the truncation bounds from
 * Utils, the uncertainty flag and then s. It runs the core once with the uncertainty flag off, and
 * again into a separate array if requested. Both arrays are passed to
 * Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioBetaNegBinFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Sizes both result arrays. It stays 3 even when s is supplied.
        /// </summary>
        public static int rc_len = 3; /*alpha1, alpha2,s*/
        /// <summary>
        /// s follows Shift in the positional argument list, so Evaluate must pass null for Shift to
        /// reach it. A byte result of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBetaNegBinFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null
            , double s = 1e+100, byte[] UseStartValues = null, double[] StartVal = null
            , byte bCahingFunction = 0);

        public String Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        string functionName = "LantarioBetaNegBinFitObject";

        public LantarioBetaNegBinFitObject()
        {

            // Slot 0 is the data range and the rest are optional numerics. Evaluate reads slot 1
            // as the uncertainty flag and slot 2 as s. Empty cells are not converted to zero.
            functionParameters = new ParameterInfo[] {  new ParameterInfo(ParameterType.LogicalReference, ParameterAttributes.Pointer) { ConvertEmptyValueToZero = false },
                                    new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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

            //PARAMETER 4: Truncation parameters:
            //--------------
            double cMin, cMax;
            // Truncation bounds come from Utils and are passed unchanged to both core calls.
            Utils.CheckTruncData(out cMin, out cMax);

            //---------------------

            //PARAMETER 2: UNCERTAINTY:
            //------------------------
            bool bCalculateUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bCalculateUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            // nn is the minimum data length. It starts at 3 and drops to 2 once a third argument
            // is present. Example: with data, flag and s given, 2 values are enough, and without s
            // the range needs 3.
            int nn = 3;
            //PARAMETER 5: s:
            //------------
            double s = Utils.FITPARAM_INFINITY;
            // Without a third argument, s keeps FITPARAM_INFINITY, which matches the core's
            // default of 1e+100 for s.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref s))
                {
                    return "Error: n is invalid";
                }
                nn--;
            }

            if (data_len < nn)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";


            //we are about to build results array:
            double[] rc_array = new double[rc_len];
            //---------------------
            if (LantarioBetaNegBinFitP_Core(rc_array, rc_len, data, data_len, new int[1], cMin, cMax, null, s) != 1)
            {
                // The first call passes an int array holding 0 plus null for Shift. Any result
                // other than 1 is reported through Utils.GetFitCoreError.
                return Utils.GetFitCoreError();
            }

            double[] uncertainty_array = null;
            // Only when the flag is true, a second call with uncertainty 1 fills a separate array.
            // Its failure also ends the evaluation.
            if (bCalculateUncertainty)
            {
                uncertainty_array = new double[rc_len];
                if (LantarioBetaNegBinFitP_Core(uncertainty_array, rc_len, data, data_len, new int[] { 1 }, cMin, cMax, null, s) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // uncertainty_array is null here unless the flag was set. The tag string names the
            // distribution to the fit object.
            return Utils.ReturnDistributionFitObject(cell_str, "LantarioBetaNegBin", rc_array, uncertainty_array, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
