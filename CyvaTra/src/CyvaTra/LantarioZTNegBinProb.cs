using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
	// Calculates the probability, given s successes and probability of a single success p, of having a value x, given that there has to have been at least one failure, i.e. x>0



	public class LantarioZTNegBinProb : ICustomFunction
    {
		/// <summary>
		/// The name does not change with culture; GetName returns this same field.
		/// </summary>
		private string functionName = "LantarioZTNegBinProb";
		///! Declares the imported procedure telling the marshaller how to pass parameters through	
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTNegBinProb_Core(out double rc, double[] x, int x_count, double s, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
		
		/// <summary>
		/// This buffer is static, so concurrent evaluations share it and can clobber each other's
		/// message.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	// short error message passed from C++
		/// <summary>
		/// ! minimum number of the function's arguments
		/// </summary>
		public static int BaseParametersCount = 3;
		private readonly ParameterInfo[] functionParameters;
		
		/// <summary>
		/// ! Initializes a new instance of the LantarioZTNegBinProb class.
		/// </summary>
		public LantarioZTNegBinProb()
        {
			// The order must match the indexes in Evaluate. Blank arguments are not turned into 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // x
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // s
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // p
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Cumulative
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Shift
			};
		}

        #region IFunction Members



		/// <summary>
		/// ! Gets the function name as it appears in the Formula Autocomplete list
		/// </summary>
		public string Name { get { return functionName; } }

		///! Gets a description of the function's parameters
		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		///! Gets the return type of the function
		ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

		///! Gets a value indicating whether the function is volatile, i.e. it must be recalculated whenever a dependent cell recalculates.
		bool IFunction.Volatile { get { return false; } }

		///! Performs the function logic and returns the result based on the function parameters passed in
		/// <param name="parameters">The parameters passed to the function</param> 
		/// <param name="context">Encapsulates the evaluation context</param> 
		/// <returns>The function evaluation result</returns> 
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			double[] x;
			int x_count;
			CDistrExtendedParams uniPLUS = null;
			// x can be a cell or a range, flattened to an array plus a count.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
			
			// s and p are only converted to double here; their validity is checked by the core.
			double s = 0.0;if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";

			double p = 0.0;if (!Utils.coerce_to_double(parameters[2], ref p)) return "Error: p is not valid";

			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// Cumulative is false unless it is given, and a value that cannot be read stops
				// the evaluation with an error.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount+1)
				{
					// Bounds and shift are parsed only when more than four arguments exist.
					uniPLUS = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!uniPLUS.ReflectDistribBounds()) return uniPLUS.Error;
				}
			}
			// The core expects the flag as an int array with one element, 1 or 0.
			int[] intCum = {(Cumulative!=false ? 1 : 0)};
		

			// finally, call the DLL routine:
			byte res = 0;
			double rc = 0;
			if (uniPLUS == null)
				res = LantarioZTNegBinProb_Core(out rc, x, x_count, s, p, intCum, null, null, null, null, error_buffer);
			else
			{
				// Without a supplied shift, null is passed so the distribution is not shifted.
				res = LantarioZTNegBinProb_Core(out rc, x, x_count, s, p, intCum, uniPLUS.pBoundsMode, uniPLUS.pMin, uniPLUS.pMax, uniPLUS.UseShiftValue? uniPLUS.pShift : null, error_buffer);
				uniPLUS = null;
			}

			// A result of 0 is a failure; the buffer's text becomes the cell value.
			if (res == 0) //error
				return Utils.ReturnErrorStr(ref error_buffer);
			
			return rc;
  
		}

		/// <summary>
		/// ! This method is invoked for every localization configured in an application.
		/// </summary>
		/// <param name="culture">The System.Globalization.CultureInfo object that represents the localization</param>
		/// <returns>The function name for the given localization</returns>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		
		#endregion
	}
}
