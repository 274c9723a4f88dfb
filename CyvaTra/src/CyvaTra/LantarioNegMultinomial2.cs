/*
 * Exposes a volatile array function that samples through the native core using two array
 * arguments, s and p, and returns one value per element of s. Both arrays are flattened by
 * CDigitsArray.InitArray. The native call writes s_len results into rc and reports failure through
 * the static error buffer. The orientation of the result follows the caller's output range: a
 * range at least as wide as it is tall gets a single row, otherwise a single column.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioNegMultinomial2 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNegMultinomial2";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public LantarioNegMultinomial2()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array,  ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false},
            };

        }
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegMultinomial2_Core(double[] rc, int rc_len, double[] s, int w, double[] p, int w2 , int idTwister , byte[] error_buffer);

        #region IFunction Members

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            int outRows = 0;
            int outCols = 0;
            // Only the shape of the calling range is used below, to choose orientation; the number
            // of values returned is s_len whatever the range size.
            int n = Utils.GetOutputCellsCount(out outRows, out outCols, ref context);

            double[] s;
            int s_len;
            int s_len2;
            int s_len3;
            // InitArray yields the flattened values plus a total length and two further dimension
            // counts; a value that cannot be read as an array ends the call with an error.
            if (!CDigitsArray.InitArray(parameters[0], out s, out s_len, out s_len2, out s_len3, false))
            {
                return ("Error: {x} must be a valid array!");
            }

            double[] p;
            int p_len;
            int p_len2;
            int p_len3;
            if (!CDigitsArray.InitArray(parameters[1], out p, out p_len, out p_len2, out p_len3, false))
            {
                return ("Error: {p} must be a valid array!");
            }

            // Rejects s when both of the dimension counts InitArray reports exceed 1, so s has to
            // be a single row or column.
            if (s_len3 > 1 && s_len2 > 1) 
                return ("Error: p values must be in single row or column");

            double[] rc = new double[s_len];

            // Success here is exactly 1; any other return means the error buffer holds the
            // message.
            if (LantarioNegMultinomial2_Core(rc, s_len, s, s_len, p, p_len, -1, error_buffer) != 1)
            {
                return Utils.ReturnErrorStr ( ref error_buffer );
            }

            // Example: a 1 x 5 or a 3 x 3 range gives a 1 x s_len row; a 5 x 1 range gives an
            // s_len x 1 column.
            if (outCols >= outRows) //horizontal array
            {

                CellValue[,] array = new CellValue[1, s_len];

                for (int x = 0; x < s_len; x++)
                    array[0, x] = rc[x];

                return array;
            }
            CellValue[,] array2 = new CellValue[s_len, 1];
            for (int x = 0; x < s_len; x++)
                array2[x, 0] = rc[x];

            return array2;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
