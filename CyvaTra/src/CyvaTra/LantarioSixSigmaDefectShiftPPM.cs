/*
 * Exposes a spreadsheet function that takes a data value or cell, lower and upper bounds, a shift
 * and an optional simulation ID, and passes them to the native
 * LantarioSixSigmaDefectShiftPPM_LIBCore routine. Evaluate checks for single-cell use, reads the
 * data, reads the optional ID, and validates the three numeric arguments in order. It then locates
 * the calling cell and calls the native code. Success yields a number. Failures yield text, either
 * a fixed message or the contents of the static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyvaTra
{
    public class LantarioSixSigmaDefectShiftPPM : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSixSigmaDefectShiftPPM";

        /// <summary>
        /// There are four required arguments (data, lower, upper, shift), so the optional
        /// simulation ID is the fifth argument, at index 4.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// The argument order in the call below must match this list exactly, because marshalling
        /// is positional. dbShift follows dbUpper, and the flags and ID follow dbShift.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioSixSigmaDefectShiftPPM_LIBCore(
        out double rc,
        string strFncRef, string strVarRef,
        int bValidData, double data, double dbLower, double dbUpper, double dbShift,
        Int32 idSimul, int AllSimuls,
        byte[] error_buffer = null, int error_len = 0  /* pass error_buffer as last arguments */
        );

        public LantarioSixSigmaDefectShiftPPM()
        {
            // Four required numbers and one optional number. Empty cells are not turned into zero
            // before they reach the conversion helpers.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None) {ConvertEmptyValueToZero = false },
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
            // When the formula is entered over several cells, this text is returned and nothing is
            // computed.
            if (1 != Utils.GetOutputCellsCount(ref context)) return ("Error: LantarioSixSigmaDefectShiftPPM cannot be used as an array function");

            String strNam = "";
            double dbValue = double.NaN; int bValid = 1;
            int id_simul = 1; int AllSimuls = 1;

            Debug.WriteLine("LantarioSixSigmaDefectShiftPPM");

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
            

            // With exactly four arguments this block is skipped and all simulations are used. A
            // fifth argument of 2 that converts and counts as an integer gives id_simul 2 and
            // AllSimuls 0.
            if (parameters.Count > BaseParametersCount)
            {
                //id simulation
                try
                {
                    double rc = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rc)) return ("Error: Simulation ID must be a valid integer >0");
                    // Values the helper does not accept as integral are rejected before the cast
                    // to int.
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


            // The shift is validated last, so a bad lower or upper bound is reported before a bad
            // shift.
            double shift = 0;
            if (!Utils.coerce_to_double(parameters[3], ref shift))
                return ("Error: Shift parameter is not valid");

            string strFnc = "";
            int row;
            int column;
            // strFnc receives the reference of the formula's own cell, which the native code gets
            // as strFncRef alongside the data reference strNam.
            if (!Utils.GetTopLeftOutputCell(out strFnc, out row, out column, ref context))
                return ("Error: invalid reference");
            double result; byte lib_res;
            lib_res = LantarioSixSigmaDefectShiftPPM_LIBCore(
            out result,
            strFnc, strNam,
            bValid, dbValue, lower, upper, shift, id_simul, AllSimuls,
            error_buffer, 200  /* pass error_buffer as last arguments */
            );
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
