/*
 * Exposes a spreadsheet function that sends a one-dimensional data array to a native fitting
 * routine and spreads its three returned values over the calling range. Evaluate checks that the
 * output range is a single row or column, flattens the data and takes truncation bounds from
 * Utils. It then reads an optional uncertainty flag and calls the first LantarioStudent3FitP_Core
 * overload with a buffer of rc_len doubles. A code other than 1 yields the error from
 * Utils.GetFitCoreError; otherwise the buffer is copied into the cells in row-major order until
 * the values or the cells run out.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Runtime.InteropServices;

namespace CyvaTra
{
	/// <summary>
	/// Fits a three-parameter Student to a dataset.
	/// </summary>
	public class LantarioStudent3FitP : ICustomFunction
    {

        readonly ParameterInfo[] functionParameters;
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Evaluate calls this overload with the data and its count, and the native routine writes
        /// up to rc_len results into rc; a return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
		public static extern
		byte LantarioStudent3FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
		[DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern
        byte LantarioStudent3FitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        string functionName = "LantarioStudent3FitP";

        public LantarioStudent3FitP()
        {
            // The first argument is the required data array, and the second is taken as the
            // uncertainty flag. Empty cells are not converted to zero.
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }

            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return this.functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile, so the spreadsheet reruns the native fit on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

		/// <summary>
		/// The number of fitted values, here 3, is a static field shared across instances, and
		/// Evaluate reassigns it before allocating the result buffer.
		/// </summary>
		public static int rc_len = 3;

		ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //check function context
            string outRange;
            int outRowsCount = 0;
            int outColumnsCount = 0;
            // This fills the row and column counts of the range containing the formula, and dest
            // is built with that shape.
            int result = Utils.GetOutputCellsCount(out outRange, out outRowsCount, out outColumnsCount, ref context);

            // The range fails only if both dimensions differ from 1: for example, 3x2 is refused,
            // while 1x1, 1x5 and 5x1 are accepted.
            if ((outColumnsCount != 1) && (outRowsCount != 1))
                return "Output CellRange must be one-dimensional";

            //1) Check ranges - data
            double[] x;
            int dataCount;
            // Turns the first argument into the flat array x and its length dataCount; on failure
            // the formula returns an error text.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out dataCount))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

			// Setting the count again right before allocation keeps the buffer length and the
			// length passed to the core in step.
			rc_len = 3;

			//3) Check Trunc Data
			double cMin;
			double cMax;
			// The truncation limits are obtained from Utils, not from the formula's arguments, and
			// they are handed directly to the core.
			Utils.CheckTruncData(out cMin, out cMax);

			//read argument uncertainty
			bool uncertainty = false;
			if (parameters.Count > 1)
			{
				// This runs only when a second argument was supplied, so without one uncertainty
				// remains false; an unreadable value returns a message string.
				if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
					return "Error: Uncertainty must boolean";
			}


			//4) run core
			double[] retVect = new double[rc_len];
			// Uncertainty is sent as a single int, 1 or 0, in an array, and the core's remaining
			// parameters use their defaults.
			byte rc = LantarioStudent3FitP_Core(retVect, rc_len, x, dataCount, new int[] { uncertainty ? 1 : 0 }, cMin, cMax);
            // Only 1 counts as success; on any other code retVect is not read.
            if (rc != 1)
                return Utils.GetFitCoreError();

            //5) convert return value
            CellValue[,] dest = new CellValue[outRowsCount, outColumnsCount];
            // Cells are filled row by row with retVect[k]. With a 4x1 range, dest[0,0], dest[1,0]
            // and dest[2,0] receive the three values, k hits 3 and the method returns, leaving
            // dest[3,0] unassigned.
            int k = 0;
            for (int i = 0; i < outRowsCount; i++)
            {
                for (int j = 0; j < outColumnsCount; j++)
                {
                    dest[i, j] = retVect[k++];
                    if (k == rc_len)
                        return dest;
                }
            }
			
			// Reached when the range holds fewer than three cells; a 1x2 range keeps retVect[0]
			// and retVect[1] and loses the third value.
			return dest;
        }
        /// <summary>
        /// The name is the same constant string for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
