/*
 * Evaluates a spreadsheet custom function that validates x, a range of fit objects, optional
 * priors and an optional cumulative flag, then makes two native calls in a fixed order. The first
 * call fills one weight per fit object, and the second combines the distributions at x using those
 * weights. Validation and native failures come back as text, with native messages read from a
 * static buffer that both calls share. A result equal to Utils.EVALUATE_RET_ZERO_PROB is replaced
 * by Utils.szero rather than returned as a number.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    /// <summary>
    /// Same as LantarioBMAProb, but it asks the engine for the combined probability as log10.
    /// </summary>
    public class LantarioBMAProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioBMAProb10()
        {

            // The arguments are, in order: x as a required array, the fit objects array, the
            // priors array and a single cumulative value. Blank inputs are not converted to zero,
            // so an omitted priors range is detected as missing instead of being read as zeros.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
            };
        }
        /// <summary>
        /// Fills the caller-allocated weights array with one entry per fit object from three
        /// parallel arrays of texts, precedents and paths. A return of 0 means failure, with the
        /// message left in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioBMA_LIBCore(double[] weights, int Fit_objects_number, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsList, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListFormula, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListAdress, double[] Priors, string BMACurrentSheet, Byte[] error_buffer);
        /// <summary>
        /// Writes the combined result for x into rc. pCumulative holds one int flag, and UseLog10
        /// is the switch that this function sets to 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCombinedProb_LIBCore(out double rc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[] x, int x_count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 5)] string[] lpstrDistributionArray, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 4)] double[] Weights, int DistributionsCount, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 7)] int[] pCumulative = null, Byte[] error_bufer = null, int UseLog10 = 0);


        private string functionName = "LantarioBMAProb10";

        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// This buffer is static, so all instances and both native calls write into the same
        /// buffer, and Utils.ReturnErrorStr reads the message back from it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            double[] x;
            int x_count;
            // x must read as a one-dimensional array; x_count is sent along with it to the
            // combined call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            bool cumulatve = false;
            // Without a fourth argument the flag stays false, which reaches the native side as 0.
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref cumulatve))
                    return "Error: Cumulative is not valid";
            }

            string[] list_of_DistributionArray;
            string[] listofDistributionprecedents = null;
            string[] listofDistributionPaths = null;

            // Paths come out second and precedents third here. The BMA call expects precedents
            // before paths, so the two lists swap places in that call.
            if (!Utils.GetFitDistributionsArray(parameters[1], out list_of_DistributionArray, out listofDistributionPaths, out listofDistributionprecedents))
            {
                return "Error: {FitObjects} is not valid";
            }
            else
            {
                // A successful read that still leaves any list null returns N/A rather than an
                // error text.
                if (list_of_DistributionArray == null || listofDistributionPaths == null || listofDistributionprecedents == null)
                {
                    return "N/A";
                }
            }

            // Every precedent must include FitObject and must not include Time or Copula. The
            // first entry that breaks this stops the evaluation.
            for (int i = 0; i < listofDistributionprecedents.Count(); i++)
            {
                if (listofDistributionprecedents[i].IndexOf("Time") >= 0 || listofDistributionprecedents[i].IndexOf("Copula") >= 0 || listofDistributionprecedents[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }
            }




            double[] Priors = null;
            int PriorslsCount = 0;

            // Priors are read only when a third argument exists and is not missing. Otherwise they
            // stay null, and null is what the BMA call receives.
            if (parameters.Count() > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    if (!CDigitsArray.InitArray(parameters[2], out Priors, out PriorslsCount, false))
                    {
                        return "Error: {PriorsValues} array is not valid";
                    }
                }
            }

            int Fit_objects_number = list_of_DistributionArray.Count();


            int len1 = list_of_DistributionArray.Count();
            int len2 = listofDistributionPaths.Count();
            int len3 = listofDistributionprecedents.Count();

            // The three lists are parallel, one entry per fit object. For example, four fit
            // objects with only three paths stop here.
            if (len1 != len2 || len1 != len3) return "Error: {Fit objects} array is not valid";

            if (Priors != null && len1 != PriorslsCount) return "Error: {Fit objects} array length must be equal to length of {Priors} array.";


            int distribution_count = Fit_objects_number;

            // An empty list is rejected before the native calls, so weights always has at least
            // one slot.
            if (distribution_count <= 0) return "Error: Fit objects array is not valid";

            // Allocated here, filled by the BMA call and then handed as-is to the combined call;
            // swapping the two calls would pass all-zero weights.
            double[] weights = new double[distribution_count];
            Byte ret;
            // The sheet name is passed as an empty string.
            ret = LantarioBMA_LIBCore(weights, Fit_objects_number,
                  list_of_DistributionArray, listofDistributionprecedents, listofDistributionPaths,
                  Priors, "", error_buffer);
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double rc;

            // The one-element array sends true as 1 and false as 0.
            int[] pCumulative = new int[1];
            pCumulative[0] = (cumulatve ? 1 : 0);

            // The final argument of 1 selects log10 output. The other arguments match
            // LantarioBMAProb.
            ret = LantarioCombinedProb_LIBCore(out rc, x, x_count, list_of_DistributionArray, weights, distribution_count, 
                pCumulative,
             error_buffer, 1);

            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

           

            // Only a result exactly equal to the Utils constant is swapped for Utils.szero; every
            // other value goes to the cell as a number.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
                  
            return rc;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
