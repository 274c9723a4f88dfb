/*
 * Evaluates the spreadsheet function LantarioGPDU. It checks three numeric arguments (a, b and c)
 * and an optional U argument, then calls the native library for either one value or a block of
 * values. Evaluate coerces the base arguments first. If arguments follow U, it hands them to
 * CDistrExtendedParams, which can reject bounds or return a fixed value before any native call
 * runs. The size of the calling range then chooses between LantarioGPD_Core for one cell and
 * LantarioGPDArray_Core for several. A native failure is reported through Utils.ReturnErrorStr on
 * the shared static error buffer.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
	#region LantarioGDP
	public class LantarioGPDU : ICustomFunction
	{
		/// <summary>
		/// This buffer is shared by every evaluation of this class. The native calls receive it as
		/// error_bufer, and Utils.ReturnErrorStr reads it only after a call returns 0.
		/// </summary>
		static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

		/// <summary>
		/// Scalar entry point. It returns 0 on failure, writes one result to rc and takes U by
		/// reference. The four array pointers are null when no extended arguments are used.
		/// </summary>
		[DllImport(Utils.DLL_NAME, EntryPoint = "LantarioGPD_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioGPD_Core([Out]	out double rc,
													double a,
													double b,
													double c,
													ref double U,													
													[In] int[]	pBoundsMode = null,
													[In] double[] pMin = null,
													[In] double[] pMax = null,
													[In] double[]	pShiftValue = null,
													int idTwister = -1,
													[Out] byte[] error_bufer = null);

		/// <summary>
		/// Array entry point. It writes rc_len values into rc, which Evaluate allocates with
		/// exactly nCells elements and passes nCells as rc_len.
		/// </summary>
		[DllImport(Utils.DLL_NAME, EntryPoint = "LantarioGPDArray_Core", CharSet = CharSet.Unicode)]
		public static extern byte LantarioGPDArray_Core(
													[Out] double[]	rc,
													int				rc_len,
													double			a,
													double			b,
													double			c,
                                                    ref double U,
													[In] int[]				pBoundsMode = null,
													[In] double[]			pMin = null,
													[In] double[]			pMax = null,
													[In] double[]			pShiftValue = null,
													int						idTwister = -1,
													[Out] byte[]			error_bufer = null);


		/// <summary>
		/// Slot index of U. Slots 0 to 2 hold a, b and c, slot 3 holds U, and any slot after that
		/// holds an extended argument.
		/// </summary>
		public static int BaseParametersCount = 3;

		string functionName = "LantarioGPDU";

		private readonly ParameterInfo[] functionParameters;

		public LantarioGPDU()
		{
			// Eight slots: a, b, c and U are required, and the last four are optional.
			// ConvertEmptyValueToZero is off, so an empty cell is not silently read as 0.
			functionParameters = new ParameterInfo[8]
			{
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
		/// A Reference return type lets Evaluate hand back a single number, an error string or a
		/// CellValue array.
		/// </summary>
		ParameterType IFunction.ReturnType => ParameterType.Reference;

		/// <summary>
		/// Not volatile, so the spreadsheet recalculates it only when its inputs change.
		/// </summary>
		bool IFunction.Volatile => false;



		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			// Stays null unless extended arguments are present. The later null checks use this to
			// decide which native call variant runs.
			CDistrExtendedParams param_extended = null;
            // Check params
            double par_a = 0, par_b = 0, par_c = 0;
			// Each base argument must coerce to a number. The first one that fails returns its own
			// error string, and nothing after it is evaluated.
			if (!Utils.coerce_to_double(parameters[0], ref par_a))
				return "Error: a is not valid";
			if (!Utils.coerce_to_double(parameters[1], ref par_b))
				return "Error: b is not valid";
			if (!Utils.coerce_to_double(parameters[2], ref par_c))
				return "Error: c is not valid";
			// This -1 is what reaches the native call when U is absent or left empty.
			double par_twister = -1;   
            // A count of at least 4 means the U slot was supplied.
            if (parameters.Count >= BaseParametersCount + 1) //if there is another parameter
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))  // if twister is not missing
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref par_twister))  // convert twister
                        return "Error: U is not valid";                    
                }
                // More than 4 arguments means at least one extended argument follows U.
                if (parameters.Count > BaseParametersCount + 1)                      // can be extended params
                {
                    param_extended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds check fails, its Error text becomes the cell result.
                    if (!param_extended.ReflectDistribBounds())                       // try to reflect on bounds
                        return param_extended.Error;
                    // When a fixed value is allowed and the extended arguments yield a static
                    // value, that value is returned directly and no native call is made.
                    if (param_extended.IsAllowedFixedTwister())     //reflect on fixed twister value
                        if (param_extended.IsStaticValue())
                            return param_extended.GetStaticValue();
                }
            }

            //All input parameters are correct here
            int rows = 1, cols = 1;
			// nCells is rows times cols of the calling range; 1 means a single cell.
			int nCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

			byte valid_result = 0;

			// A single cell gets a scalar. Any larger range gets one native value per cell.
			if (nCells == 1)
			{
				//result is not array
				double rc = 0;
				if (param_extended == null)
				{
					valid_result = LantarioGPD_Core(out rc,
											   par_a,
											   par_b,
											   par_c,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
				}
				else
				{
					// The extended call forwards the bounds mode, min and max arrays, plus the
					// shift array only when UseShiftValue is set. idTwister is -1 in every call
					// here.
					valid_result = LantarioGPD_Core(out rc,
											   par_a,
											   par_b,
											   par_c,
                                               ref par_twister,
											   param_extended.pBoundsMode,
											   param_extended.pMin,
											   param_extended.pMax,
											   param_extended.UseShiftValue ? param_extended.pShift : null,
											   -1, error_buffer);
					// Drops the reference. Nothing later in this method reads it.
					param_extended = null;
				}

				// A 0 return signals failure, and the message comes from the static buffer the
				// native call just wrote.
				if (valid_result == 0)
					return Utils.ReturnErrorStr(ref error_buffer);

				// Exact double.MaxValue and double.MinValue are mapped to the signed infinite
				// markers first. Only after those checks does a real infinity map to INFINITE_ALL.
				if (rc == double.MaxValue)  // value causes overflow
					return Utils.INFINITE_POSITIVE;
				else if (rc == double.MinValue)
					return Utils.INFINITE_NEGATIVE;	
				else if (Utils.is_infinity(rc)) // value is greater than double.MaxValue
					return Utils.INFINITE_ALL;				
				return rc;
				
			}
			else
			{
				// result is array
				double[] rc = new double[nCells];
				// Same choice as on the scalar path. rc is sized nCells, so it matches rc_len.
				if (param_extended == null)
				{
					valid_result = LantarioGPDArray_Core(rc, nCells, par_a,
											   par_b,
											   par_c,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
                }
				else
				{
					valid_result = LantarioGPDArray_Core(rc, nCells, par_a,
											   par_b,
											   par_c,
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

				CellValue[,] result_array = new CellValue[rows, cols];

				// Results are laid out row-major. With 2 rows and 3 columns, rc[4] lands in
				// result_array[1,1], because 1*3+1 = 4.
				int cur_index = 0;
				// Each element goes through Utils.return_distrib_value instead of the sentinel
				// checks used on the scalar path.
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
	#endregion LantarioGDP
}
