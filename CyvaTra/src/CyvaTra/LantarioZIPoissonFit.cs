/*
 * Fits a model to a set of numbers through a native routine and spills the fitted values into the
 * calling cell range. Evaluate works in a fixed order. It first sizes the output from the
 * evaluation context, then turns the first argument into a flat double array and fetches
 * truncation bounds. Next it reads an optional uncertainty flag and an optional U value, then
 * calls the native core. Any status other than 1 becomes an error result; otherwise the values
 * fill a rows-by-cols grid in row-major order.
 */
namespace CyvaTra
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System.Runtime.InteropServices;

    public class LantarioZIPoissonFit : ICustomFunction
    {
        /// <summary>
        /// Argument signature reported to the spreadsheet engine; it is built once in the
        /// constructor and handed back unchanged by Parameters.
        /// </summary>
        readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// The native routine writes results into rc, which the caller allocates with rc_len slots.
        /// Evaluate passes every argument explicitly, so these 1e+100 defaults never apply to its
        /// call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZIPoissonFit_Core",
                CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoissonFit_Core(
                                                int idTwister,
                                                [Out] Double[] rc,
                                                Double[] data, int data_len,
                                                int[] uncertainty,
                                                double cMin = 1e+100, double cMax = 1e+100,
                                                double U = 1e+100,
                                                int rc_len = 1, byte bCahingFunction = (byte)0);


        string functionName = "LantarioZIPoissonFit";



        public LantarioZIPoissonFit()
        {
            // Slot 0 is the required data array and the rest are optional references.
            // ConvertEmptyValueToZero is off, so blank cells are not turned into zeros before
            // Evaluate sees them.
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
        /// Marked volatile, so the engine re-evaluates this function on every recalculation, not
        /// only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The output shape comes from the calling context. rows times cols
            // cells are filled, capped at outputCells values.
            int outputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // Bad data returns an error before any native work is done.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] dataArray, out int dataCount))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            Utils.CheckTruncData(out double cMin, out double cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // The flag stays false unless a second argument is given. A second argument that
                // cannot be read as a boolean returns an error text instead of a result.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double Umax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // Umax keeps the FITPARAM_INFINITY default when there is no third argument.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref Umax))
                    return "Error: U must be value in [0,1]";
            }

            double[] res = new double[outputCells];
            // The uncertainty flag goes across as a one-element int array holding 1 or 0.
            // outputCells is passed as rc_len so the native side knows how many slots res has.
            byte result = LantarioZIPoissonFit_Core(-1, res, dataArray, dataCount, new int[] { bUncertainty ? 1 : 0},
                                             cMin, cMax, Umax, outputCells, (byte)0);
            // Only a status of exactly 1 counts as success; any other byte returns whatever
            // Utils.GetFitCoreError reports.
            if (result!=(byte)1)
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] cv = new CellValue[rows, cols];
            int id = 0;
            for (int r = 0; r < rows; r++)
            {
                for (int c = 0; c < cols; c++)
                {
                    cv[r, c] = res[id++];
                    // Example: with rows 2, cols 3 and outputCells 4, cv[0,0..2] gets res[0..2]
                    // and cv[1,0] gets res[3], then the method returns. That leaves cv[1,1] and
                    // cv[1,2] at their default. If outputCells is larger than rows times cols, the
                    // loops end first and the extra results are dropped.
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
