/*
 * Exposes a spreadsheet function that returns one sample from the native Gumbel copula routine for
 * a single numeric parameter, spread across the calling cells. Evaluate converts the parameter,
 * allocates one double per output cell, calls the sampler with a sample count of one, and writes
 * the values down the first column of a tall range or along the first row of any other. Errors
 * reach the cell as text: a fixed message for a bad parameter, or the message the native call left
 * in the static buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using CyvaTra;
using System.Globalization;
using System.Collections.Generic;
using System.Threading;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioCopulaMultiGumbel : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
                                              
        /// <summary>
        /// Writes rc_len values into rc for the given parameter; the caller checks only for a
        /// return of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiGumbel_Core(double[] rc, int rc_len, double alpha, int samples, int idTwister = -1, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiGumbel";

        public LantarioCopulaMultiGumbel()
        {
            functionParameters = new ParameterInfo[] 
            { 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required){ConvertEmptyValueToZero = false}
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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
         {
             get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double alpha = 0.0;

            // An argument that does not convert to a double ends evaluation here with error text.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: Theta is not valid";

            int out_r = 1;
            int out_c = 1;
            int count = Utils.GetOutputCellsCount(out out_r, out out_c, ref context);

            int success;
            double[] res = new double[count];

            // The output range's cell count alone sets how many values the sampler writes.
            success = LantarioCopulaMultiGumbel_Core(res, count, alpha, 1, -1, error_buffer);

            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // A 3-by-1 range is taller than wide, so res[0] to res[2] go down its first column.
            CellValue[,] output = new CellValue[out_r, out_c];
            
            //IF it is a vertical array enter it this way
            if (out_r > out_c)
            {
                for (int i = 0; i < out_r; i++) output[i, 0] = res[i];
            }
            else
            {
                for (int i = 0; i < out_c; i++) output[0, i] = res[i];
            }
            return output;
        }       

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
