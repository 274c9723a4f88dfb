/*
 * Evaluates a volatile spreadsheet custom function that picks one copula fit object by its BMA
 * weight and fills the output range with values simulated from it. Evaluate validates the fit
 * objects and requires either that every fit object text contains Bi or that every one contains
 * Multi. It then checks that the output range suits that kind and reads optional priors. Next it
 * calls the native BMA routine for raw weights, normalises them and runs one multinomial trial to
 * choose a single fit object. Finally it simulates from that object's text. Failures come back as
 * text, with native messages passing through a static buffer shared across calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioCopulaBMA : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        public LantarioCopulaBMA()
        {

            // The two arguments are the required fit objects array and the optional priors array.
            // Blanks are not read as zeros, so omitted priors can be detected as missing.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array) {ConvertEmptyValueToZero=false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}
            };
        }

        /// <summary>
        /// Fills weights with one raw weight per fit object from the parallel texts, precedents and
        /// paths. This import is declared Cdecl, and the declaration must match how the native
        /// routine is exported, or the stack is left unbalanced after each call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioCopulaBMA_LIBCore(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)]
            double[] weights,
            int Fit_objects_number,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)]
            string[] FitObjectsList,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)]
            string[] FitObjectsListFormula,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.LPWStr, SizeParamIndex = 1)] 
            string[] FitObjectsListAdress, 
            double[] Priors, 
            string BMACurrentSheet,
              Byte[] error_buffer);

        /// <summary>
        /// Evaluate passes n = 1, the normalised weights as p, the fit object count for rc_len and
        /// w, -1 for idTwister, and a null error buffer. A failure therefore yields a fixed message
        /// rather than text from the buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMultinomial_Core(
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)]
            double[] rc,
            int rc_len,
            double n,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 4)]
            double[] p,
            int w,
            int idTwister,
            Byte[] error_buffer);

        /// <summary>
        /// Writes rc_len values into rc for the fit object text given as Expression. Evaluate
        /// treats any return other than 1 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaSimulate_for_BMA_LIBCore(
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)]
            double[] rc,
            int rc_len,
            string Expression,
            int idTwister,
            Byte[] error_buffer);

      

        private string functionName = "LantarioCopulaBMA";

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

        /// <summary>
        /// This buffer is static and shared by the BMA and simulation calls on every instance.
        /// Utils.ReturnErrorStr reads the message from it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int BaseParametersCount = 2;
        bool IFunction.Volatile
        {
            // Marked volatile, so the spreadsheet recalculates it on every recalculation rather
            // than only when its inputs change.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int columns_count = 1;
            int rows_count = 1;
            // rows_count and columns_count take the shape of the target range, and the returned
            // count sizes the simulated output and the output-size checks below.
            int output_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);

            string[] list_of_DistributionArray;
            string[] listofDistributionprecedents = null;
            string[] listofDistributionPaths = null;

            // Paths come out second and precedents third. Only texts and precedents are
            // null-checked at this point; paths are checked further down, after priors.
            if (!Utils.GetFitDistributionsArray(parameters[0], out list_of_DistributionArray, out listofDistributionPaths,
                out listofDistributionprecedents))
            {
                return "Error: {FitObjects} is not valid";
            }
            else if (listofDistributionprecedents == null || list_of_DistributionArray == null)
            {
                return "N/A";
            }
            
            // Unlike the other BMA functions, a precedent containing Copula is accepted here; only
            // Time or a missing FitObject rejects it.
            for (int i = 0; i < listofDistributionprecedents.Count(); i++)
            {
                if (listofDistributionprecedents[i].IndexOf("Time") >= 0 || listofDistributionprecedents[i].IndexOf("FitObject") < 0)
                {
                    return "Error: {FitObjects} parameter must be a valid array of distribution fit objects";
                }
            }


            bool AllBiv = true;
            bool AllMultivariate = true;

            // AllBiv ends true only if every text contains Bi, and the first text without it stops
            // the loop. With an empty list both flags stay true, and the count check further down
            // rejects the list.
            for (int i = 0; i < list_of_DistributionArray.Count(); i++)
            {
                if (list_of_DistributionArray[i].IndexOf("Bi") < 0)
                {
                    AllBiv = false;
                    break;
                }
            }

            for (int i = 0; i < list_of_DistributionArray.Count(); i++)
            {
                if (list_of_DistributionArray[i].IndexOf("Multi") < 0)
                {
                    AllMultivariate = false;
                    break;
                }
            }

            
            // Bivariate takes precedence, so a list whose texts all contain both Bi and Multi is
            // treated as bivariate and needs exactly two output cells.
            if (AllBiv)
            {
                if (output_count != 2)
                    return "Error: output array must contain 2 cells";
            }
            else if (AllMultivariate)
            {
                if (output_count < 2)
                    return "Error: output array must contain more that 1 cell";

                double[] Weights;
                int count, r, c;
                bool rows = false;

                // Only the first precedent is inspected; its data range and direction flag set the
                // largest number of cells the output may have.
                String s = ExtractDataRef_AndDirection_FromMultvariateCopulaFit(listofDistributionprecedents[0], out rows);

                if (!Utils.get_range_cell_values(s, out Weights, out count, out r, out c, true))
                {
                    return "Error:  " + listofDistributionprecedents[0] + " is not valid array";
                }

                // With data in rows the row count of the range is the limit, otherwise the column
                // count. For a 5 by 3 range with rows false, len is 3 and a 4-cell output is
                // rejected.
                int len  = (rows ? r : c);

                if (output_count > len)
                {
                    return "Error: output must contain " + len + " cells";
                }
            }
            else if (!AllBiv && !AllMultivariate)
                return "Error: Invalid {FitObjects}. {FitObjects} must contain CopulaBiFitObjects or CopulaMultiFitObjects.";

            double[] Priors = null;
            int PriorslsCount = 0;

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

            // This null check has to come before the paths count is taken below.
            if (listofDistributionPaths == null)
            {
                return "N/A";
            }

            int Fit_objects_number = list_of_DistributionArray.Count();
            int len2 = listofDistributionprecedents.Count();
            int len3 = listofDistributionPaths.Count();



            // The texts, precedents and paths must have equal length. Given priors must also
            // match, so three fit objects with two priors fail.
            if (Fit_objects_number != len2 || Fit_objects_number != len3) return "Error: {Fit objects} array is not valid";

            if (Priors != null && Fit_objects_number != PriorslsCount) return "Error: {Fit objects} array length must be equal to length of {Priors} array.";


            int distribution_count = Fit_objects_number;

            // An empty list stops here, before any native call and before the division below.
            if (distribution_count <= 0) return "Error: Fit objects array is not valid";

            // The BMA call fills weights, which are then normalised and used as the multinomial
            // probabilities, so this call must succeed first.
            double[] weights = new double[distribution_count];
            Byte ret;
            ret = LantarioCopulaBMA_LIBCore(weights, Fit_objects_number,
                list_of_DistributionArray, listofDistributionprecedents,
                listofDistributionPaths, Priors, "", error_buffer);
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Each weight is divided by the value Utils.get_sum returns for the array. If that
            // value is the total, raw weights {2, 6} become {0.25, 0.75}.
            double sum = Utils.get_sum(weights, distribution_count);


            for (int i = 0; i < distribution_count; i++)
            {
                weights[i] /= sum;
            }

           double[] retarr = new double[distribution_count];
            
            
            
            // retarr receives one entry per fit object from a single trial over the normalised
            // weights.
            if (LantarioMultinomial_Core(retarr, 
                distribution_count, 
                1, weights, distribution_count, -1, null) == 0)
                return "Error: Unable to perform BME analysis";

            // The first index whose entry equals 1 names the chosen fit object; if no entry equals
            // 1, index 0 is used.
            int choosen_index = 0;

            for (int i = 0; i < distribution_count; i++)
            {
                if (retarr[i] == 1)
                {
                    choosen_index = i;
                    break;

                }
             }

            string sExpression = list_of_DistributionArray[choosen_index];

            
            double[] rc = new double[output_count];
            // Only the chosen fit object's text is simulated, and the other fit objects play no
            // further part.
            if (LantarioCopulaSimulate_for_BMA_LIBCore(rc, output_count,
                sExpression,-1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            DevExpress.Spreadsheet.CellValue[,] retbl =
                new DevExpress.Spreadsheet.CellValue[rows_count, columns_count];

            // l is capped at output_count, so any grid cell beyond the returned values is left
            // unset instead of reading past the end of rc.
            int l = 0;

            for (int i = 0; i < rows_count; i++)
            {
                for (int j = 0; j < columns_count; j++)
                {
                    if (l < output_count)
                        retbl[i, j] = Utils.return_distrib_value(rc[l++]);
                }
            }

            return retbl;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Takes the data range text and a direction flag from a fit object formula. The range is
        /// the text between the first ( and the comma after it, or the closing ) when there is no
        /// comma. The flag is true only when the next argument reads true. For F(A1:B10, TRUE) it
        /// returns A1:B10 with DataInRows true, and for F(A1:B10) it returns A1:B10 with DataInRows
        /// false. If there is no (, it returns an empty string.
        /// </summary>
        private static string ExtractDataRef_AndDirection_FromMultvariateCopulaFit(string formula , out bool DataInRows) 
        {
            DataInRows = false;

            String S_tmp = formula;

            int Ii_op = S_tmp.IndexOf("(");

            if (Ii_op < 0) return "";

            // Drops everything up to and including the first (, so F(A1:B10, TRUE) leaves A1:B10,
            // TRUE).
            S_tmp = S_tmp.Remove(0, Ii_op + 1);

            int Ii_comma = S_tmp.IndexOf(",");

            if (Ii_comma >= 0)
            {
                // sDir takes the text after the comma, here ' TRUE)', before S_tmp is cut back to
                // A1:B10.
                String sDir = S_tmp.Substring(Ii_comma + 1, S_tmp.Length - Ii_comma - 1);

                Ii_comma = S_tmp.IndexOf(",");

                S_tmp = S_tmp.Remove(Ii_comma, S_tmp.Length - Ii_comma);

                Ii_comma = sDir.IndexOf(",");

                // If more arguments follow, the direction text ends at its own comma; if it is the
                // last argument, it ends at ).
                if (Ii_comma < 0) Ii_comma = sDir.IndexOf(")");

                if (Ii_comma >= 0)
                {
                    sDir = sDir.Remove(Ii_comma, sDir.Length - Ii_comma);
                }

                sDir = sDir.ToLower();

                sDir = sDir.Trim();

                // Only the word true sets DataInRows, in any letter case and with surrounding
                // spaces ignored; anything else leaves it false.
                DataInRows = (sDir == "true");
            }
            else
            {
                int ii_cp = S_tmp.IndexOf(")");

                // Without a comma the range ends at the first ). A ) at index 0, as in F(), or no
                // ) at all, returns an empty string.
                if (ii_cp > 0) S_tmp = S_tmp.Remove(ii_cp, S_tmp.Length - ii_cp);
                else return "";
            }
            return S_tmp;
        }

    }
}
