/*
 * Spreadsheet function that reports a stop condition to the native simulation core. Evaluate first
 * returns true when the core does not allow stops, then finds its own cell and an optional name.
 * In test-outputs mode it only registers the cell, its formula and the name with the core, and
 * returns false. Otherwise it passes the condition as a byte and returns the text the core writes
 * into a result buffer.
 */
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using static CyvaTra.Utils;
using System.Globalization;

namespace CyvaTra
{
    public class LantarioSimStop : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSimStop";

        /// <summary>
        /// Writes its result text into result_buffer. It receives the condition as 0 or 1, the
        /// optional name and the calling cell's reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "LantarioSimStop_LIBCore")]
        static extern public byte LantarioSimStop_LIBCore(
            [MarshalAs(UnmanagedType.LPArray), Out] byte[] result_buffer, int result_len,
            byte bCurrentCondition,
            string strName,
            string strFncRef);


        /// <summary>
        /// Registers a stop cell with its formula and name; Evaluate calls it only in test-outputs
        /// mode.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "AddStopFuncInfo_LIBCore")]
        static extern public void AddStopFuncInfo_LIBCore(string strFncRef, string strFormula, string Name);

        public LantarioSimStop()
        {
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,  DevExpress.Spreadsheet.Functions.ParameterAttributes.None) { ConvertEmptyValueToZero = false}, //Condition
                new ParameterInfo(ParameterType.Number, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} //Name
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

        public static bool m_SimulMode = false;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
            EvaluationContext context)
        {
            // When the core reports stops as not allowed, the function returns true before reading
            // any argument.
            if (GetAllowSimStop_LIBCore() == 0) return true;
            string strFncRef;
            if (!GetCallingRef(out strFncRef, ref context)) return "Error: cannot determinate the current function location";

            string name = "";
            // The name is optional; a present value that is not a string returns the error text.
            if (parameters.Count > 1)
            {
                if (!param_is_missing(parameters[1]))
                {
                    if (!coerce_to_string(parameters[1], ref name)) return "Error: The Name must be a string";
                }
            }

            if (Simulation.g_TestOutputsMode)
            {
                string strFormula = "";
                // strFormula is passed on whether or not the formula lookup succeeds.
                if (GetCellFormula(strFncRef, out strFormula))
                {
                }

                AddStopFuncInfo_LIBCore(strFncRef, strFormula, name);

                return false;
            }

            bool cond = false;
            // The return value of coerce_to_bool is ignored; cond starts as false.
            coerce_to_bool(parameters[0], ref cond);

            byte[] result_buffer = new byte[200];
            int result_len = 100;

            byte rc = LantarioSimStop_LIBCore(result_buffer, result_len, (byte)(cond ? 1 : 0), name, strFncRef);

            // The byte returned by the core is not inspected; the result is whatever text the core
            // left in result_buffer.
            return CPPStrToString(ref result_buffer);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
