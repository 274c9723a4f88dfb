/*
 * Spreadsheet functions that fit a two-variable copula, Clayton or Frank, to paired observations
 * and spill the fitted parameter and a direction code into a two-cell range. Each Evaluate
 * requires exactly two output cells and reads the data array with its optional Data_In_Rows and
 * uncertainty flags. It checks that the variables dimension is 2, rearranges row-oriented data in
 * place, then makes one native call with the uncertainty flag passed through. No statistics are
 * computed or cached and no formula text is built; the two values go straight into a cell array
 * shaped like the caller's range.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MRLic;

namespace CyvaTra
{
    #region Bivariate copula independent range fitting functions.
    /// <summary>
    /// Clayton fit that returns values directly: the parameter in the first cell and the direction
    /// in the second.
    /// </summary>
    public class LantarioCopulaBiClaytonFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so every instance and evaluation of this class shares one error buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native Clayton fit: writes the parameter and a direction code, returns 1 on success, and
        /// on failure leaves a message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiClaytonFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);


        public LantarioCopulaBiClaytonFitP()
        {
            functionParameters = new ParameterInfo[3];

            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiClaytonFitP";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            // Two cells are needed, one per returned value; a 2x1 or 1x2 range passes, a 2x2 range
            // (4 cells) does not.
            if (outputCellsCount != 2) return "Error: Please select 2 cells";


            // The value count is discarded; the native call takes directions_num as its number of
            // observations.
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out _, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            // e.g. 2 rows by 50 columns with data_in_rows true give pairs_num 2 and directions_num
            // 50.
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
           
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                Utils.rotate_array_itself(data, rows, columns);
            }
            
            double copula_param;
            int Direction;

            // The native routine alone produces the result here, with no shared helper pass; the
            // uncertainty flag is passed as 1 or 0.
            if (1 != LantarioCopulaBiClaytonFitP_Core(out copula_param, out Direction, data, directions_num, uncertainty ? 1 : 0, error_buffer: error_buffer))
              return Utils.ReturnErrorStr(ref error_buffer);
            
            else
            {
                // Shaped like the caller's range, so it is 2x1 or 1x2 given the two-cell check
                // above.
                var output_ranges = new CellValue[rowsCount, columnsCount];
                output_ranges[0, 0] = copula_param;

                // A vertical range puts Direction below the parameter at [1,0]; a horizontal one
                // puts it to the right at [0,1].
                if (rowsCount > columnsCount)
                    output_ranges[1, 0] = Direction;
                else
                    output_ranges[0, 1] = Direction;
                return output_ranges;
            }

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    /// <summary>
    /// Frank version of the two-cell fit: the same flow as the Clayton class, calling the native
    /// Frank entry point.
    /// </summary>
    public class LantarioCopulaBiFrankFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiFrankFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);


        public LantarioCopulaBiFrankFitP()
        {
            functionParameters = new ParameterInfo[3];

            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiFrankFitP";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            if (outputCellsCount != 2) return "Error: Please select 2 cells";


            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out _, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                Utils.rotate_array_itself(data, rows, columns);
            }

            double copula_param;
            int Direction;

            // Same contract as the Clayton call: 1 means success, anything else returns the text
            // left in error_buffer.
            if (1 != LantarioCopulaBiFrankFitP_Core(out copula_param, out Direction, data, directions_num, uncertainty ? 1 : 0, error_buffer: error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);

            else
            {
                var output_ranges = new CellValue[rowsCount, columnsCount];
                output_ranges[0, 0] = copula_param;
                // A 2x1 selection places Direction at [1,0], a 1x2 selection at [0,1].
                if (rowsCount > columnsCount)
                    output_ranges[1, 0] = Direction;
                else
                    output_ranges[0, 1] = Direction;
                return output_ranges;
            }

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    #endregion
}
