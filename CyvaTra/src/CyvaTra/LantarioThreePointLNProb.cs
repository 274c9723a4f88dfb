/*
 * Wraps a native probability routine that takes alpha, beta, minimum and maximum, exposing it as a
 * spreadsheet function. Evaluate turns the range argument into a double array with a count and
 * coerces each of the four numbers in order, returning a text message at the first one that fails.
 * Optional trailing arguments set the cumulative flag and the bound or shift settings held by
 * CDistrExtendedParams. The results of these steps go to the imported core routine, whose byte
 * result decides between returning rc and returning the message read from the static error buffer.
 */
using System.Collections.Generic;
using System.IO.Compression;
using System.Runtime.InteropServices;
using System.Collections;
using System.Globalization;
using System.Reflection;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Compression;

namespace CyvaTra
{
	public class LantarioThreePointLNProb : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioThreePointLNProb";
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioThreePointLNProb_Core(out double rc, double[] x, int x_count, double alpha, double beta, double minimum, double maximum, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// This is the number of required arguments: x, alpha, beta, minimum and maximum. Anything
		/// beyond index 4 is optional.
		/// </summary>
		public static int BaseParametersCount = 5;
		public LantarioThreePointLNProb()
		{
			// Empty cells are kept as empty rather than converted to 0, so the coercion helpers
			// decide what an empty argument means.
			functionParameters = new[] { 
				new ParameterInfo(ParameterType.RangeReference, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
			};
		}


		public string Name
		{
			get { return functionName; }
		}

		ParameterInfo[] IFunction.Parameters
		{
			get { return functionParameters; }
		}

		ParameterType IFunction.ReturnType
		{
			get { return ParameterType.Number; }
		}

		bool IFunction.Volatile
		{
			get { return false; }
		}

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// This stays null unless at least seven arguments are supplied, and that null selects
			// the call without bound or shift pointers.
			CDistrExtendedParams extParams = null; 
// Check array arg
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
			{
				return "Error: x is not valid";
			}
	// Check numeric args for (*palpha)
			double dalpha = 0d;
			if (!Utils.coerce_to_double(parameters[1], ref dalpha))
				return "Error: alpha is not valid";
	// Check numeric args for (*pbeta)
			double dbeta = 0d;
			if (!Utils.coerce_to_double(parameters[2], ref dbeta))
				return "Error: beta is not valid";
	// Check numeric args for (*pminimum)
			double dminimum = 0d;
			if (!Utils.coerce_to_double(parameters[3], ref dminimum))
				return "Error: minimum is not valid";
	// Check numeric args for (*pmaximum)
			double dmaximum = 0d;
			if (!Utils.coerce_to_double(parameters[4], ref dmaximum))
				return "Error: maximum is not valid";
	// Check logical args for (int *pCumulative)
			bool bCumulative = false;
			// Cumulative is read from index 5. Example: 6 arguments set only the flag, while 7 or
			// 8 also hand the argument list to CDistrExtendedParams starting at offset 5.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
	// Check optional TruncateDistrib args for: (int* pUseShift)
				if (parameters.Count > BaseParametersCount + 1)
				{
					extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// When the bound settings fail to resolve, the method returns
					// CDistrExtendedParams' own error value without calling the native routine.
					if (!extParams.ReflectDistribBounds())
					    return extParams.Error;
				}
			}
			
			// This packs the flag as 1 or 0 into a one-element array so it marshals as an int
			// pointer.
			int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };
			byte lres = 0;
			double rc = 0.0;
			if (extParams == null)
			{
				lres = LantarioThreePointLNProb_Core(out rc, x, x_count, dalpha, dbeta, dminimum, dmaximum, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// The shift array is passed only when UseShiftValue is set; otherwise the native
				// routine receives a null shift pointer.
				lres = LantarioThreePointLNProb_Core(out rc, x, x_count, dalpha, dbeta, dminimum, dmaximum, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
				extParams = null;  
			}
			// A zero byte is treated as failure, and the message is then taken from the shared
			// error buffer.
			if (lres == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			else
				return rc;
		}

		/// <summary>
		/// The name does not depend on the culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
