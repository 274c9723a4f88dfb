/*
 * Registers a volatile spreadsheet function. It takes one array of values, an optional U, and
 * optional extended arguments for bounds and shift, and returns results computed by a native
 * library. Evaluate validates and converts the arguments, and the extended-argument parser may end
 * it early with an error or a static value. It then asks the evaluation context how many cells the
 * formula fills. One cell goes through the scalar native entry point, while a larger range goes
 * through the array entry point and is laid out row by row. Evaluate treats a zero status from
 * either entry point as failure and reads the message from a buffer shared by every call of this
 * class.
 */
namespace CyvaTra
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;

	using DevExpress.Spreadsheet.Functions;

	using DevExpress.Spreadsheet;
	using System.Collections.Generic;

	// CYVATRA Wrapper Class for LantarioDUniform
	public class LantarioDUniform : ICustomFunction
	{
		/// <summary>
		/// Scalar entry point: Evaluate treats a zero return as failure, with the message left in
		/// error_bufer, and otherwise uses rc; U goes by reference.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDUniform_Core(out double rc, double[] values, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Array entry point: fills rc_len slots of the caller-allocated rc in one call instead of
		/// one call per cell.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDUniformArray_Core(double[] rc, Int32 rc_len, double[] values, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

	public LantarioDUniform()
		{
		// Six slots: index 0 for the values array, then indices 1 to 5 for the optional arguments.
		functionParameters = new ParameterInfo[BaseParametersCount + 5];
	       
				// param values
		        functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.None);
                // Left false so an empty argument is not turned into 0, keeping a blank
                // distinguishable from a real zero.
                functionParameters[0].ConvertEmptyValueToZero = false;

			for(int i = BaseParametersCount; i < (BaseParametersCount + 5); i++)
				{
		        functionParameters[i] = new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional);
                functionParameters[i].ConvertEmptyValueToZero = false;
				}
		}

		public static int BaseParametersCount = 1;

		/// <summary>
		/// Static, so one buffer serves all instances and calls of this function; the native code
		/// writes its message here and ReturnErrorStr reads it back.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioDUniform";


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

			// values
			double[] values;
			int valuesCount;
			
			// Converts the first argument into a flat double array and its length; anything that
			// cannot be converted ends evaluation with an error string before native code is
			// reached.
			if(!CDigitsArray.InitArray(parameters[0], out values, out valuesCount, false))
				{
					return "Error: values is not valid";
				}
				
			// ------------------------------------
			// parse extended parameters and get U
			// ------------------------------------
			double U = -1;

			// U sits directly after the base arguments and stays -1 when absent or counted as
			// missing; the extended parser runs only when at least one argument follows U.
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
			// Example: a formula entered over 2 rows by 3 columns gives r = 2 and c = 3 and takes
			// the array path, while a single cell takes the scalar path.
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
							res = LantarioDUniform_Core(out rc, values, valuesCount, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							// send base and extended params
							res = LantarioDUniform_Core(out rc, values, valuesCount, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

							extendParams = null;
						}

					if(res == 0)
						{
							return Utils.ReturnErrorStr(ref error_buffer);
						}

					// The exact-extreme checks come before the infinity test, so double.MaxValue
					// and double.MinValue map to their own markers rather than the generic one.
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
							res = LantarioDUniformArray_Core(rc, outCellCount, values, valuesCount, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							res = LantarioDUniformArray_Core(rc, outCellCount, values, valuesCount, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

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

					// Row-major fill: cnt walks rc in order, so with c = 3 rc[0] to rc[2] land in
					// row 0 and rc[3] goes to outArr[1,0]; each value passes through
					// return_distrib_value instead of the scalar path's checks.
					for (int i = 0; i < r; i++)
						{
							for (int j = 0; j < c; j++)
								outArr[i, j] = Utils.return_distrib_value(rc[cnt++]);                        
						}

					return outArr;
				}
		}

		/// <summary>
		/// Volatile, so every recalculation calls the native routine again instead of reusing a
		/// cached result.
		/// </summary>
		bool IFunction.Volatile
		{
			get
				{
					return true;
				}
		}

		/// <summary>
		/// Declared Float even though Evaluate returns a two-dimensional CellValue array for
		/// multi-cell ranges.
		/// </summary>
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
