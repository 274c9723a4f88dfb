using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
	// Calculates the probability of x given that it is Geometric distributed with parameter p, but conditioned on it being>0


	public class LantarioZTGeometricProb : ICustomFunction
    {
		/// <summary>
		/// The formula name is the same for every culture, since GetName returns this field
		/// unchanged.
		/// </summary>
		private string functionName = "LantarioZTGeometricProb";
		///! Declares the imported procedure telling the marshaller how to pass parameters through	
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTGeometricProb_Core(out double rc, double[] x, int x_count, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
		
		/// <summary>
		/// One buffer is shared by every call of this function, so two evaluations running at once
		/// could overwrite each other's error text.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	// short error message passed from C++
		/// <summary>
		/// ! minimum number of the function's arguments
		/// </summary>
		public static int BaseParametersCount = 2;
		private readonly ParameterInfo[] functionParameters;
		
		/// <summary>
		/// ! Initializes a new instance of the LantarioZTGeometricProb class.
		/// </summary>
		public LantarioZTGeometricProb()
        {
			// The order here must match the indexes read in Evaluate. Empty cells are not turned
			// into zero, so a blank argument is not read as a value of 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // x
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // p
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Cumulative
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } // Shift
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
			// x may be a single value or a range; the native core receives the flat array together
			// with its length.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
			
			double p = 0.0;if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";

			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// Cumulative is read only when it is supplied, and defaults to false, which gives
				// the plain probability.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount+1)
				{
					// Bounds and shift are parsed only when at least one argument follows
					// Cumulative. Their reading starts at the same base index as Cumulative.
					uniPLUS = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!uniPLUS.ReflectDistribBounds()) return uniPLUS.Error;
				}
			}
			// The core takes the flag as a one-element int array: 1 for cumulative, 0 otherwise.
			int[] intCum = {(Cumulative!=false ? 1 : 0)};
		

			// finally, call the DLL routine:
			byte res = 0;
			double rc = 0;
			if (uniPLUS == null)
				res = LantarioZTGeometricProb_Core(out rc, x, x_count, p, intCum, null, null, null, null, error_buffer);
			else
			{
				// Shift is passed only when it was supplied; otherwise null tells the core to
				// apply no shift.
				res = LantarioZTGeometricProb_Core(out rc, x, x_count, p, intCum, uniPLUS.pBoundsMode, uniPLUS.pMin, uniPLUS.pMax, uniPLUS.UseShiftValue? uniPLUS.pShift : null, error_buffer);
				uniPLUS = null;
			}

			// A zero return means failure, and the cell then shows the text the core wrote into
			// the error buffer.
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
