/*
 * Exposes a native probability routine as a DevExpress spreadsheet function that takes an x array
 * plus n, p and pi, and optional cumulative and bound arguments. Evaluate reads each argument in
 * order and returns an error string at the first one that fails. It then builds any optional
 * settings and calls the native core once. The result is either the double it produced or the
 * message it wrote into the class's static error buffer.
 */
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra{
	public class LantarioZIBinomialProb : ICustomFunction {
	
	/// <summary>
	/// Evaluate treats a return of 0 as failure and reads the message from the error buffer; any
	/// other value means rc holds the result. The bound and shift arrays are null when no extended
	/// arguments were given.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll",CharSet=CharSet.Unicode)]
	public static extern byte LantarioZIBinomialProb_Core(out double rc, Double[] x, int x_count, double n, double p, double pi, Int32[] pCumulative = null, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, byte[] error_bufer = null);
	
		ParameterInfo[] functionParameters;
		public LantarioZIBinomialProb() {
			// Seven slots in order: x as an array, then n, p and pi as required values, then three
			// optional values. The first optional value is the cumulative flag; the rest are read
			// by CDistrExtendedParams. ConvertEmptyValueToZero = false passes empty cells through
			// as empty rather than as 0.
			functionParameters = new ParameterInfo[] { 
				new ParameterInfo (ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
			};
		}
		string functionName = "LantarioZIBinomialProb";
		
		public string Name { get { 
			return functionName;
		} }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// This is the number of required arguments. It is also the index of the cumulative
		/// argument and the offset handed to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 4;
		/// <summary>
		/// The buffer is static, so every instance of this class shares it. The native call writes
		/// its message here, and ReturnErrorStr reads it back only when the call returns 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		bool IFunction.Volatile { get { return false; } }
		/// <summary>
		/// Checks run in argument order, so an invalid x is reported even if later arguments are
		/// also bad.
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

			//reading p
			double p = 0.0d;
			if( !Utils.coerce_to_double(parameters[2], ref p))
				return "Error: p is not valid";

			//reading pi
			double pi = 0.0d;
			if( !Utils.coerce_to_double(parameters[3], ref pi))
				return "Error: pi is not valid";
				
			
			//read arguments with default values
			bool pCumulative = false;
			
			// Example: with exactly 4 arguments, cumulative stays false and no bounds are sent.
			// With 5, only index 4 is read as the flag. With 6 or 7, CDistrExtendedParams is also
			// built.
			if( parameters.Count > BaseParametersCount)
			{
				//read cumulative
				if(!(Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative)))
					return "Error: Cumulative is not valid";
			
				if( parameters.Count > BaseParametersCount + 1)
				{
					pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// If the bounds cannot be reflected, the object's own Error text is returned
					// and the native code is never called.
					if(!(pExtend.ReflectDistribBounds()))
						return pExtend.Error;
				}
			}
			// The native side receives the flag as a one-element Int32 array holding 1 for
			// cumulative and 0 otherwise.
			Int32[] pCumulative_buf = { pCumulative ? 1 : 0 }; 
			//calculation of the function
			byte result = 0;
			double rc = 0.0d;
			
			if(pExtend == null){
				result = LantarioZIBinomialProb_Core(out rc, x, x_count, N, p, pi, pCumulative_buf, null, null, null, null, error_buffer);			
			}
			else{	
				// The shift array is passed only when UseShiftValue is set; otherwise it is null,
				// as in the plain call above.
				result = LantarioZIBinomialProb_Core(out rc, x, x_count, N, p, pi, pCumulative_buf, pExtend.pBoundsMode, pExtend.pMin, pExtend.pMax, pExtend.UseShiftValue ? pExtend.pShift : null, error_buffer);			
				pExtend = null;
			}	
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
