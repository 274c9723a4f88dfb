using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
	// Calculates the probability of random variable X being value x given that it is Poisson distributed with mean lambda, conditioned on it being>0



	public class LantarioZTPoissonProb : ICustomFunction
    {
		/// <summary>
		/// The name is fixed and is returned unchanged for every culture.
		/// </summary>
		private string functionName = "LantarioZTPoissonProb";
		///! Declares the imported procedure telling the marshaller how to pass parameters through	
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTPoissonProb_Core(out double rc, double[] x, int x_count, double lambda, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
		
		/// <summary>
		/// The static buffer is shared across all evaluations, so parallel calls may overwrite each
		/// other's error message.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	// short error message passed from C++
		/// <summary>
		/// ! minimum number of the function's arguments
		/// </summary>
		public static int BaseParametersCount = 2;
		private readonly ParameterInfo[] functionParameters;
		
		/// <summary>
		/// ! Initializes a new instance of the LantarioZTPoissonProb class.
		/// </summary>
		public LantarioZTPoissonProb()
        {
			// The order must match the parameter indexes in Evaluate. Empty arguments are not
			// converted to zero.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // x
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // lambda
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
			// x is a single value or a range, and is passed as an array with its length.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
			
			// lambda is only converted to double; whether it is valid is checked by the core.
			double lambda = 0.0;if (!Utils.coerce_to_double(parameters[1], ref lambda)) return "Error: lambda is not valid";

			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// Cumulative stays false when it is omitted, which gives the point probability.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount+1)
				{
					// Bounds and shift are read only when arguments follow Cumulative.
					uniPLUS = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!uniPLUS.ReflectDistribBounds()) return uniPLUS.Error;
				}
			}
			// The flag is passed to the core as a one-element int array.
			int[] intCum = {(Cumulative!=false ? 1 : 0)};
		

			// finally, call the DLL routine:
			byte res = 0;
			double rc = 0;
			if (uniPLUS == null)
				res = LantarioZTPoissonProb_Core(out rc, x, x_count, lambda, intCum, null, null, null, null, error_buffer);
			else
			{
				// A null shift array is passed when no shift was given.
				res = LantarioZTPoissonProb_Core(out rc, x, x_count, lambda, intCum, uniPLUS.pBoundsMode, uniPLUS.pMin, uniPLUS.pMax, uniPLUS.UseShiftValue? uniPLUS.pShift : null, error_buffer);
				uniPLUS = null;
			}

			// A result of 0 signals an error, and the message comes from the buffer the core
			// filled.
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
