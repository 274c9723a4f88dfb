/*
 * Exposes a native computation as a volatile spreadsheet function with required numeric alpha,
 * beta and lambda, an optional U, and optional extended arguments for bounds and shift. Evaluate
 * works in fixed stages: it coerces the three inputs and reads U. It then lets
 * CDistrExtendedParams validate bounds or supply a static value, and sizes the output from the
 * context before calling the scalar or array native entry point. The native status byte and the
 * class-wide error buffer carry failures back as strings. Multi-cell results become a CellValue
 * grid filled row by row.
 */
namespace CyvaTra
{
	using System;
	using System.Globalization;
	using System.Runtime.InteropServices;

	using DevExpress.Spreadsheet.Functions;

	using DevExpress.Spreadsheet;
	using System.Collections.Generic;

	// CYVATRA Wrapper Class for LantarioDelaporte
	public class LantarioDelaporte : ICustomFunction
	{
		/// <summary>
		/// Scalar entry point; every call in Evaluate passes idTwister as -1.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDelaporte_Core(out double rc, double alpha, double beta, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

		/// <summary>
		/// rc is allocated by the caller with rc_len elements; Evaluate sizes it to the output cell
		/// count.
		/// </summary>
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
		public static extern byte LantarioDelaporteArray_Core(double[] rc, Int32 rc_len, double alpha, double beta, double lambda, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

	public LantarioDelaporte()
		{
		// BaseParametersCount is a static field already initialised when this constructor runs,
		// giving 3 + 5 = 8 slots.
		functionParameters = new ParameterInfo[BaseParametersCount + 5];
	       
				// param alpha
		        functionParameters[0] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                // Keeps an empty argument from being converted to zero before Evaluate sees it.
                functionParameters[0].ConvertEmptyValueToZero = false;
						// param beta
		        functionParameters[1] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                functionParameters[1].ConvertEmptyValueToZero = false;
						// param lambda
		        functionParameters[2] = new ParameterInfo(ParameterType.Float, ParameterAttributes.None);
                functionParameters[2].ConvertEmptyValueToZero = false;

			// Five optional Float slots from index 3: the first is U, and the later ones feed the
			// extended parser.
			for(int i = BaseParametersCount; i < (BaseParametersCount + 5); i++)
				{
		        functionParameters[i] = new ParameterInfo(ParameterType.Float, ParameterAttributes.Optional);
                functionParameters[i].ConvertEmptyValueToZero = false;
				}
		}

		public static int BaseParametersCount = 3;

		/// <summary>
		/// Static and reused: each native call writes into it, and all instances of this class
		/// share the same array.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		private readonly ParameterInfo[] functionParameters;
		private string functionName = "LantarioDelaporte";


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
			// Stays null unless extended arguments are present; the calculate stage uses this null
			// check to choose between the base-only and the full native call.
			CDistrExtendedParams extendParams = null;

			// alpha
			double alpha = 0;
			if(!Utils.coerce_to_double(parameters[0], ref alpha))
				return "Error: alpha is not valid";

			// beta
			double beta = 0;
			if(!Utils.coerce_to_double(parameters[1], ref beta))
				return "Error: beta is not valid";

			// lambda
			double lambda = 0;
			// Coercion order is alpha, beta, lambda; only the first invalid one is reported.
			if(!Utils.coerce_to_double(parameters[2], ref lambda))
				return "Error: lambda is not valid";

			// ------------------------------------
			// parse extended parameters and get U
			// ------------------------------------
			double U = -1;

			if(parameters.Count >= BaseParametersCount + 1)
				{
					// U
					if(!Utils.param_is_missing(parameters[BaseParametersCount]))
						{
							// A present U that does not coerce to a number ends evaluation with an
							// error; only an absent or missing U leaves the default -1.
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
			// GetOutputCellsCount takes the context by reference and reports the target range
			// size; a count of 1 takes the scalar path.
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
							res = LantarioDelaporte_Core(out rc, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							// send base and extended params
							res = LantarioDelaporte_Core(out rc, alpha, beta, lambda, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

							extendParams = null;
						}

					if(res == 0)
						{
							return Utils.ReturnErrorStr(ref error_buffer);
						}

					if(rc == double.MaxValue)
						return Utils.INFINITE_POSITIVE;

					if(rc == double.MinValue)
						return Utils.INFINITE_NEGATIVE;

					// Runs last, catching infinite results that are not one of the two exact
					// extremes checked above.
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
							// Extended arrays are null here because no arguments followed U, so
							// the native routine works from the base parameters and U alone.
							res = LantarioDelaporteArray_Core(rc, outCellCount, alpha, beta, lambda, ref U, null, null, null, null, -1, error_buffer);
						}
					else
						{
							res = LantarioDelaporteArray_Core(rc, outCellCount, alpha, beta, lambda, ref U, extendParams.pBoundsMode, extendParams.pMin, extendParams.pMax, extendParams.UseShiftValue ? extendParams.pShift : null, -1, error_buffer);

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

					// cnt indexes rc continuously across rows; for r = 2, c = 2 the cells [0,0],
					// [0,1], [1,0], [1,1] take rc[0] to rc[3].
					for (int i = 0; i < r; i++)
						{
							for (int j = 0; j < c; j++)
								outArr[i, j] = Utils.return_distrib_value(rc[cnt++]);                        
						}

					return outArr;
				}
		}

		bool IFunction.Volatile
		{
			get
				{
					return true;
				}
		}

		/// <summary>
		/// Float is the declared type, although multi-cell calls return a CellValue array.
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
