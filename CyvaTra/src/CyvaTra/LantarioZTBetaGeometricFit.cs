/*
 * Fits a model to numeric data through a native core routine and places the returned values into
 * the calling cell range. Evaluate first gets the output shape from the context, then converts the
 * data, fetches truncation bounds, and reads the optional uncertainty flag and U value by
 * position. The native routine fills a buffer of outputCells doubles, and its status byte decides
 * whether the result is that buffer laid out row-major or an error result.
 */
namespace CyvaTra
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System.Runtime.InteropServices;

    public class LantarioZTBetaGeometricFit : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor; Parameters returns this same array on each request.
        /// </summary>
        readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// The managed side owns rc and its length. The native routine writes at most rc_len values
        /// into it, judging by the size Evaluate passes.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTBetaGeometricFit_Core",
                CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaGeometricFit_Core(
                                                int idTwister,
                                                [Out] Double[] rc,
                                                Double[] data, int data_len,
                                                int[] uncertainty,
                                                double cMin = 1e+100, double cMax = 1e+100,
                                                double U = 1e+100,
                                                int rc_len = 1, byte bCahingFunction = (byte)0);


        string functionName = "LantarioZTBetaGeometricFit";



        public LantarioZTBetaGeometricFit()
        {
            // First slot is the required data array; the other slots are optional references.
            // Blank cells are not converted to zero.
            functionParameters = new ParameterInfo[] {
                                                        new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                                                     };
        }


        public string Name { get { return functionName; } }



        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }

        /// <summary>
        /// Volatile, so recalculation always calls the native fit again.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The output grid is rows by cols, and at most outputCells
            // values are written.
            int outputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // An invalid data argument returns an error string before anything else runs.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] dataArray, out int dataCount))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            Utils.CheckTruncData(out double cMin, out double cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // Reads the uncertainty flag only if a second argument exists. A value that is not
                // a boolean returns an error text.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double Umax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // Umax is FITPARAM_INFINITY unless a third argument reads as a double; one that
                // does not returns an error text.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref Umax))
                    return "Error: U must be value in [0,1]";
            }

            double[] res = new double[outputCells];
            // The flag is sent as a one-element int array holding 1 or 0. outputCells serves both
            // as the buffer size and as rc_len.
            byte result = LantarioZTBetaGeometricFit_Core(-1, res, dataArray, dataCount, new int[] { bUncertainty ? 1 : 0},
                                             cMin, cMax, Umax, outputCells, (byte)0);
            // Any status other than 1 returns Utils.GetFitCoreError instead of a grid.
            if (result!=(byte)1)
            {
                return Utils.GetFitCoreError();
            }

            // The grid has the caller's shape, which need not equal outputCells.
            CellValue[,] cv = new CellValue[rows, cols];
            int id = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    cv[r, c] = res[id++];
                    // Copies row by row and returns once outputCells values are placed. Example:
                    // rows 3, cols 1 and outputCells 1 set only cv[0,0]. If rows times cols is
                    // smaller than outputCells, the loops end and later results are unused.
                    if (id == outputCells)
                        return cv;
                }
            }

            return cv;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }


        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    }
}
