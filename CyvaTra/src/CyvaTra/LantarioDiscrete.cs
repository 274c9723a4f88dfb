/*
 * Provides a volatile spreadsheet function that takes two arrays, values and probabilities, which
 * must have equal length. It also accepts an optional U and optional extended arguments for bounds
 * and shift. Evaluate converts both arrays and rejects a length mismatch. It then parses U and the
 * extended arguments, either of which may return an error, and the extended parser may return a
 * static value before native code runs. The size of the output range picks a scalar native call or
 * an array call that fills a row-major CellValue grid. A zero native status signals failure,
 * described in a static buffer shared across calls.
 */
namespace CyvaTra
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;

	using DevExpress.Spreadsheet.Functions;

	using DevExpress.Spreadsheet;
	using System.Collections.Generic;

	// CYVATRA Wrapper Class for LantarioDiscrete
	public class LantarioDiscrete : ICustomFunction
	{
		/// <summary>
		/// Each array is passed with an explicit count, so values_count and probabilities_count
		/// tell the native side how many elements to use.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDiscrete_Core(out double rc, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// Same inputs as the scalar form, plus rc and rc_len for the whole output range.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDiscreteArray_Core(double[] rc, Int32 rc_len, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

	public LantarioDiscrete()
		{
		// Two required array slots and five optional Float slots, seven in total.
		functionParameters = new ParameterInfo[BaseParametersCount + 5];
	       
				// param values
		        functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.None);
                // Left false so an empty argument is not silently turned into 0 before Evaluate
                // sees it.
                functionParameters[0].ConvertEmptyValueToZero = false;
						// param probabilities
		        functionParameters[1] = new ParameterInfo(ParameterType.Array, ParameterAttributes.None);
                functionParameters[1].ConvertEmptyValueToZero = false;

			// Begins at index 2, after the two array slots, so required and optional slots never
			// overlap.
			for(int i = BaseParametersCount; i < (BaseParametersCount + 5); i++)
				{
		        functionParameters[i] = new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional);
                functionParameters[i].ConvertEmptyValueToZero = false;
				}
		}

		/// <summary>
		/// Two base parameters, so U is argument index 2 and extended arguments start after it.
		/// </summary>
		public static int BaseParametersCount = 2;

		/// <summary>
		/// Shared by every instance; ReturnErrorStr reads whatever the last failing native call
		/// wrote.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioDiscrete";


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
			
			// Each array argument is converted separately and reports its own error.
			if(!CDigitsArray.InitArray(parameters[0], out values, out valuesCount, false))
				{
					return "Error: values is not valid";
				}

			// probabilities
			double[] probabilities;
			int probabilitiesCount;
			
			if(!CDigitsArray.InitArray(parameters[1], out probabilities, out probabilitiesCount, false))
				{
					return "Error: probabilities is not valid";	
				}

			// Checked before U and the extended arguments, so a size mismatch is reported ahead of
			// any error in later arguments; for example, 3 values with 4 probabilities returns
			// this message.
			if( valuesCount != probabilitiesCount)
				return "Error: Values and Probabilities arrays must be same size";
				
			// ------------------------------------
			// parse extended parameters and get U
			// ------------------------------------
			double U = -1;

			// With 3 arguments only U is read; with 4 or more the extended parser also runs.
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
			// r and c set the shape of the CellValue grid built on the array path; a count of 1
			// takes the scalar path.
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
							res = LantarioDiscrete_Core(out rc, values, valuesCount, probabilities, probabilitiesCount, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							// send base and extended params
							res = LantarioDiscrete_Core(out rc, values, valuesCount, probabilities, probabilitiesCount, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

							extendParams = null;
						}

					// Zero status means the native call failed, and the message is taken from the
					// shared buffer.
					if(res == 0)
						{
							return Utils.ReturnErrorStr(ref error_buffer);
						}

					// Exact extremes map to their own infinity markers before the general infinity
					// test runs.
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
							// Base-only array call: the bounds and shift pointers are null because
							// nothing followed U.
							res = LantarioDiscreteArray_Core(rc, outCellCount, values, valuesCount, probabilities, probabilitiesCount, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							res = LantarioDiscreteArray_Core(rc, outCellCount, values, valuesCount, probabilities, probabilitiesCount, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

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

					// Rows outer, columns inner; for r = 1, c = 4 a single row receives rc[0] to
					// rc[3] in order.
					for (int i = 0; i < r; i++)
						{
							for (int j = 0; j < c; j++)
								outArr[i, j] = Utils.return_distrib_value(rc[cnt++]);                        
						}

					return outArr;
				}
		}

		/// <summary>
		/// Volatile, so the spreadsheet recomputes this cell on every recalculation.
		/// </summary>
		bool IFunction.Volatile
		{
			get
				{
					return true;
				}
		}

		/// <summary>
		/// Declared Float even when Evaluate returns a CellValue grid for a multi-cell range.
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
