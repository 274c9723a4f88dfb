/*
 * Exposes a native sampling routine as a spreadsheet function that can fill either one cell or a
 * whole output range. Evaluate reads the probabilities array, the N array, a required Base, an
 * optional K and an optional U, with further extended arguments handled by CDistrExtendedParams.
 * It then asks the context how many output cells there are. One cell goes through the scalar core
 * and several through the array core, which fills a buffer that is copied into the result grid in
 * row-major order. Both paths share one static error buffer for failure text.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioAggregateDePrilU : ICustomFunction {

        /// <summary>
        /// Index of U and of the start of the extended arguments; the parameter table holds this
        /// plus four, eight slots.
        /// </summary>
        public static int BaseParametersCount = 4;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static and shared across all instances and calls; the core writes failure text here.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Interop
        
        /// <summary>
        /// Scalar entry point: writes one sample into rc; pU carries U, and idTwister is always
        /// passed as -1 here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateDePril_Core", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, BestFitMapping = false)]
        public static extern byte LantarioAggregateDePril_Core(out double rc, double[] prob, double[] n, long J, long M, double Base, int[] pK, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills rc_len values into rc, which the caller must allocate at that
        /// size.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateDePrilArray_Core", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, BestFitMapping = false)]
        public static extern byte LantarioAggregateDePrilArray_Core(double[] rc, int rc_len, double[] prob, double[] n, long J, long M, double Base, int[] pK, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);        
        #endregion

        public LantarioAggregateDePrilU() {
            // Slots 0 to 2 (probabilities, N, Base) are required and 3 to 7 optional; blank cells
            // are not converted to 0.
            functionParameters = new ParameterInfo[BaseParametersCount + 4];

            functionParameters[0] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[1] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};

            functionParameters[2] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[3] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[4] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[5] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[6] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[7] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
        }

        public string Name {
            get {
                return functionName;
            }
        }

        private string functionName = "LantarioAggregateDePrilU";

        #region ICustomFunction Members

        ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters {
            get {
                return functionParameters;
            }
        }

        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType {
            get {
                return ParameterType.Numeric;
            }
        }

        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile {
            get {
                return false;
            }
        }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams ddp = null;

            double[] prob;
            int prob_count;

            // Either argument may be a scalar or an array; for N the column count is what the core
            // gets as M.
            if (!CDigitsArray.InitArray(parameters[0], out prob, out prob_count, false))
            {
                return "Error: {probabilities} array is not valid";
            }
            
            double[] n;
            int n_rows;
            int n_cols;
    		int n_count;

            if (!CDigitsArray.InitArray(parameters[1], out n, out n_rows, out n_cols, out n_count, false))
            {
                return "Error: {N} array is not valid";
            }

            double base_par = 0;

            // A missing Base and a non-numeric Base give distinct messages.
            if (Utils.param_is_missing(parameters[2])) return "Error: Base is missing";
            if (!Utils.coerce_to_double(parameters[2], ref base_par)) return "Error: Base is not valid";

            int[] pK = null;

            // Count of at least 4 means K's index 3 exists; when K is blank pK stays null.
            if (parameters.Count >= 4)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    int K = 0;

                    if (!Utils.coerce_to_int(parameters[3], ref K)) return "Error: \"K\" is not valid";

                    pK = new int[] { K };
                }
            }

            // U defaults to -1 when not supplied and is passed to the core as a one-element array
            // either way.
            double[] U = new double[] { -1 };

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U[0])) return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The helper reads from index BaseParametersCount, the same slot as U; a
                    // failed bounds check returns its Error text.
                    ddp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ddp.ReflectDistribBounds()) return ddp.Error;

                    // When the fixed twister is allowed and a static value is set, that value is
                    // returned and no native call is made.
                    if (ddp.IsAllowedFixedTwister()) if (ddp.IsStaticValue()) return ddp.GetStaticValue();
                }
            }
            
            int cellsRows = 1;
            int cellsCols = 1;
            // Returns the number of cells in the output range and sets its rows and columns; a 2
            // by 3 range gives 6.
            int cellsLen = Utils.GetOutputCellsCount(out cellsRows, out cellsCols, ref context);            


            byte rc0 = 0;

            if (cellsLen == 1)
            {
                double rc = 0;

                rc0 = LantarioAggregateDePril_Core(out rc, prob, n, prob_count, n_cols, base_par, pK, U, -1, error_buffer);
                if (rc0 == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                
                // The extreme doubles are mapped to infinity texts, and any other infinite value
                // to INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;

                return rc;
            } 
            else
            {
                // One slot per output cell, matching the rc_len passed to the core.
                double[] realization = new double[cellsLen];            

                rc0 = LantarioAggregateDePrilArray_Core(realization, cellsLen, prob, n, prob_count, n_cols, base_par, pK, U, -1, error_buffer);
                if (rc0 == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] res = new CellValue[cellsRows, cellsCols];

                int index = 0;

                // Row-major copy: for a 2 by 3 range, realization[3] lands in res[1,0] and
                // realization[5] in res[1,2].
                for (int i = 0; i < cellsRows; i++) {
                    for (int j = 0; j < cellsCols; j++)
                        res[i, j] = Utils.return_distrib_value(realization[index++]);
                }                
                
                return res;
            }   

        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(CultureInfo culture) {
            return functionName;
        }

        #endregion
    }
}
