using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that samples a zero-inflated logarithmic distribution through the
	/// native core. It fills either one cell or the whole output range, and can optionally take U,
	/// bounds and a shift.
	/// </summary>
	public class LantarioZILogarithmicU : ICustomFunction
	{
		// We have to encapsulate functions calling Core in separate .cs files over and over, because Core functions don't allow optional parameters
		// Even using default(int[]) is treated with serious unrepairable limitations by Intellisense in VS2010
		//**************************************************
		#region Core foreign functions
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZILogarithmic_Core(out double rc, double theta, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant of the core call. rc must hold at least rc_len doubles, because the core
        /// writes one sample per output cell into it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZILogarithmicArray_Core(double[] rc, int rc_len, double theta, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);
        #endregion

        // ***************************************************************************************************************************
        #region Declarations
        private string functionName = "LantarioZILogarithmicU";
        /// <summary>
        /// Static, so every instance of this class shares the same 400-byte buffer. The core writes
        /// its error text here, and ReturnErrorStr reads it back when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of distribution parameters (theta, pi). It is also the index of U in the argument
        /// list, so the bounds mode starts at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        // object for description of function parameters:
        readonly ParameterInfo[] functionParameters;
        #endregion

        public LantarioZILogarithmicU()
		{
			// The order here must match the indices read in Evaluate. ConvertEmptyValueToZero is
			// false so that a blank cell arrives as missing instead of 0, which lets an empty U or
			// bound be told apart from a real zero.
			this.functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // theta
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // pi
				// distribution properties
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // bounds mode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  // shift
            };
        }

        #region ICustomFunction Members

        public string Name { get { return functionName; } }
		#endregion

		#region IFunction Members

		ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

		ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

		/// <summary>
		/// Not volatile, so the cell is recalculated only when its inputs change, not on every
		/// recalculation.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		/// <summary>
		/// Validates the base parameters, then U, then the extended parameters. Any invalid input
		/// returns an error string before the core is reached. A static extended setup returns its
		/// value before the output size is even read.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams? distrParams = null;

			double theta = 0.0;
			if (!Utils.coerce_to_double(parameters[0], ref theta))
				return "Error: theta is not valid";

			double pi = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref pi))
				return "Error: pi is not valid";

			// Stays -1.0 when U is missing, and that value is handed to the core as is.
			double U = -1.0;

			if (parameters.Count >= BaseParametersCount + 1)
			{
				// U is supplied
				if (!Utils.param_is_missing(parameters[BaseParametersCount]))
				{
					if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
						return "Error: U is not valid";
				}

				// read Extended Params, if supplied
				if (parameters.Count > BaseParametersCount + 1)
				{
					// Extended parameters are read from the position after U onward.
					distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // in case when SheetReferences mode will be supported, read workbook and sheet from Utils call

                    // if bounds mode is invalid or data were not supplied correctly, return error string
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;

                    // otherwise we can use distribution params

                    // for point bounds there is no need to call Core function to generate particular distribution
                    if (distrParams.IsAllowedFixedTwister())                           // if a fixed generator state is allowed for this function
                        if (distrParams.IsStaticValue())                               // distribution params are static and we can safely return single predefined value to the worksheet cell
                            return distrParams.GetStaticValue();
                }
            }

            int rows = 1, cols = 1;
			// total_size is rows*cols of the calling range. For example, a 2x3 array formula gives
			// 6, while a single cell gives 1 and takes the scalar path.
			int total_size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result = 0;
            if (total_size == 1)
            {
                double rc = 0.0;

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZILogarithmic_Core(out rc, theta, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    // The shift array is passed only when UseShiftValue is set. Otherwise the core
                    // receives null for it, the same as in the unbounded call.
                    result = LantarioZILogarithmic_Core(out rc, theta, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    // Drops the reference once the core has used the bound arrays.
                    distrParams = null;
                }

                // A return of 0 is the failure signal, and the message then comes from
                // error_buffer rather than from rc.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue come back as markers for positive and
                // negative infinity. They are tested before is_infinity so that each maps to its
                // own result.
                if (rc == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else
            {
                // One slot per output cell, sized to match the rc_len passed to the core.
                double[] rc = new double[total_size];

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZILogarithmicArray_Core(rc, total_size, theta, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    result = LantarioZILogarithmicArray_Core(rc, total_size, theta, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] array = new CellValue[rows, cols];// rows are records so the first dimension must be rows
                int arr_idx = 0;
                // Fills row by row. With rows=2 and cols=3, rc[0..2] go to row 0 and rc[3..5] go
                // to row 1.
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        array[i, j] = Utils.return_distrib_value(rc[arr_idx++]);

                return array;
            }
        }

         /// <summary>
         /// Returns the same name for every culture.
         /// </summary>
         string IFunction.GetName(CultureInfo culture)
          {
              return this.functionName;
          }
        #endregion
     }
}
