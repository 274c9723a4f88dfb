/*
 * Exposes a spreadsheet function that passes three value and probability pairs to a native library
 * and returns either one draw or a grid of draws matching the calling range. Evaluate coerces all
 * six required arguments in order, value1 then probability1 and so on, and returns a named error
 * string at the first one that fails. An optional U follows at index 6, and any later arguments
 * are handed to CDistrExtendedParams for bounds and shift handling, which can end the call early
 * with an error or a fixed value. The number of output cells from the evaluation context selects
 * the scalar or array entry point. A zero result byte from either entry point becomes an error
 * string read from a static buffer shared by all evaluations of the class.
 */
using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    #region LantarioTriangleAlt6
    public class LantarioTriangleAlt6 : ICustomFunction
    {
        #region 'private fields
        /// <summary>
        /// Created once in the constructor; its order fixes which index Evaluate reads for each
        /// value, probability and optional argument.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTriangleAlt6";
        /// <summary>
        /// Static, so one buffer serves every evaluation of this class; the native entry points
        /// write error text into it and ReturnErrorStr reads it when they return 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// The six required arguments take indexes 0 to 5, so this value is both the index of U and
        /// the offset passed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 6;
        #endregion

        #region VB functions
        /// <summary>
        /// Scalar entry point: takes the three pairs interleaved as value, probability, value,
        /// probability and so on, and writes one draw into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAlt6_Core(out Double rc, Double value1, Double probability1, Double value2, Double probability2, Double value3, Double probability3, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null, 
                                                        Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: same arguments as the scalar form plus rc and rc_len, filling rc with
        /// rc_len draws in a single call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTriangleAlt6Array_Core([In] [Out] Double[] rc, Int32 rc_len, Double value1, Double probability1, Double value2, Double probability2, Double value3, Double probability3, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, Double[] pShiftValue = null,
                                                             Int32 idTwister = -1, [In, Out] byte[] error_bufer = null);
        #endregion

        #region 'Constructors
        public LantarioTriangleAlt6()
        {
            // Eleven Double parameters: six required, then five optional, and none of them turns
            // an empty cell into 0, so an empty optional U stays distinguishable.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Default) { ConvertEmptyValueToZero = false },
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

        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Coercion runs strictly in argument order, so a bad probability1 is reported even when
        /// value2 is also invalid.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ParamsXT = null;
            Double V1 = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref V1))
                return "Error: value1 is not valid";

            Double P1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref P1))
                return "Error: probability1 is not valid";

            Double V2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref V2))
                return "Error: value2 is not valid";

            Double P2 = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref P2))
                return "Error: probability2 is not valid";

            Double V3 = 0.0;
            if (!Utils.coerce_to_double(parameters[4], ref V3))
                return "Error: value3 is not valid";

            Double P3 = 0.0;
            if (!Utils.coerce_to_double(parameters[5], ref P3))
                return "Error: probability3 is not valid";


            // Left at -1 when U is omitted or empty; it is passed by ref, so the native call can
            // write into it.
            Double U = -1;
            // With exactly six arguments, Count is 6, this block is skipped and no extended
            // parameters are built.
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
                    // For eleven arguments, parameters[6] is U and Count 11 exceeds 7, so this
                    // object is built over the arguments from index 7 onward.
                    ParamsXT = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ParamsXT.ReflectDistribBounds())
                        return ParamsXT.Error;

                    // Only when both hold does the cell receive the fixed value; otherwise
                    // execution continues to the native sampling below.
                    if (ParamsXT.IsAllowedFixedTwister() && ParamsXT.IsStaticValue())
                        return ParamsXT.GetStaticValue();
                }
            }

            //is there an array caller?
            Int32 rows = 1, cols = 1;
            // A 4 by 1 caller range gives rows 4, cols 1 and Size 4, and a single cell gives 1.
            Int32 Size = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //single value call
            byte rc_bool = 0;
            // Size 1 takes the scalar path and returns a Double or marker, while larger sizes take
            // the array path and return a CellValue grid.
            if (Size == 1)
            {
                Double tt = 0.0;
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangleAlt6_Core(out tt, V1, P1, V2, P2, V3, P3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // UseShiftValue decides whether pShift or null is passed; idTwister stays -1
                    // here as in every other call in this class.
                    rc_bool = LantarioTriangleAlt6_Core(out tt, V1, P1, V2, P2, V3, P3, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                // Zero means failure, and the MaxValue and MinValue tests must stay ahead of
                // is_infinity so those values keep their own markers.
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
                // Holds exactly Size draws, and the same Size is passed as rc_len, so the native
                // call fills the whole array.
                Double[] tt = new Double[Size];
                if (ParamsXT == null)
                {
                    rc_bool = LantarioTriangleAlt6Array_Core(tt, Size, V1, P1, V2, P2, V3, P3, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc_bool = LantarioTriangleAlt6Array_Core(tt, Size, V1, P1, V2, P2, V3, P3, ref U, ParamsXT.pBoundsMode, ParamsXT.pMin, ParamsXT.pMax, ParamsXT.UseShiftValue ? ParamsXT.pShift : null, -1, error_buffer);
                    ParamsXT = null;
                }
                
                if (rc_bool == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Each element goes through return_distrib_value, so per-cell conversion on
                    // this path is left to that helper.
                    var arr = new CellValue[rows, cols];
                    Int32 count = 0;
                    // Fills row by row, so tt[count] for row rr and column cc equals tt[rr * cols +
                    // cc].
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
        /// The culture is not used, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
    #endregion
}
