/*
 * Exposes a two-argument distribution taking mu and sigma as a volatile spreadsheet function
 * backed by a native sampler. Evaluate converts both required arguments, optionally reads U, and
 * hands any further arguments to CDistrExtendedParams, which can end evaluation early with an
 * error or a static value. The output cell count from the evaluation context selects either the
 * scalar native call, whose single double is mapped for the infinity sentinels, or the array call,
 * whose buffer is copied row by row into a CellValue grid. A zero return from either native call
 * yields the message held in the class's static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// The engine reads the parameter list, return type and volatility from this class and invokes
    /// Evaluate for each cell using the name in functionName.
    /// </summary>
    public class LantarioLaplace : ICustomFunction
    {
        /// <summary>
        /// Two required numbers then five optional ones; the optional slot at index 2 is U.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes one result to rc; Evaluate takes a zero return as failure. U is passed by
        /// reference, and null is allowed for each extended array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLaplace_Core(out double rc, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        /// <summary>
        /// Takes the caller's buffer and its length in place of a single out value; every other
        /// argument matches the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLaplaceArray_Core(double[] rc, int rc_len, double mu, double sigma, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, Byte[] error_bufer = null);

        private string functionName = "LantarioLaplace";
        /// <summary>
        /// One buffer shared by every instance of this class; ReturnErrorStr reads it straight
        /// after a zero native return.
        /// </summary>
        private  static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Count of required arguments, and the index at which U is looked up.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioLaplace()
        {
            // No slot converts empty to zero, so blank optional cells can still be recognised as
            // missing.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            // True, so the engine recomputes this cell on every recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Remains null when the call ends at U or earlier; a null value selects the native
            // call with all extended slots defaulted.
            CDistrExtendedParams   pextParams = null;

            //----------------------------------------------------

            double mu = 0;

            // mu is checked before sigma, so when both are invalid only mu's message is returned.
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";

            //----------------------------------------------------

            double sigma = 0;

            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";

            //----------------------------------------------------

            double U = -1.0;

            //----------------------------------------------------

            if (parameters.Count >= BaseParametersCount + 1)
            {
                // The outer count check guarantees index 2 exists. An absent U keeps -1.0, while a
                // present value that fails conversion returns an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //---------------------------------------------

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Created only with four or more arguments; a three-argument call reads U and
                    // stops there.
                    pextParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Ends evaluation with the Error text when the bounds cannot be applied.
                    if (!pextParams.ReflectDistribBounds())
                        return pextParams.Error;

                    // When both checks hold, the function returns GetStaticValue and never reaches
                    // the native code.
                    if (pextParams.IsAllowedFixedTwister())
                    if (pextParams.IsStaticValue())
                        return pextParams.GetStaticValue();
                }

            }

            //-------------------------------------------- -------

            int rows = 1;
            int cols = 1;
            // Overwrites rows and cols through out parameters; a length of 1 takes the
            // single-value branch.
            int length = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //----------------------------------------------------

            Byte ret = 0;

            if (length == 1)
            {
                double rc = 0;

                if (pextParams == null)
                {
                    // Plain call: null for bounds and shift, -1 for the twister id.
                    ret = LantarioLaplace_Core(out rc, mu, sigma, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // The shift array is forwarded only if UseShiftValue is true.
                    ret = LantarioLaplace_Core(out rc, mu, sigma, ref U, pextParams.pBoundsMode,
                        pextParams.pMin, pextParams.pMax, (pextParams.UseShiftValue) ? pextParams.pShift : null,
                        -1, error_buffer);
                    // Nothing after the native call reads this reference.
                    pextParams = null;
                }

                if (ret == 0)
                {
                    // rc is ignored on failure; the buffered text is returned instead.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                      // The order matters: the exact MaxValue and MinValue sentinels are caught
                      // first and become signed constants. Only other infinite values fall to
                      // INFINITE_ALL, and finite results are returned as they are.
                      if (rc == double.MaxValue)
                            return Utils.INFINITE_POSITIVE;
                        else
                        if (rc == double.MinValue)
                            return Utils.INFINITE_NEGATIVE;
                        else
                        if (Utils.is_infinity(rc))
                            return Utils.INFINITE_ALL;
                        else
                            return rc;
                }

            }
            else
            {
                // Length is both the allocation size and the rc_len argument, so the two cannot
                // drift apart.
                double[] results = new double[length];

                if (pextParams == null)
                {
                    ret = LantarioLaplaceArray_Core(results, length, mu, sigma, ref U, null, null, null, null, -1,
                        error_buffer);
                }
                else
                {
                    // Forwards the same extended arrays as the single-value call.
                    ret = LantarioLaplaceArray_Core(results, length, mu, sigma, ref U,
                        pextParams.pBoundsMode, pextParams.pMin, pextParams.pMax,
                        (pextParams.UseShiftValue) ? pextParams.pShift : null, -1,
                        error_buffer);
                    pextParams = null;
                }

                if (ret == 0)
                {
                   // A single error string is returned for the whole range.
                   return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    CellValue[,] valueArray = new CellValue[rows, cols];

                    int i = 0;
                    // Row-major copy: with 3 rows and 2 columns, results[3] goes to [1,1].
                    // return_distrib_value does the per-element conversion here.
                    for (int row = 0; row < rows; ++row)
                    {
                        for (int col = 0; col < cols; ++col)
                            valueArray[row, col] = Utils.return_distrib_value(results[i++]);
                    }

                    return valueArray;
                }
            }
        }

        /// <summary>
        /// Ignores the culture argument.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
		{
            return functionName;
		}
     }

}
