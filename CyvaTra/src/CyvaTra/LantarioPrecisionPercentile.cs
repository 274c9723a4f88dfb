/*
 * Exposes a volatile spreadsheet function that asks the native core whether the percentile p
 * tracked for a data cell meets a requested precision at a given confidence. Evaluate checks that
 * the formula covers one or two cells and reads the optional simulation ID at index 4. In
 * test-outputs mode it registers the formula's cell with the core and shows false. Otherwise it
 * reads the data value and reference, p, the precision and the confidence, and calls the native
 * entry point. It then spreads the returned flag and estimate across the output area. The static
 * error buffer is shared by all instances.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioPrecisionPercentile: Returns the precision of the percentile of the output
    /// </summary>
    public class LantarioPrecisionPercentile : ICustomFunction
    {
        /// <summary>
        /// Four required arguments (data, p, precision, confidence at indexes 0 to 3) and an
        /// optional simulation ID at 4; empty cells are not converted to zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        public LantarioPrecisionPercentile()
        {
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioPrecisionPercentile";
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
        /// Volatile, so the function is reevaluated on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRange_r;
            int nRows_r, nCols_r;
            // Areas other than one or two cells are rejected with AREA_ERROR before any argument
            // is read; nRows_r later decides the layout.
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
            double p = 0.5;
            double precision = Double.NaN, confidence = Double.NaN;
            double rc;
            int rc_cond;
            byte rc_err;

            // The ID index is fixed at 4. Without it, idSimul and AllSimuls stay 1. With 5,
            // idSimul becomes 5 and AllSimuls 0. A non-number, a value not reported integral
            // within 1e-10, or a value below 1 returns the error text, and exceptions are
            // swallowed.
            if (parameters.Count > 4)
            {
                try
                {
                    double x = -1.0;
                    if (!Utils.coerce_to_double(parameters[4], ref x))
                        return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref x, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)x;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;

                }
                catch { }
            }

            // Registers the caller's cell with type code 3 and the chosen simulation, then shows
            // false. It skips reading data, p, precision and confidence, so their errors do not
            // surface in this mode.
            if (Simulation.g_TestOutputsMode)
            {
                AddPrecisionFuncInfo_LIBCore(strRange_r, 3, idSimul);


                return false;
            }


            // A range argument gives its A1 reference and value, a plain value leaves the
            // reference empty; non-numeric data is flagged through bValidData = 0 rather than
            // rejected.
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

            // These three are only coerced to numbers here; no range check is applied, so any
            // numeric p, precision or confidence goes to the core as given.
            if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref precision)) return "Error: Precision is not valid";
            if (!Utils.coerce_to_double(parameters[3], ref confidence)) return "Error: Confidence is not valid";

            // A return of 1 means rc and rc_cond were filled; otherwise the core wrote an error
            // message into the buffer, passed with length 200.
            rc_err = LantarioPrecisionPercentile_LIBCore(out rc, out rc_cond,
                strRange_r, strRange_data, bValidData,
                data, p, precision, confidence,
                idSimul, AllSimuls, error_buffer, 200);

            if (rc_err == 1)
            {                
                // One cell gets only the flag rc_cond == 1. In a two-row area the flag goes above
                // the estimate. Otherwise they go side by side, so B1:C1 gives the flag in B1 and
                // the estimate in C1. A NaN estimate shows as "Unknown".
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

                // The core's error text from the shared buffer becomes the result.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// StdCall with UTF-16 strings; p sits between data and Precision, so the argument order
        /// must match the native signature exactly.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = CharSet.Unicode, EntryPoint = "LantarioPrecisionPercentile_LIBCore", CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioPrecisionPercentile_LIBCore(
            out double rc_Estimated, out int rc_Condition,
            string strFncRef, string strVarRef, int bValidData,
            double data, double p, double Precision, double Confidence,
            int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0);

        /// <summary>
        /// Declared Cdecl, unlike the evaluation import above; this function passes nFuncType 3.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = CharSet.Unicode, EntryPoint = "AddPrecisionFuncInfo_LIBCore", CallingConvention = CallingConvention.Cdecl)]
        public static extern void AddPrecisionFuncInfo_LIBCore(string strFncRef, int nFuncType, int idSimul);

    }
}
