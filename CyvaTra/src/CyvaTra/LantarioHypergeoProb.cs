/*
 * Evaluates LantarioHypergeoProb for spreadsheet cells from an x array and three required numbers,
 * n, D and M, by calling a native routine. The optional cumulative flag comes next, and further
 * arguments feed CDistrExtendedParams for bounds and shift. Argument errors return text before any
 * native call. After the call, a zero status byte yields the text in the shared static
 * error_buffer, and any other status yields rc.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
        // **************************************** Function 11
        public class LantarioHypergeoProb : ICustomFunction
        {
                /// <summary>
                /// Seven entries: x as an array, three required numbers, and three optional
                /// numbers; blank cells are kept as blanks rather than converted to zero.
                /// </summary>
                private readonly ParameterInfo[] functionParameters;
                private string functionName = "LantarioHypergeoProb";
                // **
                private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                /// <summary>
                /// Positions 0 to 3 are required; index 4 is the cumulative flag and anything past
                /// it is handed to CDistrExtendedParams.
                /// </summary>
                public static int BaseParametersCount = 4;		                						
                /// <summary>
                /// The numeric arguments go to the native routine in the order n, D, M, which is
                /// not the s, n, M order used by LantarioHypergeoDProb. On a zero return the
                /// message is in the passed buffer.
                /// </summary>
                [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
                public static extern byte LantarioHypergeoProb_Core(out double rc, double[] x, int x_count, double n, double D, double M, int[] pCumulative = null, int[] pBoundsMode = null, 
                        double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null); 
                // **
                public LantarioHypergeoProb()
                {
                        functionParameters = new ParameterInfo[] {
                                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
                bool IFunction.Volatile { get { return false; } }
                // -----------------------------------
                ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                {		// x
                        CDistrExtendedParams PDistrExt = null;
                        // x_count is the element count read into x, passed alongside it because
                        // the native routine receives a plain array.
                        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count)) return "Error: x is not valid";
                        // n
                        double n = 0.0;
                        if (!Utils.coerce_to_double(parameters[1], ref n)) return "Error: n is not valid";
                        // D
                        double D = 0.0;
                        // D is read from the third argument, between n and M, matching the order
                        // in the native signature.
                        if (!Utils.coerce_to_double(parameters[2], ref D)) return "Error: D is not valid";
                        // M
                        double M = 0.0;
                        if (!Utils.coerce_to_double(parameters[3], ref M)) return "Error: M is not valid";
                        // Cumulative
                        bool cumulative = false;
                        // Example: five arguments read only the cumulative flag; six or seven also
                        // create CDistrExtendedParams from the full list with base count 4.
                        if (parameters.Count > BaseParametersCount)
                        {
                                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                                if (parameters.Count > BaseParametersCount + 1)
                                {
                                        PDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                                        // A bounds failure returns CDistrExtendedParams' own Error
                                        // text, so the native error buffer is not involved.
                                        if (!PDistrExt.ReflectDistribBounds()) return PDistrExt.Error;
                                }
                        }
                        // prepare arguments
                        int[] pCumulative = { cumulative ? 1 : 0 };
                        byte lbResult = 0;
                        double rc = 0.0;  // result
                        // With no extended arguments, only the cumulative array, 1 or 0, is
                        // passed, and bounds, min, max and shift are all null.
                        if (PDistrExt == null)
                        {
                                lbResult = LantarioHypergeoProb_Core(out rc, x, x_count, n, D, M, pCumulative, null, null, null, null, error_buffer);
                        }
                        else
                        {
                                // Shift is passed only when UseShiftValue is set, so bounds and
                                // limits can be given without a shift.
                                lbResult = LantarioHypergeoProb_Core(out rc, x, x_count, n, D, M, pCumulative, PDistrExt.pBoundsMode, PDistrExt.pMin, PDistrExt.pMax,
                                        PDistrExt.UseShiftValue ? PDistrExt.pShift : null, error_buffer);
                                PDistrExt = null;
                        }
                        // -------------
                        if (lbResult == 0)		//false
                        {
                                // Zero means the native routine failed; its message is read back
                                // from the static buffer shared by all evaluations of this class.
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
