/*
 * Spreadsheet function that returns a table of simulation inputs, each with a low value, a high
 * value and a rank, for a watched value at a given percentile. Evaluate reads the watched value
 * and its A1 reference, the percentile, a bin count, and optionally a simulation ID and a
 * caption-row flag. It then sizes a results buffer by the height of the calling range. The native
 * core fills that buffer with one triple per input, and each input's name is looked up in the
 * current simulation container before the rows are copied into the returned cell array. Native
 * failures come back as the text held in the shared static error buffer.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using static CyvaTra.Utils;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioSimSensitivityPercentile : ICustomFunction
    {
        /// <summary>
        /// Five slots: the watched value, the percentile, the bin count, then the optional
        /// simulation ID and the caption-row flag. Empty cells are not turned into zero, so a blank
        /// optional argument can still be detected as missing.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSimSensitivityPercentile";

        /// <summary>
        /// Fills result with three doubles per row, and the caller sizes it for output_rows rows.
        /// Sets inputs_cnt to the number of inputs the core found. A return of 1 means success; any
        /// other value means error text was written into error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimSensitivityPercentile_LIBCore")]
        static extern public byte LantarioSimSensitivityPercentile_LIBCore(
            [MarshalAs(UnmanagedType.LPArray), Out] double[] result, int output_rows, out int inputs_cnt,
            string strFncRef,
                string strVarRef,
                int bValidData, double target_data,
                double Percentile, long Bins,
                int idSimul, int AllSimuls,
                byte[]? error_buffer = null, int error_len = 0);

        /// <summary>
        /// Gives the handle of the current simulation container; Evaluate treats a return of 0 as
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SIM_GetCurrentSimulationContainer")]
        static extern public byte SIM_GetCurrentSimulationContainer(out IntPtr pSC);

        /// <summary>
        /// Looks up the name of the input at IndexVar in the container; only a return of 1 is taken
        /// as having produced a name pointer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "SIM_GetVarName")]
        static extern public byte SIM_GetVarName(IntPtr pSC, int IndexVar, out IntPtr pVarName);

        public LantarioSimSensitivityPercentile()
        {
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //A1 Value
                // 1th argument: single cell, required
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //Percentile
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //Num Bins
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}, //Simulation ID
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} //Array option
            };
        }
        public string Name { get { return functionName; } }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }
        /// <summary>
        /// Marked volatile so the spreadsheet re-evaluates it on every recalculation, not only when
        /// its arguments change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Shared by every evaluation of this function class. The native core writes its error text
        /// here, and ReturnErrorStr reads it back after a return other than 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            string strVarRef = "";
            double dUncBefore = double.NaN;
            double result = double.NaN;
            int bValidData = 1;
            // idSimul stays -1 and AllSimuls stays 1 unless a valid simulation ID is accepted
            // below.
            int idSimul = -1;
            int AllSimuls = 1;
            int Bins = 0;
            bool bArrayOption = false;

            // A range argument passes its A1 reference along with its value; a plain value leaves
            // strVarRef empty. In both cases a value that cannot be read as a double only clears
            // bValidData and does not stop the call.
            if (parameters[0].IsRange)
            {
                try
                {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();
                    if (!coerce_to_double(parameters[0].RangeValue.Value, ref dUncBefore))
                    {
                        bValidData = 0;
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (!coerce_to_double(parameters[0], ref dUncBefore))
                {
                    bValidData = 0;
                }
            }

            try
            {
                // result holds the percentile, not the output; it is passed to the core in the
                // Percentile slot.
                if (!coerce_to_double(parameters[1], ref result))
                {
                    return "Error: Percentile value is not valid";
                }
            }
            catch
            {
                return "Error: percentile value is not valid";
            }
            try
            {
                if (!coerce_to_int(parameters[2], ref Bins))
                {
                    return "Error: NumBins must be a valid integer > 0";
                }
            }
            catch
            {
                return "Error: percentile value is not valid";
            }
            // The simulation ID is optional, and a missing argument keeps the defaults. A present
            // one must convert to a double, pass the integer check with tolerance 1e-10 and be at
            // least 1, so 0 or -2 ends with the error text. Only an accepted ID switches AllSimuls
            // to 0. Exceptions thrown here are swallowed without an error result.
            if (parameters.Count > 3)
            {
                try
                {
                    if (!param_is_missing(parameters[3]))
                    {
                        double tmp_double = -1;

                        if (!coerce_to_double(parameters[3], ref tmp_double)) return "Error: Simulation ID must be a valid integer >0";
                        if (1 != round_if_its_integer_core(ref tmp_double, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                        idSimul = (int)tmp_double;

                        if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                        AllSimuls = 0;
                    }
                }
                catch { }
            }

            // The fifth argument turns on a caption row at the top of the output, which shifts
            // every input row down by one.
            if (parameters.Count > 4)
            {
                try
                {
                    GetDefaultArgBool(parameters[4], ref bArrayOption);
                }
                catch { }
            }

            int width, height;
            // height and width are the size of the range the formula occupies. height sets both
            // how many rows the core may fill and the size of OutputList.
            GetOutputCellsCount(out height, out width, ref context);

            if (bArrayOption)
            {
                // With the caption row the range needs at least two rows: one for the header and
                // one for an input.
                if (!(height > 1)) return "Error: this array function must cover a height > 1 rows";
            }
            else
            {
                if (height < 1) return "Error: this array function must cover a height >= 1 rows";
            }

            string strFncRef;
            if (!GetCallingRef(out strFncRef, ref context)) return "Error: Invalid reference";

            // Three doubles per row: slot 0 is the input index passed to SIM_GetVarName, and slots
            // 1 and 2 go to the Low and High columns. A height of 5 gives 15 doubles.
            double[] OutputList = new double[height * 3];

            int inputs_cnt;

            // inputs_cnt reports how many inputs the core found, which can be more or fewer than
            // the rows available.
            byte rc = LantarioSimSensitivityPercentile_LIBCore(OutputList, height, out inputs_cnt, strFncRef, strVarRef, bValidData, dUncBefore, result, Bins, idSimul, AllSimuls, error_buffer, 200);

            if (rc == 1)
            {
                // Cells that the loop below does not reach stay unassigned, for example when there
                // are fewer inputs than rows.
                CellValue[,] returnvalue = new CellValue[height, width];

                if (inputs_cnt > 0)
                {
                    IntPtr pSimCont;
                    if (SIM_GetCurrentSimulationContainer(out pSimCont) == 0) return "Error: invalid parameters";

                    // Rows available for inputs, less one for the caption, capped at the number of
                    // inputs found. Height 5 with the caption and 10 inputs gives min(4, 10) = 4
                    // rows; height 5 without it and 3 inputs gives 3.
                    int inputs_to_loop = Math.Min(height - (bArrayOption ? 1 : 0), inputs_cnt);
                    string var_name = "";

                    if (bArrayOption)
                    {
                        // Caption writes up to four columns into row 0, as many as the output area
                        // is wide.
                        for (int i = 0; i < Math.Min(4, width); i++)
                            returnvalue[0, i] = Caption[i];
                    }

                    for (int i = 0; i < inputs_to_loop; i++)
                    {
                        var_name = "";

                        IntPtr pVarName;
                        // The stored index is a double and is cast to int before the lookup. If
                        // the lookup fails, the name cell gets the empty string rather than an
                        // error.
                        if (1 == SIM_GetVarName(pSimCont, (int)OutputList[i * 3], out pVarName))
                        {
                            var_name = CMRString.IntPtrToString(pVarName);
                        }
                        returnvalue[i + (bArrayOption ? 1 : 0), 0] = (CellValue)var_name;
                        // Columns are filled only as far as the range is wide, so a one-column
                        // range gets names only. Column 3 holds the 1-based position i + 1 of the
                        // row.
                        if (width > 1) returnvalue[i + (bArrayOption ? 1 : 0), 1] = OutputList[i * 3 + 1];
                        if (width > 2) returnvalue[i + (bArrayOption ? 1 : 0), 2] = OutputList[i * 3 + 2];
                        if (width > 3) returnvalue[i + (bArrayOption ? 1 : 0), 3] = i + 1;
                    }
                }
                return returnvalue;
            }
            else
            {
                // Any core return other than 1 yields the core's message from the shared buffer
                // instead of a table.
                return ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
        /// <summary>
        /// Header texts for the four columns, used only when the caption option is on.
        /// </summary>
        static string[] Caption = new string[] { "Input Name","Low","High","Rank"};
    }
}
