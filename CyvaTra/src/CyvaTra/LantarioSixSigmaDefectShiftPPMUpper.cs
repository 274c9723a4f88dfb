/*
 * Exposes a spreadsheet function that checks a data value or cell, two numbers and an optional
 * simulation ID, then calls the native LantarioSixSigmaDefectShiftPPMUpper_LIBCore routine with
 * them. Evaluate refuses multi-cell use, captures the data and its reference, and decides between
 * one simulation and all of them. It then validates the two numbers, finds the calling cell and
 * makes the native call. The outcome is a number, or text from a fixed message or from the static
 * error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyvaTra
{
    public class LantarioSixSigmaDefectShiftPPMUpper : ICustomFunction
    {
        /// <summary>
        /// One buffer serves the whole class. It is filled by the native call and read by
        /// ReturnErrorStr when the call does not return 1.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSixSigmaDefectShiftPPMUpper";

        public static int BaseParametersCount = 3;
        /// <summary>
        /// This import is positional: the values read as lower and upper go into dbLower and
        /// dbShift. bValidData and AllSimuls are 0/1 flags.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioSixSigmaDefectShiftPPMUpper_LIBCore(
        out double rc,
        string strFncRef, string strVarRef,
        int bValidData, double data, double dbLower, double dbShift,
        Int32 idSimul, int AllSimuls,
        byte[] error_buffer = null, int error_len = 0  /* pass error_buffer as last arguments */
        );

        public LantarioSixSigmaDefectShiftPPMUpper()
        {
            // Three required numbers and an optional simulation ID. ConvertEmptyValueToZero =
            // false keeps empty cells from arriving as zero.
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

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Only a single output cell is allowed; array entry gets this text back.
            if (1 != Utils.GetOutputCellsCount(ref context)) return ("Error: LantarioSixSigmaDefectShiftPPMUpper cannot be used as an array function");

            String strNam = "";
            double dbValue = double.NaN; int bValid = 1;
            int id_simul = 1; int AllSimuls = 1;

            Debug.WriteLine("LantarioSixSigmaDefectShiftPPMUpper");

            //parameter[0]
            if (parameters[0].IsRange)
            {
                try
                {
                    // strNam carries the data cell's A1 address to the native call. It stays empty
                    // for non-reference data, or if an exception is swallowed before it is set.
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
            

            // Example: a fourth argument of 5 that converts and is accepted as an integer gives
            // id_simul 5 and AllSimuls 0. Leaving it out keeps id_simul 1 and AllSimuls 1.
            if (parameters.Count > BaseParametersCount)
            {
                //id simulation
                try
                {
                    double rc = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rc)) return ("Error: Simulation ID must be a valid integer >0");
                    // An ID is rejected unless the helper reports it as integral, so the cast to
                    // int never sees a fractional value it accepted.
                    if (1 != Utils.round_if_its_integer_core(ref rc)) return ("Error: Simulation ID must be a valid integer >0"); else id_simul = (int)rc;
                    if (id_simul < 1) return ("Error: Simulation ID must be a valid integer >0");
                    AllSimuls = 0;
                }
                catch
                {
                }
            }


            double lower = 0;
            // 3 - 2 = 1 and 3 - 1 = 2, so these reads take the second and third arguments.
            // Changing BaseParametersCount moves them too.
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 2], ref lower))
                return ("Error: Lower parameter is not valid");

            double upper = 0;
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 1], ref upper))
                return ("Error: Upper parameter is not valid");


            string strFnc = "";
            int row;
            int column;
            // The calling cell's reference is required. Without it the function returns error text
            // and the native code is not called.
            if (!Utils.GetTopLeftOutputCell(out strFnc, out row, out column, ref context))
                return ("Error: invalid reference");
            double result; byte lib_res;
            lib_res = LantarioSixSigmaDefectShiftPPMUpper_LIBCore(
            out result,
            strFnc, strNam,
            bValid, dbValue, lower, upper, id_simul, AllSimuls,
            error_buffer, 200  /* pass error_buffer as last arguments */
            );
            // A return of 1 gives the number. Anything else gives the text decoded from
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
