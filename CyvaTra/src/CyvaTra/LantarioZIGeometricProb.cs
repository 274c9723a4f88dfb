/*
 * Publishes a native probability routine as a DevExpress spreadsheet function taking an x array, p
 * and pi, then optional cumulative, bound and shift arguments. Evaluate reads x and the two
 * required values, returning an error string for the first invalid one. It then reads the optional
 * flag and settings and calls the native core once. The core's double is returned, or on failure
 * the message it wrote into the class's static error buffer.
 */
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra{
	public class LantarioZIGeometricProb : ICustomFunction {
	
	/// <summary>
	/// A return of 0 is treated as failure with the reason in the error buffer; otherwise rc
	/// carries the value. Unused bound and shift arrays are sent as null.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll",CharSet=CharSet.Unicode)]
	public static extern byte LantarioZIGeometricProb_Core(out double rc, Double[] x, int x_count, double p, double pi, Int32[] pCumulative = null, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, byte[] error_bufer = null);
	
		ParameterInfo[] functionParameters;
		public LantarioZIGeometricProb() {
			// Six slots: x as an array, p and pi as required values, then three optional values.
			// The first optional value is the cumulative flag and the others go to
			// CDistrExtendedParams. Empty cells stay empty instead of becoming 0.
			functionParameters = new ParameterInfo[] { 
				new ParameterInfo (ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Required){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
				new ParameterInfo (ParameterType.Value, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
			};
		}
		string functionName = "LantarioZIGeometricProb";
		
		public string Name { get { 
			return functionName;
		} }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// With three required arguments, index 3 holds the cumulative flag and is the offset
		/// passed to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 3;
		/// <summary>
		/// The buffer is static and shared by all instances of this class. It is filled by the
		/// native call and decoded only when that call returns 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		bool IFunction.Volatile { get { return false; } }
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams pExtend = null;
			double[] x;
			int x_count;

			//reading x
			if( !CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
				
			//reading p
			double p = 0.0d;
			if( !Utils.coerce_to_double(parameters[1], ref p))
				return "Error: p is not valid";

			//reading pi
			double pi = 0.0d;
			if( !Utils.coerce_to_double(parameters[2], ref pi))
				return "Error: pi is not valid";
				
			
			//read arguments with default values
			bool pCumulative = false;
			
			// Example: with 3 arguments, cumulative is false and no bounds are sent. With 4, only
			// the flag is read. With 5 or 6, the extended settings are also built.
			if( parameters.Count > BaseParametersCount)
			{
				//read cumulative
				if(!(Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative)))
					return "Error: Cumulative is not valid";
			
				if( parameters.Count > BaseParametersCount + 1)
				{
					pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// If the bounds are rejected, CDistrExtendedParams' Error text becomes the
					// result and the native core is skipped.
					if(!(pExtend.ReflectDistribBounds()))
						return pExtend.Error;
				}
			}
			// The flag crosses into native code as a one-element Int32 array, 1 or 0.
			Int32[] pCumulative_buf = { pCumulative ? 1 : 0 }; 
			//calculation of the function
			byte result = 0;
			double rc = 0.0d;
			
			if(pExtend == null){
				result = LantarioZIGeometricProb_Core(out rc, x, x_count, p, pi, pCumulative_buf, null, null, null, null, error_buffer);			
			}
			else{	
				// The shift array is included only when UseShiftValue is set; null otherwise.
				result = LantarioZIGeometricProb_Core(out rc, x, x_count, p, pi, pCumulative_buf, pExtend.pBoundsMode, pExtend.pMin, pExtend.pMax, pExtend.UseShiftValue ? pExtend.pShift : null, error_buffer);			
				pExtend = null;
			}	
				// On 0, the buffer text is returned as the cell value; any other result returns
				// rc.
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
