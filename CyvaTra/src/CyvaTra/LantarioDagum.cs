/*
 * Wraps a native routine as a volatile spreadsheet function with three required numeric parameters
 * a, b and p, an optional U, and further optional extended arguments for bounds and shift.
 * Evaluate coerces each input to double in order and stops at the first failure with a named error
 * string. The extended parser may end evaluation early with its own error or a static value.
 * Otherwise the formula's output range chooses between one native call returning a single double
 * and an array call filling every cell. Errors come back through a shared static buffer.
 */
namespace CyvaTra
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;

	using DevExpress.Spreadsheet.Functions;

	using DevExpress.Spreadsheet;
	using System.Collections.Generic;

	// CYVATRA Wrapper Class for LantarioDagum
	public class LantarioDagum : ICustomFunction
	{
		/// <summary>
		/// Evaluate treats a zero return as failure and otherwise uses rc; pBoundsMode, pMin, pMax
		/// and pShiftValue are passed as null when no extended arguments were given.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDagum_Core(out double rc, double a, double b, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDagumArray_Core(double[] rc, Int32 rc_len, double a, double b, double p, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

	public LantarioDagum()
		{
		// Eight slots: indices 0 to 2 for a, b and p, then five optional ones.
		functionParameters = new ParameterInfo[BaseParametersCount + 5];
	       
				// param a
		        functionParameters[0] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                functionParameters[0].ConvertEmptyValueToZero = false;
						// param b
		        functionParameters[1] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                functionParameters[1].ConvertEmptyValueToZero = false;
						// param p
		        functionParameters[2] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                functionParameters[2].ConvertEmptyValueToZero = false;

			// Starts at BaseParametersCount, so with 3 it fills indices 3 to 7 without touching
			// the required slots set above; this relies on BaseParametersCount matching the number
			// of required slots.
			for(int i = BaseParametersCount; i < (BaseParametersCount + 5); i++)
				{
		        functionParameters[i] = new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional);
                functionParameters[i].ConvertEmptyValueToZero = false;
				}
		}

		/// <summary>
		/// Index of the optional U argument and the offset handed to the extended parser; the
		/// constructor and Evaluate both depend on it equalling the number of required parameters.
		/// </summary>
		public static int BaseParametersCount = 3;

		/// <summary>
		/// One buffer for the class, shared by every instance and every evaluation.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioDagum";


		#region ICustomFunction Members

		public string Name
		{
			get
				{
					return functionName;
				}
		}

		string IFunction.GetName(CultureInfo culture)
		{
			return functionName;
		}

		ParameterInfo[] IFunction.Parameters
		{
			get
				{
					return functionParameters;
				}
		}

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams extendParams = null;

			// a
			double a = 0;
			// Each required input must coerce to a double; the first that fails returns an error
			// string naming it, and later inputs are not checked.
			if(!Utils.coerce_to_double(parameters[0], ref a))
				return "Error: a is not valid";

			// b
			double b = 0;
			if(!Utils.coerce_to_double(parameters[1], ref b))
				return "Error: b is not valid";

			// p
			double p = 0;
			if(!Utils.coerce_to_double(parameters[2], ref p))
				return "Error: p is not valid";

			// ------------------------------------
			// parse extended parameters and get U
			// ------------------------------------
			double U = -1;

			// A count of 4 or more means a U slot was passed, and a missing U keeps -1; a count
			// above 4 means extended arguments follow, so a call with 6 arguments builds
			// CDistrExtendedParams from the whole list with offset 3.
			if(parameters.Count >= BaseParametersCount + 1)
				{
					// U
					if(!Utils.param_is_missing(parameters[BaseParametersCount]))
						{
							if(!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
								return "Error: U is not valid";
						}

					// extended params
					if(parameters.Count > BaseParametersCount + 1)
						{
							// extended lantario params
							extendParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

							// bounds
							if(!extendParams.ReflectDistribBounds())
								return extendParams.Error;

							// fixed twister, UFunc and no bounds
							if(extendParams.IsAllowedFixedTwister())
								if(extendParams.IsStaticValue())
									{
										// if so just return static value
										return extendParams.GetStaticValue();
									}
						}
				}

			// ------------------
			// calculate
			// ------------------
			// get target array size
			int r;
			int c;
			// r and c are the row and column counts of the range the formula returns into; they
			// also size the output grid on the array path.
			int outCellCount = Utils.GetOutputCellsCount(out r, out c, ref context);

			byte res = 0;

			if(outCellCount == 1)
				{
					// single value

					// result
					double rc = 0;

					// calculate
					if(extendParams == null)
						{
							// just send base params   
							res = LantarioDagum_Core(out rc, a, b, p, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							// send base and extended params
							res = LantarioDagum_Core(out rc, a, b, p, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

							extendParams = null;
						}

					if(res == 0)
						{
							// Failure status from native code; the message is read back from the
							// shared buffer.
							return Utils.ReturnErrorStr(ref error_buffer);
						}

					// Exact double.MaxValue and double.MinValue results are reported as positive
					// and negative infinity markers; any other infinite value falls to
					// INFINITE_ALL.
					if(rc == double.MaxValue)
						return Utils.INFINITE_POSITIVE;

					if(rc == double.MinValue)
						return Utils.INFINITE_NEGATIVE;

					if(Utils.is_infinity(rc))
						return Utils.INFINITE_ALL;

					return rc;
				}
			else
				{
					// result
					double[] rc = new double[outCellCount];

					// calculate
					if(extendParams == null)
						{
							res = LantarioDagumArray_Core(rc, outCellCount, a, b, p, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							res = LantarioDagumArray_Core(rc, outCellCount, a, b, p, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

							extendParams = null;
						}

					if(res == 0)
						{
							return Utils.ReturnErrorStr(ref error_buffer);
						}

					// return as an array

					// init out array
					CellValue[,] outArr = new CellValue[r, c];

					// set output
					int cnt = 0;

					// Rows outer and columns inner, with cnt running through rc in order; for
					// example r = 3, c = 1 puts rc[0], rc[1] and rc[2] down one column.
					for (int i = 0; i < r; i++)
						{
							for (int j = 0; j < c; j++)
								outArr[i, j] = Utils.return_distrib_value(rc[cnt++]);                        
						}

					return outArr;
				}
		}

		/// <summary>
		/// Marked volatile so each recalculation calls native code again instead of reusing a
		/// cached result.
		/// </summary>
		bool IFunction.Volatile
		{
			get
				{
					return true;
				}
		}

		ParameterType IFunction.ReturnType
		{
			get
				{
					return ParameterType.Float;
				}
		}

		#endregion
	}
}
