/*
 * Makes a native probability routine callable as a DevExpress spreadsheet function, with an x
 * array, N, D, M and pi required and three optional trailing values. Evaluate coerces the
 * arguments in order and returns an error string as soon as one cannot be read. It then picks up
 * the cumulative flag and, if more values were given, the bound and shift settings. A single
 * native call follows, and Evaluate returns its double or, when it reports failure, the message in
 * the class's static error buffer.
 */
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra{
	public class LantarioZIHypergeoProb : ICustomFunction {
	
	/// <summary>
	/// Evaluate reads a byte of 0 as failure and takes the reason from the error buffer; any other
	/// value means rc is the answer. Bound and shift arrays may be null.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll",CharSet=CharSet.Unicode)]
	public static extern byte LantarioZIHypergeoProb_Core(out double rc, Double[] x, int x_count, double n, double d, double m, double pi, Int32[] pCumulative = null, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, byte[] error_bufer = null);
	
		ParameterInfo[] functionParameters;
		public LantarioZIHypergeoProb() {
			// Eight slots: x as an array, then N, D, M and pi as required values, then three
			// optional values. The first optional value is cumulative and the remaining ones are
			// read by CDistrExtendedParams. Empty cells are not turned into 0.
			functionParameters = new ParameterInfo[] { 
				new ParameterInfo (ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
			};
		}
		string functionName = "LantarioZIHypergeoProb";
		
		public string Name { get { 
			return functionName;
		} }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// Five required arguments, so the cumulative flag sits at index 5 and CDistrExtendedParams
		/// is given 5 as its starting offset.
		/// </summary>
		public static int BaseParametersCount = 5;
		/// <summary>
		/// There is one static buffer per class, shared by all instances. The native call writes
		/// into it, and it is read only after a 0 result.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		bool IFunction.Volatile { get { return false; } }
		/// <summary>
		/// Validation follows argument order, and each failure returns straight away with its own
		/// message.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams pExtend = null;
			double[] x;
			int x_count;

			//reading x
			if( !CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
				
			//reading N
			double N = 0.0d;
			if( !Utils.coerce_to_double(parameters[1], ref N))
				return "Error: n is not valid";

			//reading D
			double D = 0.0d;
			if( !Utils.coerce_to_double(parameters[2], ref D))
				return "Error: d is not valid";

			//reading M
			double M = 0.0d;
			if( !Utils.coerce_to_double(parameters[3], ref M))
				return "Error: m is not valid";

			//reading pi
			double pi = 0.0d;
			if( !Utils.coerce_to_double(parameters[4], ref pi))
				return "Error: pi is not valid";
				
			
			//read arguments with default values
			bool pCumulative = false;
			
			// Example: with exactly 5 arguments, cumulative is false and no bounds are passed.
			// With 6, index 5 is read as the flag. With 7 or 8, the extended settings are built
			// too.
			if( parameters.Count > BaseParametersCount)
			{
				//read cumulative
				if(!(Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative)))
					return "Error: Cumulative is not valid";
			
				if( parameters.Count > BaseParametersCount + 1)
				{
					pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// When the bounds fail to reflect, the Error text from CDistrExtendedParams is
					// returned and no native call is made.
					if(!(pExtend.ReflectDistribBounds()))
						return pExtend.Error;
				}
			}
			// The flag is sent as a one-element Int32 array containing 1 for cumulative or 0
			// otherwise.
			Int32[] pCumulative_buf = { pCumulative ? 1 : 0 }; 
			//calculation of the function
			byte result = 0;
			double rc = 0.0d;
			
			if(pExtend == null){
				result = LantarioZIHypergeoProb_Core(out rc, x, x_count, N, D, M, pi, pCumulative_buf, null, null, null, null, error_buffer);			
			}
			else{	
				// Only when UseShiftValue is true is the shift array passed; otherwise that slot
				// is null.
				result = LantarioZIHypergeoProb_Core(out rc, x, x_count, N, D, M, pi, pCumulative_buf, pExtend.pBoundsMode, pExtend.pMin, pExtend.pMax, pExtend.UseShiftValue ? pExtend.pShift : null, error_buffer);			
				pExtend = null;
			}	
				// A 0 result yields the buffer's message as the cell value; any other result
				// yields rc.
				if(result == 0)
					return Utils.ReturnErrorStr(ref error_buffer);
				else
					return rc;
		}

		string IFunction.GetName(CultureInfo culture) {
			return functionName;
		}
	}
}
