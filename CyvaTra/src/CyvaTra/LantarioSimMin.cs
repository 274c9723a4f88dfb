/*
 * Registers a volatile, single-cell spreadsheet function with DevExpress that forwards one tracked
 * value to the native LantarioSimMin_LIBCore entry and returns the double it computes. Evaluate
 * first rejects multi-cell output. It then collects the first argument's A1 reference and numeric
 * value and checks the optional simulation ID. Next it looks up the calling cell's reference
 * before making the native call. Failure text comes back through the static error_buffer, which
 * every instance of the class shares and which Utils.ReturnErrorStr converts into the cell's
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
public class LantarioSimMin: ICustomFunction
	{

		/// <summary>
		/// rc carries the result only when the call returns 1. Any other return means error_buffer
		/// holds the message.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="LantarioSimMin_LIBCore")]
		public static extern byte LantarioSimMin_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0); 

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName    = "LantarioSimMin";
		public static int BaseParametersCount = 2;

		public LantarioSimMin():base() 
        {
			// ConvertEmptyValueToZero is false, so an empty first argument is not silently read as
			// 0. It can fail coercion and is then sent with bValidData 0.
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
                return "Error: LantarioSimMin cannot be used as an array function";
           
            string strVarRef = "";
            double data = double.NaN;
            int bValidData = 1;

            // For a range argument, the A1 reference identifies the variable to the native side
            // and the cell value becomes data. An exception leaves strVarRef empty and data NaN,
            // with bValidData still 1.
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


            // Unless a second argument passes every check, idSim 1 with AllSimuls 1 is passed. A
            // valid ID, such as 4.0, gives idSim 4 and AllSimuls 0. Non-integers or values below 1
            // return the error text.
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
            // The length passed is 200, and the same static buffer serves every evaluation.
            byte b = LantarioSimMin_LIBCore(out rc_, strFncRef,  strVarRef, bValidData, data, idSim, AllSimuls, error_buffer, 200);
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
