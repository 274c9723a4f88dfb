/*
 * Turns a native probability routine into a DevExpress spreadsheet function over an x array, S, D,
 * M and pi, followed by an optional cumulative flag and optional bound and shift values. Evaluate
 * coerces the inputs in order and returns an error string for the first one that is invalid. It
 * then reads the optional arguments and makes one native call. It returns the resulting double,
 * or, when the call returns 0, the message stored in the class's static error buffer.
 */
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra{
	public class LantarioZIInvHypergeoProb : ICustomFunction {
	
	/// <summary>
	/// The byte result is a success flag: 0 leads Evaluate to read the error buffer, any other
	/// value to return rc. Bound and shift arrays are null when no extended arguments were given.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll",CharSet=CharSet.Unicode)]
	public static extern byte LantarioZIInvHypergeoProb_Core(out double rc, Double[] x, int x_count, double s, double d, double m, double pi, Int32[] pCumulative = null, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, byte[] error_bufer = null);
	
		ParameterInfo[] functionParameters;
		public LantarioZIInvHypergeoProb() {
			// Eight slots: x as an array, S, D, M and pi as required values, then three optional
			// values. The first optional value is the cumulative flag and the others feed
			// CDistrExtendedParams. Empty cells are passed as empty, not 0.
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
		string functionName = "LantarioZIInvHypergeoProb";
		
		public string Name { get { 
			return functionName;
		} }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// The count of required arguments, which also places the cumulative flag at index 5 and
		/// sets the offset given to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 5;
		/// <summary>
		/// The buffer is static, so every instance of this class shares it. The native call writes
		/// the failure reason here, and it is decoded only when the call returns 0.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		bool IFunction.Volatile { get { return false; } }
		/// <summary>
		/// Each argument is checked in order, and the first invalid one ends evaluation with a
		/// message naming it.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams pExtend = null;
			double[] x;
			int x_count;

			//reading x
			if( !CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
				
			//reading S
			double S = 0.0d;
			if( !Utils.coerce_to_double(parameters[1], ref S))
				return "Error: s is not valid";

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
			
			// Example: with 5 arguments, the flag stays false and no bounds are sent. With 6, only
			// cumulative is read. With 7 or 8, the bound and shift settings are read as well.
			if( parameters.Count > BaseParametersCount)
			{
				//read cumulative
				if(!(Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative)))
					return "Error: Cumulative is not valid";
			
				if( parameters.Count > BaseParametersCount + 1)
				{
					pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// A bounds failure returns the Error string collected by CDistrExtendedParams
					// and skips the native core.
					if(!(pExtend.ReflectDistribBounds()))
						return pExtend.Error;
				}
			}
			// The native code expects the flag as a one-element Int32 array, set to 1 for
			// cumulative and 0 otherwise.
			Int32[] pCumulative_buf = { pCumulative ? 1 : 0 }; 
			//calculation of the function
			byte result = 0;
			double rc = 0.0d;
			
			if(pExtend == null){
				result = LantarioZIInvHypergeoProb_Core(out rc, x, x_count, S, D, M, pi, pCumulative_buf, null, null, null, null, error_buffer);			
			}
			else{	
				// The shift array is passed only if UseShiftValue is set; otherwise null goes in
				// that slot.
				result = LantarioZIInvHypergeoProb_Core(out rc, x, x_count, S, D, M, pi, pCumulative_buf, pExtend.pBoundsMode, pExtend.pMin, pExtend.pMax, pExtend.UseShiftValue ? pExtend.pShift : null, error_buffer);			
				pExtend = null;
			}	
				// On a 0 result, the buffer's text becomes the cell value; otherwise rc does.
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
