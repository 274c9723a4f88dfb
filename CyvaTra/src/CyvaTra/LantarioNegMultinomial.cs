/*
 * Spreadsheet function that converts two arguments into double arrays, passes them with their
 * counts to the native LantarioNegMultinomial_Core, and returns the one number the core writes
 * into rc. The first argument must lie in one row or column. Conversion and shape failures return
 * literal error texts, and a native failure returns the message left in the class's static
 * error_buffer. Volatile is true, so every recalculation calls the native code again.
 */
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using System.Collections.Generic;



namespace CyvaTra
{
    public class LantarioNegMultinomial : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point. The two arrays travel with their counts, idTwister is an int, and
        /// the byte result is compared with Utils.BYTE_TRUE.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static byte LantarioNegMultinomial_Core(
            out double rc,
            double[] s, int w,              //0 s, 1w
            double[] p, int w2,              //2 double[] d     3 int n
            int idTwister,
            byte[] error_buffer);           //4 char *pErroMessage

        public LantarioNegMultinomial()
        {
            // Two required Variant arrays, then three optional numbers. Empty cells stay empty
            // rather than becoming zero.
            this.functionParameters = new ParameterInfo[5]
            {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        private string functionName = "LantarioNegMultinomial";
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

        /// <summary>
        /// Static, so one buffer is shared by every instance of this class and overwritten by each
        /// failing call.
        /// </summary>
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
            int row1, col1;
            // cntx and cnty are the value counts of the two arrays and are passed to the core
            // unchanged.
            if (CDigitsArray.InitArray(parameters[0], out s, out int cntx, out row1, out col1, false) == false)
            {
                return "Error: {x} must be a valid array!";
            }
            //---------------------------------------------------------------------
            double[] d;     //1
            int row2, col2;
            if (CDigitsArray.InitArray(parameters[1], out d, out int cnty, out row2, out col2, false) == false)
            {
                return "Error: {p} must be a valid array!";
            }

            // A 1x4 or 4x1 first argument passes; a 2x2 block fails.
            if (col1 > 1 && row1 > 1)
                return "Error: p values must be in single row or column";

            //----------------------------------------------------------------------
            double rc;
            // Passes -1 as idTwister, as LantarioMultiNormal does; the core returns a single
            // number in rc.
            if (Utils.BYTE_TRUE != LantarioNegMultinomial_Core(out rc, s, cntx, d, cnty, -1, error_buffer))
            {
                return Utils.ReturnErrorStr( ref error_buffer);
            }
            // A single double is returned as the cell value.
            return rc;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
