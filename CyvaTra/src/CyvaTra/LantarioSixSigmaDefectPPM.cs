/*
 * Exposes a spreadsheet function that takes a data value or cell, a lower and an upper bound and
 * an optional simulation ID, checks them, and hands them to the native
 * LantarioSixSigmaDefectPPM_LIBCore routine. Evaluate works in one pass: it rejects array use,
 * reads the data, settles which simulation to use, validates the bounds, finds the calling cell
 * and calls the native code. On success it returns a number. On any failure it returns text,
 * either a fixed message or what the native code left in the static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyvaTra
{
    public class LantarioSixSigmaDefectPPM : ICustomFunction
    {
        /// <summary>
        /// Static, so one buffer is shared by every instance and every call; it is read only after
        /// a native call that does not return 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSixSigmaDefectPPM";

        public static int BaseParametersCount = 3;
        /// <summary>
        /// The caller treats a return of 1 as success with the value in rc, and anything else as
        /// failure with text in error_buffer. The two flags bValidData and AllSimuls are passed as
        /// 0 or 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioSixSigmaDefectPPM_LIBCore(
        out double rc,
        string strFncRef, string strVarRef,
        int bValidData, double data, double dbLower, double dbUpper,
        Int32 idSimul, int AllSimuls,
        byte[] error_buffer = null, int error_len = 0  /* pass error_buffer as last arguments */
        );

        public LantarioSixSigmaDefectPPM()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None) {ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) {ConvertEmptyValueToZero = false }
            };
        }

        #region IFunction Members

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        /// <summary>
        /// Volatile, so the spreadsheet re-evaluates the function on every recalculation, not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            if (1 != Utils.GetOutputCellsCount(ref context)) return ("Error: LantarioSixSigmaDefectPPM cannot be used as an array function");

            String strNam = "";
            // If the data argument cannot be converted, bValid becomes 0, but dbValue is still
            // passed to the native call instead of ending evaluation here.
            double dbValue = double.NaN; int bValid = 1;
            int id_simul = 1; int AllSimuls = 1;

            Debug.WriteLine("LantarioSixSigmaDefectPPM");

            //parameter[0]
            if (parameters[0].IsRange)
            {
                // For a cell reference, the A1 address is kept in strNam for the native call. Any
                // exception is swallowed, leaving strNam and dbValue as they were when it was
                // thrown.
                try
                {
                    strNam = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbValue)) { bValid = 0; }
                }
                catch 
                {
                }
            } 
            else {
                if (!Utils.coerce_to_double(parameters[0], ref dbValue)) { bValid = 0; }
            } 
            

            // Example: with a fourth argument of 3 that converts and is accepted as an integer,
            // id_simul becomes 3 and AllSimuls becomes 0. With only three arguments, id_simul
            // stays 1 and AllSimuls stays 1.
            if (parameters.Count > BaseParametersCount)
            {
                //id simulation
                try
                {
                    double rc = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rc)) return ("Error: Simulation ID must be a valid integer >0");
                    if (1 != Utils.round_if_its_integer_core(ref rc)) return ("Error: Simulation ID must be a valid integer >0"); else id_simul = (int)rc;
                    if (id_simul < 1) return ("Error: Simulation ID must be a valid integer >0");
                    AllSimuls = 0;
                }
                catch
                {
                }
            }


            double lower = 0;
            if (!Utils.coerce_to_double(parameters[1], ref lower))
                return ("Error: Lower parameter is not valid");

            double upper = 0;
            if (!Utils.coerce_to_double(parameters[2], ref upper))
                return ("Error: Upper parameter is not valid");


            string strFnc = "";
            int row;
            int column;
            if (!Utils.GetTopLeftOutputCell(out strFnc, out row, out column, ref context))
                return ("Error: invalid reference");
            double result; byte lib_res;
            lib_res = LantarioSixSigmaDefectPPM_LIBCore(
            out result,
            strFnc, strNam,
            bValid, dbValue, lower, upper, id_simul, AllSimuls,
            error_buffer, 200  /* pass error_buffer as last arguments */
            );
            // Any return other than 1 makes the cell show the text that ReturnErrorStr builds from
            // error_buffer.
            if (lib_res == 1) return (result);
            else return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
