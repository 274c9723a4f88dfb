/*
 * Spreadsheet function LantarioSpliceFitP is an array formula that fits spliced low and high
 * distributions. It writes the two resulting distribution objects and the splice point into
 * exactly three selected cells. Evaluate requires a three-cell selection and converts the data,
 * the two names, an optional splice point and an optional uncertainty flag. The truncation bounds
 * come from the shared LantarioTruncData state. The native core returns two string pointers. These
 * are converted and laid out along whichever direction the selection runs.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Microsoft.VisualBasic;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
namespace CyvaTra
{
    public class LantarioSpliceFitP : ICustomFunction
    {
        /// <summary>
        /// Shared static buffer where the native core places an error message; read by
        /// Utils.ReturnErrorStr when the call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        readonly ParameterInfo[] functionParameters;
        public LantarioSpliceFitP()
        {
            // Unlike LantarioSpliceFitObject, the data parameter is Array only, not Reference.
            // Three required and three optional values are declared, but only five are read.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Array, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        /// <summary>
        /// On success it sets two pointers, one for each distribution object string. It returns 0
        /// on failure after filling error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSpliceFitP_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSpliceFitP_LIBCore(ref IntPtr ptrResultLoDistrObject, ref IntPtr ptrResultHiDistrObject, double[] data, int data_len, string lpstrLowDistribution, string lpstrHiDistribution, double SplicePoint, int Uncertainty, double cMin, double cMax, int idTwister, byte[] error_buffer);




        private string functionName = "LantarioSpliceFitP";
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile, so the output is recomputed on each recalculation even if no argument
                // changed.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strCell = "";
            int row_count = 0;
            int col_count = 0;
            int n = Utils.GetOutputCellsCount(out strCell, out row_count, out col_count, ref context);

            // check EXACTLY 3 cells are selected
            if (n != 3)
            {
                return "Error: Please select 3 cells";
            }



            // get column vector
            double[] Data = null;
            int data_len = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out Data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: {data} array is not valid");
            }

            // get LOW distr
            string strLowDistr = "";
            if (!Utils.coerce_to_string(parameters[1], ref strLowDistr))
            {
                return "Error: Low Distribution Name is not valid";
            }

            // get HI distr

            string strHiDistr = "";
            if (!Utils.coerce_to_string(parameters[2], ref strHiDistr))
            {
                return "Error: Hi Distribution Name is not valid";
            }


            // get SplicePoint value
            double splicePoint = double.NaN;
            // Missing or absent splice point stays NaN for the native core.
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref splicePoint))
                    {
                        return "Error: SplicePoint is not valid";
                    }
                }
            }


            // get Uncertainty value
            bool uncertainty = false;
            if (parameters.Count > 4)
            {
                if (!Utils.coerce_to_bool(parameters[4], ref uncertainty))
                {
                    return "Error: Uncertainty must TRUE or FALSE(default) or 1 or 0";
                }
            }


            // get params
            double cMin, cMax;
            // Truncation bounds are the global ones set by LantarioTruncData.
            Utils.CheckTruncData(out cMin, out cMax);


            IntPtr ptrResultLoDistrObject = IntPtr.Zero;
            IntPtr ptrResultHiDistrObject = IntPtr.Zero;

            // idTwister is fixed at -1 and the bool flag is passed as 1 or 0.
            byte result = LantarioSpliceFitP_LIBCore(ref ptrResultLoDistrObject, ref ptrResultHiDistrObject, Data, data_len, strLowDistr, strHiDistr, splicePoint, uncertainty ? 1 : 0, cMin, cMax, -1, error_buffer);

            if (result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // pt of strings
            String LoDistrObj = CMRString.IntPtrToString(ptrResultLoDistrObject);
            String HiDistrObj = CMRString.IntPtrToString(ptrResultHiDistrObject);

            // Select a 3 cell array
            CellValue[,] cells = new CellValue[row_count, col_count];

            // Build the dimensions of the output array
            int x_inc = 0, y_inc = 0;
            // A taller-than-wide selection runs down rows; otherwise it runs across columns. For
            // example, a 3x1 selection gives x_inc 1 and y_inc 0, and a 1x3 selection gives x_inc
            // 0 and y_inc 1.
            if (row_count > col_count)
            {
                x_inc = 1;
            }
            else
            {
                y_inc = 1;
            }


            // char for the splice point
          
            cells[0, 0] = LoDistrObj;

            // For a 3x1 selection this writes the high object at [1,0] and the splice point at
            // [2,0]. The low object is already at [0,0].
            for (int i = 1; i < 3; ++i)
            {
                if (i == 1)
                {
                    cells[i * x_inc, i * y_inc] = HiDistrObj;
                }
                else
                {
                    // splicePoint was passed by value to the native call, so this cell holds the
                    // argument as given, or NaN when it was omitted.
                    cells[2 * x_inc, 2 * y_inc] = splicePoint;
                }
            }

            return cells;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
