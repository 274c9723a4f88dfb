/*
 * Fits four values to a data array through native code and returns them across the formula's
 * one-dimensional range. Unlike the sibling fit functions, it reads optional Min and Max arguments
 * and passes them to LantarioJohnsonBFitP_Core alongside the data, the uncertainty flag and the
 * truncation bounds. Evaluate validates the range, the data, the flag and the bounds in that
 * order, and any rejection returns a message before the native call. The static rc_len is reset to
 * 4 each call to size the result buffer and stop the fill loop.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using NLog;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioJohnsonBFitP : ICustomFunction
    {
        #region "Varables & Constants definition"

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; // byte array filled with zeros
        /// <summary>
        /// The number of fitted values the core returns. It is shared by all instances and
        /// reassigned to 4 inside Evaluate before use.
        /// </summary>
        public static int rc_len = 4;

        #endregion

        #region "Lantario JohnsosnB_FitP function definition"
        /// <summary>
        /// Formula arguments in order are data array, uncertainty, Min and Max, with Min and Max at
        /// indexes 2 and 3 as Evaluate reads them. Empty cells are not turned into zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x: array of data
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // Max
        };

        /// <summary>
        /// Min and Max are passed by value, separate from the truncation bounds cMin and cMax. The
        /// routine writes up to rc_len values into rc, and a return other than 1 marks failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBFitP_Core(
            double[] rc,
            int rc_len,
            double[] data, int data_len,
            double Min, double Max,
            int[] uncertainty,
            double cMin = 1e100,
            double cMax = 1e100,
            double[] Shift = null,
            byte[] UseStartValues = null,
            double[] StartVal = null,
            byte bCahingFunction = 0);
        #endregion

        #region "Core function overload"
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBFitP_Core(
           out double rc,
           double[] x,
           int x_count,
           double mu,
           double sigma,
           int[] pCumulative = null,
           int[] pBoundsMode = null,
           double[] pMin = null,
           double[] pMax = null,
           double[] pShiftValue = null,
           byte[] error_bufer = null
           );
        #endregion
        private string functionName = "LantarioJohnsonBFitP";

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
                get { return true; }
            }

            ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
            {
                string rangeAddress;
                int rowCount = 0;
                int colCount = 0;
                int elements_Count = Utils.GetOutputCellsCount(out rangeAddress, out rowCount, out colCount, ref context);
                // The range is rejected only if both its row and column counts differ from 1; for
                // example, a 2x3 range returns this message.
                if ((colCount != 1) && (rowCount != 1)) return "Output CellRange must be one-dimensional";

                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }
                rc_len = 4;

                double cMin, cMax;
                Utils.CheckTruncData(out cMin, out cMax);

                bool Uncertainty = false; // default value

                // UNCERTAINTY
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref Uncertainty))
                        return "Error: Uncertainty must boolean";
                }

                // Min and Max: FITPARAM_INFINITY, when not given, leaves the bound to be estimated.
                double Min = Utils.FITPARAM_INFINITY, Max = Utils.FITPARAM_INFINITY;
                // Each bound is read only when its argument exists. A failed parse returns a
                // message, so a bad Min or Max never reaches the core.
                if (parameters.Count > 2 && !Utils.GetDefaultArgDouble(parameters[2], ref Min))
                    return "Error: Min is invalid";
                if (parameters.Count > 3 && !Utils.GetDefaultArgDouble(parameters[3], ref Max))
                    return "Error: Max is invalid";

                double[] rc_output = new double[rc_len];
                // The argument order here must match the import: Min and Max come before the
                // uncertainty array, and the remaining optional arrays stay null.
                if (LantarioJohnsonBFitP_Core(rc_output, rc_len, data, data_len, Min, Max, new int[] { Uncertainty ? 1 : 0 }, cMin, cMax, null,
                                    null, null, 0) != 1)
                {
                    return Utils.GetFitCoreError();
                }
                
                CellValue[,] toRet = new CellValue[rowCount, colCount];

                int c = 0;
                for (int i = 0; i < rowCount; i++)
                {
                    for (int j = 0; j < colCount; j++)
                    {
                        toRet[i, j] = rc_output[c++];
                        // With rc_len 4 and a 1x6 range, four cells are filled and the last two
                        // stay unassigned. A 1x2 range receives only the first two values.
                        if (c == rc_len) return toRet;
                    }
                };
                return toRet; 
            }

            string IFunction.GetName(System.Globalization.CultureInfo culture)
            {
                return functionName;
            }
        }
    }
