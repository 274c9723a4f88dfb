using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
	// Calculates the probability of a value X randomly selected from a sample of size n without replacement from population d where there are m successes within the population, conditioned on it being>0



	public class LantarioZTHypergeoProb : ICustomFunction
    {
		/// <summary>
		/// The name is fixed and is also what GetName returns for every culture.
		/// </summary>
		private string functionName = "LantarioZTHypergeoProb";
		///! Declares the imported procedure telling the marshaller how to pass parameters through	
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTHypergeoProb_Core(out double rc, double[] x, int x_count, double n, double d, double m, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
		
		/// <summary>
		/// This buffer is static and shared by all evaluations of this function, so concurrent
		/// calls can overwrite each other's message.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	// short error message passed from C++
		/// <summary>
		/// ! minimum number of the function's arguments
		/// </summary>
		public static int BaseParametersCount = 4;
		private readonly ParameterInfo[] functionParameters;
		
		/// <summary>
		/// ! Initializes a new instance of the LantarioZTHypergeoProb class.
		/// </summary>
		public LantarioZTHypergeoProb()
        {
			// The order must match the parameter indexes used in Evaluate. ConvertEmptyValueToZero
			// is false so that a blank cell does not quietly become 0.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // x
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // n
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // d
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // m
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
			// x can be a single cell or a range; it is flattened into an array and a count for the
			// native call.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
			
			// n, d and m are only converted to double here. Checking their range is left to the
			// native core.
			double n = 0.0;if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";

			double d = 0.0;if (!Utils.coerce_to_double(parameters[2], ref d)) return "Error: d is not valid";

			double m = 0.0;if (!Utils.coerce_to_double(parameters[3], ref m)) return "Error: m is not valid";

			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// When Cumulative is left out it stays false, which gives the point probability
				// instead of the cumulative one.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount+1)
				{
					// Bounds and shift exist only when more than five arguments are given; they
					// are parsed starting from the Cumulative index.
					uniPLUS = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!uniPLUS.ReflectDistribBounds()) return uniPLUS.Error;
				}
			}
			// The native signature expects the flag as an int array holding one element, 1 or 0.
			int[] intCum = {(Cumulative!=false ? 1 : 0)};
		

			// finally, call the DLL routine:
			byte res = 0;
			double rc = 0;
			if (uniPLUS == null)
				res = LantarioZTHypergeoProb_Core(out rc, x, x_count, n, d, m, intCum, null, null, null, null, error_buffer);
			else
			{
				// A null shift array means no shift, and is passed whenever no shift value was
				// supplied.
				res = LantarioZTHypergeoProb_Core(out rc, x, x_count, n, d, m, intCum, uniPLUS.pBoundsMode, uniPLUS.pMin, uniPLUS.pMax, uniPLUS.UseShiftValue? uniPLUS.pShift : null, error_buffer);
				uniPLUS = null;
			}

			// A return value of 0 signals an error; the message is then read from the shared error
			// buffer.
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
