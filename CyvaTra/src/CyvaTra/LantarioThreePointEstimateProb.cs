/*
 * Wraps a native three-point-estimate probability routine as a spreadsheet function that takes a
 * range x, four required numbers and up to three optional arguments. Evaluate checks the arguments
 * in order and stops at the first invalid one. It then builds the optional cumulative flag and
 * bound or shift settings and calls the imported core routine. A zero result from that call means
 * the message in the static error buffer is returned instead of rc.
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
	public class LantarioThreePointEstimateProb : ICustomFunction
	{
		readonly ParameterInfo[] functionParameters;
		string functionName = "LantarioThreePointEstimateProb";
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioThreePointEstimateProb_Core(out double rc, double[] x, int x_count, double minimum, double mode, double X, double P, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		/// <summary>
		/// The required arguments are x, minimum, mode, X and P. Index 5 is Cumulative, and indexes
		/// 6 and 7 go to CDistrExtendedParams.
		/// </summary>
		public static int BaseParametersCount = 5;
		public LantarioThreePointEstimateProb()
		{
			// The array has eight slots: x, four required numbers and three optional ones. Empty
			// cells are not turned into 0.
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

		/// <summary>
		/// Because the function is not volatile, recalculation can be skipped while the inputs stay
		/// the same.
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
	// Check numeric args for (*pminimum)
			double dminimum = 0d;
			// Since the checks run in order, an invalid minimum is reported even if mode, X or P
			// are also invalid.
			if (!Utils.coerce_to_double(parameters[1], ref dminimum))
				return "Error: minimum is not valid";
	// Check numeric args for (*pmode)
			double dmode = 0d;
			if (!Utils.coerce_to_double(parameters[2], ref dmode))
				return "Error: mode is not valid";
	// Check numeric args for (*pX)
			double dX = 0d;
			if (!Utils.coerce_to_double(parameters[3], ref dX))
				return "Error: X is not valid";
	// Check numeric args for (*pP)
			double dP = 0d;
			if (!Utils.coerce_to_double(parameters[4], ref dP))
				return "Error: P is not valid";
	// Check logical args for (int *pCumulative)
			bool bCumulative = false;
			// With 5 arguments, Cumulative stays false and no extended settings exist. With 6,
			// only Cumulative is read. With 7 or 8, the bound settings are also built starting at
			// offset 5.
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

			// This is a one-element array because the native routine reads Cumulative through a
			// pointer.
			int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };
			byte lres = 0;
			double rc = 0.0;
			if (extParams == null)
		    {
			    lres = LantarioThreePointEstimateProb_Core(out rc, x, x_count, dminimum, dmode, dX, dP, pCumulative, null, null, null, null, error_buffer);
			}
			else
			{
				// pShift is passed only when UseShiftValue is set; otherwise the shift pointer is
				// null.
				lres = LantarioThreePointEstimateProb_Core(out rc, x, x_count, dminimum, dmode, dX, dP, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
				extParams = null;  
			}
			// A 0 from the native call signals failure. rc is then ignored, and the buffer's
			// message comes back as a text result.
			if (lres == 0)
			{
				return Utils.ReturnErrorStr(ref error_buffer);
			}
			else
				return rc;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
