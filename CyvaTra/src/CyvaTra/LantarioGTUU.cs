/*
 * Evaluates the spreadsheet function LantarioGTUU. Six numeric arguments (min, leftmode,
 * rightmode, max, m and n) and an optional U are checked and then passed to the native library.
 * Arguments after U go through CDistrExtendedParams, which can reject bounds or return a fixed
 * value without any native call. The number of cells in the calling range chooses LantarioGTU_Core
 * for one cell or LantarioGTUArray_Core for several, and an array result is reshaped to fit the
 * range. A native failure comes back as a 0 return and is reported from the static error buffer.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
	#region LantarioGTU
	public class LantarioGTUU : ICustomFunction
	{
		/// <summary>
		/// One buffer serves all evaluations of this class. The native calls write it, and
		/// Utils.ReturnErrorStr reads it when they return 0.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Takes min, leftmode, rightmode, max, m and n in that order, then U by reference. Returns
		/// 0 on failure.
		/// </summary>
		[DllImport(Utils.DLL_NAME, EntryPoint = "LantarioGTU_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioGTU_Core([Out]	out double rc,
													double min,
													double leftmode,
													double rightmode,
													double max,
													double m,
													double n,
													ref double U,
													[In] int[]	pBoundsMode = null,
													[In] double[] pMin = null,
													[In] double[] pMax = null,
													[In] double[]	pShiftValue = null,
													int idTwister = -1,
													[Out] byte[] error_bufer = null);

		/// <summary>
		/// Writes rc_len values into rc. Evaluate allocates rc with nCells elements and passes
		/// nCells as rc_len.
		/// </summary>
		[DllImport(Utils.DLL_NAME, EntryPoint = "LantarioGTUArray_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioGTUArray_Core(
													[Out] double[]	rc,
													int				rc_len,
													double			min,
													double			leftmode,
													double			rightmode,
													double			max,
													double			m,
													double			n,
													ref double U,
													[In] int[]				pBoundsMode = null,
													[In] double[]			pMin = null,
													[In] double[]			pMax = null,
													[In] double[]			pShiftValue = null,
													int						idTwister = -1,
													[Out] byte[]			error_bufer = null);


		/// <summary>
		/// Slot index of U. The six base arguments fill slots 0 to 5, U is slot 6, and slots 7 to
		/// 10 hold extended arguments.
		/// </summary>
		public static int BaseParametersCount = 6;

		string functionName = "LantarioGTUU";

		private readonly ParameterInfo[] functionParameters;
		public LantarioGTUU()
		{
			// Eleven slots: the six base arguments and U are required, and four optional extended
			// arguments follow. Empty cells are not converted to 0.
			functionParameters = new ParameterInfo[11]
			{
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
			};
		}

		public string Name => functionName;

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
		/// <summary>
		/// A Reference return type lets the result be a number, an error string or a CellValue
		/// array.
		/// </summary>
		ParameterType IFunction.ReturnType => ParameterType.Reference;

		/// <summary>
		/// Not volatile, so it is recalculated only when its referenced inputs change.
		/// </summary>
		bool IFunction.Volatile => false;



		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Stays null unless at least one argument follows U. Whether it is null selects the
			// plain or the extended native call.
			CDistrExtendedParams param_extended = null;
			// Check params
			double par_a = 0, par_b = 0, par_c = 0, par_d = 0, par_f = 0, par_g = 0;
			// The locals map to the arguments in order: par_a is min, par_b is leftmode, par_c is
			// rightmode, par_d is max, par_f is m and par_g is n. There is no par_e. The first
			// argument that fails to coerce ends evaluation with its message.
			if (!Utils.coerce_to_double(parameters[0], ref par_a))
				return "Error: min is not valid";
			if (!Utils.coerce_to_double(parameters[1], ref par_b))
				return "Error: leftmode is not valid";
			if (!Utils.coerce_to_double(parameters[2], ref par_c))
				return "Error: rightmode is not valid";
			if (!Utils.coerce_to_double(parameters[3], ref par_d))
				return "Error: max is not valid";
			if (!Utils.coerce_to_double(parameters[4], ref par_f))
				return "Error: m is not valid";
			if (!Utils.coerce_to_double(parameters[5], ref par_g))
				return "Error: n is not valid";
			// Stays -1 when U is absent or empty, and is passed to the native call with that
			// value.
			double par_twister = -1;   
            // Seven or more arguments means the U slot exists.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref par_twister))
                        return "Error: U is not valid";                    
                }
                // More than seven arguments means extended arguments start at slot 7.
                if (parameters.Count > BaseParametersCount + 1)                      // can be extended params
                {
                    param_extended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns its Error text as the cell value.
                    if (!param_extended.ReflectDistribBounds())                       // try to reflect on bounds
                        return param_extended.Error;
                    // If a fixed value is allowed and available, it is returned and neither native
                    // function runs.
                    if (param_extended.IsAllowedFixedTwister())
                        if (param_extended.IsStaticValue())
                            return param_extended.GetStaticValue();
                }
            }

            //All input parameters are correct here
            int rows = 1, cols = 1;
			// nCells equals rows times cols; only a single-cell range takes the scalar path.
			int nCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

			byte valid_result = 0;

			// Only a single cell takes the scalar path. For example, a 3-by-1 range gives nCells 3
			// and takes the array path.
			if (nCells == 1)
			{
				//result is not array
				double rc = 0;
				if (param_extended == null)
				{
					valid_result = LantarioGTU_Core(out rc,
											   par_a,
											   par_b,
											   par_c,
											   par_d,
											   par_f,
											   par_g,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
				}
				else
				{
					// The extended call passes the bounds mode, min and max arrays, plus the shift
					// array only when UseShiftValue is true. idTwister is -1 here, as in every
					// call in this class.
					valid_result = LantarioGTU_Core(out rc,
											   par_a,
											   par_b,
											   par_c,
											   par_d,
											   par_f,
											   par_g,
                                               ref par_twister,
											   param_extended.pBoundsMode,
											   param_extended.pMin,
											   param_extended.pMax,
											   param_extended.UseShiftValue ? param_extended.pShift : null,
											   -1, error_buffer);
					// Releases the reference. It is not used again.
					param_extended = null;
				}

				// A 0 result means failure, and the message is read from the static buffer.
				if (valid_result == 0)
					return Utils.ReturnErrorStr(ref error_buffer);

				// Exact double.MaxValue and double.MinValue are checked before a real infinity.
				// They therefore map to the signed infinite markers rather than INFINITE_ALL.
				if (rc == double.MaxValue)  // value causes overflow
					return Utils.INFINITE_POSITIVE;
				else if (rc == double.MinValue)
					return Utils.INFINITE_NEGATIVE;	
				else if (Utils.is_infinity(rc)) // value is greater than double.MaxValue
					return Utils.INFINITE_ALL;				
				// Any value other than those extremes and infinity is returned as a plain number.
				return rc;
				
			}
			else
			{
				// result is array
				double[] rc = new double[nCells];
				// Mirrors the scalar choice between the plain and extended calls, now filling
				// nCells values at once.
				if (param_extended == null)
				{
					valid_result = LantarioGTUArray_Core(rc, nCells, par_a,
											   par_b,
											   par_c,
											   par_d,
											   par_f,
											   par_g,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
                }
				else
				{
					valid_result = LantarioGTUArray_Core(rc, nCells, par_a,
											   par_b,
											   par_c,
											   par_d,
											   par_f,
											   par_g,
                                               ref par_twister,
											   param_extended.pBoundsMode,
											   param_extended.pMin,
											   param_extended.pMax,
											   param_extended.UseShiftValue ? param_extended.pShift : null,
											   -1, error_buffer);
					param_extended = null;
				}

				if (valid_result == 0)
					return Utils.ReturnErrorStr(ref error_buffer);

				// Sized to the calling range, so each element of rc fills exactly one cell.
				CellValue[,] result_array = new CellValue[rows, cols];

				// Fill is row-major. With 3 rows and 2 columns, result_array[2,0] takes rc[4],
				// because 2*2+0 = 4.
				int cur_index = 0;
				// Each element passes through Utils.return_distrib_value rather than the scalar
				// path's sentinel checks.
				for (int i = 0; i < rows; i++)
					for (int j = 0; j < cols; j++)
						result_array[i, j] = Utils.return_distrib_value(rc[cur_index++]);

				return result_array;
			}
        }

        /// <summary>
        /// The culture is ignored, and the same name is returned.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
		{
			return functionName;
		}

	}
	#endregion LantarioGTU
}
