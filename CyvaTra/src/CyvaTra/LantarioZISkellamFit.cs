/*
 * Fits a model to a data array via a native core routine and spreads the fitted values over the
 * caller's cell range. Evaluate runs a fixed sequence. It takes the grid shape from the context,
 * converts the data, gets truncation bounds, reads the optional uncertainty flag and U, calls the
 * native routine, checks its status byte and then copies the buffer row by row. An invalid
 * argument or a failed fit ends the call with an error result instead of a grid.
 */
namespace CyvaTra
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System.Runtime.InteropServices;

    public class LantarioZISkellamFit : ICustomFunction
    {
        /// <summary>
        /// Shared by every evaluation of this instance; the constructor sets it and Parameters
        /// returns it.
        /// </summary>
        readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// rc is an output buffer filled by the native code; the managed caller allocates it and
        /// reports its length in rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZISkellamFit_Core",
                CharSet = CharSet.Unicode)]
        public static extern byte LantarioZISkellamFit_Core(
                                                int idTwister,
                                                [Out] Double[] rc,
                                                Double[] data, int data_len,
                                                int[] uncertainty,
                                                double cMin = 1e+100, double cMax = 1e+100,
                                                double U = 1e+100,
                                                int rc_len = 1, byte bCahingFunction = (byte)0);


        string functionName = "LantarioZISkellamFit";



        public LantarioZISkellamFit()
        {
            // Argument 0 is required and must be an array; the optional slots are references whose
            // empty cells are not coerced to zero.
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
        /// Volatile, so a recalculation always re-runs the fit.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The output grid is rows by cols, filled with up to
            // outputCells results.
            int outputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // The converted data and its count both feed the native call; a failed conversion
            // returns at once.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] dataArray, out int dataCount))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            Utils.CheckTruncData(out double cMin, out double cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // Uncertainty defaults to false when absent. A present but non-boolean value
                // returns an error string.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double Umax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // When absent, Umax keeps FITPARAM_INFINITY; a present value that cannot be read
                // as a double returns an error string.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref Umax))
                    return "Error: U must be value in [0,1]";
            }

            double[] res = new double[outputCells];
            // The flag is sent as a single int, 1 or 0. res receives up to outputCells values.
            byte result = LantarioZISkellamFit_Core(-1, res, dataArray, dataCount, new int[] { bUncertainty ? 1 : 0},
                                             cMin, cMax, Umax, outputCells, (byte)0);
            // Exactly 1 means success; anything else is reported through Utils.GetFitCoreError.
            if (result!=(byte)1)
            {
                return Utils.GetFitCoreError();
            }

            // Grid shape comes from the context rather than from the number of results.
            CellValue[,] cv = new CellValue[rows, cols];
            int id = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    cv[r, c] = res[id++];
                    // Example: a 1-by-5 range with outputCells 3 sets cv[0,0..2] and returns,
                    // leaving the last two cells at their default.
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
