/*
 * Fills the calling output range with values produced by the native LantarioIdentity_Core routine.
 * Evaluate takes the size of the output range and rejects any non-square shape. It then lets the
 * core write rows x cols numbers into a flat buffer and copies them into a cell matrix row by row.
 * Evaluate does not read the declared optional parameter. If the core fails, the error text in the
 * shared static buffer is returned instead.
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
    /// <summary>
    /// LantarioIdentity function
    /// </summary>
    public class LantarioIdentity : ICustomFunction
    {
        /// <summary>
        /// The field is static, so every instance and every call share this one buffer for the
        /// core's error message.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioIdentity";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point, where a return value of 1 means success and any other value is
        /// handled as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioIdentity_Core(
            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc,
            int rows, int cols, byte[] error_bufer = null);

        public LantarioIdentity()
        {
            functionParameters = new ParameterInfo[] {
                 new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            /* -------- Data input -------- */
            int rows = 0;
            int cols = 0;
            // len is the number of output cells and sizes the buffer the core fills.
            int len = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // Only square outputs pass, e.g. 3x3 works while 3x2 returns an error text.
            if (rows != cols) return "Error: Output Matrix must be square";

            double[] rc = new double[len];


            if (1 != LantarioIdentity_Core(rc, rows, cols, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] range = new CellValue[rows, cols];
            int k = 0;
            // The flat buffer is read in row-major order, so for a 2x2 output rc[0..3] goes to
            // [0,0], [0,1], [1,0], [1,1].
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++) range[i, j] = rc[k++];
            }

            return range;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
