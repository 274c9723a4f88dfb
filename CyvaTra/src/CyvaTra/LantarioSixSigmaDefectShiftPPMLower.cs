/*
 * Exposes a spreadsheet function that takes a data value or cell, two required numbers and an
 * optional simulation ID, and forwards them to the native
 * LantarioSixSigmaDefectShiftPPMLower_LIBCore routine. Evaluate rejects array use, reads the data
 * and its A1 reference, and resolves the simulation ID. It then converts the two numbers, looks up
 * the calling cell and makes the native call. The result is a number on success, or text on
 * failure taken from a fixed message or the shared static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Diagnostics;

namespace CyvaTra
{
    public class LantarioSixSigmaDefectShiftPPMLower : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSixSigmaDefectShiftPPMLower";

        /// <summary>
        /// There are three required arguments. The two numbers are located relative to this count,
        /// and the optional simulation ID sits at this index.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// The numeric slots after the data are declared as dbLower and dbShift. The call below
        /// fills them positionally with the values read as lower and upper, in that order.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioSixSigmaDefectShiftPPMLower_LIBCore(
        out double rc,
        string strFncRef, string strVarRef,
        int bValidData, double data, double dbLower, double dbShift,
        Int32 idSimul, int AllSimuls,
        byte[] error_buffer = null, int error_len = 0  /* pass error_buffer as last arguments */
        );

        public LantarioSixSigmaDefectShiftPPMLower()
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
        /// Volatile: the function is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            if (1 != Utils.GetOutputCellsCount(ref context)) return ("Error: LantarioSixSigmaDefectShiftPPMLower cannot be used as an array function");

            String strNam = "";
            double dbValue = double.NaN; int bValid = 1;
            int id_simul = 1; int AllSimuls = 1;

            Debug.WriteLine("LantarioSixSigmaDefectShiftPPMLower");

            //parameter[0]
            if (parameters[0].IsRange)
            {
                try
                {
                    strNam = parameters[0].RangeValue.GetReferenceA1();
                    // A value that cannot be converted sets bValid to 0 instead of ending the
                    // call, so the native code still runs with that flag.
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbValue)) { bValid = 0; }
                }
                catch 
                {
                }
            } 
            else {
                if (!Utils.coerce_to_double(parameters[0], ref dbValue)) { bValid = 0; }
            } 
            

            // Only a supplied fourth argument moves the call from all simulations (AllSimuls 1) to
            // a single one (AllSimuls 0).
            if (parameters.Count > BaseParametersCount)
            {
                //id simulation
                try
                {
                    double rc = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rc)) return ("Error: Simulation ID must be a valid integer >0");
                    if (1 != Utils.round_if_its_integer_core(ref rc)) return ("Error: Simulation ID must be a valid integer >0"); else id_simul = (int)rc;
                    // An ID below 1 returns an error before AllSimuls is changed.
                    if (id_simul < 1) return ("Error: Simulation ID must be a valid integer >0");
                    AllSimuls = 0;
                }
                catch
                {
                }
            }


            double lower = 0;
            // With BaseParametersCount at 3, this reads index 3 - 2 = 1 and the next read uses
            // index 2, which are the second and third arguments.
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 2], ref lower))
                return ("Error: Lower parameter is not valid");

            double upper = 0;
            if (!Utils.coerce_to_double(parameters[BaseParametersCount - 1], ref upper))
                return ("Error: Upper parameter is not valid");


            string strFnc = "";
            int row;
            int column;
            if (!Utils.GetTopLeftOutputCell(out strFnc, out row, out column, ref context))
                return ("Error: invalid reference");
            // result is returned only when lib_res is 1.
            double result; byte lib_res;
            lib_res = LantarioSixSigmaDefectShiftPPMLower_LIBCore(
            out result,
            strFnc, strNam,
            bValid, dbValue, lower, upper, id_simul, AllSimuls,
            error_buffer, 200  /* pass error_buffer as last arguments */
            );
            // On failure, ReturnErrorStr turns the bytes in error_buffer into the text shown in
            // the cell.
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
