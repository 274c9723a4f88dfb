/*
 * Exposes a spreadsheet array function that builds a frequency table of a data block against a set
 * of bin edges. Evaluate reads the bins, the optional Label and Relative flags, and the data,
 * which it flattens while skipping the top-left caption cell when Label is set. It picks a
 * vertical or horizontal layout from the output range shape, sorts the bins, writes bin captions,
 * and counts each value into the first bin whose edge exceeds it. It then writes raw counts, or
 * fractions of n with percentage formatting applied to the output range.
 */
namespace CyvaTra
{
    using System.Runtime.InteropServices;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet.Functions;
    using DevExpress.Spreadsheet;
    
    public class LantarioFrequency : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        const string functionName = "LantarioFrequency";
        #region error buffer
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		#endregion

        public LantarioFrequency()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.MatrixOfNumeric) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.MatrixOfNumeric) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.MatrixOfNumeric; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //gett bins array
            double[] bins;
            int n2;

            // This overload reports only the element count n2, so the bins may come in any shape;
            // they are sorted later.
            if (!CDigitsArray.InitArray(parameters[1], out bins, out n2, false))
                return "Error: {bins} must be a valid array!";

            // check up Label
            bool Label = false;
            // Both flags default to FALSE when omitted; a value that cannot be read as a boolean
            // returns a message.
            if (parameters.Count > 2)
                if (!Utils.GetDefaultArgBool(parameters[2], ref Label)) return "Error: Label must be a TRUE(1)/FALSE(0) value. Label is FALSE if omitted.";

            // check up Relative
            bool Relative = false;
            if (parameters.Count > 3)
                if (!Utils.GetDefaultArgBool(parameters[3], ref Relative)) return "Error: Relative must be a TRUE(1)/FALSE(0) value. Relative is FALSE if omitted.";

            // get array of data
            int n = 0, rows_mat = 0, cols_mat = 0;
            ParameterValue e1 = parameters[0];
            double[] arr = null;
            string sTitle = "Frequency";

            // Only an array argument is processed. A single number or any other value returns a
            // message instead of a table.
            if (e1.IsArray)
            {
                // get size of input table
                rows_mat = e1.ArrayValue.GetLength(0);
                cols_mat = e1.ArrayValue.GetLength(1);
                n = rows_mat * cols_mat;

                int idx_i = 0;
                // With Label set, cell [0,0] holds a caption instead of data. It is appended to
                // the title (for example "Frequency of Weight") and excluded from n, so a 5x2
                // block yields 9 values.
                if (Label)
                {
                    string lbl = "";
                    if (e1.ArrayValue[0, 0].IsText)
                    {
                        lbl = e1.ArrayValue[0, 0].TextValue;
                    }
                    else
                    {
                        if (!Utils.coerce_to_string(e1.ArrayValue[0, 0], ref lbl)) return "Error: Label must be a string";
                    }

                    if (lbl.Length > 0) { sTitle += " of "; sTitle += lbl; }
                    n -= 1;
                    
                    idx_i += 1;
                }

                arr = new double[n];

                int i1 = 0;
                for (int i = 0; i < rows_mat; i++)
                {
                    for (int j = 0; j < cols_mat; j++)
                    {
                        // i1 advances only when a value is stored, so skipping [0,0] keeps arr
                        // packed from index 0.
                        if (i == 0 && j == 0 && Label != false) continue;

                        if (!Utils.coerce_to_double(e1.ArrayValue[i, j], ref arr[i1])) { return "Error: {data} array have incorrect values"; }

                        i1++;
                    }
                }
            }
            else
            {
                if (e1.IsNumeric)
                {
                    return "Label must be a string";
                }
                return "{dataset} undefined";
            }
            // calculate size of output array
            int rows_out = 0, cols_out = 0, idx = (Label ? 1 : 0);
            string sRange;
            // sRange receives the output range text used later for percentage formatting; idx is 1
            // when Label is set.
            int size=Utils.GetOutputCellsCount(out sRange, out rows_out, out cols_out, ref context, 1, idx, 0, 0);
            
            // A range at least as tall as it is wide gets bins down the first column and counts
            // down the second. Otherwise the table runs across two rows. A square range counts as
            // vertical.
            bool isVertical = rows_out >= cols_out;
            
            if (n2 > 1)
            {
                // Bins are sorted ascending so the first-edge search in the counting loop picks
                // the correct bin.
                Utils.LantarioSort_DLL(bins, n2);
            }

            //calculate size of return matrix
            int rows , cols ;
            // n2 edges make n2 + 1 bins, plus one header line when Label is set. For example,
            // edges 10 and 20 give <10, [10,20) and >=20.
            int shift_i = Label ? 1 : 0;
            
            if (isVertical)
            {
                rows = n2 + 1 + shift_i;
                cols = 2;
            }
            else
            {
                rows = 2;
                cols = n2 + 1 + shift_i;
            }
            CellValue[,] freq = new CellValue[rows, cols];
            
            if(Label && isVertical)
            {
                freq[0,0] = "Bins";
                freq[0,1] = sTitle;
            }
            else if(Label && !isVertical)
            {
                freq[0,0] = "Bins";
                freq[1,0] = sTitle;
            }
            string s_bin = string.Format("<{0}", bins[0]);
            if (isVertical)
                freq[shift_i, 0] = s_bin;
            else
                freq[0, shift_i] = s_bin;
            
            for (int i = 1; i < n2; i++)
            {
                s_bin = string.Format("[{0},{1})", bins[i - 1], bins[i]);
                if (isVertical)
                {
                    freq[i + shift_i, 0] = s_bin;
                    // Placeholder zeros, overwritten once the counts are computed.
                    freq[i + shift_i, 1] = 0.0;
                }
                else
                {
                    freq[0, i + shift_i] = s_bin;
                    freq[1, i + shift_i] = 0.0;
                }
            }
            s_bin = string.Format(">={0}", bins[n2 - 1]);
            if (isVertical)
                freq[n2 + shift_i, 0] = s_bin;
            else
                freq[0, n2 + shift_i] = s_bin;

            double[] fr = new double[n2 + 1];
            for (int i = 0; i < (n2 + 1); i++)
                fr[i] = 0.0;

            // Each value goes into the first bin whose upper edge exceeds it; values at or above
            // every edge land in fr[n2]. With edges 10 and 20, 5 goes to fr[0], 10 to fr[1] and 20
            // to fr[2].
            int idx_flag = 0;
            for (int i = 0; i < n; i++)
            {
                idx_flag = 0;
                for (int j = 0; j < n2; j++)
                {
                    if (arr[i] < bins[j])
                    {
                        fr[j]++;
                        idx_flag = 1;
                        break;
                    }
                }
                if (idx_flag == 0) fr[n2]++;
            }


            // Each count is divided by n, the number of data values after any caption cell is
            // removed, so when n is positive the fractions add to 1.
            if (Relative)
            {
                //relative
                Utils.SetCellFormatPercentage("0.00%",sRange,ref context);
                if (isVertical)
                {
                    for (int i = 0; i < (n2 + 1); i++)
                    {
                        fr[i] /= n;
                        freq[i + shift_i, 1] = fr[i];
                    }
                }
                else
                {
                    for (int i = 0; i < (n2 + 1); i++)
                    {
                        fr[i] /= n;
                        freq[1, i + shift_i] = fr[i];                        
                    }
                }
            }
            else
            {
                // no relative
                if (isVertical)
                    for (int i = 0; i < (n2 + 1); i++) freq[i + shift_i, 1] = fr[i];
                else
                    for (int i = 0; i < (n2 + 1); i++) freq[1, i + shift_i] = fr[i];
            }

            return freq;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // return a name of our custom function
            return functionName;
        }
    }
}
