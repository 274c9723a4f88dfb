/*
 * Provides two volatile, single-cell spreadsheet functions that read a percentile of a tracked
 * value through the native LantarioSimPercentile_LIBCore entry. Both classes parse their arguments
 * the same way: a tracked value or reference, a required percentile, and an optional simulation
 * ID. After parsing, each resolves the calling cell's reference. LantarioSimPercentileD passes 1
 * minus the given percentile to the same native entry, so it reads the distribution from the
 * opposite end. Each class keeps its own static error buffer, shared by its instances, which
 * ReturnErrorStr turns into the cell's text on failure.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;



namespace CyvaTra
{
public class LantarioSimPercentile: ICustomFunction
	{

		/// <summary>
		/// p is the percentile to look up. SaveDataOnly is always passed as 0 in this file. A
		/// return of 1 means rc holds the result.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint="LantarioSimPercentile_LIBCore")]
		public static extern byte LantarioSimPercentile_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data, double p, int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0, int SaveDataOnly = 0); 

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private readonly ParameterInfo[] functionParameters;
		private string functionName    = "LantarioSimPercentile";
		public static int BaseParametersCount = 2;

		public LantarioSimPercentile():base() 
        {
			// The value and the percentile are read on every call. The third argument is read only
			// when present and holds a simulation ID. Empty cells are not converted to 0.
			functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                                        new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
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
                return "Error: LantarioSimPercentile cannot be used as an array function";
           
            string strVarRef = "";
            double data = double.NaN;
            double percentile = double.NaN;
            int bValidData = 1;

            // A range supplies its A1 reference as strVarRef and its value as data. Failed
            // coercion sets bValidData to 0, and an exception leaves strVarRef empty and data NaN.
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

            // Unlike the first argument, the percentile must coerce. A false result and a thrown
            // exception both end with the same error text. The value itself is passed on
            // unchanged, with no range check here.
            try
            {
                if (!Utils.coerce_to_double(parameters[1], ref percentile))
                {
                    return "Error: percentile value is not valid";
                }
            }
            catch
            {
                return "Error: percentile value is not valid";
            }


            // Without a third argument, idSim stays -1 and AllSimuls stays 1. A valid ID, such as
            // 5.0, gives idSim 5 and AllSimuls 0. Values like 0 or 1.5 return the error text.
            int idSim = -1;            
            int AllSimuls = 1;
                
            if (parameters.Count > 2)
            {
                try
                {
                    double tmp = -1;
                    if (!Utils.coerce_to_double(parameters[2], ref tmp))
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
            // error_len is passed as 200 and SaveDataOnly as 0.
            byte b = LantarioSimPercentile_LIBCore(out rc_, strFncRef,  strVarRef, bValidData, data, percentile, idSim, AllSimuls, error_buffer, 200, 0);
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


      /// <summary>
      /// A second function that shares LantarioSimPercentile's native entry but reverses the
      /// percentile before the call.
      /// </summary>
      public class LantarioSimPercentileD : ICustomFunction
        {
           
            private readonly ParameterInfo[] functionParameters;
            private string functionName = "LantarioSimPercentileD";
            

            public LantarioSimPercentileD() : base()
            {
                // It takes the same three arguments as LantarioSimPercentile: value, required
                // percentile and optional simulation ID.
                functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                                        new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false},
                                                        new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Lazy) { ConvertEmptyValueToZero = false}
                                                        };
            }


            public string Name
            {
                get
                {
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

                if (1 != Utils.GetOutputCellsCount(ref context))
                    return "Error: LantarioSimPercentileD cannot be used as an array function";

                string strVarRef = "";
                double data = double.NaN;
                double percentile = double.NaN;
                int bValidData = 1;

                // The tracked value is parsed exactly as in LantarioSimPercentile. An empty or
                // non-numeric value sets bValidData to 0 rather than ending the call.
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

                try
                {
                    if (!Utils.coerce_to_double(parameters[1], ref percentile))
                    {
                        return "Error: percentile value is not valid";
                    }
                }
                catch
                {
                    return "Error: percentile value is not valid";
                }


                // The simulation ID defaults to -1 with AllSimuls 1. It switches to a specific ID
                // only after the same three checks succeed.
                int idSim = -1;
                int AllSimuls = 1;

                if (parameters.Count > 2)
                {
                    try
                    {
                        double tmp = -1;
                        if (!Utils.coerce_to_double(parameters[2], ref tmp))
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
           
                // The percentile is mirrored before the call: 0.25 becomes 0.75 and 0.9 becomes
                // roughly 0.1. Inputs outside 0 to 1 are mirrored just the same, so 1.5 becomes
                // -0.5.
                double NewPercentile = 1 - percentile;
                // The call is qualified with LantarioSimPercentile, but the unqualified
                // error_buffer resolves to this class's own static field. Its text is also what
                // ReturnErrorStr reads below.
                byte b = LantarioSimPercentile.LantarioSimPercentile_LIBCore(out rc_, strFncRef, strVarRef, bValidData, data, NewPercentile, idSim, AllSimuls, error_buffer, 200, 0);
                if (b == (byte)1)     //no error
                    return rc_;
                else
                    return Utils.ReturnErrorStr(ref error_buffer);
            }






            string IFunction.GetName(CultureInfo culture)
            {
                return functionName;
            }






            /// <summary>
            /// Separate from LantarioSimPercentile's buffer, so the two functions do not share
            /// error text.
            /// </summary>
            static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
            public static int BaseParametersCount = 2;

        }
}
