/*
 * Exposes a spreadsheet function that takes a data value or cell, a lower and an upper bound and
 * an optional simulation ID, and obtains its number from the native LantarioSixSigmaK_LIBCore
 * routine. Evaluate rejects array entry, reads the data and its A1 reference, resolves the
 * simulation ID, and validates both bounds. It then gets the calling cell's reference and makes
 * the native call. Success returns the native value. Failure returns text, either a fixed message
 * or the content of the static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyvaTra
{
    public class LantarioSixSigmaK : ICustomFunction
    {
        /// <summary>
        /// Static, so every instance and call writes to and reads from this one buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSixSigmaK";

        public static int BaseParametersCount = 3;
        /// <summary>
        /// The native side returns 1 on success with the value in rc. Any other return is treated
        /// as an error whose text is in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioSixSigmaK_LIBCore(
        out double rc,
        string strFncRef, string strVarRef,
        int bValidData, double data, double dbLower, double dbUpper,
        Int32 idSimul, int AllSimuls,
        byte[] error_buffer = null, int error_len = 0  /* pass error_buffer as last arguments */
        );

        public LantarioSixSigmaK()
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
        /// Volatile, so the function is re-evaluated on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Entered as an array formula over more than one cell, the function returns this text.
            if (1 != Utils.GetOutputCellsCount(ref context)) return ("Error: LantarioSixSigmaK cannot be used as an array function");

            String strNam = "";
            // dbValue starts as NaN. A data argument that fails conversion clears bValid but is
            // still sent to the native call.
            double dbValue = double.NaN; int bValid = 1;
            int id_simul = 1; int AllSimuls = 1;

            Debug.WriteLine("LantarioSixSigmaK");

            //parameter[0]
            if (parameters[0].IsRange)
            {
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
            

            // When a fourth argument is present and valid, AllSimuls becomes 0 and the native call
            // works on that one simulation. Otherwise it keeps AllSimuls 1 and id_simul 1.
            if (parameters.Count > BaseParametersCount)
            {
                //id simulation
                try
                {
                    double rc = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rc)) return ("Error: Simulation ID must be a valid integer >0");
                    // The helper must report the ID as integral before the cast to int; otherwise
                    // this error text is returned.
                    if (1 != Utils.round_if_its_integer_core(ref rc)) return ("Error: Simulation ID must be a valid integer >0"); else id_simul = (int)rc;
                    if (id_simul < 1) return ("Error: Simulation ID must be a valid integer >0");
                    AllSimuls = 0;
                }
                catch
                {
                }
            }


            double lower = 0;
            // Indices are derived from BaseParametersCount: 3 - 2 = 1 for lower and 3 - 1 = 2 for
            // upper.
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 2], ref lower))
                return ("Error: Lower parameter is not valid");

            double upper = 0;
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 1], ref upper))
                return ("Error: Upper parameter is not valid");


            string strFnc = "";
            int row;
            int column;
            // strFnc is the formula cell's own reference, passed to the native code as strFncRef
            // next to the data reference strNam.
            if (!Utils.GetTopLeftOutputCell(out strFnc, out row, out column, ref context))
                return ("Error: invalid reference");
            double result; byte lib_res;
            lib_res = LantarioSixSigmaK_LIBCore(
            out result,
            strFnc, strNam,
            bValid, dbValue, lower, upper, id_simul, AllSimuls,
            error_buffer, 200  /* pass error_buffer as last arguments */
            );
            // Only a native return of 1 yields a number. Other values return the text that
            // ReturnErrorStr builds from error_buffer.
            if (lib_res == 1) return (result);
            else return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
        }

        /// <summary>
        /// The same fixed name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
