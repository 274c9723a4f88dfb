/*
 * Exposes a spreadsheet function that passes a minimum, a mode and a maximum to a native library
 * and returns one draw for a single cell, or an array of draws for a multi-cell caller. Evaluate
 * coerces the three required arguments and reads an optional U at index 3. When more arguments
 * follow, CDistrExtendedParams checks the bounds and shift settings and can return a fixed value
 * without any native call. The output cell count then picks the scalar or the array entry point. A
 * zero result byte is turned into an error string read from the class-wide static error buffer.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    #region LantarioTriangle
    public class LantarioTriangle : ICustomFunction
    {
        #region 'private fields
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangle";
        /// <summary>
        /// Static, so every evaluation of this class writes into and reads from the same buffer;
        /// the native calls put error text here and ReturnErrorStr reads it back when they return
        /// 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Serves both as the index of the optional U argument and as the offset handed to
        /// CDistrExtendedParams; with 3, U is parameters[3] and any further arguments follow it.
        /// </summary>
        public static int BaseParametersCount = 3;
        #endregion

        #region VB functions
        //rc, minimum, mode, maximum, U, pBoundsMode, pMin, pMax, pShiftValue, idTwister, error_bufer
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangle_Core(out Double rc, Double minimum, Double mode, Double maximum, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null, 
                                                    Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleArray_Core([In] [Out] Double[] rc, Int32 rc_len, Double minimum, Double mode, Double maximum, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null,
                                                         Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        #region 'Constructors
        public LantarioTriangle()
        {
            // ConvertEmptyValueToZero = false makes an empty cell arrive as empty rather than 0,
            // so an empty optional U can be skipped by the param_is_missing check instead of being
            // read as zero.
            functionParameters = new ParameterInfo[]
            {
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
        /// Marked volatile, so the engine recalculates the cell on every recalculation rather than
        /// keeping an earlier draw.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ParamsXT = null;
            Double VL = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref VL))
                return "Error: minimum is not valid";

            Double MD = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref MD))
                return "Error: mode is not valid";

            Double VH = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref VH))
                return "Error: maximum is not valid";


            // Stays -1 when U is omitted or empty; it is passed by ref, so the native call may
            // write back into it.
            Double U = -1;
            // True only when at least four arguments arrived; with exactly three, U keeps -1 and
            // ParamsXT stays null.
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
                    // Receives the whole argument list with BaseParametersCount as its offset;
                    // with eight arguments, indexes 4 to 7 lie after U.
                    ParamsXT = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ParamsXT.ReflectDistribBounds())
                        return ParamsXT.Error;

                    // When both checks pass, the fixed value is returned straight away and no
                    // native sampling runs for this cell.
                    if (ParamsXT.IsAllowedFixedTwister() && ParamsXT.IsStaticValue())
                        return ParamsXT.GetStaticValue();
                }
            }

            //is there an array caller?
            Int32 rows = 1, cols = 1;
            // Size is rows * cols when called from a range, for example 3 rows by 2 columns gives 6,
            // and 1 for a single cell.
            Int32 Size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //single value call
            byte rc_bool = 0;
            // A single caller cell uses the scalar entry point, while a larger range gets one
            // array call that fills all Size values at once.
            if (Size == 1)
            {
                Double tt = 0.0;
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangle_Core(out tt, VL, MD, VH, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set, otherwise null takes its
                    // place as in the call without extended parameters; idTwister is -1 in both
                    // branches.
                    rc_bool = LantarioTriangle_Core(out tt, VL, MD, VH, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                // A zero byte is treated as failure; the MaxValue and MinValue checks run before
                // is_infinity so those two values map to their own markers rather than the general
                // one.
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
                Double[] tt = new Double[Size];
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangleArray_Core(tt, Size, VL, MD, VH, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc_bool = LantarioTriangleArray_Core(tt, Size, VL, MD, VH, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                if (rc_bool == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Each element passes through return_distrib_value rather than the inline
                    // marker checks used on the single-cell path.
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
        /// Ignores the culture, so every locale sees the same name that Name returns.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
    #endregion
}
