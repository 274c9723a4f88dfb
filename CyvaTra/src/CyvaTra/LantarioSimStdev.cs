/*
 * Single-cell spreadsheet function that returns the double the native standard-deviation core
 * computes for a watched value, over all simulations or one chosen simulation. Evaluate rejects
 * multi-cell output ranges and reads the watched value with its A1 reference, plus an optional
 * integer simulation ID. It then locates the calling cell and makes one native call, whose double
 * is returned on success. Failures return the text the core leaves in the shared static error
 * buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using static CyvaTra.Utils;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioSimStdev : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSimStdev";

        /// <summary>
        /// Writes the statistic to rc and returns 1 on success; any other return means error text
        /// was written to error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimStdev_LIBCore")]
        static extern public byte LantarioSimStdev_LIBCore(
            out double rc,
            string strFncRef,
                string strVarRef,
                int bValidData,
                double data,
                int idSimul, int AllSimuls,
                byte[]? error_buffer = null, int error_len = 0);

        public LantarioSimStdev()
        {
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //B2:B28
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} //Simulation ID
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
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Shared by all evaluations of this class, and read back by ReturnErrorStr after a failed
        /// native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 2;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            int width, height;
            // Only a single output cell is accepted; entered across a range, the function returns
            // this text in place of a value.
            if (1 != GetOutputCellsCount(ref context)) return "Error: LantarioSimStdev cannot be used as an array function";

            string strVarRef = "";
            double dUncBefore = double.NaN;
            int bValidData = 1;
            // idSimul starts at 1 here, but AllSimuls stays 1 unless a valid ID is accepted below.
            int idSimul = 1;
            int AllSimuls = 1;

            // A range passes its A1 reference along with its value. A value that cannot be read as
            // a double only clears bValidData, and exceptions while reading the range are
            // swallowed.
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


            // Any second argument goes through the checks, with no test for a missing value:
            // conversion to double, integer check within 1e-10, and a minimum of 1, so 0 or -3
            // ends with the error text. Exceptions here are swallowed.
            if (parameters.Count > 1)
            {
                try
                {
                    double tmp_double = -1;

                    if (!coerce_to_double(parameters[1], ref tmp_double)) return "Error: Simulation ID must be a valid integer >0";
                    if (1 != round_if_its_integer_core(ref tmp_double, 1e-10)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)tmp_double;

                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch { }
            }

            string strFncRef;
            // width and height are filled here, but only strFncRef, the calling cell, is passed on
            // to the core.
            if (!GetTopLeftOutputCell(out strFncRef, out width, out height, ref context)) return "Error: invalid reference";

            double cv;
            byte rc = LantarioSimStdev_LIBCore(out cv, strFncRef, strVarRef, bValidData, dUncBefore, idSimul, AllSimuls, error_buffer, 200);

            if (rc == 1) return cv;
            else
            {
                return ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
