/*
 * Evaluates a spreadsheet function that hands a one-dimensional set of numbers to a native routine
 * returning two doubles, and writes them into the calling cells. The order inside Evaluate
 * matters: check the output shape, flatten argument one into doubles, read an optional uncertainty
 * flag, and finally call the array overload of LantarioLogisticFitP_Core. The static rc_len is set
 * to 2 just before that call and controls the copy loop after it. Invalid input and native failure
 * come back as text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;


namespace CyvaTra
{
    public class LantarioLogisticFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        public LantarioLogisticFitP()
        {
            functionParameters = new ParameterInfo[]
                {

                    new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
                          { ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                    // optional parameters
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
                          { ConvertEmptyValueToZero = false},
                };
        }


        string functionName = "LantarioLogisticFitP";
        public string Name { get { return functionName; } }
        #region IFunction implementation



        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }


        /// <summary>
        /// Overload used by Evaluate: rc receives rc_len doubles, and data holds data_len values.
        /// Omitted trailing arguments stay null or 0. A return of 1 means the routine succeeded.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public extern static byte LantarioLogisticFitP_Core(
[Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[] rc, int rc_len,
[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 3)] double[] data, int data_len,
[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 4)] int[] uncertainty,
double cMin = 1e100, double cMax = 1e100,
[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 6)]  double[] Shift = null,
[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 7)]  byte[] UseStartValues = null,
[In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 9)]  double[] StartVal = null,
byte bCahingFunction = 0
);

        /// <summary>
        /// Static and therefore shared by every instance. Evaluate sets it to 2 before the native
        /// call, and it must fit the rc array passed alongside it.
        /// </summary>
        public static int rc_len = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll")]
        public extern static byte LantarioLogisticFitP_Core(
          out double rc,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)] double[] x,
          int x_count,
          double mu,
          double sigma,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 5)]   int[] pCumulative = null,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 7)]   int[] pBoundsMode = null,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 9)]  double[] pMin = null,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 11)]  double[] pMax = null,
          [In, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8, SizeParamIndex = 13)]  double[] pShiftValue = null,
          [Out, MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.U1, SizeParamIndex = 14)]  byte[] error_bufer = null
          );



        // report the return type of the function
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // indicate whether your function is volatile
        // Volatile functions are always re-calculated during worksheet recalculation
        bool IFunction.Volatile { get { return true; } }

        // Calculate the function and return the result

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // first determine the output range      
            string cellname;
            int rows = 0; int cols = 0;
            int cellcount = Utils.GetOutputCellsCount(out cellname, out rows, out cols, ref context);
            // Returns the message only if the range has more than one row and more than one
            // column. A 1x4 range is accepted; a 3x3 range is not.
            if (cols != 1 && rows != 1) return "Output CellRange must be one-dimensional";

            double[] data; int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // LogisticFit has 2 outputs

            rc_len = 2; double[] rc = new double[2];

            double cMin, cMax;
            // Utils.CheckTruncData produces both bounds, and they are passed in place of the
            // signature's 1e100 defaults.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean";
            }
            // Sent as a one-element array because the native routine reads a 32-bit int through a
            // pointer; true maps to 1 and false to 0.
            int[] uncert = new int[] { bUncertainty ? 1 : 0 };

            // Only a return of 1 continues. Otherwise the cell shows what Utils.GetFitCoreError
            // returns.
            if (LantarioLogisticFitP_Core(rc, rc_len, data, data_len, uncert, cMin, cMax) != 1)
            {
                return Utils.GetFitCoreError();
            }

            // Now return rc to output range
            CellValue[,] rv = new CellValue[rows, cols];
            // Fills the range row by row from rc. In a 1x4 range, rv[0,0] and rv[0,1] get the two
            // values and the method returns when k reaches 2, leaving two cells unset. In a 1x1
            // range only the first value is shown.
            int k = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    rv[i, j] = rc[k++];
                    if (k == rc_len) return rv;
                }
            }
            // Reached when the range has fewer cells than rc_len, such as a single cell or a range
            // with zero rows or columns.
            return rv;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
