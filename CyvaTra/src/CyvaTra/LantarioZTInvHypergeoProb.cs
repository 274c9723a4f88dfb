using System.Collections.Generic;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;


namespace CyvaTra
{
	// Calculates the probability of a success being value x given that it is selected as the s'th success from a population of size p, conditioned on it being>0



	public class LantarioZTInvHypergeoProb : ICustomFunction
    {
		/// <summary>
		/// This single name is used both for autocomplete and by GetName for every culture.
		/// </summary>
		private string functionName = "LantarioZTInvHypergeoProb";
		///! Declares the imported procedure telling the marshaller how to pass parameters through	
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioZTInvHypergeoProb_Core(out double rc, double[] x, int x_count, double s, double d, double m, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
		
		/// <summary>
		/// The buffer is static, so its error text is shared by every concurrent evaluation of this
		/// function.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];	// short error message passed from C++
		/// <summary>
		/// ! minimum number of the function's arguments
		/// </summary>
		public static int BaseParametersCount = 4;
		private readonly ParameterInfo[] functionParameters;
		
		/// <summary>
		/// ! Initializes a new instance of the LantarioZTInvHypergeoProb class.
		/// </summary>
		public LantarioZTInvHypergeoProb()
        {
			// The entries must stay in the order Evaluate reads them. A blank argument is not
			// converted to zero.
			functionParameters = new ParameterInfo[] {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // x
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false }, // s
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
			// x is read as a single value or a range and passed to the core as an array with its
			// length.
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
				return "Error: x is not valid";
			
			// s, d and m are converted to double without any range check; invalid combinations are
			// reported by the core.
			double s = 0.0;if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";

			double d = 0.0;if (!Utils.coerce_to_double(parameters[2], ref d)) return "Error: d is not valid";

			double m = 0.0;if (!Utils.coerce_to_double(parameters[3], ref m)) return "Error: m is not valid";

			bool Cumulative = false;
			if (parameters.Count > BaseParametersCount)
			{
				// Cumulative defaults to false when it is omitted, and a value that cannot be read
				// as true or false stops the evaluation.
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) return "Error: Cumulative is not valid";
				if (parameters.Count > BaseParametersCount+1)
				{
					// The extended parameters are built only when arguments follow Cumulative;
					// parsing starts at the Cumulative index.
					uniPLUS = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!uniPLUS.ReflectDistribBounds()) return uniPLUS.Error;
				}
			}
			// The flag goes to the core as a one-element int array, 1 meaning cumulative.
			int[] intCum = {(Cumulative!=false ? 1 : 0)};
		

			// finally, call the DLL routine:
			byte res = 0;
			double rc = 0;
			if (uniPLUS == null)
				res = LantarioZTInvHypergeoProb_Core(out rc, x, x_count, s, d, m, intCum, null, null, null, null, error_buffer);
			else
			{
				// The shift array is passed only if a shift was given, and null means unshifted.
				res = LantarioZTInvHypergeoProb_Core(out rc, x, x_count, s, d, m, intCum, uniPLUS.pBoundsMode, uniPLUS.pMin, uniPLUS.pMax, uniPLUS.UseShiftValue? uniPLUS.pShift : null, error_buffer);
				uniPLUS = null;
			}

			// A result of 0 means the core failed, and its message is returned as the cell's text.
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
