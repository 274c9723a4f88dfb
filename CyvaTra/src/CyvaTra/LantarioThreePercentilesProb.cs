/*
 * Exposes a native percentile-based probability routine as a spreadsheet function. Evaluate
 * coerces the range x and seven numbers in a fixed order, optionally reads a cumulative flag and
 * bound or shift settings, and then hands everything to the imported core routine. Checking stops
 * at the first bad argument, and that argument's message is returned as text. The static error
 * buffer is filled by the native call and read back through Utils.ReturnErrorStr only when the
 * call reports failure.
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
	public class LantarioThreePercentilesProb : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioThreePercentilesProb";
		/// <summary>
		/// The native routine is imported from the core library. One-element int and double arrays
		/// carry pointer arguments, and a null array marshals as a null pointer, which is how
		/// optional settings are left out.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioThreePercentilesProb_Core(out double rc, double[] x, int x_count, double MinimumX, double x1, double x2, double x3, double p1, double p2, double p3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		/// <summary>
		/// This buffer is static, so every call of this function reuses it; the native routine
		/// writes its message here and Utils.ReturnErrorStr reads it back.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// This is the count of required arguments, x plus seven numbers. Index 8 holds Cumulative,
		/// and indexes 9 and up feed CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 8;
		public LantarioThreePercentilesProb()
		{
			// There are eleven slots: the range x, seven required numbers, then three optional
			// ones. ConvertEmptyValueToZero = false stops an empty cell from arriving as 0, so the
			// coercion helpers can tell an empty argument apart from a zero.
			functionParameters = new[] { 
				new ParameterInfo(ParameterType.RangeReference, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
				new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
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

		/// <summary>
		/// Because the function is not volatile, the spreadsheet can keep the result until an
		/// argument changes.
		/// </summary>
		bool IFunction.Volatile
		{
			get { return false; }
		}

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams extParams = null; 
// Check array arg
			if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
			{
				// Each failure in this method is returned as a plain string, which the cell shows
				// as text rather than as a spreadsheet error value.
				return "Error: x is not valid";
			}
	// Check numeric args for (*pMinimum)
			double dMinimum = 0d;
			if (!Utils.coerce_to_double(parameters[1], ref dMinimum))
				return "Error: MinimumX is not valid";
	// Check numeric args for (*px1)
			double dx1 = 0d;
			if (!Utils.coerce_to_double(parameters[2], ref dx1))
				return "Error: x1 is not valid";
	// Check numeric args for (*px2)
			double dx2 = 0d;
			if (!Utils.coerce_to_double(parameters[3], ref dx2))
				return "Error: x2 is not valid";
	// Check numeric args for (*px3)
			double dx3 = 0d;
			if (!Utils.coerce_to_double(parameters[4], ref dx3))
				return "Error: x3 is not valid";
	// Check numeric args for (*pp1)
			double dp1 = 0d;
			if (!Utils.coerce_to_double(parameters[5], ref dp1))
				return "Error: p1 is not valid";
	// Check numeric args for (*pp2)
			double dp2 = 0d;
			if (!Utils.coerce_to_double(parameters[6], ref dp2))
				return "Error: p2 is not valid";
	// Check numeric args for (*pp3)
			double dp3 = 0d;
			if (!Utils.coerce_to_double(parameters[7], ref dp3))
				return "Error: p3 is not valid";
	// Check logical args for (int *pCumulative)
			bool bCumulative = false;
			// Cumulative stays false unless a ninth argument is given. For example, 9 arguments
			// read only Cumulative, while 10 or 11 also build extParams starting at offset 8.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
	// Check optional TruncateDistrib args for: (int* pUseShift)
				if (parameters.Count > BaseParametersCount + 1)
				{
					extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					if (!extParams.ReflectDistribBounds())
					    return extParams.Error;
				}
			}
			
			// The native side reads Cumulative through a pointer, so it is passed as a one-element
			// array holding 1 or 0.
			int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };
			byte lres = 0;
			double rc = 0.0;
			// Without extended settings, all four bound and shift pointers go as null. With them,
			// pShift is passed only when UseShiftValue is set.
			if (extParams == null)
			{
				lres = LantarioThreePercentilesProb_Core(out rc, x, x_count, dMinimum, dx1, dx2, dx3, dp1, dp2, dp3, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				lres = LantarioThreePercentilesProb_Core(out rc, x, x_count, dMinimum, dx1, dx2, dx3, dp1, dp2, dp3, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
				extParams = null;  
			}
			// A native return of 0 means failure; the error buffer then holds the message, and
			// rc is not used.
			if (lres == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			else
				return rc;
		}

		/// <summary>
		/// The same name is returned whatever the culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
