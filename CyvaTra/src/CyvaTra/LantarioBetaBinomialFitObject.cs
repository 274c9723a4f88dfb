/*
 * Fits a three-value distribution to a range of data through a native core library and places the
 * fit object in one cell. One of the three values can be fixed by an optional n argument. Evaluate
 * requires a single output cell and reads the data range, truncation bounds from Utils, the
 * uncertainty flag and then n. It calls the core once with the uncertainty flag off, and a second
 * time with it on only if requested, before handing both arrays to
 * Utils.ReturnDistributionFitObject.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioBetaBinomialFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Sizes both result arrays. It stays 3 even when n is supplied, so the core still receives
        /// room for three values.
        /// </summary>
        public static int rc_len = 3; /*alpha1, alpha2,s*/
        /// <summary>
        /// A byte result of 1 is taken as success. N sits after Shift, so callers that want to pass
        /// N must fill every earlier slot.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioBetaBinomialFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null
            , double N = 1e+100, byte[] UseStartValues= null, double[] StartVal = null
            , byte bCahingFunction = 0);

        public String Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Numeric; } }
        bool IFunction.Volatile { get { return true; } }

        string functionName = "LantarioBetaBinomialFitObject";

        public LantarioBetaBinomialFitObject()
        {

            // Slot 0 is the data range and the other slots are optional numerics. Evaluate reads
            // slot 1 as the uncertainty flag and slot 2 as n. Empty cells are not turned into
            // zeros.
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
            // The truncation bounds are not read from the call's arguments. Both core calls get
            // them unchanged.
            Utils.CheckTruncData(out cMin, out cMax);

            //---------------------

            //PARAMETER 2: UNCERTAINTY:
            //------------------------
            bool bCalculateUncertainty = false;
            // Here the flag is parsed before n and before the size check, so a bad flag is
            // reported first.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bCalculateUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            // nn starts at 3 and drops to 2 when a third argument is present. Example: with data,
            // flag and n given, a range of 2 values passes, and with only data and flag it must
            // hold 3.
            int nn = 3;
            //PARAMETER 5: n:
            //------------
            double n = Utils.FITPARAM_INFINITY;
            // If n is absent it keeps FITPARAM_INFINITY, which matches the core's N default of
            // 1e+100.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref n))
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
            //rc, rc_len,data,data_len,uncertainty,cMin=Height_Infinity,cMax=Height_Infinity,Shift=NULL, N=Height_Infinity, static *UseStartValues = NULL,  double* StartVal = NULL, unsigned char bCahingFunction = 0
            if (LantarioBetaBinomialFitP_Core(rc_array, rc_len, data, data_len, new int[1],  cMin, cMax, null, n) != 1)
            {
                // The first call passes 0 in the uncertainty array, and null for Shift only so
                // that n reaches the N position.
                return Utils.GetFitCoreError();
            }

            double[] uncertainty_array = null;
            if (bCalculateUncertainty)
            {
                // Only when requested, a second call with uncertainty set to 1 writes into a
                // separate array of rc_len values.
                uncertainty_array = new double[rc_len];
                if (LantarioBetaBinomialFitP_Core(uncertainty_array, rc_len, data, data_len, new int[] { 1 },  cMin, cMax, null, n) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The tag string together with both arrays and the raw data forms the fit object.
            return Utils.ReturnDistributionFitObject(cell_str, "LantarioBetaBinomial", rc_array, uncertainty_array, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
