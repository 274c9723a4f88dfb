/*
 * Exposes a native aggregate sampling routine as a volatile spreadsheet function. It takes a
 * frequency distribution expression plus matching x and p arrays, then optional Step, MaxP and U
 * arguments. Evaluate checks each argument in order and returns an error text at the first
 * failure. It then sizes an output buffer from the number of cells the call occupies. Both the
 * single-cell and the multi-cell paths use the same array core entry point: one cell gets a scalar
 * result with infinity mapping, and several cells get a grid filled in row-major order.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
    public class LantarioAggregateDiscrete : ICustomFunction {

        /// <summary>
        /// Index of U and start of the extended arguments; the table is sized as this plus five,
        /// ten slots.
        /// </summary>
        public static int BaseParametersCount = 5;

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One static buffer shared by all calls; the core writes failure text into it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region Interop
        /// <summary>
        /// lpstrFrequency carries the frequency expression as a Unicode string; pStep, pMaxP and pU
        /// are one-element arrays or null, and idTwister is always -1 from this class.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregateDiscrete_LIBCore", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, BestFitMapping = false)]
        public static extern byte LantarioAggregateDiscrete_LIBCore(double[] rc, int rc_len, string lpstrFrequency, double[] XArray, double[] PArray, int data_length, double[] pStep = null, double[] pMaxP = null, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        public LantarioAggregateDiscrete() {
            // Slots 0 to 2 (frequency, x, p) are required and 3 to 9 optional; no slot turns a
            // blank cell into 0.
            functionParameters = new ParameterInfo[BaseParametersCount + 5];

            functionParameters[0] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[1] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};
            functionParameters[2] = new ParameterInfo(ParameterType.ScalarOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false};

            functionParameters[3] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[4] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[5] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[6] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[7] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[8] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
            functionParameters[9] = new ParameterInfo(ParameterType.Numeric, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false};
        }

        public string Name {
            get {
                return functionName;
            }
        }

        private string functionName = "LantarioAggregateDiscrete";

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
                // Volatile, so the engine recalculates this cell on every recalculation, unlike
                // the De Pril functions above.
                return true;
            }
        }

        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            CDistrExtendedParams ddp = null;  

            string szFreqDist = "";            

            // Only the expression of the frequency argument is kept, as text for the core.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out szFreqDist)) return "Error: Frequency Distribution is not valid";

            double[] xArray;
            int x_len;

            // x and p must both be one-dimensional.
            if (!CDigitsArray.InitSingleDimArray(parameters[1], out xArray, out x_len))
            {
                return "Error: {x} is not valid";
            }

            double[] pArray;
            int p_len;

            if (!CDigitsArray.InitSingleDimArray(parameters[2], out pArray, out p_len))
            {
                return "Error: {p} is invalid";
            }

            // The core takes a single data_length, so x and p must have the same count; x of 4 and
            // p of 3 stops here.
            if (x_len != p_len)
            {
                return "Error: a size {x} must be same as a size {p}";
            }

            double[] step = null;

            // Step is optional; if it is blank or not supplied, step stays null and the core gets
            // a null pointer.
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    double tempStep = 0;

                    if (!Utils.coerce_to_double(parameters[3], ref tempStep)) return "Error: Step is not valid";
                    step = new double[] { tempStep };
                }
            }

            double[] maxp = null;

            // MaxP is handled the same way: null unless a numeric value is given at index 4.
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    double tempMaxP = 0;

                    if (!Utils.coerce_to_double(parameters[4], ref tempMaxP)) return "Error: MaxP is not valid";
                    maxp = new double[] { tempMaxP };
                }
            }

            // U defaults to -1 and always reaches the core as a one-element array.
            double[] U = new double[] { -1 };

            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U[0])) return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The helper reads from index BaseParametersCount, the U slot; a failed bounds
                    // check returns its Error text.
                    ddp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ddp.ReflectDistribBounds()) return ddp.Error;

                    // Both checks must pass for the static value to be returned, skipping the
                    // native call.
                    if (ddp.IsAllowedFixedTwister()) if (ddp.IsStaticValue()) return ddp.GetStaticValue();
                }
            }
            
            int cellsRows = 1;
            int cellsCols = 1;
            // Gives the output range size; a single cell gives 1, and a 3 by 2 range gives 6.
            int cellsLen = Utils.GetOutputCellsCount(out cellsRows, out cellsCols, ref context);            


            byte rc0 = 0;

            if (cellsLen == 1)
            {
                // Even a single cell uses the array core, with a one-element buffer and rc_len 1.
                double[] realization = new double[1];

                rc0 = LantarioAggregateDiscrete_LIBCore(realization, 1, szFreqDist, xArray, pArray, x_len, step, maxp, U, -1, error_buffer);
                if (rc0 == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                
                // The extreme doubles become positive and negative infinity texts, and other
                // infinities INFINITE_ALL.
                if (realization[0] == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (realization[0] == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(realization[0])) return Utils.INFINITE_ALL;

                return realization[0];
            } 
            else
            {
                // The buffer length equals cellsLen, the count passed as rc_len.
                double[] realization = new double[cellsLen];
                rc0 = LantarioAggregateDiscrete_LIBCore(realization, cellsLen, szFreqDist, xArray, pArray, x_len, step, maxp, U, -1, error_buffer);

                if (rc0 == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] res = new CellValue[cellsRows, cellsCols];

                int index = 0;

                // Row-major copy: with 3 rows and 2 columns, realization[2] goes to res[1,0] and
                // realization[5] to res[2,1]; each value goes through return_distrib_value.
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
