using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that samples a zero-inflated Poisson distribution through the native
	/// core. It fills one cell or a whole output range, with optional U, bounds and shift.
	/// </summary>
	public class LantarioZIPoissonU : ICustomFunction
	{
		// We have to encapsulate functions calling Core in separate .cs files over and over, because Core functions don't allow optional parameters
		// Even using default(int[]) is treated with serious unrepairable limitations by Intellisense in VS2010
		//**************************************************
		#region Core foreign functions
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoisson_Core(out double rc, double lambda, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant of the core call. rc must have room for rc_len doubles, one sample per
        /// output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIPoissonArray_Core(double[] rc, int rc_len, double lambda, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);
        #endregion

        // ***************************************************************************************************************************
        #region Declarations
        private string functionName = "LantarioZIPoissonU";
        /// <summary>
        /// Static, so one 400-byte buffer is shared by every instance of this class. The core
        /// writes its error text here, and ReturnErrorStr reads it when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of distribution parameters (lambda, pi). It is also the index of U, so the bounds
        /// mode starts at index 3.
        /// </summary>
        public static int BaseParametersCount = 2;

        // object for description of function parameters:
        readonly ParameterInfo[] functionParameters;
        #endregion

        public LantarioZIPoissonU()
		{
			// The order must agree with the indices read in Evaluate. ConvertEmptyValueToZero is
			// false so blank cells are detected as missing rather than read as 0.
			this.functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // lambda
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
		/// Not volatile, so the cell recalculates only when its inputs change.
		/// </summary>
		bool IFunction.Volatile { get { return false; } }

		/// <summary>
		/// Validates lambda and pi, then U, then the extended parameters, returning an error string
		/// at the first failure. Static extended parameters short-circuit before the output range
		/// is measured.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams? distrParams = null;

			double lambda = 0.0;
			if (!Utils.coerce_to_double(parameters[0], ref lambda))
				return "Error: lambda is not valid";

			double pi = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref pi))
				return "Error: pi is not valid";

			// Left at -1.0 when U is missing, and passed to the core as is.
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
					// Extended parameters are read starting after U.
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
			// total_size is rows*cols of the calling range, for example 3x3 gives 9. A value of 1
			// selects the scalar path.
			int total_size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result = 0;
            if (total_size == 1)
            {
                double rc = 0.0;

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZIPoisson_Core(out rc, lambda, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    // The shift array goes to the core only when UseShiftValue is set; otherwise
                    // null is passed.
                    result = LantarioZIPoisson_Core(out rc, lambda, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    // Drops the reference once the core has used the bound arrays.
                    distrParams = null;
                }

                // A return of 0 signals failure, and the text comes from error_buffer.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue mark signed infinity, so they are tested
                // before the general is_infinity check.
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
                // Sized to total_size so that it matches the rc_len given to the core.
                double[] rc = new double[total_size];

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZIPoissonArray_Core(rc, total_size, lambda, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    result = LantarioZIPoissonArray_Core(rc, total_size, lambda, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] array = new CellValue[rows, cols];// rows are records so the first dimension must be rows
                int arr_idx = 0;
                // Row-major fill. With a 3x3 range, rc[0..2] go to row 0, rc[3..5] to row 1 and
                // rc[6..8] to row 2.
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        array[i, j] = Utils.return_distrib_value(rc[arr_idx++]);

                return array;
            }
        }

         /// <summary>
         /// The same name is returned for every culture.
         /// </summary>
         string IFunction.GetName(CultureInfo culture)
          {
              return this.functionName;
          }
        #endregion
     }
}
