/*
 * Exposes a spreadsheet function that reads one numeric parameter and returns a single sample from
 * the native Clayton copula routine, spread over the calling cell range. Evaluate parses the
 * parameter, sizes the result buffer from the number of output cells, calls the native sampler
 * once, and lays the values out down the first column or along the first row. Failures come back
 * as text in the cell, either a fixed message or the one the native call leaves in the static
 * error buffer.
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
    public class LantarioCopulaMultiClayton : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes rc_len values into rc for the given alpha; the caller treats a return of 0 as
        /// failure and then reads the buffer's message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiClayton_Core(double[] rc, int rc_len, double alpha, int samples, int idTwister = -1, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCopulaMultiClayton";

        public LantarioCopulaMultiClayton()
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

            // A value that cannot be read as a number stops here with an error text, before any
            // native call.
            if (!Utils.coerce_to_double(parameters[0], ref alpha)) return "Error: Alpha is not valid";

            int out_r = 1;
            int out_c = 1;
            int count = Utils.GetOutputCellsCount(out out_r, out out_c, ref context);

            int success;
            double[] res = new double[count];

            // count is the only size the sampler receives, so the calling range decides how many
            // values come back.
            success = LantarioCopulaMultiClayton_Core(res, count, alpha, 1, -1, error_buffer);

            if (success == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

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
