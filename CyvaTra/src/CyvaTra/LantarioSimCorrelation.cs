/*
 * Implements the volatile single-cell spreadsheet function LantarioSimCorrelation(data1, data2,
 * type, [idSimul]). It passes two variables' current values, each with its A1 address when given
 * as a cell reference, plus a correlation type and a simulation choice to a native routine, and
 * returns its number. Both data arguments are read the same way, and an unreadable value only
 * clears that variable's own validity flag. The type and simulation ID are checked strictly and
 * return error text. The formula cell's reference is resolved last and sent with everything else
 * in one native call, whose failures are read from the class's static error buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioSimCorrelation : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success with the result in rc. Each variable travels as address, validity
        /// flag and value, in that order, so the argument order here must match the export.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",EntryPoint = "LantarioSimCorrelation_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSimCorrelation_LIBCore(out double rc, string strFncRef,
            string strVarRef1, int bValidData1, double data1,
            string strVarRef2,int bValidData2, double data2,
            int TypeOfCorrelation,
            int idSimul, int AllSimuls, 
            byte[] error_buffer = null, int error_len = 0);

        private string functionName = "LantarioSimCorrelation";

        /// <summary>
        /// Four value parameters, the last optional; blanks are kept as blanks rather than 0.
        /// </summary>
        public LantarioSimCorrelation()
        {
            //LantarioSimCorrelation(data1, data2, type, [idSimul])
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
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

            // Only one number comes back, so use across a multi-cell range is refused.
            if (1 != output_count) return "Error: LantarioSimCorrelation cannot be used as an array function";

            string strVarRef1 = "";
            string strVarRef2 = "";
            double varData1 = double.NaN;
            double varData2 = double.NaN;
	        int bValidData1 = 1;
            int bValidData2 = 1;

            // -1 with AllSimuls = 1 means all simulations until a valid ID is parsed.
            int idSimul = -1, AllSimuls = 1;
            bool bType = false; //0-linear, 1- rank
	        int rc, rc_y;
            double rsimul, rc_v;
            byte bres;
            int Type_Correlation;

            //Validate var 1
            if (parameters[0].IsRange)
            {
                // For variable 1, a reference sends its address and its value. A non-numeric value
                // sets bValidData1 = 0, but evaluation continues.
                try
                {
                    strVarRef1=parameters[0].RangeValue.GetReferenceA1();
	                if (!Utils.coerce_to_double(parameters[0].RangeValue.Value,ref varData1)) 
                    {
                        bValidData1 = 0;
                    }
                }
                catch {}
            }
            else //number
            {
                if (!Utils.coerce_to_double(parameters[0],ref varData1)) 
                {
                    bValidData1 = 0;
                }
            }
            //Validate var 2
             if (parameters[1].IsRange)
            {
                // Variable 2 follows the same rules with its own address, value and flag, so one
                // bad input does not hide the other.
                try
                {
                    strVarRef2 = parameters[1].RangeValue.GetReferenceA1();
	                if (!Utils.coerce_to_double(parameters[1].RangeValue.Value,ref varData2)) 
                    {
                        bValidData2 = 0;
                    }
                }
                catch {}
            }
            else //number
            {
                if (!Utils.coerce_to_double(parameters[1],ref varData2)) 
                {
                    bValidData2 = 0;
                }
            }

            //Type of correlation
            if (parameters.Count > 2)
            {
                // If GetDefaultArgBool rejects the argument, the error text is returned; otherwise
                // bType holds the choice, starting from false.
                if(!Utils.GetDefaultArgBool(parameters[2],ref bType)) 
                {
                return "Error: Type must be 0 or 1";
            }
            }
            
            //Simulation ID if needed
            if (parameters.Count > 3) //Simulation ID
            {
                // For example, 5 gives idSimul = 5 and AllSimuls = 0, while 0 or a failed integer
                // check returns the error. An exception keeps -1 and all simulations.
                try
                {
                    rsimul = -1;
                    if (!Utils.coerce_to_double(parameters[3],ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    if (!(1 == Utils.round_if_its_integer_core(ref rsimul))) return $"Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)rsimul;
                    if(idSimul<1) return $"Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch {}
            }

            //Outputs
            if (!Utils.GetTopLeftOutputCell(out to_return1, out rc, out rc_y, ref context))
            {
                return "Error: invalid reference";
            }

            // The native side takes an int, so true maps to 1 (rank) and false to 0 (linear).
            Type_Correlation = bType ? 1 : 0;
            // to_return1, the formula cell's reference, goes in as strFncRef; rc_v is read only if
            // bres is 1.
            bres = LantarioSimCorrelation_LIBCore(out rc_v,to_return1,
                strVarRef1,bValidData1,varData1,
                strVarRef2,bValidData2,varData2,
                Type_Correlation,
                idSimul,AllSimuls,
                error_buffer, 200);
                
                if (1 == bres)
                {
                    return rc_v;
                }
                else
                {
                    // On native failure, the message in the shared error_buffer is returned as
                    // text.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
