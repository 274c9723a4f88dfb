/*
 * Fits a model to a data array using a native core routine and returns the fitted values in a grid
 * matching the calling range. Evaluate reads the output size from the context, converts the first
 * argument to doubles and gets truncation bounds. It then reads three optional values by position:
 * an uncertainty flag, U, and a fourth value passed to the native N argument. A status of 1 from
 * the native call lets its buffer be copied into the grid row by row; any other status becomes an
 * error result.
 */
namespace CyvaTra
{
    using System;
    using System.Globalization;
    using System.Collections.Generic;
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;
    using System.Runtime.InteropServices;

    public class LantarioZTBetaBinomialFit : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors built once in the constructor and returned unchanged by Parameters.
        /// </summary>
        readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// Carries one more double than the other fit imports shown, N, which sits between U and
        /// rc_len. Arguments are positional, so Evaluate must pass them in exactly this order. rc
        /// is filled by the native side and must hold rc_len values.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioZTBetaBinomialFit_Core",
                CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaBinomialFit_Core(
                                                int idTwister,
                                                [Out] Double[] rc,
                                                Double[] data, int data_len,
                                                int[] uncertainty,
                                                double cMin = 1e+100, double cMax = 1e+100,
                                                double U = 1e+100,
                                                double N = 1e+100,
                                                int rc_len = 1, byte bCahingFunction = (byte)0);


        string functionName = "LantarioZTBetaBinomialFit";



        public LantarioZTBetaBinomialFit()
        {
            // Six descriptors: the required data array and five optional references, none of which
            // turn blank cells into zero.
            functionParameters = new ParameterInfo[] {
                                                        new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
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
        /// Volatile, so the engine repeats the native fit on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The context gives the output grid, rows by cols, and the
            // number of values to fill.
            int outputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // The data array must convert; otherwise an error returns before the native call.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] dataArray, out int dataCount))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            Utils.CheckTruncData(out double cMin, out double cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                // A second argument must read as a boolean or an error text is returned; without
                // one, bUncertainty stays false.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double Umax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // Without a third argument, Umax stays at FITPARAM_INFINITY.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref Umax))
                    return "Error: U must be value in [0,1]";
            }

            // The fourth argument lands in k, which defaults to FITPARAM_INFINITY when absent. It
            // is passed into the N slot of the native call.
            double k = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref k))
                    return "Error: s must be valid value";
            }

            double[] res = new double[outputCells];
            // k follows Umax here to match the N position in the import. Swapping them would
            // silently hand each value to the wrong parameter.
            byte result = LantarioZTBetaBinomialFit_Core(-1, res, dataArray, dataCount, new int[] { bUncertainty ? 1 : 0},
                                             cMin, cMax, Umax, k, outputCells, (byte)0);
            // Only status 1 proceeds to the copy; every other value returns the fit-core error.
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
                    // Example: with rows 2, cols 2 and outputCells 3, res[0..2] fill cv[0,0],
                    // cv[0,1] and cv[1,0], and cv[1,1] keeps its default. If outputCells exceeds
                    // four, only the first four results are used.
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
