/*
 * Builds an ascending cumulative frequency table for a spreadsheet range. Evaluate reads the bin
 * edges and the optional Label and Relative flags, then flattens the data range row by row into
 * doubles. It sorts the bins, counts each value under the first edge it lies below, and turns
 * those counts into running totals. The table is laid out vertically or horizontally to follow the
 * shape of the calling output range, with an optional header holding "Bins" and the data tag. With
 * Relative set, totals become fractions of the data count and the output cells get a percentage
 * format; any invalid argument returns an error text instead of a table.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet.Formulas;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    /// <summary>
    /// Arguments come in the order data, bins, Label, Relative, and only the last two may be
    /// omitted.
    /// </summary>
    public class LantarioFrequencyCumulA : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioFrequencyCumulA";
        readonly ParameterInfo[] functionParameters;

        public LantarioFrequencyCumulA()
        {
            // No argument turns empty cells into zeros, so blanks are passed on as blanks rather
            // than as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},            
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero=false}

            };
        }
        public string Name
        {
            get { return functionName; }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Always an array, since the result spills over a block of cells.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }
        /// <summary>
        /// Non-volatile, so the engine re-evaluates the function only when one of its arguments
        /// changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* ARGUMENTS CHECKING BLOCK */
            // defining Ordered array

            double[] Ordered;
            int bins_num;

            // Bins come from the second argument; bins_num is the number of edges read, and it
            // sizes every later array and loop.
            if (!CDigitsArray.InitArray(parameters[1], out Ordered, out bins_num, false))
                return "Error: {bins} must be a valid array!";

            // checking and reading Label
            bool label = false;
            bool relative = false;

            // Optional flags are read only when the caller supplied them; otherwise Label and
            // Relative stay false.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref label))
                    return "Error: Label must be a TRUE(1)/FALSE(0) value. Label is FALSE if omitted.";
            }

            // checking and reading Relative
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref relative))
                    return "Error: Relative must be a TRUE(1)/FALSE(0) value. Relative is FALSE if omitted.";
            }



            /* -------- Data input -------- */
            int input_span = 0;
            ParameterValue objectdata = parameters[0];
            double[] dataset;
            string tag = "Frequency";

            // Only a range or array is accepted as data; a single value falls to the error branch
            // below.
            if (objectdata.IsArray)
            {
                int rows = objectdata.ArrayValue.GetLength(0);
                int cols = objectdata.ArrayValue.GetLength(1);
                // input_span starts as the number of cells in the range, e.g. 4 for a 4x1 range,
                // and drops to 3 when the top-left cell is taken as the tag.
                input_span = rows * cols;

                // checking if data has a tag
                int skip_tag = 0;

                if (label)
                {
                    // checking the tag
                    string tag_arg = "";

                    // With Label on, the top-left cell names the data. Text is used directly,
                    // other values are converted to text, and an empty name leaves the tag as
                    // plain "Frequency".
                    if (objectdata.ArrayValue[0, 0].IsText)
                    {
                        tag_arg = objectdata.ArrayValue[0, 0].TextValue;
                    }
                    else
                    {
                        if (!Utils.coerce_to_string(objectdata.ArrayValue[0, 0], ref tag_arg))
                            return "Error: Label must be a string";
                    }

                    if (tag_arg.Length > 0)
                    {
                        tag += " of ";
                        tag += tag_arg;   // adding content of the tag
                    }


                    input_span--;      // discounting tag in the count of items
                    skip_tag++;        // skip 1st data element while filling the data array

                }
                //allocating array
                dataset = new double[input_span];

                // xl_index fills dataset in row-major order, so a 2x2 range is read as [0,0],
                // [0,1], [1,0], [1,1], with the tag cell left out when Label is on.
                int xl_index = 0;
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                    {
                        if ((r == 0) && (c == 0) && (label != false)) //starting from 0,1 if a tag is true
                            continue;

                        // One cell that cannot be converted to a number aborts the whole
                        // evaluation with an error text.
                        if (!Utils.coerce_to_double(objectdata.ArrayValue[r, c], ref dataset[xl_index]))
                        {
                            return "Error: {data} array have incorrect values";
                        }

                        xl_index++;
                    }
                }

            }
            else
            {
                // Non-array data is rejected, and a lone number gets its own message.
                if (objectdata.IsNumeric)
                {
                    return "Label must be a string";
                }
                else return "{dataset} undefined";
            }

            int output_rows = 0;
            int output_cols = 0;
            string address;
            int skipped_rows = (label ? 1 : 0);   // 1 if a tag is available, 0 if not
            // Gets the address and shape of the cells the formula occupies. The address is used
            // later for the percentage format, and the shape picks the layout: at least as many
            // rows as columns gives the vertical table, otherwise the horizontal one.
            int copied_cells = Utils.GetOutputCellsCount(out address, out output_rows, out output_cols, ref context, 1, skipped_rows, 0, 0);

            //getting orientation
            bool ordered = (output_rows >= output_cols);

            // /* -------- Ordering bins Array -------- */
            if (bins_num > 1)
            {
                // Orders the bin edges in place before labels and counts are built. The counting
                // loop places each value under the first edge it is below, which matches the bin
                // between neighbouring edges when the edges ascend.
                Utils.LantarioSort_DLL(Ordered, bins_num);
            }

            //defining return Matrix
            int mat_rows, mat_cols;
            int tag_offset = (label ? 1 : 0);   // 1 if a tag is present -> tag_offeset = 1
            // A vertical table has one row per bin, one for "All" and one for the header when
            // Label is on, spread over two columns; the horizontal table is its transpose. E.g. 3
            // bins with Label on give 5x2 or 2x5.
            if (ordered)
            {
                mat_rows = (bins_num + 1) + tag_offset;
                mat_cols = 2;
            }
            else
            {
                mat_rows = 2;
                mat_cols = (bins_num + 1) + tag_offset;
            }
            CellValue[,] range = new CellValue[mat_rows, mat_cols];

            //setting the tag if exist
            if (label)
            {
                range[0, 0] = "Bins";
                // The tag sits beside "Bins": at [0,1] in the vertical layout and at [1,0] in the
                // horizontal one.
                range[1 - (ordered ? 1 : 0), (ordered ? 1 : 0)] = tag;
            }
            // Writes the "<edge" labels with a zero placeholder count, shifted past the header
            // when it is present; the "All" label then follows the last bin.
            for (int r = 0; r < bins_num; r++)
            {
                string txt_bin = string.Format("<{0}", Ordered[r]);

                if (ordered)
                {
                    range[r + tag_offset, 0] = txt_bin;
                    range[r + tag_offset, 1] = 0.0;
                }
                else
                {
                    range[0, r + tag_offset] = txt_bin;
                    range[1, r + tag_offset] = 0.0;
                }
            }

            //setting the tag of <all
            range[(ordered ? bins_num + tag_offset : 0), (ordered ? 0 : bins_num + tag_offset)] = "All";

            //allocating the result
            double[] result_data = new double[bins_num + 1];
            // One slot per bin plus a final slot for values at or above the largest edge.
            for (int ii = 0; ii < bins_num + 1; ii++)
                result_data[ii] = 0;

            int compound = 0;

            ///----------------- Freqeuncy ------------------
            for (int ii = 0; ii < input_span; ii++)
            {
                // Each value is counted exactly once. A value equal to an edge is not strictly
                // below it and moves on to the next bin, and when no edge exceeds the value,
                // compound stays 0 so the value lands in the last slot.
                compound = 0;
                for (int jj = 0; jj < bins_num; jj++)
                {
                    // E.g. edges 10,20 and data 5,15,25 give counts 1,1,1. The running sum after
                    // this loop turns them into 1,2,3, shown against "<10", "<20" and "All".
                    if (dataset[ii] < Ordered[jj])
                    {
                        result_data[jj]++;
                        compound = 1;
                        break;
                    }
                }
                //setting the last element array in case it is above all elements
                if (compound == 0) result_data[bins_num]++;
            }

            // /**  cumulating the sum of values **/
            for (int jj = 1; jj < bins_num + 1; jj++) result_data[jj] += result_data[jj - 1];


            //if relative check is on do relative computations and format it as percentage
            if (relative)
            {

                // Formats the whole output address as a percentage, then divides every running
                // total by the number of data values, so "All" becomes 1 (100%) whenever data is
                // present. With zero data values the double division gives 0/0, which is NaN.
                Utils.SetCellFormatPercentage("0.00%", address, ref context);

                if (ordered)
                {
                    int tag_skip = (label ? 1 : 0);
                    for (int i = 0; i < (bins_num + 1); i++)
                    {
                        result_data[i] /= input_span;
                        range[i + tag_skip, 1] = result_data[i];   //skipping tag as a Y coorcinate (row = 0 if tag is false, row = 1 if tag is true)
                    }
                }
                else
                {
                    int tag_skip = (label ? 1 : 0);
                    for (int i = 0; i < (bins_num + 1); i++)
                    {
                        result_data[i] /= input_span;
                        range[1, i + tag_skip] = result_data[i];    //skipping tag as a X coordinate
                    }
                }
            }
            else
            {
                //filling non relative output
                if (ordered)
                {
                    // Counts are written unchanged into the second column, or the second row in
                    // the horizontal layout, after the header when Label is on.
                    for (int i = 0; i < (bins_num + 1); i++) range[i + (label ? 1 : 0), 1] = result_data[i];  //skipping tag as a Y coorcinate (row = 0 if tag is false, row = 1 if tag is true)
                }
                else
                {
                    for (int i = 0; i < (bins_num + 1); i++) range[1, i + (label ? 1 : 0)] = result_data[i];     //skipping tag as a X coordinate
                }
            }

            return range;

        }


        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


}
