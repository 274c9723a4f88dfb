/*
 * Implements the volatile single-cell spreadsheet function LantarioSimCofV(data, [idSimul]). It
 * passes one variable's current value, its address when given as a cell reference, and the
 * simulation choice to a native routine, and returns the number it computes. The steps run in a
 * fixed order: refuse array use, read the data, parse the optional ID, resolve the formula cell's
 * reference, then call LantarioSimCofV_LIBCore once. A failed call returns the message the native
 * side wrote into the shared static error buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioSimCofV : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success with the value in rc; any other byte means error_buffer holds a
        /// message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",EntryPoint = "LantarioSimCofV_LIBCore", CharSet = System.Runtime.InteropServices.CharSet.Unicode, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public static extern byte LantarioSimCofV_LIBCore(out double rc, string strFncRef,
            string strVarRef, int bValidData, double data, 
            int idSimul, int AllSimuls,
            byte[] error_buffer = null, int error_len = 0);

        private string functionName = "LantarioSimCofV";

        /// <summary>
        /// The data is required and the simulation ID optional; blanks are not turned into 0.
        /// </summary>
        public LantarioSimCofV()
        {
            //LantarioSimCofV(data)
            this.functionParameters = new ParameterInfo[] {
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

            // One cell only, because the native routine yields a single number.
            if (1 != output_count) return "Error: LantarioSimCofV cannot be used as an array function";

            string strVarRef = "";
            double varData = double.NaN;
	        int bValidData = 1;
            // The default idSimul here is 1, together with AllSimuls = 1 meaning all simulations.
            int idSimul = 1, AllSimuls = 1;
            int rc, rc_y;
            double rc_v;
            byte bres;

	        //Validate data
            if (parameters[0].IsRange)
            {
                // A cell reference sends both its A1 address and its value. A value that does not
                // coerce only clears bValidData, so the native routine still runs.
                try{
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();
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

            //Simulation ID if needed
            if (parameters.Count > 1) //Simulation ID
            {
                // For example, 4 gives idSimul = 4 and AllSimuls = 0, while 0 or a failed integer
                // check returns the error text. An exception is swallowed and the defaults stay.
                try
                {
                    double rsimul = -1;
                    if (!Utils.coerce_to_double(parameters[1], ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref rsimul)) return $"Error: Simulation ID must be a valid integer >0";
                    idSimul = (int)rsimul;
                    if(idSimul<1) return $"Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch{}
            }

            //Get cell ref
            if (!Utils.GetTopLeftOutputCell(out to_return1, out rc, out rc_y, ref context))
            {
                return "Error: invalid reference";
            }

            // to_return1, the formula cell's own reference, is passed as strFncRef; rc and rc_y
            // from the lookup are unused.
            bres = LantarioSimCofV_LIBCore(out rc_v,to_return1,strVarRef,bValidData,varData,
                idSimul,AllSimuls,
                error_buffer, 200);

            if (1 == bres)
            {
                return rc_v;
            }
            else
            {
                // On native failure, the text in the shared error_buffer is returned to the cell.
                return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
