/*
 * Provides a volatile DevExpress Spreadsheet function with four required numbers (s, n, M and max)
 * followed by an optional U and optional bound and shift arguments. Evaluate converts the four
 * required values in order and returns an error string at the first one that cannot be coerced.
 * Any arguments after U are parsed by CDistrExtendedParams, which can return an error, return a
 * static value without a native call, or supply bounds mode, limit and shift arrays. The output
 * range size chooses between the single-value native call and the array call. Array results are
 * copied row by row into a CellValue block.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
	public class LantarioHypergeoM : ICustomFunction
	{
		/// <summary>
		/// Descriptor order: s, n, M and max at indexes 0 to 3, U at 4, then the bounds mode, Min,
		/// Max and ShiftValue arguments.
		/// </summary>
		private readonly ParameterInfo[] functionParameters;

		/// <summary>
		/// Unlike the other entry points, this one takes max between M and U; it returns 0 on
		/// failure with the text in error_bufer.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioHypergeoM_Core(out double rc, double s, double n, double M, double max, ref double U, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Array form with the same argument order as the single-value call; it fills rc_len values
		/// of rc.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public extern static byte LantarioHypergeoMArray_Core(double[] rc, Int32 rc_len, double s, double n, double M, double max, ref double U, Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);


		/// <summary>
		/// One static buffer serves every instance of this class for native error text.
		/// </summary>
		private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
		private string functionName = "LantarioHypergeoM";

		/// <summary>
		/// Four here because max is required; this makes U parameters[4], and the extended
		/// arguments start after it.
		/// </summary>
		public static Int32 BaseParametersCount = 4;

		public LantarioHypergeoM()
		{
			// The required max at index 3 is separate from the optional Max bound at index 7,
			// which is read through CDistrExtendedParams.
			functionParameters = new ParameterInfo[]
		   {
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false },  // s
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false },  // n
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false },  // M
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false },  // max
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false, Attributes = ParameterAttributes.Optional },  // U
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false, Attributes = ParameterAttributes.Optional },  // Static or SelBounds
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false, Attributes = ParameterAttributes.Optional },  // Min
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false, Attributes = ParameterAttributes.Optional },  // Max
				new ParameterInfo(ParameterType.Number){ ConvertEmptyValueToZero = false, Attributes = ParameterAttributes.Optional },  // ShiftValue
			};
		}

		public string Name { get { return functionName; } }

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

		/// <summary>
		/// Being volatile means every recalculation calls the native core again.
		/// </summary>
		bool IFunction.Volatile { get { return true; } } // It indicates whether a function is volatile. This setting affects cell values recalculation.

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams dep = null;
			double s = 0;
			if (!Utils.coerce_to_double(parameters[0], ref s))
				return "Error: s is not valid";

			double n = 0;
			if (!Utils.coerce_to_double(parameters[1], ref n))
				return "Error: n is not valid";

			double M = 0;
			if (!Utils.coerce_to_double(parameters[2], ref M))
				return "Error: M is not valid";

			double max = 0;
			// max is required, so an empty or unconvertible value stops evaluation here with an
			// error string.
			if (!Utils.coerce_to_double(parameters[3], ref max))
				return "Error: " + " max is not valid";

			// Stays -1 when U is left out or empty; a U that is present but not numeric returns an
			// error.
			double U = -1;
			if (parameters.Count >= LantarioHypergeoM.BaseParametersCount + 1)
			{
				if (!Utils.param_is_missing(parameters[LantarioHypergeoM.BaseParametersCount]) && !Utils.coerce_to_double(parameters[LantarioHypergeoM.BaseParametersCount], ref U))
					return "Error: U is not valid";

				if (parameters.Count > LantarioHypergeoM.BaseParametersCount + 1) // some other optional param specified
				{
					// Receives the same parameter list with offset 4, and is built only when
					// something after U is supplied.
					dep = new CDistrExtendedParams(parameters, LantarioHypergeoM.BaseParametersCount, false);
					if (!dep.ReflectDistribBounds())
						return dep.Error;

					// A static value returns early, and no output size is computed or native call
					// made.
					if (dep.IsAllowedFixedTwister())
						if (dep.IsStaticValue())
							return dep.GetStaticValue();
				}
			}

			int rows = 1;
			int cols = 1;
			// A single cell gives 1 and the scalar branch; for example, a 3-by-1 range gives 3 and
			// the array branch.
			int TotalCellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
			byte codeRet = 0;

			if (TotalCellsCount == 1) // single cell
			{
				double x = 0;
				if (dep == null)
				{
					codeRet = LantarioHypergeoM_Core(out x, s, n, M, max, ref U, null, null, null, null, -1, error_buffer);
				}
				else
				{
					// The shift array is passed only when UseShiftValue is set; the bounds arrays
					// are always passed on this path.
					codeRet = LantarioHypergeoM_Core(out x, s, n,  M, max, ref U, dep.pBoundsMode, dep.pMin, dep.pMax, dep.UseShiftValue ? dep.pShift : null, -1, error_buffer);
					dep = null;
				}

				if (codeRet == 0)
					return Utils.ReturnErrorStr(ref error_buffer);

				// Double.MaxValue and Double.MinValue are mapped to the positive and negative
				// markers; other infinities go to the general marker.
				if (x == Double.MaxValue)
					return Utils.INFINITE_POSITIVE;
				if (x == Double.MinValue)
					return Utils.INFINITE_NEGATIVE;
				if (Utils.is_infinity(x))
					return Utils.INFINITE_ALL;
				return x;
			}

			// array version
			double[] rc = new double[TotalCellsCount]; // Output array

			if (dep == null)
			{
				codeRet = LantarioHypergeoMArray_Core(rc, TotalCellsCount, s, n, M, max, ref U, null, null, null, null, -1, error_buffer);
			}
			else
			{
				codeRet = LantarioHypergeoMArray_Core(rc, TotalCellsCount, s, n, M, max, ref U, dep.pBoundsMode, dep.pMin, dep.pMax, dep.UseShiftValue ? dep.pShift : null, -1, error_buffer);
				dep = null;
			}

			if (codeRet == 0)
				return Utils.ReturnErrorStr(ref error_buffer);

			// rc is laid out row-major across the range: for 3 rows and 1 column, rc[0], rc[1] and
			// rc[2] fill rows 0, 1 and 2, each one converted by return_distrib_value.
			CellValue[,] dest = new CellValue[rows, cols];
			int idx = 0;
			for (int row = 0; row < rows; ++row)
				for (int col = 0; col < cols; ++col)
					dest[row, col] = Utils.return_distrib_value(rc[idx++]);

			return dest;
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}
	}
}
