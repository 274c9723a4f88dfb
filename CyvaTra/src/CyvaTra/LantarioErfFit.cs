/*
 * Wraps the native LantarioErfFit_Core as the DevExpress spreadsheet function LantarioErfFit.
 * Evaluate learns from Utils how many cells the formula occupies and in what shape. It turns the
 * first argument into a double array and reads the uncertainty flag and U, using their defaults
 * when they are absent. Truncation bounds from Utils are added, and one core call fills a result
 * buffer. That buffer is then spread row by row over the returned cell array.
 */
namespace CyvaTra
{

    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    /// <summary>
    /// Same wrapper, for the LantarioErfFit core.
    /// </summary>
    public class LantarioErfFit : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Evaluate accepts only a return of 1 as success; rc must be long enough for the rc_len
        /// results it requests.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioErfFit_Core(
		int idTwister, double[] rc, double[] data, int data_len,
		int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
		int rc_len=1, byte bCahingFunction=0);

        string functionName = "LantarioErfFit";

        public LantarioErfFit()
        {
            // The array is built once and returned unchanged through IFunction.Parameters. Only
            // the first slot is required.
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
            // total is the number of results to request, and rows and Cols give the shape of the
            // cell array returned below.
            int total = Utils.GetOutputCellsCount(out strRef, out rows, out Cols, ref context);

            double[] buffer;
            int len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out buffer, out len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double at, left;
            // at and left are passed to the core as cMin and cMax; they are not taken from the
            // function's arguments.
            Utils.CheckTruncData(out at, out left);

            bool b_unc = false;
            if (parameters.Count > 1)
            {
                // b_unc defaults to false; if a value is present but cannot be read as a boolean,
                // evaluation ends with an error string.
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

            // The flag goes to the core as a one-element int array, 1 for true and 0 for false,
            // and idTwister is -1.
            if (LantarioErfFit_Core(-1, rc, buffer, len, new int[1] { b_unc ? 1 : 0 }, at, left, U, total) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] resArr = new CellValue[rows, Cols];
            int iterCnt = 0;
            // With rows 2, Cols 2 and total 4, rc[0] and rc[1] fill row 0 and rc[2] and rc[3] fill
            // row 1; the return fires at cell [1,1].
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
        /// Returns the same name in every culture, matching Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
