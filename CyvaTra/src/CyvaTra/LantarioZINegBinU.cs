using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
	/// <summary>
	/// Spreadsheet function that samples a zero-inflated negative binomial distribution through the
	/// native core. It fills one cell or the whole output range, and can optionally take U, bounds
	/// and a shift.
	/// </summary>
	public class LantarioZINegBinU : ICustomFunction
	{
		// We have to encapsulate functions calling Core in separate .cs files over and over, because Core functions don't allow optional parameters
		// Even using default(int[]) is treated with serious unrepairable limitations by Intellisense in VS2010
		//**************************************************
		#region Core foreign functions
		[DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBin_Core(out double rc, double s, double p, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array variant of the core call. rc must hold at least rc_len doubles, since the core
        /// writes one sample per output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBinArray_Core(double[] rc, int rc_len, double s, double p, double pi, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);
        #endregion

        // ***************************************************************************************************************************
        #region Declarations
        private string functionName = "LantarioZINegBinU";
        /// <summary>
        /// Static, so all instances of this class share this 400-byte buffer. The core writes error
        /// text into it, and ReturnErrorStr reads it when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of distribution parameters (s, p, pi). It is also the index of U, so the bounds
        /// mode is at index 4.
        /// </summary>
        public static int BaseParametersCount = 3;

        // object for description of function parameters:
        readonly ParameterInfo[] functionParameters;
        #endregion

        public LantarioZINegBinU()
		{
			// The order must match the indices used in Evaluate. ConvertEmptyValueToZero is false
			// so a blank cell is seen as missing, not as 0, which keeps an empty U or bound
			// distinct from a real zero.
			this.functionParameters = new ParameterInfo[]
			{
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // s
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // p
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
		/// Checks s, p and pi, then U, then the extended parameters, and each failure returns an
		/// error string before any core call. A static extended setup returns before the output
		/// size is read.
		/// </summary>
		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
		{
			CDistrExtendedParams? distrParams = null;

			double s = 0.0;
			if (!Utils.coerce_to_double(parameters[0], ref s))
				return "Error: s is not valid";

			double p = 0.0;
			if (!Utils.coerce_to_double(parameters[1], ref p))
				return "Error: p is not valid";

			double pi = 0.0;
			if (!Utils.coerce_to_double(parameters[2], ref pi))
				return "Error: pi is not valid";

			// Stays -1.0 when U is missing, and the core receives that value unchanged.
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
			// total_size is rows*cols of the calling range. For example, a 4x1 range gives 4,
			// while a single cell gives 1 and uses the scalar path.
			int total_size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result = 0;
            if (total_size == 1)
            {
                double rc = 0.0;

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZINegBin_Core(out rc, s, p, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise the core
                    // gets null there.
                    result = LantarioZINegBin_Core(out rc, s, p, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    // Drops the reference once the core has used the bound arrays.
                    distrParams = null;
                }

                // A return of 0 means the call failed, so the message is taken from error_buffer
                // and rc is ignored.
                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Double.MaxValue and Double.MinValue are infinity markers from the core. They are
                // checked ahead of is_infinity so each maps to its own signed result.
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
                // One slot per output cell, matching the rc_len handed to the core.
                double[] rc = new double[total_size];

                // call to core without reflecting bounds
                if (distrParams == null)
                    result = LantarioZINegBinArray_Core(rc, total_size, s, p, pi, ref U, null, null, null, null, -1, error_buffer);
                else
                // call to core reflecting bounds
                {
                    result = LantarioZINegBinArray_Core(rc, total_size, s, p, pi, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                CellValue[,] array = new CellValue[rows, cols];// rows are records so the first dimension must be rows
                int arr_idx = 0;
                // Row-major fill. With rows=4 and cols=1, rc[0] through rc[3] go down the single
                // column.
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        array[i, j] = Utils.return_distrib_value(rc[arr_idx++]);

                return array;
            }
        }

         /// <summary>
         /// Culture is ignored, and the same name is always returned.
         /// </summary>
         string IFunction.GetName(CultureInfo culture)
          {
              return this.functionName;
          }
        #endregion
     }
}
