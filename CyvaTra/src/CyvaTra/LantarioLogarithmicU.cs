/*
 * Exposes a sampling function with the single parameter theta as a DevExpress spreadsheet custom
 * function, computed by native routines in an external library. Evaluate validates theta, reads an
 * optional U, and builds extended bound and shift parameters when more arguments are present. It
 * then asks the evaluation context how many cells the result covers. One cell is answered by
 * LantarioLogarithmic_Core, and several cells by LantarioLogarithmicArray_Core, whose flat output
 * is arranged row by row into a cell array. A 0 return from either routine means failure, with the
 * message read from the error_buffer shared across the class.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;
using System.Collections.Generic;

namespace CyvaTra
{
    public class LantarioLogarithmicU : ICustomFunction
    {
        /// <summary>
        /// Set up in the constructor. It lists the six arguments Evaluate expects, in order.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLogarithmicU";

        /// <summary>
        /// Writes one value to rc and returns 0 on failure. The four arrays come all null or all
        /// from CDistrExtendedParams, and this class always passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogarithmic_Core(
             out double rc,
             double theta, ref double U,
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null, // array of flags that tells how to apply MIN and MAX values, can be null
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7, ArraySubType = UnmanagedType.R8)] double[] pMin = null, // array of MIN values, can be null
              [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7, ArraySubType = UnmanagedType.R8)] double[] pMax = null, // array of MAX values
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 7, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
             int idTwister = -1, // nonstandard twister ID
             byte[] error_bufer = null); // error string returned back (in UTF-16)

        /// <summary>
        /// Writes one value per output cell into rc. The arrays' marshalling size points at rc_len
        /// (index 1), which Evaluate sets to the length of rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogarithmicArray_Core(
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1, ArraySubType = UnmanagedType.R8)] double[] rc,
             int rc_len,
             double theta, ref double U,
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null, // array of flags that tells how to apply MIN and MAX values, can be null
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1, ArraySubType = UnmanagedType.R8)] double[] pMin = null, // array of MIN values, can be null
              [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1, ArraySubType = UnmanagedType.R8)] double[] pMax = null, // array of MAX values
             [In, Out, MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
             int idTwister = -1, // nonstandard twister ID
             byte[] error_bufer = null); // error string returned back (in UTF-16)

        /// <summary>
        /// Static, so every evaluation of this function reuses it. It is read through
        /// Utils.ReturnErrorStr only after a 0 return code.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only theta precedes U, so U sits at index 1 and CDistrExtendedParams also starts from
        /// index 1.
        /// </summary>
        public static int BaseParametersCount = 1;

        public LantarioLogarithmicU()
        {
            // Two required and four optional entries. ConvertEmptyValueToZero is false, so an
            // empty U cell stays empty and Utils.param_is_missing can detect it.
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Double) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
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

        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }

        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Invalid arguments produce a text cell value rather than an exception.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtend = null;

            double theta = 0;
            if (!Utils.coerce_to_double(parameters[0], ref theta))
                return new ParameterValue("Error: theta is not valid");

            // -1 reaches the native routine whenever U is omitted or empty. It is passed by ref,
            // but its value after the call is unused.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return new ParameterValue("Error: U is not valid");
                }

                // Extended parameters are built only when there are arguments after U. Otherwise
                // all four arrays go to the native side as null.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    pExtend = new CDistrExtendedParams(parameters, BaseParametersCount, false); // stable twister ID
                    if (!pExtend.ReflectDistribBounds())
                        return new ParameterValue(pExtend.Error);
                    // When a fixed twister is allowed and a static value exists, that value is
                    // returned immediately and no native routine is called.
                    if (pExtend.IsAllowedFixedTwister())
                        if (pExtend.IsStaticValue())
                            return new ParameterValue(pExtend.GetStaticValue());
                }
            }


            int OutR = 1, OutC = 1;
            // Fills OutR and OutC with the output range's shape. A count of 1 picks the scalar
            // routine.
            int count = Utils.GetOutputCellsCount(out OutR, out OutC, ref context);
            byte retcode = 0;
            if (count == 1) // single value
            {
                double result;
                if (pExtend == null)
                {
                    retcode = LantarioLogarithmic_Core(out result, theta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only if UseShiftValue is set, otherwise null takes its
                    // place.
                    retcode = LantarioLogarithmic_Core(out result, theta, ref U,
                                              pExtend.pBoundsMode,
                                              pExtend.pMin,
                                              pExtend.pMax,
                                              pExtend.UseShiftValue ? pExtend.pShift : null,
                                              -1, error_buffer);
                    pExtend = null;
                }
                if (retcode == 0)
                {
                    return new ParameterValue(Utils.ReturnErrorStr(ref error_buffer));
                }

                // Extreme results are turned into Utils constants. double.MaxValue gives
                // INFINITE_POSITIVE, double.MinValue gives INFINITE_NEGATIVE, and anything
                // Utils.is_infinity accepts gives INFINITE_ALL.
                if (result == double.MaxValue)
                    return new ParameterValue(Utils.INFINITE_POSITIVE);
                if (result == double.MinValue)
                    return new ParameterValue(Utils.INFINITE_NEGATIVE);
                if (Utils.is_infinity(result))
                    return new ParameterValue(Utils.INFINITE_ALL);

                return new ParameterValue(result);
            }
            else
            { // FORCED array processing
                // One slot per cell, and the same count goes in as rc_len.
                double[] rc = new double[count];

                if (pExtend == null)
                {
                    retcode = LantarioLogarithmicArray_Core(rc, count, theta, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    retcode = LantarioLogarithmicArray_Core(rc, count, theta, ref U,
                                              pExtend.pBoundsMode,
                                              pExtend.pMin,
                                              pExtend.pMax,
                                              pExtend.UseShiftValue ? pExtend.pShift : null,
                                              -1, error_buffer);
                    pExtend = null;
                }
                if (retcode == 0)
                {
                    return new ParameterValue(Utils.ReturnErrorStr(ref error_buffer));
                }

                // Filled row-major from rc. With OutR 1 and OutC 4, rc[0..3] go straight across
                // row 0, and with OutR 4 and OutC 1 they go down column 0. Each value passes
                // through Utils.return_distrib_value.
                CellValue[,] arr = new CellValue[OutR, OutC];
                int i2 = 0;
                for (int i = 0; i < OutR; i++)
                {
                    for (int j = 0; j < OutC; j++)
                        arr[i, j] = Utils.return_distrib_value(rc[i2++]);
                }
                return new ParameterValue(arr);
            }
        } //Evaluate
        
        /// <summary>
        /// Returns the same name whatever culture is given.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    } //class LantarioLogarithmicU : ICustomFunction
} // namespace CyvaTra
