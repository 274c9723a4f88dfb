/*
 * Exposes the native routine LantarioSixSigmaZlower_LIBCore as a spreadsheet function taking a
 * data argument, a lower value and an optional simulation ID. Evaluate rejects array use and reads
 * the data argument as both an A1 address and a number. It then validates the ID and the lower
 * value, looks up the formula's top-left cell and calls the native routine. A status of 1 returns
 * its double; any other status returns text from the static error_buffer.
 */
#pragma warning disable CA1416
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Charts;

namespace CyvaTra {
    public class LantarioSixSigmaZlower : ICustomFunction, IFunction {

        private readonly ParameterInfo[] functionParameters;



        /// <summary>
        /// The native routine writes its result to rc and receives the formula's address in
        /// strFncRef and the data cell's A1 reference in strVarRef. It returns a status byte and
        /// may fill error_buffer with a message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet=CharSet.Unicode, CallingConvention=CallingConvention.StdCall)]
        public static extern byte LantarioSixSigmaZlower_LIBCore ( out double rc, [MarshalAs(UnmanagedType.LPWStr)] 
               string strFncRef, [MarshalAs(UnmanagedType.LPWStr)] string strVarRef, int bValidData, double 
               data, double dbLower, int idSimul, int AllSimuls, byte []?error_buffer = null, 
               int error_len = 0);


        private string functionName = "LantarioSixSigmaZlower";
        /// <summary>
        /// Because this field is static, every instance and every evaluation of this function share
        /// it. It is read only after a failed native call.
        /// </summary>
        static byte []  error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The number of required arguments, data and lower. The optional simulation ID is
        /// therefore parameters[2].
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioSixSigmaZlower () {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None)
        { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None)
        { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional)
        { ConvertEmptyValueToZero = false },
            };
        }
        public string Name { get { return functionName; } }

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile {
            get { return true; }
        }
        /// <summary>
        /// Checks stop at the first failure, in this order: array use, simulation ID, lower value,
        /// output cell. Each failure returns a text value and the native routine is not called.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
            /*
             * The numbers of result cells that this formula covers.
             * This normally has value of 1.
             * When this formula is array formula and is entered in a range of cells, its value will be bigger than 1.
            */
            if (1 != Utils.GetOutputCellsCount(ref context)) return "Error: LantarioSixSigmaZlower cannot be used as an array function";

            #region Extract parameters

            string strVarRef = "";
            double dbData = Double.NaN;
            int bValidData = 1;

            int idSimul = 1;
            int AllSimuls = 1;


            // A reference contributes its A1 address as strVarRef and its value as dbData. A value
            // that cannot be made numeric clears bValidData to 0. Exceptions while reading the
            // range are swallowed.
            if (parameters[0].IsRange) {
                try {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref dbData)) {
                        bValidData = 0;
                    }
                } catch {
                }
            } else {

                // For a literal argument there is no address, so strVarRef stays empty.
                if (!Utils.coerce_to_double(parameters[0], ref dbData)) {
                    bValidData = 0;
                }

            }


            //optional parameter SimID or LantarioAllSimulations
            if (parameters.Count > BaseParametersCount) {

                // If the ID is omitted, idSimul 1 and AllSimuls 1 are sent. An ID of 2 gives
                // idSimul 2 and AllSimuls 0. Zero, negatives or a value the rounding helper
                // rejects at tolerance 1e-10 produce an error text. Helper exceptions leave the
                // defaults unchanged.
                try {
                    double temp = -1;
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref temp)) return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref temp, 0.0000000001)) return "Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)temp;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch {

                }


            }


            double dbLower = 0;
            {

                // The second argument must coerce to a number, or evaluation ends before the
                // native call.
                if (!Utils.coerce_to_double(parameters[1], ref dbLower)) return "Error: Lower parameter is not valid";

            }
            #endregion
            #region Excecute core

            // The native routine receives the address of the top-left output cell. If it cannot be
            // determined, an error text is returned.
            if (!Utils.GetTopLeftOutputCell(out string funcAddress, out int col, out int row, ref context)) {
                return "Error: invalid reference";
            }


            byte CoreProcessStatus;
            double output;
            CoreProcessStatus = LantarioSixSigmaZlower_LIBCore(out output, funcAddress, strVarRef, bValidData, dbData, dbLower, idSimul,
                                                    AllSimuls, error_buffer, 200);
            // Status 1 returns the native result as a number. Any other value returns the message
            // decoded from error_buffer by Utils.ReturnErrorStr.
            if (CoreProcessStatus == 1) {
                return output;

            }
            else {
                return Utils.ReturnErrorStr(ref error_buffer);
              
            }
            #endregion Excecute core

        }

        string IFunction.GetName (CultureInfo culture) {
            return functionName;
        }
        #endregion
    }
}
