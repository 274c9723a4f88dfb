/*
 * Turns a native fitting routine into a DevExpress spreadsheet function. On each evaluation it
 * first reads the shape of the output range. It then flattens the first argument into a double
 * array, picks up truncation bounds and the optional uncertainty and U arguments, and passes them
 * all to LantarioChiFit_Core. The values the core writes back are copied row by row into the
 * result array, and any rejected argument or failed core call returns an error value instead.
 */
namespace CyvaTra
{

    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioChiFit : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Evaluate supplies nine arguments, so bCahingFunction keeps its default 0; a return value
        /// of 1 is the only one Evaluate accepts as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioChiFit_Core(
		int idTwister, double[] rc, double[] data, int data_len,
		int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
		int rc_len=1, byte bCahingFunction=0);

        string functionName = "LantarioChiFit";

        public LantarioChiFit()
        {
            // Only the data array is required. ConvertEmptyValueToZero = false stops empty cells
            // from arriving as zeros.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.ArrayOrScalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.ArrayOrScalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.ArrayOrScalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.ArrayOrScalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.ArrayOrScalar; } }

        bool IFunction.Volatile { get { return true; } }


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int Cols = 0, rows=0;
            // total is how many result values are wanted, and rows and Cols give the output
            // range's shape; total sizes rc below.
            int total = Utils.GetOutputCellsCount(out strRef, out rows, out Cols, ref context);

            double[] buffer;
            int len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out buffer, out len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double at, left;
            // at and left come from Utils, not from the call's arguments, and reach the core as
            // cMin and cMax.
            Utils.CheckTruncData(out at, out left);

            bool b_unc = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref b_unc))
                    return "Error: Uncertainty must boolean";
                
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            double[] rc = new double[total];

            // The uncertainty flag goes to the core as a one-element int array holding 1 for true
            // and 0 for false.
            if (LantarioChiFit_Core(-1, rc, buffer, len, new int[1] { b_unc ? 1 : 0 }, at, left, U, total) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] resArr = new CellValue[rows, Cols];
            int iterCnt = 0;
            // Fills the range row by row: with rows 2, Cols 3 and total 6, rc[0..2] fill row 0,
            // rc[3..5] fill row 1, and the return fires after cell [1,2].
            for (int r = 0; r < rows; r++)
                for (int ic = 0; ic < Cols; ic++)
                {
                    resArr[r, ic] = rc[iterCnt++];

                    if (iterCnt == total)
                        return resArr;
                }

            return resArr;
        }

        /// <summary>
        /// Ignores culture, so the function has the same name in every locale, matching Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
