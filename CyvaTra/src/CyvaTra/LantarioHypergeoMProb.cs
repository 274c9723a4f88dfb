/*
 * Evaluates LantarioHypergeoMProb for spreadsheet cells from an x array and four required numbers,
 * s, n, M and max, which it passes to a native routine. The flow matches the other functions in
 * this namespace. Required arguments are coerced first, then the optional cumulative flag is read.
 * Further arguments are turned into extended bound and shift arrays by CDistrExtendedParams. The
 * native status byte decides the cell value: rc on success, or the text that Utils.ReturnErrorStr
 * reads from the static error_buffer on failure.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
        // **************************************** Function 10
        public class LantarioHypergeoMProb : ICustomFunction
        {
                /// <summary>
                /// Eight entries: the x array, four required numbers and three optional numbers;
                /// ConvertEmptyValueToZero is off so blank cells are not silently read as 0.
                /// </summary>
                private readonly ParameterInfo[] functionParameters;
                private string functionName = "LantarioHypergeoMProb";
                // **
                private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                /// <summary>
                /// Five required arguments sit at positions 0 to 4, so the cumulative flag is at
                /// position 5 and anything from position 6 on makes Evaluate build
                /// CDistrExtendedParams.
                /// </summary>
                public static int BaseParametersCount = 5;
                /// <summary>
                /// Takes one more required double, max, than the other functions, placed right
                /// after M; rc receives the result, and a zero return means the error buffer holds
                /// the message.
                /// </summary>
                [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
                public static extern byte LantarioHypergeoMProb_Core(out double rc, double[] x, int x_count, double s, double n, double M, double max, int[] pCumulative = null,
                        int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
                // **
                public LantarioHypergeoMProb()
                {
                        functionParameters = new ParameterInfo[] {
                                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                new ParameterInfo( ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                        };
                }
                public string Name { get { return functionName; } }
                // **
                ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
                ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
                /// <summary>
                /// Non-volatile, so the cell is recalculated only when one of its inputs changes.
                /// </summary>
                bool IFunction.Volatile { get { return false; } }
                // -----------------------------------
                ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                {		// x
                        CDistrExtendedParams PDistrExt = null;
                        // If the first argument cannot become a one-dimensional numeric array,
                        // evaluation stops here; x_count carries the length because the native
                        // side receives only a pointer.
                        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count)) return "Error: x is not valid";
                        // s
                        double s = 0.0;
                        if (!Utils.coerce_to_double(parameters[1], ref s)) return "Error: s is not valid";
                        // n
                        double n = 0.0;
                        if (!Utils.coerce_to_double(parameters[2], ref n)) return "Error: n is not valid";
                        // M
                        double M = 0.0;
                        if (!Utils.coerce_to_double(parameters[3], ref M)) return "Error: M is not valid";
                        // max
                        double max = 0.0;
                        // max is required, not optional, so a blank or non-numeric fifth argument
                        // ends evaluation with a text error.
                        if (!Utils.coerce_to_double(parameters[4], ref max)) return "Error:  max is not valid";
                        // Cumulative
                        bool cumulative = false;
                        // Example: six arguments read only the cumulative flag at index 5; seven
                        // or eight also construct CDistrExtendedParams with the full list and base
                        // count 5.
                        if (parameters.Count > BaseParametersCount)
                        {
                                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                                if (parameters.Count > BaseParametersCount + 1)
                                {
                                        PDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                                        // If ReflectDistribBounds fails, its Error text is
                                        // returned directly and the native routine is never
                                        // called.
                                        if (!PDistrExt.ReflectDistribBounds()) return PDistrExt.Error;
                                }
                        }
                        // prepare arguments
                        int[] pCumulative = { cumulative ? 1 : 0 };
                        byte lbResult = 0;
                        double rc = 0.0;  // result
                        // Cumulative is marshalled as a one-element int array holding 1 or 0; with
                        // no extended arguments all four remaining optional arrays are null.
                        if (PDistrExt == null)
                        {
                                lbResult = LantarioHypergeoMProb_Core(out rc, x, x_count, s, n, M, max, pCumulative, null, null, null, null, error_buffer);
                        }
                        else
                        {
                                // Bounds mode, min and max come from the extended parameters,
                                // while shift is sent only when UseShiftValue says a shift was
                                // given.
                                lbResult = LantarioHypergeoMProb_Core(out rc, x, x_count, s, n, M, max, pCumulative, PDistrExt.pBoundsMode, PDistrExt.pMin, PDistrExt.pMax,
                                        PDistrExt.UseShiftValue ? PDistrExt.pShift : null, error_buffer);
                                PDistrExt = null;
                        }
                        // -------------
                        if (lbResult == 0)		//false
                        {
                                // A zero status means failure; the message comes from the
                                // class-wide static buffer that each call passes to the native
                                // routine.
                                return Utils.ReturnErrorStr(ref error_buffer);
                        }
                        else
                        {
                                return rc;
                        }
                }
                string IFunction.GetName(CultureInfo culture)
                {
                        return functionName;
                }
        }
}
