/*
 * Exposes LantarioPoissonLambda as a spreadsheet function whose number comes from the native
 * LantarioPoissonLambda_Core in ModelRisk_CoreForLIB.dll. Evaluate coerces alpha and t, reads the
 * optional process_exists as a boolean and U as a number, then calls the core. A zero return byte
 * makes Evaluate send back the message held in the static error buffer; otherwise the out value rc
 * becomes the cell result.
 */
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

///
/// <summary>
/// LantarioLib function definition
/// </summary>
namespace CyvaTra
{
    /// <summary>
    /// Volatile spreadsheet function that gets a Poisson intensity lambda for alpha events observed
    /// over the exposure t from the native core.
    /// </summary>
    public class LantarioPoissonLambda : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Evaluate treats a zero return byte as failure and then reads the message from the buffer
        /// it passed; otherwise rc is the result. U goes by reference, so the core may change it,
        /// but Evaluate never reads it afterwards.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern byte LantarioPoissonLambda_Core(out double rc, double alpha, double t,
                                     int process_exists, ref double U, int idTwister = -1,
                                      [MarshalAs(UnmanagedType.LPArray), Out()] byte[] error_bufer = null);
        /// <summary>
        /// Static, so every instance of this function shares one buffer of Utils.ERROR_BUFFERS_SIZE
        /// bytes, reused on each evaluation.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioPoissonLambda";
         /// <summary>Constructor</summary>
        public LantarioPoissonLambda()
        {
            // Two required values (alpha, t) come first, then two optional ones (process_exists,
            // U). ConvertEmptyValueToZero = false passes empty cells to the Utils helpers as empty
            // instead of as 0.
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
        /// <summary>
        /// Volatile, so the cell is recalculated on every recalculation, not only when one of its
        /// arguments changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            double alpha = 0;
            if (Utils.coerce_to_double(parameters[0], ref alpha) == false) return "Error: alpha is not valid";
            double t = 0;
            if (Utils.coerce_to_double(parameters[1], ref t) == false) return "Error: t is not valid";
            // process_exists defaults to FALSE when only two arguments are given, and it reaches
            // the core as 1 or 0.
            bool bExists = false;
            if(parameters.Count > 2)
            {
                if(Utils.GetDefaultArgBool(parameters[2], ref bExists) == false)
                    return "Error: process_exists must be TRUE or FALSE";
            }
            // U stays -1 when the fourth argument is absent or missing, and that value goes to the
            // core unchanged.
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
            byte rslt = LantarioPoissonLambda_Core(out rc, alpha, t, bExists ? 1 : 0, ref U, -1, error_buffer);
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
