/*
 * Implements the volatile single-cell spreadsheet function LantarioSimCVARp(data, p, [idSimul]).
 * It sends one variable's current value, a percentile value and the simulation choice to a native
 * routine and returns the number it produces. Evaluate refuses array use, then gathers the
 * variable's value and A1 address and validates p and the optional simulation ID. It then resolves
 * the formula cell's own reference and makes one native call. Failures come back as text from the
 * class's static error buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{

    public class LantarioSimCVARp : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success with the result in rc. SaveDataOnly selects the mode listed in the
        /// trailing comment, and Evaluate always passes 0.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",EntryPoint = "LantarioSimCVARp_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSimCVARp_LIBCore(out double rc, string strFncRef,
            string strVarRef, int bValidData, double data, double p,
            int idSimul, int AllSimuls,
            byte[] error_buffer = null, int error_len = 0,
            int SaveDataOnly = 0); //0=simulation data values, 1-Return values only, 2-create unique ID and Return values only

        private string functionName = "LantarioSimCVARp";

        /// <summary>
        /// The third parameter is optional, and blank cells are passed as blanks rather than 0.
        /// </summary>
        public LantarioSimCVARp()
        {
            //LantarioSimCVARp(data, p)
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public static int BaseParametersCount = 2;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string to_return1;
            int output_count = Utils.GetOutputCellsCount(ref context);

            // The result is a single number, so a multi-cell array formula is refused up front.
            if (1 != output_count) return "Error: LantarioSimCVARp cannot be used as an array function";

            string strVarRef = "";
            double varData = double.NaN;
	        int bValidData = 1;
            double p = double.NaN;
            // idSimul = -1 together with AllSimuls = 1 means all simulations; a valid ID replaces
            // both.
            int idSimul = -1, AllSimuls = 1;
	        int rc, rc_y;
            double rc_v;
            byte bres;

	        //Validate data
            if (parameters[0].IsRange)
            {
                // A cell reference supplies both its A1 address and its value. A non-numeric value
                // clears bValidData but does not stop the call.
                try{
                    strVarRef=parameters[0].RangeValue.GetReferenceA1();
	                if (!Utils.coerce_to_double(parameters[0].RangeValue.Value,ref varData)) 
                    {
                        bValidData = 0;
                    }
                }
                catch {}
            }
            else //number
            {
                if (!Utils.coerce_to_double(parameters[0],ref varData)) 
                {
                    bValidData = 0;
                }
            }

	        //Validate p
            if (parameters.Count > 1)
            {
                // Here p is only checked for being numeric, and no range check is made on it. An
                // exception while coercing is reported as the same error.
                try
                {
                    //simple
                    if (!Utils.coerce_to_double(parameters[1],ref p)) 
                    {
                        return "Error: percentile value is not valid";
                    }
                }
                catch {return "Error: percentile value is not valid";}
            }

            //Simulation ID if needed
            if (parameters.Count > 2) //Simulation ID
            {
                // For example, 2 gives idSimul = 2 and AllSimuls = 0, while 0 or a failed integer
                // check returns the error text. An exception keeps the all-simulations defaults.
                try
                {
                    double rsimul = -1;
                    if (!Utils.coerce_to_double(parameters[2],ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    if (!(1 == Utils.round_if_its_integer_core(ref rsimul))) return $"Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)rsimul;
                    if(idSimul<1) return $"Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch {}
            }

            //Get cell ref
            if (!Utils.GetTopLeftOutputCell(out to_return1, out rc, out rc_y, ref context))
            {
                return "Error: invalid reference";
            }

            // to_return1, the formula cell's reference, goes in as strFncRef; rc and rc_y from the
            // lookup are unused. rc_v is meaningful only when bres is 1.
            bres = LantarioSimCVARp_LIBCore(out rc_v,to_return1,strVarRef,bValidData,varData,p,
                idSimul,AllSimuls,
                error_buffer, 200, 0);
            
            if (1 == bres)
            {
                return rc_v;
            }
            else
            {
                // Otherwise the native message in the shared error_buffer becomes the cell's text.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
}

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
