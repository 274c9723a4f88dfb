/*
 * Exposes a volatile spreadsheet function that returns one number computed by the native core from
 * a data cell, a confidence level, an IsLower flag and an optional simulation ID. Evaluate rejects
 * array entry and reads and validates every argument. Only then does it resolve the caller's
 * top-left cell as the reference the core receives. A NaN result shows as "N/A". A core failure
 * shows the message left in a static error buffer shared by all instances.
 */
using System;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

using System.Runtime.InteropServices;


namespace CyvaTra
{
    /// <summary>
    /// LantarioPrecisionMeanCI()
    /// </summary>
    public class LantarioPrecisionMeanCI : ICustomFunction
    {
        /// <summary>
        /// Data (index 0) and confidence (index 1) are required; IsLower (2) and simulation ID (3)
        /// are optional, and no empty cell is coerced to zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        public LantarioPrecisionMeanCI()
        {
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        string functionName = "LantarioPrecisionMeanCI";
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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// IsLower is read at index BaseParametersCount, which is 2, and the simulation ID at index
        /// 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Only a single output cell is accepted. This overload of GetOutputCellsCount does not
            // report the caller's reference, which is fetched later by GetTopLeftOutputCell.
            if (!(1 == Utils.GetOutputCellsCount(ref context)))
            {
                return "Error: LantarioPrecisionMeanCI cannot be used as an array function";
            }

            string strRange_data = "";
            double data = Double.NaN;
            double confidence = Double.NaN;
            bool bIsLower = true;
            int bValidData = 1;
            // With no ID given, idSimul stays -1 here, not 1 as in the sibling functions, and
            // AllSimuls stays 1.
            int idSimul = -1, AllSimuls = 1;
            // A range gives its A1 reference and value; a plain value leaves strRange_data empty.
            // Non-numeric data is passed on as bValidData = 0 instead of returning an error.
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

            if (!Utils.coerce_to_double(parameters[1], ref confidence)) return "Error: Confidence is not valid";
            // Bounds are exclusive: 0.95 passes, while 0, 1 or 1.2 return an error before the core
            // is called.
            if (confidence <= 0.0 || confidence >= 1.0) return "Error: Confidence must be between 0 and 1";


            // When supplied, IsLower must coerce to a boolean, or the error text is returned. It
            // reaches the core as 1 or 0. An exception here is ignored and the default true stays.
            if (parameters.Count > BaseParametersCount)
            {
                try
                {
                    bool c = true;
                    if (!Utils.coerce_to_bool(parameters[BaseParametersCount], ref c)) return "Error: <IsLower> must be a boolean";
                    bIsLower = c;
                }
                catch { }
            }

            // An ID of 2 gives idSimul 2 and AllSimuls 0. A non-number, a non-integral value or a
            // value below 1 returns the error text, and exceptions are swallowed.
            if (parameters.Count > BaseParametersCount + 1)
            {
                try
                {
                    double x = -1.0;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount + 1], ref x)) return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref x, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)x;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;

                }
                catch { }
            }

            string strRange_r;
            int nRows_r, nCols_r;
            // The top-left cell of the caller becomes strFncRef; if it cannot be resolved, the
            // error text is returned and the core is not called.
            if (!Utils.GetTopLeftOutputCell(out strRange_r, out nRows_r, out nCols_r, ref context))
            {
                return "Error: invalid reference";
            }

            double rc;
            byte rc_err = LantarioPrecisionMeanCI_LIBCore(out rc,
                strRange_r, strRange_data, bValidData,
                data, confidence, bIsLower ? 1 : 0,
                idSimul, AllSimuls, error_buffer, 200);

            // The core signals success with 1; a NaN value shows as "N/A", any other value is
            // returned as a number.
            if (rc_err == 1)
            {
                if (double.IsNaN(rc)) return "N/A";
                return rc;
            }
            else
            {
                // The failure message comes from the static buffer the core just wrote.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Declared StdCall with UTF-16 strings; IsLower crosses as an int, not a bool, so the
        /// native side sees exactly 0 or 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = CharSet.Unicode, EntryPoint = "LantarioPrecisionMeanCI_LIBCore", CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioPrecisionMeanCI_LIBCore(
            out double rc,
            string strFncRef, string strVarRef, int bValidData,
            double data, double Confidence, int bIsLower,
            int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0);

    }
}
