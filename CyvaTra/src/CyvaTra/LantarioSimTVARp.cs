/*
 * Single-cell spreadsheet function that returns the double the native TVARp core computes for a
 * watched value at a level p, over all simulations or one chosen simulation. Evaluate rejects
 * multi-cell ranges and reads the watched value with its A1 reference, the level as a double and
 * an optional integer simulation ID. It then locates the calling cell and makes one native call. A
 * return of 1 yields the computed value; otherwise the shared static error buffer supplies the
 * message.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;
using System.Runtime.InteropServices;
using static CyvaTra.Utils;
using System.Collections.Generic;

namespace CyvaTra
{
    public class LantarioSimTVARp : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSimTVARp";

        /// <summary>
        /// rc receives the result, and p is the level read from the second argument. SaveDataOnly
        /// is never passed by Evaluate, so it keeps its default of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimTVARp_LIBCore")]
        static extern public byte LantarioSimTVARp_LIBCore(out double rc,
            string strFncRef,
                string strVarRef,
                int bValidData,
                double data,
                    double p,
                     int idSimul, int AllSimuls,
                byte[]? error_buffer = null, int error_len = 0, int SaveDataOnly = 0);

        public LantarioSimTVARp()
        {
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                // 1th argument: required
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Shared by all evaluations of this class, and read back by ReturnErrorStr after a failed
        /// native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            int width, height;
            // Only a single output cell is accepted; entered across a range, the function returns
            // this text in place of a value.
            if (1 != GetOutputCellsCount(ref context)) return "Error: LantarioSimTVARp cannot be used as an array function";

            string strVarRef = "";
            double dUncBefore = double.NaN;
            double result = double.NaN;
            int bValidData = 1;
            // idSimul -1 and AllSimuls 1 remain unless a valid simulation ID is accepted below.
            int idSimul = -1;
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


            // result holds the level p, not the output. A value that will not convert, or throws,
            // returns the error text; result stays NaN only if no second argument reaches
            // Evaluate.
            if (parameters.Count > 1)
            {
                try
                {
                    if (!coerce_to_double(parameters[1], ref result))
                    {
                        return "Error: percentile value is not valid";
                    }
                }
                catch
                {
                    return "Error: percentile value is not valid";
                }
            }

            // Any third argument goes through the checks, with no test for a missing value:
            // conversion to double, integer check within 1e-10, and a minimum of 1, so 0 ends with
            // the error text. Exceptions here are swallowed.
            if (parameters.Count > 2)
            {
                try
                {
                    double tmp_double = -1;

                    if (!coerce_to_double(parameters[2], ref tmp_double)) return "Error: Simulation ID must be a valid integer >0";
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

            double rc;
            byte returnValue = LantarioSimTVARp_LIBCore(out rc, strFncRef, strVarRef, bValidData, dUncBefore,
                    result,
                     idSimul, AllSimuls, error_buffer, 200);
            
            // Any return other than 1 is reported with the core's message from the shared buffer.
            if (returnValue == 1)
                return rc;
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
