/*
 * Computes one number from two equally long numeric arrays by passing them to the native
 * LantarioKendallsTau_Core routine. Evaluate reads both arguments as flat double arrays and
 * rejects invalid or differently sized input with an error text. Otherwise it returns the core's
 * result as a single value. When the core reports failure, the text in the static error buffer is
 * returned.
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
    /// LantarioKendallsTau function
    /// </summary>
    public class LantarioKendallsTau : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioKendallsTau";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The core writes its result through rc and takes one length for both arrays; a return
        /// value of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKendallsTau_Core([Out] out double rc,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] X1,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] X2,
        int data_len);

        public LantarioKendallsTau()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false}};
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
            int len = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] X1;
            int len1;
            // Each argument is flattened into a double array with its element count. When
            // InitArray rejects an argument, the message names that argument.
            if (!CDigitsArray.InitArray(parameters[0], out X1, out len1, false))
                return "Error: {X1} must be a valid array!";

            double[] X2;
            int len2;
            if (!CDigitsArray.InitArray(parameters[1], out X2, out len2, false))
                return "Error: {X2} must be a valid array!";
            // Elements are paired by position, so the counts must match, e.g. 5 and 5 pass while 5
            // and 4 are rejected.
            if (len1 != len2) return "{X1} and {X2} must contain same number of elements";

            double result;
            // len1 serves as the shared length because it equals len2 at this point.
            if (1 != LantarioKendallsTau_Core(out result, X1, X2, len1))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }



            // The scalar result is returned as one value.
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
