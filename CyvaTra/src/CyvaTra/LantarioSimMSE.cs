/*
 * Exposes a volatile, single-cell spreadsheet function to DevExpress. The function passes one
 * tracked value and an optional simulation ID to the native LantarioSimMSE_LIBCore entry and
 * returns the double it produces. Evaluate checks the output area first. It then reads the first
 * argument's reference and value, validates the ID, resolves the calling cell's reference and
 * makes the native call. The static error_buffer is shared by every instance of the class. The
 * native side writes failure text into it, and Utils.ReturnErrorStr turns that text into the cell
 * result.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;



namespace CyvaTra
{
public class LantarioSimMSE: ICustomFunction
	{

		/// <summary>
		/// A return of 1 means rc holds the result. Any other byte means the failure text is in
		/// error_buffer. bValidData and AllSimuls are passed as 0/1 flags.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="LantarioSimMSE_LIBCore")]
		public static extern byte LantarioSimMSE_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0); 

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName    = "LantarioSimMSE";
		public static int BaseParametersCount = 2;

		public LantarioSimMSE():base() 
        {
			// Empty cells are not turned into 0. An empty first argument can therefore fail
			// coercion and be reported with bValidData 0, rather than being read as zero.
			functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                                        new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Lazy) { ConvertEmptyValueToZero = false}                                                        
		                                                };
		}
        
		
		public string Name 
		{
			get {
				return functionName;
			}
		}

        
		ParameterInfo[] IFunction.Parameters 
		{
			get { return functionParameters; }
		}
        
		ParameterType IFunction.ReturnType 
		{
			get { return ParameterType.Scalar; }
		}


		bool IFunction.Volatile { get { return true; } }

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) 
		{

            if (1 != Utils.GetOutputCellsCount( ref context))
                return "Error: LantarioSimMSE cannot be used as an array function";
           
            string strVarRef = "";
            double data = double.NaN;
            int bValidData = 1;

            // A range argument supplies both its A1 reference, which names the tracked variable
            // for the native side, and its current value. If reading it throws, strVarRef stays
            // empty, data stays NaN and bValidData stays 1.
            if (parameters[0].IsRange)
            {
                try
                {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();
                    if (!Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data))
                    {
                        bValidData = 0;
                    }
                }
                catch
                {

                }
            }
            else
            {
                if (!Utils.coerce_to_double(parameters[0], ref data))
                {
                    bValidData = 0;
                }
            }


            // With no second argument, idSim 1 and AllSimuls 1 are passed. AllSimuls drops to 0
            // only once an ID passes all three checks. For example, 3.0 gives idSim 3, while 0 or
            // 2.5 return the error text.
            int idSim = 1;            
            int AllSimuls = 1;
                
            if (parameters.Count > 1)
            {
                try
                {
                    double tmp = -1;
                    if (!Utils.coerce_to_double(parameters[1], ref tmp))
                        return "Error: Simulation ID must be a valid integer >0";
                    if (1 != Utils.round_if_its_integer_core(ref tmp, 1e-10))
                        return "Error: Simulation ID must be a valid integer >0";
                    idSim = (int)tmp;
                    if (idSim < 1)
                        return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {

                }
            }



            int col, rw;
            string strFncRef;
            
            if (!Utils.GetTopLeftOutputCell(out strFncRef, out col, out rw, ref context))
            {
                return "Error: invalid reference";
            }
            
            double rc_;
            // error_len is passed as 200, and the buffer is reused across every call of this
            // class.
            byte b = LantarioSimMSE_LIBCore(out rc_, strFncRef,  strVarRef, bValidData, data, idSim, AllSimuls, error_buffer, 200);
            if (b == (byte)1)     //no error
                return rc_;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }



        	string IFunction.GetName(CultureInfo culture) 
		{
			return functionName;
		}





    }
}
