/*
 * Wraps a native probability routine as a DevExpress spreadsheet function over an x array with
 * alpha, beta, lambda and pi. An optional cumulative flag and optional bound and shift settings
 * follow these. Evaluate converts each argument in turn and stops at the first invalid one with an
 * error string as the cell value. Once all inputs are read it makes a single native call. It
 * returns that call's double on success, or the text left in the shared static error buffer when
 * the call returns 0.
 */
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra{
	public class LantarioZIDelaporteProb : ICustomFunction {
	
	/// <summary>
	/// The byte return is the success flag that Evaluate checks: 0 sends it to the error buffer,
	/// anything else to rc. The pointer arrays default to null, which is what the call without
	/// extended settings passes.
	/// </summary>
	[DllImport("ModelRisk_CoreForLIB.dll",CharSet=CharSet.Unicode)]
	public static extern byte LantarioZIDelaporteProb_Core(out double rc, Double[] x, int x_count, double alpha, double beta, double lambda, double pi, Int32[] pCumulative = null, Int32[] pBoundsMode = null, Double[] pMin = null, Double[] pMax = null, Double[] pShiftValue = null, byte[] error_bufer = null);
	
		ParameterInfo[] functionParameters;
		public LantarioZIDelaporteProb() {
			// Eight slots: x as an array, then alpha, beta, lambda and pi as required values, then
			// three optional values. Empty cells are not converted to zero, so the coercion
			// helpers see them as empty.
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
		string functionName = "LantarioZIDelaporteProb";
		
		public string Name { get { 
			return functionName;
		} }
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
		/// <summary>
		/// The five required arguments end here, so index 5 is where the cumulative flag is read
		/// and where CDistrExtendedParams starts.
		/// </summary>
		public static int BaseParametersCount = 5;
		/// <summary>
		/// This one static buffer serves every instance and every evaluation of this class. It is
		/// read only after a native call reports failure.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		bool IFunction.Volatile { get { return false; } }
		/// <summary>
		/// Parameters are validated strictly in order, and the message names the first one that
		/// failed.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
			CDistrExtendedParams pExtend = null;
			double[] x;
			int x_count;

			//reading x
			if( !CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
				
			//reading alpha
			double alpha = 0.0d;
			if( !Utils.coerce_to_double(parameters[1], ref alpha))
				return "Error: alpha is not valid";

			//reading beta
			double beta = 0.0d;
			if( !Utils.coerce_to_double(parameters[2], ref beta))
				return "Error: beta is not valid";

			//reading lambda
			double lambda = 0.0d;
			if( !Utils.coerce_to_double(parameters[3], ref lambda))
				return "Error: lambda is not valid";

			//reading pi
			double pi = 0.0d;
			if( !Utils.coerce_to_double(parameters[4], ref pi))
				return "Error: pi is not valid";
				
			
			//read arguments with default values
			bool pCumulative = false;
			
			// Example: with 6 arguments, only the cumulative flag at index 5 is read. With 7 or 8,
			// the bound settings are read as well. With exactly 5, the flag stays false.
			if( parameters.Count > BaseParametersCount)
			{
				//read cumulative
				if(!(Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref pCumulative)))
					return "Error: Cumulative is not valid";
			
				if( parameters.Count > BaseParametersCount + 1)
				{
					pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false);

					// A failure here returns the Error text gathered by CDistrExtendedParams
					// before any native work is done.
					if(!(pExtend.ReflectDistribBounds()))
						return pExtend.Error;
				}
			}
			// The boolean is marshalled as a single Int32 in an array: 1 means cumulative, 0 means
			// not.
			Int32[] pCumulative_buf = { pCumulative ? 1 : 0 }; 
			//calculation of the function
			byte result = 0;
			double rc = 0.0d;
			
			if(pExtend == null){
				result = LantarioZIDelaporteProb_Core(out rc, x, x_count, alpha, beta, lambda, pi, pCumulative_buf, null, null, null, null, error_buffer);			
			}
			else{	
				// The shift values go across only if UseShiftValue is true; otherwise null is
				// passed in that slot.
				result = LantarioZIDelaporteProb_Core(out rc, x, x_count, alpha, beta, lambda, pi, pCumulative_buf, pExtend.pBoundsMode, pExtend.pMin, pExtend.pMax, pExtend.UseShiftValue ? pExtend.pShift : null, error_buffer);			
				pExtend = null;
			}	
				// A zero result turns the error buffer into the returned string; otherwise the
				// computed rc is the cell value.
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
