/*
 * Passes one numeric data array to the native LantarioNBootKurt_Core routine and returns the
 * single value it produces. The function is volatile, so every recalculation runs it again. An
 * invalid array gives an error text. If the core fails, the message it left in the shared static
 * buffer is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet.Formulas;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioNBootKurtosis : ICustomFunction
    {
        /// <summary>
        /// Static, so all instances and calls write core errors into this one buffer.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioNBootKurtosis";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Result comes back through rc, w is the element count of Data, and any return value other
        /// than 1 counts as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNBootKurt_Core([Out] out double rc,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] Data, int w, int idTwister, byte[] error_bufer = null);

        public LantarioNBootKurtosis()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false}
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
            // Volatile: the function is re-run on each recalculation even when its argument is
            // unchanged.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* -------- Data input -------- */
            int outrows = 0;
            int outcols = 0;
            int output_len = Utils.GetOutputCellsCount(out outrows, out outcols, ref context);

            // Getting data
            double[] Data;
            int len1, row, cols;

            // Flattens the argument into Data; only the element count len1 goes to the core.
            if (!CDigitsArray.InitArray(parameters[0], out Data, out len1, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");



            // calling function
            double returnvalue;
            // Every call passes -1 as idTwister.
            if (1 != LantarioNBootKurt_Core(out returnvalue, Data, len1, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }




            return returnvalue;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
