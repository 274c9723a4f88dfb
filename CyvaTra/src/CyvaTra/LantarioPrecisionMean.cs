/*
 * Exposes a volatile spreadsheet function that asks the native core library whether the mean
 * tracked for a data cell meets a requested precision at a given confidence, and reports that flag
 * with an estimate. Evaluate first checks that the formula covers one or two cells and reads the
 * optional simulation ID. In test-outputs mode it only registers the formula's own cell with the
 * core and shows false. Otherwise it reads the data value with its cell reference, the precision
 * and the confidence, and passes them with the caller's reference to the native call. It then lays
 * out the returned flag and estimate to fit the output area.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioPrecisionMean()
    /// </summary>
    public class LantarioPrecisionMean : ICustomFunction
    {
        /// <summary>
        /// Three required arguments (data at index 0, precision at 1, confidence at 2) and one
        /// optional simulation ID at 3; ConvertEmptyValueToZero is false, so an empty cell is not
        /// coerced as zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        public LantarioPrecisionMean()
        {
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioPrecisionMean";
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so the engine reevaluates the function on every recalculation, not only when
        /// its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// The simulation ID is read at index BaseParametersCount + 1, which is 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Static, so every instance and every call writes core error messages into this one
        /// buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRange_r;
            int nRows_r, nCols_r;
            // Yields the area size plus the caller's reference and row and column counts; any area
            // other than one or two cells returns AREA_ERROR before an argument is read.
            int nOutput_cells = Utils.GetOutputCellsCount(out strRange_r, out nRows_r, out nCols_r, ref context);
            if (!(1 == nOutput_cells || 2 == nOutput_cells))
            {
                return CPrecisionInfo.AREA_ERROR;
            }

            string strRange_data = "";
            double data = Double.NaN;
            int bValidData = 1;
            int idSimul = 1;
            int AllSimuls = 1;
            double precision = Double.NaN, confidence = Double.NaN;
            double rc;
            int rc_cond;
            byte rc_err;

            // Without an ID, idSimul stays 1 and AllSimuls stays 1. An ID of 3 gives idSimul 3 and
            // AllSimuls 0. A non-number, a value that round_if_its_integer_core does not report as
            // integral within 1e-10, or a value below 1 returns the error text. Exceptions are
            // swallowed, leaving whatever values were already set.
            if (parameters.Count > BaseParametersCount + 1)
            {
                try
                {
                    double x = -1.0;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount + 1], ref x))
                        return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref x, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)x;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;

                }
                catch { }
            }

            // Runs after the ID is read, so the registration carries the chosen simulation. It
            // runs before data, precision and confidence are read, so bad values there do not
            // block registration; the cell shows false.
            if (Simulation.g_TestOutputsMode)
            {
                AddPrecisionFuncInfo_LIBCore(strRange_r, 0, idSimul);


                return false;
            }


            // A range supplies both its A1 reference and its value; a plain value leaves
            // strRange_data empty. Non-numeric data does not stop evaluation but reaches the core
            // as bValidData = 0.
            if (parameters[0].IsRange)
            {
                try
                {
                    strRange_data = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data))
                    {
                        bValidData = 0;
                    }
                }
                catch { }
            }
            else
            {
                if (!Utils.coerce_to_double(parameters[0], ref data))
                {
                    bValidData = 0;
                }
            }

            if (!Utils.coerce_to_double(parameters[1], ref precision)) return "Error: Precision is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref confidence)) return "Error: Confidence is not valid";

            // A return of 1 means success, with rc holding the estimate and rc_cond the condition;
            // 200 is passed as the buffer length.
            rc_err = LantarioPrecisionMean_LIBCore(out rc, out rc_cond,
                strRange_r, strRange_data, bValidData,
                data, precision, confidence,
                idSimul, AllSimuls, error_buffer, 200);

            if (rc_err == 1)
            {                
                // One cell shows only whether rc_cond equals 1. Two cells show that flag first and
                // the estimate second. They are stacked when the area has two rows, so A1:A2 puts
                // the flag in A1 and the estimate in A2, and placed side by side otherwise. A NaN
                // estimate shows as "Unknown".
                if (nOutput_cells == 1)
                    return rc_cond == 1;
                else if (nRows_r == 2)
                {
                    CellValue[,] vals = new CellValue[2, 1];
                    vals[0, 0] = (rc_cond == 1);
                    if (Double.IsNaN(rc))
                        vals[1, 0] = "Unknown";
                    else
                        vals[1, 0] = rc;

                    return vals;
                }
                else
                {
                    CellValue[,] vals = new CellValue[1, 2];
                    vals[0, 0] = (rc_cond == 1);
                    if (Double.IsNaN(rc))
                        vals[0, 1] = "Unknown";
                    else
                        vals[0, 1] = rc;

                    return vals;
                }
            }
            else
            {

                // On failure the text the core wrote into the shared buffer becomes the cell's
                // result.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Strings are marshalled as UTF-16 and the convention is StdCall; both must match the
        /// native export or the call fails or corrupts the stack.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = CharSet.Unicode, EntryPoint = "LantarioPrecisionMean_LIBCore", CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioPrecisionMean_LIBCore(
            out double rc_Estimated, out int rc_Condition,
            string strFncRef, string strVarRef, int bValidData,
            double data, double Precision, double Confidence,
            int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0);

        /// <summary>
        /// Unlike the evaluation entry point, this one is declared Cdecl; nFuncType 0 is what this
        /// function passes.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = CharSet.Unicode, EntryPoint = "AddPrecisionFuncInfo_LIBCore", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AddPrecisionFuncInfo_LIBCore(string strFncRef, int nFuncType, int idSimul);

    }
}
