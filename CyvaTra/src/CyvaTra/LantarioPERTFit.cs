/*
 * Exposes LantarioPERTFit as a DevExpress spreadsheet function that passes a one-dimensional data
 * array to the native LantarioPERTFit_Core export and writes the returned numbers into the cells
 * the formula covers. Evaluate sizes a result buffer from the calling range, reads the data, the
 * optional uncertainty flag and U, and takes the truncation bounds from Utils. It then calls the
 * core and copies the buffer row by row into a cell matrix. Bad arguments or a failed core call
 * are returned in place of the fitted values.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioPERTFit. It fits a single-dimension data range through the
    /// native core and spills the fitted values into the calling cell range.
    /// </summary>
    public class LantarioPERTFit : ICustomFunction
    {
        /// <summary>
        /// One required array followed by four optional values, all with ConvertEmptyValueToZero
        /// off so empty cells are not read as 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Evaluate treats a return of 1 as success and allocates rc with exactly rc_len doubles
        /// for the core to fill.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioPERTFit_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTFit_Core(
          Int32 idTwister,                                    // id from the random number generator; -1 = no twister available
          double[] rc,                                        // ptr to the result vector in C style
          double[] data,                                      // ptr to input vector in C style
          Int32 data_len,                                    // len of the input vector
          int[] uncertainty,                                  // return true/false if uncertainty is returned as well
          double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1,
          byte bCahingFunction = 0);

        private string functionName = "LantarioPERTFit";

        public LantarioPERTFit()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero= false}
            };
        }
        #region ICustomFunction implementation
        public string Name
        {
            get
            {
                return this.functionName;
            }
        }
        #endregion


        #region IFunction implementation
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }
        /// <summary>
        /// Volatile, so the sheet re-evaluates this function on every recalculation, not only when
        /// the data changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }
        /// <summary>
        /// The output size is read before anything else because the rc buffer must be allocated to
        /// match the calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int n_out_rows = 0;
            int n_out_cols = 0;
            int output_cells_count = Utils.GetOutputCellsCount(out strRef, out n_out_rows,out n_out_cols, ref context);

            double[] data;
            int data_len;
            // Stops before the core is called unless the first argument converts to a
            // single-dimension array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double dMin_d, dMax_d;
            // cMin and cMax come from Utils rather than from the formula's arguments.
            Utils.CheckTruncData(out dMin_d, out dMax_d);

            bool bUnc = false;
            if (parameters.Count > 1)
            {
                // This failure returns the message as a plain string, not through
                // Utils.ReturnErrorStr.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUnc)) return "Error: Uncertainty must boolean";
            }

            // When no third argument is given, the core receives Utils.FITPARAM_INFINITY.
            double U_d = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U_d)) return "Error: U must be value in [0,1]";
            }

            //array of return values
            double[] rc = new double[output_cells_count];
            // idTwister -1 means no generator, the flag travels as a one-element int array and
            // bCahingFunction stays 0; any return other than 1 yields Utils.GetFitCoreError().
            if (1 == LantarioPERTFit_Core(-1, rc, data, data_len, new int[] { bUnc?1:0 }, dMin_d, dMax_d, U_d, output_cells_count))
            {
                
                // Filled row-major: with 2 rows, 3 columns and a count of 6, rc[0..2] go to row 0
                // and rc[3..5] to row 1.
                CellValue[,] result = new CellValue[n_out_rows, n_out_cols];
                int c = 0;
                for (int i = 0; i < n_out_rows; i++)
                {
                    for (int j = 0; j < n_out_cols; j++)
                    {
                        result[i, j] = rc[c++];                        
                        // Ends early once every rc value is placed; later cells keep their default
                        // entry.
                        if (c == output_cells_count)
                            return result;
                    }
                }

                return result;
            }
            else
                return Utils.GetFitCoreError();
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
