/*
 * Provides a volatile spreadsheet function that gets two values from the native library for a
 * distribution expression and a count N, and writes them as a two-cell array. Evaluate validates
 * the distribution and N, then reads the shape of the output range and calls
 * LantarioExtremeRange_LIBCore. It lays the two results out horizontally when the output is at
 * least two columns wide, and vertically otherwise. Validation and native failures come back as
 * error strings, the native ones taken from the shared static error_buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioExtremeRange : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtremeRange_LIBCore(double[] rc, string Distribution, 
            int N, int idTwister = -1, byte[] error_bufer = null);


        #region ICustomFunction Members
        readonly ParameterInfo[] functionParameters;
        public LantarioExtremeRange()
        {
            // Both parameters are required. ConvertEmptyValueToZero is false, so an empty cell
            // arrives as empty and can be reported as missing rather than read as zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}
            };

        }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioExtremeRange";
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
            get { return ParameterType.Array; }
        }
        /// <summary>
        /// Because the function is volatile, it is re-evaluated on every recalculation, and each
        /// time makes a new native call.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string Dist;
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Dist))
                return "Error: Distribution is not valid. Please refer to the help file for allowed options";



            int count_N = 0;
            // Missing N is checked before coercion, so an absent N gets its own message instead of
            // the positive-integer one.
            if (Utils.param_is_missing(parameters[1])) return "Error: N is missing";
            if (!Utils.coerce_to_int(parameters[1], ref count_N)) return "Error: N must be a positive integer";

            int rows = 1;
            int cols = 1;
            int rc_size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte rcb = 0;
            // The native routine is given no length, yet the code below reads rc[0] and rc[1]. The
            // buffer therefore holds at least two values, even when the output range is a single
            // cell.
            double[] rc = new double[Math.Max(rc_size, 2)];
            // idTwister is passed as -1, the same as its declared default. A zero return means
            // failure.
            rcb = LantarioExtremeRange_LIBCore(rc, Dist, count_N, -1, error_buffer);
            if (rcb == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // Only the column count decides orientation. A 1x3 selection gets a 1x2 array, while a
            // 3x1 or 1x1 selection gets a 2x1 array.
            if (cols >=2)
            {
                // RETURN THE ARRAY in a horizontal instead of default vertical arrangement
                CellValue[,] CellsPtr = new CellValue[1, 2];
                CellsPtr[0, 0] = (CellValue)rc[0];
                CellsPtr[0, 1] = (CellValue)rc[1];

                return CellsPtr;

            }
            else
            {
                CellValue[,] CellsPtr = new CellValue[2, 1];
                CellsPtr[0, 0] = (CellValue)rc[0];
                CellsPtr[1, 0] = (CellValue)rc[1];


                return CellsPtr;
            }


        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

      
    }
}
