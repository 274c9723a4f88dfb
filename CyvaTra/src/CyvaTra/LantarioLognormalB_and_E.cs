/*
 * Defines two volatile DevExpress spreadsheet functions, LantarioLognormalB and
 * LantarioLognormalE, that differ only in their required arguments. LantarioLognormalB takes mu,
 * sigma and Base, and LantarioLognormalE takes mu and sigma. Each forwards its arguments to its
 * own scalar and array routines in ModelRisk_CoreForLIB. In both, Evaluate converts the required
 * values, reads an optional U, and may build CDistrExtendedParams from the arguments after U. It
 * then sizes the output from the evaluation context and returns either one value or a grid. Each
 * class keeps its own static error buffer, which is read after a native call returns 0.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioLognormalB : ICustomFunction
    {
        /// <summary>
        /// Eight parameters: mu, sigma and Base are required, and five optional ones follow.
        /// ConvertEmptyValueToZero is false, so empty arguments are not coerced to 0.
        /// </summary>
        public LantarioLognormalB()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Returns 0 on failure, which Evaluate checks; on success rc holds the value. Base is
        /// forwarded unchanged, and idTwister is always -1 in the calls below.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalB_Core
        (
            out double rc,
            double mu, double sigma, double Base,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null,  double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );

        /// <summary>
        /// Fills an array of rc_len doubles that the caller allocates, with the same arguments and
        /// the same meaning for the return byte.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalBArray_Core
        (
            double[] rc, int rc_len,
            double mu, double sigma, double Base,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );


        private string functionName = "LantarioLognormalB";
        readonly ParameterInfo[] functionParameters;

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Static and shared by all LantarioLognormalB calls. It is separate from the buffer in
        /// LantarioLognormalE because each class declares its own.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Three required arguments, so U sits at index 3 and CDistrExtendedParams is given 3 as
        /// its starting offset.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Evaluates function
        /// </summary>
        /// <param name="parameters">Function arguments</param>
        /// <param name="context">Evaluation context</param>
        /// <returns>Function result</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPar = null;
            double mu = 0, sigma = 0, Base = 0;
            double U = 0;
            // The arguments are checked in order, mu then sigma then Base, so only the first bad
            // one is reported.
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";
            if (!Utils.coerce_to_double(parameters[2], ref Base)) return "Error: Base is not valid";

            // -1 is the value U keeps when the caller leaves the fourth argument out or empty.
            U = -1;

            // With four or more arguments the U slot is read. If it is empty, param_is_missing
            // leaves U at -1; if it holds something that cannot be converted, the call returns
            // "Error: U is not valid".
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A fifth argument triggers CDistrExtendedParams. A failed ReflectDistribBounds
                // returns its Error, and an allowed fixed twister with a static value returns that
                // value without any native call.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPar = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPar.ReflectDistribBounds())
                        return extPar.Error;

                    if (extPar.IsAllowedFixedTwister())
                        if (extPar.IsStaticValue()) return extPar.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            // GetOutputCellsCount sets rows and cols for the range the formula occupies; a count
            // of 1 takes the scalar branch.
            int out_cells_cnt = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (out_cells_cnt == 1)
            {
                double rc = 0;
                if (extPar == null)
                {
                    res = LantarioLognormalB_Core(out rc, mu, sigma, Base, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue controls whether pShift is sent; the bounds arrays are always
                    // sent on this branch.
                    res = LantarioLognormalB_Core(out rc, mu, sigma, Base, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                // After a 0 result the error text comes from the shared buffer. For a nonzero
                // result, double.MaxValue, double.MinValue and then infinity are tested in that
                // order before the raw value is returned.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                    if (rc == double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else
                            if (rc == double.MinValue)
                                return Utils.INFINITE_NEGATIVE;
                            else
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
            }
            else
            {
                // This buffer holds one result per output cell and is handed to the native call
                // together with its length.
                double[] returnArray = new double[out_cells_cnt];

                if (extPar == null)
                {
                    res = LantarioLognormalBArray_Core(returnArray, out_cells_cnt, mu, sigma, Base, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioLognormalBArray_Core(returnArray, out_cells_cnt, mu, sigma, Base, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Values are copied row-major. In a 2 by 2 range, returnArray[0..3] fills
                    // rv[0,0], rv[0,1], rv[1,0] and rv[1,1], each passed through
                    // Utils.return_distrib_value.
                    CellValue[,] rv = new CellValue[rows, cols];
                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                            rv[i, j] = Utils.return_distrib_value(returnArray[k++]);
                    }
                    return rv;
                }
            }
        }
        /// <summary>
        /// Returns the name of the function when using a specific culture.
        /// </summary>
        /// <param name="culture">Culture for which the function name is requested.</param>
        /// <returns>The name of the function for the specified culture.</returns>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The same name is returned whatever the culture.
            return functionName;
        }
    }


    public class LantarioLognormalE : ICustomFunction
    {
        /// <summary>
        /// Seven parameters: mu and sigma are required and five are optional. None of them turns an
        /// empty value into zero.
        /// </summary>
        public LantarioLognormalE()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// The same call shape as the LantarioLognormalB routine, without Base: the return byte
        /// signals failure when it is 0, rc receives the value, and U is passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalE_Core
        (
            out double rc,
            double mu, double sigma,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null,  double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );

        /// <summary>
        /// This fills rc with rc_len values from mu, sigma and U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalEArray_Core
        (
            double[] rc, int rc_len,
            double mu, double sigma,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );


        private string functionName = "LantarioLognormalE";
        readonly ParameterInfo[] functionParameters;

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Shared by every LantarioLognormalE call and read only when a native call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two required arguments, so U is parameters[2] and extended parameters are read from
        /// offset 2.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Evaluates function
        /// </summary>
        /// <param name="parameters">Function arguments</param>
        /// <param name="context">Evaluation context</param>
        /// <returns>Function result</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPar = null;
            double mu = 0, sigma = 0;
            double U = 0;
            // Only mu and sigma are required; a failed conversion returns a message naming that
            // argument.
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return "Error: mu is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return "Error: sigma is not valid";

            // U is sent as -1 unless a third argument converts to a number.
            U = -1;

            // Needs at least three arguments before the U slot is checked; with only mu and sigma,
            // this whole block is skipped.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // A fourth argument means extended parameters. For example, with mu, sigma, U and
                // one more argument, Count is 4, which is greater than 3.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPar = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPar.ReflectDistribBounds())
                        return extPar.Error;

                    // A static value ends evaluation before the output size is looked up.
                    if (extPar.IsAllowedFixedTwister())
                        if (extPar.IsStaticValue()) return extPar.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            // rows and cols describe the target range, and the returned count must be at least
            // rows*cols for the copy loop below.
            int out_cells_cnt = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (out_cells_cnt == 1)
            {
                double rc = 0;
                if (extPar == null)
                {
                    res = LantarioLognormalE_Core(out rc, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set.
                    res = LantarioLognormalE_Core(out rc, mu, sigma, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                // Buffered error text is returned on failure. Otherwise MaxValue and MinValue map
                // to their own constants before the general infinity check.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                    if (rc == double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else
                            if (rc == double.MinValue)
                                return Utils.INFINITE_NEGATIVE;
                            else
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
            }
            else
            {
                // This array has out_cells_cnt entries, and rc_len is given the same count.
                double[] returnArray = new double[out_cells_cnt];

                if (extPar == null)
                {
                    res = LantarioLognormalEArray_Core(returnArray, out_cells_cnt, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioLognormalEArray_Core(returnArray, out_cells_cnt, mu, sigma, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // k walks the array once across each row before moving down, so a 1 by 4 range
                    // takes returnArray[0..3] left to right.
                    CellValue[,] rv = new CellValue[rows, cols];
                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                            rv[i, j] = Utils.return_distrib_value(returnArray[k++]);
                    }
                    return rv;
                }
            }
        }
        /// <summary>
        /// Returns the name of the function when using a specific culture.
        /// </summary>
        /// <param name="culture">Culture for which the function name is requested.</param>
        /// <returns>The name of the function for the specified culture.</returns>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // The culture argument plays no part in the result.
            return functionName;
        }
    }
}
