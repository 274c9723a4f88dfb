/*
 * Exposes a native probability routine built from three value and probability pairs as a
 * spreadsheet function. Evaluate validates the range x, then the six pair arguments in alternating
 * order, and returns text naming the first one that cannot be coerced to a number. A seventh-plus
 * argument sets the cumulative flag, and later ones build bound and shift settings through
 * CDistrExtendedParams. The imported core routine receives all of these; when it returns 0, the
 * message it wrote into the static error buffer is returned instead of rc.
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
	public class LantarioTriangleAlt6Prob : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioTriangleAlt6Prob";
		/// <summary>
		/// This is imported from the native core library. Array arguments marshal as pointers, and
		/// null arrays pass no pointer for settings that are not in use.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioTriangleAlt6Prob_Core(out double rc, double[] x, int x_count, double value1, double probability1, double value2, double probability2, double value3, double probability3, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		/// <summary>
		/// This buffer is static, so every call to this function shares it as the native routine's
		/// message target.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// This counts x plus the six value and probability arguments. Cumulative sits at index 7,
		/// and the bound settings start at index 8.
		/// </summary>
		public static int BaseParametersCount = 7;
		public LantarioTriangleAlt6Prob()
		{
			// There are ten slots: x, six required numbers and three optional ones.
			// ConvertEmptyValueToZero = false lets an empty cell reach the coercion as empty
			// rather than as 0.
			functionParameters = new[] { 
				new ParameterInfo(ParameterType.RangeReference, ParameterAttributes.None) {ConvertEmptyValueToZero = false},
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
		/// Because the function is not volatile, the result is recalculated only when the inputs
		/// change.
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
				return "Error: x is not valid";
			}
	// Check numeric args for (*pvalue1)
			double dvalue1 = 0d;
			// Value and probability arguments alternate at indexes 1 through 6, and they are
			// checked in that order, so the first invalid one decides the message.
			if (!Utils.coerce_to_double(parameters[1], ref dvalue1))
				return "Error: value1 is not valid";
	// Check numeric args for (*pprobability1)
			double dprobability1 = 0d;
			if (!Utils.coerce_to_double(parameters[2], ref dprobability1))
				return "Error: probability1 is not valid";
	// Check numeric args for (*pvalue2)
			double dvalue2 = 0d;
			if (!Utils.coerce_to_double(parameters[3], ref dvalue2))
				return "Error: value2 is not valid";
	// Check numeric args for (*pprobability2)
			double dprobability2 = 0d;
			if (!Utils.coerce_to_double(parameters[4], ref dprobability2))
				return "Error: probability2 is not valid";
	// Check numeric args for (*pvalue3)
			double dvalue3 = 0d;
			if (!Utils.coerce_to_double(parameters[5], ref dvalue3))
				return "Error: value3 is not valid";
	// Check numeric args for (*pprobability3)
			double dprobability3 = 0d;
			if (!Utils.coerce_to_double(parameters[6], ref dprobability3))
				return "Error: probability3 is not valid";
	// Check logical args for (int *pCumulative)
			bool bCumulative = false;
			// Cumulative stays false when only the seven required arguments are given. Example: 8
			// arguments read just the flag, while 9 or 10 also build extParams from offset 7.
			if (parameters.Count > BaseParametersCount)
			{
				if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
					return "Error: Cumulative is not valid";
	// Check optional TruncateDistrib args for: (int* pUseShift)
				if (parameters.Count > BaseParametersCount + 1)
				{
					extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
					// If the bounds cannot be resolved, the method returns extParams.Error and the
					// native routine is not called.
					if (!extParams.ReflectDistribBounds())
					    return extParams.Error;
				}
			}
			
			// The native routine reads this flag through a pointer, so it is passed as a
			// one-element array of 1 or 0.
			int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };
			byte lres = 0;
			double rc = 0.0;
			if (extParams == null)
			{
				// No extended settings were given, so the bounds mode, minimum, maximum and shift
				// all go as null.
				lres = LantarioTriangleAlt6Prob_Core(out rc, x, x_count, dvalue1, dprobability1, dvalue2, dprobability2, dvalue3, dprobability3, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// The shift pointer is non-null only when UseShiftValue is set on the extended
				// settings.
				lres = LantarioTriangleAlt6Prob_Core(out rc, x, x_count, dvalue1, dprobability1, dvalue2, dprobability2, dvalue3, dprobability3, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
				extParams = null;   
			}
			// A return of 0 means failure; the message then comes from error_buffer rather than
			// rc.
			if (lres == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			else
				return rc;
		}

		/// <summary>
		/// This returns the same fixed name for every culture.
		/// </summary>
		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
