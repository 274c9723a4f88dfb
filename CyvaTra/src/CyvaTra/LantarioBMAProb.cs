/*
 * Implements a spreadsheet custom function that validates x, a range of fit objects, optional
 * priors and an optional cumulative flag, then makes two native calls in a fixed order. The first
 * call fills one weight per fit object from the fit object texts, precedents, paths and priors.
 * The second call gives back the combined value at x using those weights. Every validation or
 * native failure is returned as text instead of a number, and native messages are read from one
 * static buffer that both calls share.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioBMAProb : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioBMAProb()
        {

            // The four arguments are, in order: x as a required array, the fit objects array, the
            // priors array and a single cumulative value. ConvertEmptyValueToZero=false keeps
            // blank inputs from being read as zeros, so an omitted priors range counts as missing
            // rather than as a row of zero priors.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
            };
        }
        /// <summary>
        /// Fills the caller-allocated weights array with one entry per fit object. It takes the fit
        /// object texts, precedents and paths as three parallel arrays. Evaluate treats a return of
        /// 0 as failure and reads the message from error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioBMA_LIBCore(double[] weights, int Fit_objects_number, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsList, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListFormula, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListAdress, double[] Priors, string BMACurrentSheet, Byte[] error_buffer);
        /// <summary>
        /// Writes the combined result for x into rc from the given distributions and weights.
        /// pCumulative carries one int flag, and the last argument selects log10 output, which
        /// stays 0 in this function.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCombinedProb_LIBCore(out double rc, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[] x, int x_count, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 5)] string[] lpstrDistributionArray, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 4)] double[] Weights, int DistributionsCount, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 7)] int[] pCumulative = null, Byte[] error_bufer = null, int UseLog10 = 0);


        private string functionName = "LantarioBMAProb";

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
        /// This buffer is static, so every call on every instance shares it. Each native call
        /// writes its message here, and Utils.ReturnErrorStr turns that message into the returned
        /// text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            double[] x;
            int x_count;
            // x must be a one-dimensional array, and x_count is passed with it to the combined
            // call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            bool cumulatve = false;
            // The cumulative flag is read only when a fourth argument is present; otherwise it
            // stays false and is sent as 0.
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref cumulatve))
                    return "Error: Cumulative is not valid";
            }

            string[] list_of_DistributionArray;
            string[] listofDistributionprecedents = null;
            string[] listofDistributionPaths = null;

            // The helper gives paths as its second output and precedents as its third. The BMA
            // call takes precedents before paths, so the argument order further down differs from
            // the order here.
            if (!Utils.GetFitDistributionsArray(parameters[1], out list_of_DistributionArray, out listofDistributionPaths, out listofDistributionprecedents))
            {
                return "Error: {FitObjects} is not valid";
            }
            else
            {
                // If the read succeeds but leaves any of the three lists null, the function
                // returns the text N/A rather than an error message.
                if (list_of_DistributionArray == null || listofDistributionPaths == null || listofDistributionprecedents == null)
                {
                    return "N/A";
                }
            }

            // Each precedent must contain FitObject and must contain neither Time nor Copula. A
            // single failing entry rejects the whole call.
            for (int i = 0; i < listofDistributionprecedents.Count(); i++)
            {
                if (listofDistributionprecedents[i].IndexOf("Time") >= 0 || listofDistributionprecedents[i].IndexOf("Copula") >= 0 || listofDistributionprecedents[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }
            }




            double[] Priors = null;
            int PriorslsCount = 0;

            // Priors stay null when the third argument is absent or missing, and the BMA call then
            // receives null.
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

            // The three lists are parallel, with one entry per fit object, so their lengths must
            // agree. With priors given, three fit objects and two priors fail the next check.
            if (len1 != len2 || len1 != len3) return "Error: {Fit objects} array is not valid";

            if (Priors != null && len1 != PriorslsCount) return "Error: {Fit objects} array length must be equal to length of {Priors} array.";


            int distribution_count = Fit_objects_number;

            // An empty fit object list is rejected here, so weights gets at least one slot.
            if (distribution_count <= 0) return "Error: Fit objects array is not valid";

            // The BMA call fills this array, and the combined call then reuses it unchanged as
            // Weights, so the two calls must run in this order.
            double[] weights = new double[distribution_count];
            Byte ret;
            // The sheet name argument is an empty string here.
            ret = LantarioBMA_LIBCore(weights, Fit_objects_number,
                  list_of_DistributionArray, listofDistributionprecedents, listofDistributionPaths,
                  Priors, "", error_buffer);
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }


            double rc;

            // The flag reaches the native side as a one-element int array, with true sent as 1 and
            // false as 0.
            int[] pCumulative = new int[1];
            pCumulative[0] = (cumulatve ? 1 : 0);

            ret = LantarioCombinedProb_LIBCore(out rc, x, x_count, list_of_DistributionArray, weights, distribution_count,
            pCumulative,
         error_buffer, 0);
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }


            // rc is returned as a plain number; no sentinel value gets special handling here.
            return rc;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
