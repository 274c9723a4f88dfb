/*
 * Returns an array of values from the native engine, one per element of S, given the same S and D
 * inputs as the single-value form. Evaluate reads the output range size from the context, then
 * loads and checks both arrays. LantarioInvMultiHypergeo2_Core fills a buffer sized to S, and the
 * results are laid out as one row or one column depending on that size. Failure returns the text
 * in the shared error buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;

namespace CyvaTra
{
    public class LantarioInvMultiHypergeo2 : ICustomFunction
    {
        /// <summary>
        /// rc is filled with up to rc_len values. A return of 1 means success; otherwise
        /// error_buffer holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvMultiHypergeo2_Core([Out] double[] rc, int rc_len, [In] double[] s, int w, [In] double[] D, int w2, int idTwister, [Out] byte[] error_buffer);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioInvMultiHypergeo2";

        public LantarioInvMultiHypergeo2()
        {
            functionParameters = new ParameterInfo[5];
            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[4].ConvertEmptyValueToZero = false;
        }

        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            // Volatile: re-evaluated on every recalculation, not only when S or D change.
            get { return true; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // w and h describe the cells the formula occupies and only decide the orientation of
            // the result, not its length.
            Utils.GetOutputCellsCount(out int w, out int h, ref context);

            // s -------------------------------------------
            if (!CDigitsArray.InitArray(parameters[0], out double[] s, out int w1, out int h1, out int d1, false))
                return "Error: {S} must be a valid array!";

            // D -------------------------------------------
            if (!CDigitsArray.InitArray(parameters[1], out double[] d, out int d2, out int n, out int one, false))
                return "Error: {D} must be a valid array!";


            int iTwister = -1;

            // Here the second and third counts from InitArray are the dimensions checked, and w1
            // serves as the length of S.
            if (h1 > 1 && d1 > 1)
                return "Error: s values must be in single row or column";

            if (one > 1 && n > 1)
                return "Error: D values must be in single row or column";


            // One slot per S element. The same w1 is passed as both rc_len and the length of S, so
            // the output always has as many values as S.
            double[] rc = new double[w1];

            if (1 == LantarioInvMultiHypergeo2_Core(rc, w1, s, w1, d, d2, iTwister, error_buffer))
            {
                // When h is at least w the values go into one row of w1 cells, otherwise into one
                // column. For example, w = 3 and h = 1 with three S values give a 3 x 1 column.
                if (h >= w)
                {
                    CellValue[,] returnArray = new CellValue[1, w1];
                    for (int i = 0; i < w1; i++)
                        returnArray[0, i] = rc[i];

                    return returnArray;
                }
                else
                {
                    CellValue[,] returnArray = new CellValue[w1, 1];
                    for (int i = 0; i < w1; i++)
                        returnArray[i, 0] = rc[i];

                    return returnArray;
                }
            }
            else
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion 
    }
}
