/*
 * Evaluates a spreadsheet custom function that fills its output range with values computed from a
 * weighted set of fit objects. Evaluate first takes the shape of the calling range and reads an
 * optional U value, then validates the fit objects and the optional priors. It then calls the
 * native BMA routine to get one weight per fit object. Those weights and U go to a native array
 * routine that writes one value per output cell. The flat result is laid out as a rows-by-columns
 * grid, and any failure comes back as text read from a shared static buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioBMAU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioBMAU()
        {

            // The three arguments are the required fit objects array, the priors array and the
            // single U value. Here the fit objects come first, unlike the probability functions,
            // where x comes first. Blanks are not turned into zeros, so an omitted U or priors
            // argument can be detected as missing.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
            };
        }

        /// <summary>
        /// Fills weights with one entry per fit object from three parallel string arrays of texts,
        /// precedents and paths. Evaluate reads a return of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioBMA_LIBCore(double[] weights, int Fit_objects_number, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsList, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListFormula, [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] string[] FitObjectsListAdress, double[] Priors, string BMACurrentSheet, Byte[] error_buffer);
        /// <summary>
        /// Writes rc_len values into rc from the distributions and weights. pU carries the single U
        /// value, and Evaluate passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCombined_Array_LIBCore(
              [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[] rc,
             int rc_len,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 4)] string[] lpstrDistributionArray,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 5)] double[] Weights,
             int DistributionsCount,
             [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 8)] double[] pU = null,
            int idTwister = -1,
            Byte[] error_bufer = null);

        private string functionName = "LantarioBMAU";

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
        /// This buffer is static and shared by both native calls and by every instance.
        /// Utils.ReturnErrorStr reads the latest message from it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// This is the index of the U argument; fit objects sit at index 0 and priors at index 1
        /// before it.
        /// </summary>
        public static int BaseParametersCount = 2;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int columns_count = 1;
            int rows_count = 1;
            // rows_count and columns_count receive the shape of the range the formula fills. The
            // returned count sizes the native result array.
            int output_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);


            // U stays -1 when it is absent or missing, and that -1 is what the native array call
            // receives in pU.
            double percentile = -1;
            if (parameters.Count > LantarioBMAU.BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[LantarioBMAU.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioBMAU.BaseParametersCount], ref percentile))
                        return "Error: U is not valid";
                }
            }


            string[] list_of_DistributionArray;
            string[] listofDistributionPaths = null;
            string[] listofDistributionprecedents = null;

            // The helper yields paths before precedents. The BMA call below wants precedents
            // first, so the order is swapped there.
            if (!Utils.GetFitDistributionsArray(parameters[0], out list_of_DistributionArray, out listofDistributionPaths, out listofDistributionprecedents))
            {
                return "Error: {FitObjects} is not valid";
            }
            else if (listofDistributionPaths == null || list_of_DistributionArray == null || listofDistributionprecedents == null)
            {
                return "N/A";
            }


            // A precedent containing Time or Copula, or lacking FitObject, rejects the whole fit
            // object list.
            for (int i = 0; i < listofDistributionprecedents.Count(); i++)
            {
                if (listofDistributionprecedents[i].IndexOf("Time") >= 0 || listofDistributionprecedents[i].IndexOf("Copula") >= 0 || listofDistributionprecedents[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }
            }


            double[] Priors = null;
            int PriorslsCount = 0;

            // Priors come from the second argument when it is given and not missing; otherwise
            // they stay null and null is passed on.
            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    if (!CDigitsArray.InitArray(parameters[1], out Priors, out PriorslsCount, false))
                    {
                        return "Error: {PriorsValues} array is not valid";
                    }
                }
            }

            int Fit_objects_number = list_of_DistributionArray.Count();


            // The three lists must have equal length, one entry per fit object. Given priors must
            // match that length too, so two fit objects with three priors fail.
            int len1 = list_of_DistributionArray.Count();
            int len2 = listofDistributionprecedents.Count();
            int len3 = listofDistributionPaths.Count();

            if (len1 != len2 || len1 != len3) return "Error: {Fit objects} array is not valid";

            if (Priors != null && len1 != PriorslsCount) return "Error: {Fit objects} array length must be equal to length of {Priors} array.";

          

            int distribution_count = Fit_objects_number;

            // An empty fit object list is refused before any native call.
            if (distribution_count <= 0) return "Error: Fit objects array is not valid";

            // The BMA call fills this array, and the array call then consumes it, so the BMA call
            // must succeed first.
            double[] weights = new double[distribution_count];
            Byte ret;
            ret = LantarioBMA_LIBCore(weights, Fit_objects_number, list_of_DistributionArray,
                listofDistributionprecedents, listofDistributionPaths,
                  Priors, "", error_buffer);

            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // U travels to the native side as a one-element array.
            double[] pU = { percentile};
            // One slot per output cell, and output_count tells the native call how many values to
            // write.
            double[] rc = new double[output_count];
            
            ret = LantarioCombined_Array_LIBCore(rc, output_count, list_of_DistributionArray, weights, distribution_count, pU, -1,
                        error_buffer);

            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Indexed [row,column], and filled row by row in the order the engine returned
            // the values.
            DevExpress.Spreadsheet.CellValue[,] res = new DevExpress.Spreadsheet.CellValue[rows_count, columns_count];

            // k walks rc in step with the grid. For a 2 by 3 output, rc[0..2] fill row 0 and
            // rc[3..5] fill row 1, each value passing through Utils.return_distrib_value before it
            // is stored.
            int k = 0;

            for (int i = 0; i < rows_count; i++)
            {
                for (int j = 0; j < columns_count; j++)
                   res[i,j] =  Utils.return_distrib_value(rc[k++]) ;
            }
          

            return res;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
