/*
 * Fits a four-value distribution to a range of data through a native core library and returns a
 * fit object into one cell. The DevExpress engine reads the parameter list built in the
 * constructor and calls Evaluate. Evaluate checks the output cell count, reads the data,
 * truncation bounds, optional min and max and an uncertainty flag, then runs the native fit with
 * the uncertainty flag cleared. If uncertainty is requested, a second core call fills a separate
 * array with the flag set, and both arrays go to Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioBeta4FitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Count of values the core writes into rc; it sizes both result arrays and is passed to
        /// the core and to ReturnDistributionFitObject, so both sides must agree on it.
        /// </summary>
        public static int rc_len = 4; /*alpha1, alpha2,min,max:*/
        /// <summary>
        /// Arguments are positional: min and max come before the uncertainty array, and Evaluate
        /// leaves Shift and the later defaults unset. A return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBeta4FitP_Core(double[] rc, int rc_len, double[] data, int data_len, double Min, double Max, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null
            , byte[] UseStartValues = null, double[] StartVal = null
            , byte bCahingFunction = 0);

        public String Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        string functionName = "LantarioBeta4FitObject";

        public LantarioBeta4FitObject()
        {

            // Slot 0 takes the data as a range reference. The optional numerics are read by index
            // in Evaluate: 1 is the uncertainty flag, 2 is min and 3 is max. Empty cells are not
            // read as zero.
            functionParameters = new ParameterInfo[] {  new ParameterInfo(ParameterType.LogicalReference, ParameterAttributes.Pointer) { ConvertEmptyValueToZero = false },
                                    new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
            Utils.CheckTruncData(out cMin, out cMax);

            // nn is the count the data must reach. It starts at 4 and drops by one for each of min
            // and max that is given. Example: with data, flag and min, Count is 3 and nn ends at
            // 3, so a two-value range is rejected.
            int nn=4;
            //PARAMETER 5: min:
            //------------
            double min = Utils.FITPARAM_INFINITY;
            // Without a third argument, min keeps FITPARAM_INFINITY and goes to the core as is.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref min))
                {
                    return "Error: Min is invalid";
                }
                nn--;
            }

            //PARAMETER 6: max:
            //------------
            double max = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref max))
                {
                    return "Error: Max is invalid";
                }
                nn--;
            }

            //---------------------
            if (data_len < nn)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            //PARAMETER 2: UNCERTAINTY:
            //------------------------

            bool bCalculateUncertainty = false;
            // The flag is parsed after the size check, so a short data range is reported before a
            // bad flag.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bCalculateUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            //we are about to build results array:
            double[] rc_array = new double[rc_len];
            //---------------------
            if (LantarioBeta4FitP_Core(rc_array, rc_len, data, data_len, min, max, new int[1], cMin, cMax) != 1)
            {
                // The first call passes a one-element int array holding 0. Any result other than 1
                // is answered with Utils.GetFitCoreError.
                return Utils.GetFitCoreError();
            }

            double[] uncertainty_array = null;
            // Only when requested, a second call with the flag set to 1 writes into its own array.
            // Otherwise uncertainty_array stays null for ReturnDistributionFitObject.
            if (bCalculateUncertainty)
            {
                uncertainty_array = new double[rc_len];
                if (LantarioBeta4FitP_Core(uncertainty_array, rc_len, data, data_len, min, max, new int[] { 1 }, cMin, cMax) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            return Utils.ReturnDistributionFitObject(cell_str, "LantarioBeta4", rc_array, uncertainty_array, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
