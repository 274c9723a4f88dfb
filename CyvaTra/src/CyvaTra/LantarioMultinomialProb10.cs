/*
 * Spreadsheet function that hands two numeric arrays to the native LantarioMultinomialProb10_Core
 * and returns the single number it writes. The first array s with its count j, and the second
 * array d with its count n, both come from CDigitsArray.InitArray. Each must be a single row or
 * column, and no other relation between them is checked before the native call, so the core
 * receives both counts as they are. Conversion and shape errors return literal text, while native
 * errors come from the static error_buffer. Volatile is true, so it is recalculated on every
 * recalculation.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Collections.Generic;



namespace CyvaTra
{
    public class LantarioMultinomialProb10 : ICustomFunction
	{
		private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point: the result goes into rc, the status byte is compared with
        /// Utils.BYTE_TRUE, and a message lands in error_buffer on failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioMultinomialProb10_Core(
            out double rc,
            double[] s, int j,              //0 s, 1j
            double[] d, int n,              //2 double[] d     3 int n
            byte[] error_buffer);           //4 char *pErroMessage

        public LantarioMultinomialProb10()
        {
            // Two required Variant arrays followed by three optional numbers.
            this.functionParameters = new ParameterInfo[5]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        private string functionName = "LantarioMultinomialProb10";
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Variant; }
        }

        bool IFunction.Volatile { get { return true; } }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(
            IList<ParameterValue> parameters, EvaluationContext context)
        {
            //----------------------------------------------------------------------
            int rows = 0;
            int cols = 0;
            int cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //----------------------------------------------------------------------

            //---------------------------------------------------------------------
            double[] s;     //0
            int j, row1, col1;
            // j receives the number of values in s, which is the count handed to the native call
            // alongside it.
            if (CDigitsArray.InitArray(parameters[0], out s, out j, out row1, out col1, false) == false)
            {
                return "Error: {S} must be a valid array!";
            }
            //---------------------------------------------------------------------
            double[] d;     //1
            int n, row2, col2;
            if (CDigitsArray.InitArray(parameters[1], out d, out n, out row2, out col2, false) == false)
            {
                return "Error: {p} must be a valid array!";
            }

            // A 3x1 or 1x3 first argument passes; a 2x3 block is rejected.
            if (col1 > 1 && row1 > 1)
                return "Error: {x} values must be in single row or column";

            if (col2 > 1 && row2 > 1)
                return "Error: {p} values must be in single row or column";

            //----------------------------------------------------------------------
            double rc;
            // Counts go straight from InitArray, so 3 values in s and 3 in d arrive as j = 3 and n
            // = 3.
            if (Utils.BYTE_TRUE != LantarioMultinomialProb10_Core(out rc, s, j, d, n, error_buffer))
            {
                return Utils.ReturnErrorStr( ref error_buffer);
            }
            return rc;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
