/*
 * Exposes a spreadsheet function that fits LantarioTimeAR1 parameters to a data series through a
 * native routine and spills the four fitted values into the selected cells. Evaluate checks that
 * the selection is four cells in one row or column. It then reads the data and the optional
 * Uncertainty and LogReturns flags, and refuses data holding zeros unless log returns are set.
 * Finally it calls the core and writes mu, omega, b and z0 in that order along the selection.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioTimeAR1FitP : ICustomFunction
    {
        /// <summary>
        /// Evaluate treats a return of 1 as success; any other value means error_buffer holds a
        /// message. The out values mu, omega, b and z0 fill result[0] through result[3].
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTimeAR1FitP_LLH_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeAR1FitP_LLH_Core(int bNotCalcLLH, out double LLH, out double mu, out double omega,
            out double b,
            out double z0, double[] data, int data_len, int Uncertainty, int LogReturns, int idTwister, byte[] error_buffer, double[] stats = null);


        private string functionName = "LantarioTimeAR1FitP";
        /// <summary>
        /// Count of fitted values; the selected output range must hold exactly this many cells.
        /// </summary>
        private int params_cnt = 4;
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so all instances share one error buffer that the native call writes into.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeAR1FitP()
        {
            // The index order here is the one Evaluate uses: 0 data, 1 Uncertainty, 2 LogReturns.
            functionParameters = new ParameterInfo[]
            {
                //data
                new ParameterInfo( ParameterType.ReferenceOrArray, ParameterAttributes.None){ ConvertEmptyValueToZero = false} ,
                //Uncertainty
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} ,
                //LogRetunrs
                new ParameterInfo( ParameterType.Float, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false} 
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
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Float; }
        }
        bool IFunction.Volatile
        {
            // Volatile, so the fit is redone on every recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string out_address;
            int arr_width = 0, arr_height = 0;

            int outputCellsCount = Utils.GetOutputCellsCount(out out_address, out arr_height, out arr_width, ref context);
            // Passes only for a 4x1 or 1x4 selection; a 2x2 block has four cells but is rejected
            // because neither side is 1.
            if (outputCellsCount != params_cnt || (arr_height != 1 && arr_width != 1))
                return string.Format("Error: Output array must be of({0}x2) or(2x{0}) cells size", params_cnt);


            int data_length;
            double[] data;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_length))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool Uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)";
            }


            bool LogReturns = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref LogReturns))
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";
            }

            // Zeros block the fit only for raw values; log-return data may contain them.
            if (!LogReturns && 1 == Utils.in_array_CYVATRA(data, 0.0, data_length))
            {
                //can't fit normal if there are zeros
                return "Error: Unable to fit - please remove any zeros from the data set";
            }


            double LLH = double.NaN;
            double[] result = new double[params_cnt];
            // A first argument of 0 requests LLH too, but LLH is not written out. Both flags go to
            // the core as 1 or 0.
            if (1 != LantarioTimeAR1FitP_LLH_Core(0, out LLH, out result[0], out result[1], out result[2],out result[3],  data, data_length, Uncertainty ? 1 : 0, LogReturns ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            {
                CellValue[,] output = new CellValue[arr_height, arr_width];

                // A 4x1 selection is taller than wide, so results go down the column; otherwise
                // they go across the single row.
                if (arr_height > arr_width)
                {
                    for (int i = 0; i < params_cnt; i++)
                        output[i, 0] = (CellValue)result[i];
                }
                else
                {
                    for (int i = 0; i < params_cnt; i++)
                        output[0, i] = (CellValue)result[i];
                }

                return output;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
