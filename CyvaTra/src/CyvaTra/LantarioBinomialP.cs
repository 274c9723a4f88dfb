/*
 * Exposes a spreadsheet function that converts its arguments s, n, an optional process_exists flag
 * and an optional U, then passes them to the native LantarioBinomialP_Core routine. The native
 * routine either fills rc, which becomes the cell value, or returns 0 and writes a message into
 * the shared error buffer, which is turned into the returned text. An argument that cannot be
 * converted ends evaluation early with an error string instead of a number.
 */
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Globalization;
using Excel = DevExpress.Spreadsheet;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Microsoft.Win32;
using DevExpress.Data;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

///
/// <summary>
/// LantarioLib function definition
/// </summary>
namespace CyvaTra
{
    public class LantarioBinomialP : ICustomFunction
    {
        /// <summary>
        /// Describes the four arguments in order (s, n, process_exists, U). The last two are
        /// optional.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native entry point. A return of 0 means failure, with the message written into
        /// error_bufer; otherwise rc holds the result.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomialP_Core(out double rc,double s,double n,
                                     int process_exists,ref double U, int idTwister = -1,
                                      [MarshalAs(UnmanagedType.LPArray), Out()] byte[] error_bufer = null);
        /// <summary>
        /// Static, so every instance of this class shares one buffer and reuses it on each call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioBinomialP";
         /// <summary>Constructor</summary>
        public LantarioBinomialP() 
        {
            // ConvertEmptyValueToZero is false on each argument, so an empty cell reaches the
            // Utils helpers as empty rather than as 0.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
            };
        }
        /// <summary>Name of the function</summary>
        public string Name
        {
            get
            {
                return this.functionName;
            }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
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
            get
            {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            double s = 0;         
            if (Utils.coerce_to_double(parameters[0], ref s) == false) return "Error: s is not valid";
            double n = 0;         
            if (Utils.coerce_to_double(parameters[1], ref n) == false) return "Error: n is not valid";
            bool bExists = false;
            // Optional arguments can be absent from the list, so the count is checked before
            // indexing. bExists stays false when process_exists is not given.
            if(parameters.Count > 2)
            {
                if(Utils.GetDefaultArgBool(parameters[2], ref bExists) == false)
                    return "Erorr: process_exists must be TRUE or FALSE";
            }
            // U keeps -1 when the fourth argument is absent or empty, and it is passed to the
            // native call by reference.
            double U = -1;
            if(parameters.Count > 3)
            {
                if(!Utils.param_is_missing(parameters[3]))
                {
                    if (Utils.coerce_to_double(parameters[3], ref U) == false)
                        return "Error: U is not valid";
                }
            }
            double rc = 0;
            // process_exists is sent as 1 or 0, and idTwister as -1.
            byte rslt = LantarioBinomialP_Core(out rc, s, n,bExists ? 1 : 0, ref U, -1, error_buffer);
            if (rslt == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
             return rc;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
