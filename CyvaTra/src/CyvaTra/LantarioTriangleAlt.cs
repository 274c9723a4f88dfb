/*
 * Exposes a spreadsheet function that passes five numbers (low, mode, high, lowP and highP) to a
 * native library and returns either one draw or a block of draws shaped like the calling range.
 * Evaluate coerces the five required arguments in order and stops at the first one that fails,
 * naming it in the returned string. An optional U follows at index 5, and any arguments after U go
 * to CDistrExtendedParams, which may reject the bounds or supply a fixed result. The native entry
 * point is chosen by the output cell count. Failures are read back from a static error buffer that
 * all evaluations of the class share.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    #region LantarioTriangleAlt
    public class LantarioTriangleAlt : ICustomFunction
    {
        #region 'private fields
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangleAlt";
        /// <summary>
        /// Shared by every LantarioTriangleAlt evaluation because it is static; the native entry
        /// points fill it with error text and ReturnErrorStr decodes it when they return 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// With five required arguments occupying indexes 0 to 4, U sits at parameters[5] and this
        /// value is also the offset given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;
        #endregion

        #region VB functions
        /// <summary>
        /// Scalar entry point: writes one draw into rc and returns a byte that Evaluate treats as
        /// failure when it is 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAlt_Core(out Double rc, Double low, Double mode, Double high, Double lowP, Double highP, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null,
                                                       Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills rc with rc_len draws in one call, taking the same distribution,
        /// U and bounds arguments as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAltArray_Core([In] [Out] Double[] rc, Int32 rc_len, Double low, Double mode, Double high, Double lowP, Double highP, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null,
                                                            Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        #region 'Constructors
        public LantarioTriangleAlt()
        {
            // Ten Double parameters: the five required values, then five optional ones read as U
            // followed by the extended bounds and shift arguments.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },

                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion

        #region 'override methods
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Double;
            }
        }

        /// <summary>
        /// Volatile, so the engine re-evaluates the cell on each recalculation instead of reusing a
        /// stored draw.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Every early return, whether a coercion error, a bounds error or a fixed value, happens
        /// before any native call.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ParamsXT = null;
            Double L = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref L))
                return "Error: low is not valid";

            Double MD = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref MD))
                return "Error: mode is not valid";

            Double H = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref H))
                return "Error: high is not valid";

            Double LP = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref LP))
                return "Error: lowP is not valid";

            Double HP = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref HP))
                return "Error: highP is not valid";

            // -1 is what reaches the native code when U is absent or empty; being passed by ref,
            // it may be changed by the call.
            Double U = -1;
            // With only the five required arguments, Count is 5, this block is skipped and both U
            // and ParamsXT keep their defaults.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                //valid U param?
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //bounds params?
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Built only when at least seven arguments exist; for ten arguments, indexes 6
                    // to 9 are the ones after U.
                    ParamsXT = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ParamsXT.ReflectDistribBounds())
                        return ParamsXT.Error;

                    // Requires both conditions; if either is false, sampling goes ahead with the
                    // bounds that ReflectDistribBounds accepted.
                    if (ParamsXT.IsAllowedFixedTwister() && ParamsXT.IsStaticValue())
                        return ParamsXT.GetStaticValue();
                }
            }

            //is there an array caller?
            Int32 rows = 1, cols = 1;
            // For a caller range of 2 rows by 3 columns, rows is 2, cols is 3 and Size is 6; a
            // single cell gives 1, 1 and 1.
            Int32 Size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //single value call
            byte rc_bool = 0;
            // Size 1 returns a plain Double or an infinity marker, while any other size returns a
            // CellValue grid.
            if (Size == 1)
            {
                Double tt = 0.0;
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangleAlt_Core(out tt, L, MD, H, LP, HP, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is true, otherwise null
                    // is passed just as when no extended parameters were given.
                    rc_bool = LantarioTriangleAlt_Core(out tt, L, MD, H, LP, HP, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                // MaxValue and MinValue are tested before is_infinity, so each maps to its own
                // marker before the general infinity check runs.
                if (rc_bool == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (tt == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (tt == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(tt))
                    return Utils.INFINITE_ALL;
                else
                    return tt;
            }
            else //array call
            {
                // Holds exactly Size doubles, which is also the rc_len given to the native call,
                // so the call has room for every draw.
                Double[] tt = new Double[Size];
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangleAltArray_Core(tt, Size, L, MD, H, LP, HP, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc_bool = LantarioTriangleAltArray_Core(tt, Size, L, MD, H, LP, HP, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                if (rc_bool == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Copies the draws row by row, so with rows 2 and cols 3, tt[4] lands in
                    // arr[1, 1].
                    var arr = new CellValue[rows, cols];
                    Int32 count = 0;
                    for (var rr = 0; rr < rows; rr++)
                    {
                        for (var cc = 0; cc < cols; cc++)
                        {
                            arr[rr, cc] = Utils.return_distrib_value(tt[count++]);
                        }
                    }

                    // Return the array of results
                    return arr;
                }
            }
        }

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
    #endregion
}
