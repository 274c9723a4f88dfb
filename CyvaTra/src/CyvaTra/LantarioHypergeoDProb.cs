/*
 * Evaluates LantarioHypergeoDProb for spreadsheet cells by checking three numeric arguments, s, n
 * and M, along with an x array, and handing them to a native routine. A cumulative flag may
 * follow. Any extra arguments after it are turned into bounds, min, max and shift arrays through
 * CDistrExtendedParams. A failed argument check returns an error string at once, and the native
 * call is skipped. Otherwise the native status byte decides whether the cell gets rc or the text
 * left in the shared static error_buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
        // **************************************** Function 09
        public class LantarioHypergeoDProb : ICustomFunction
        {
                /// <summary>
                /// Seven entries: the x array, three required numbers, then three optional numbers,
                /// with empty cells left empty rather than read as zero.
                /// </summary>
                private readonly ParameterInfo[] functionParameters;
                private string functionName = "LantarioHypergeoDProb";
                // **
                private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                /// <summary>
                /// The four required arguments occupy positions 0 to 3, so position 4 is the
                /// cumulative flag and any arguments after it are extended ones.
                /// </summary>
                public static int BaseParametersCount = 4;		                						
                /// <summary>
                /// Argument order here is s, n, M; the managed call sites must keep that order,
                /// because the native side matches arguments by position only.
                /// </summary>
                [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
                public static extern byte LantarioHypergeoDProb_Core(out double rc, double[] x, int x_count, double s, double n, double M, int[] pCumulative = null, int[] pBoundsMode = null, 
                        double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null); 
                // **
                public LantarioHypergeoDProb()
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
                /// <summary>
                /// Non-volatile, so the spreadsheet recalculates the cell only when its inputs
                /// change.
                /// </summary>
                bool IFunction.Volatile { get { return false; } }
                // -----------------------------------
                ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                {		// x
                        CDistrExtendedParams PDistrExt = null;
                        // x_count is the number of values read into x and is passed next to it,
                        // since the native routine gets a bare array.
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
                        // Cumulative
                        bool cumulative = false;
                        // Example: five arguments read only the cumulative flag; six or seven also
                        // build CDistrExtendedParams from the whole list, starting at this base
                        // count.
                        if (parameters.Count > BaseParametersCount)
                        {
                                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                                if (parameters.Count > BaseParametersCount + 1)
                                {
                                        PDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                                        // A failure in ReflectDistribBounds is reported through
                                        // its own Error text rather than the native buffer.
                                        if (!PDistrExt.ReflectDistribBounds()) return PDistrExt.Error;
                                }
                        }
                        // prepare arguments
                        int[] pCumulative = { cumulative ? 1 : 0 };
                        byte lbResult = 0;
                        double rc = 0.0;  // result
                        // Without extended arguments the four optional arrays go over as null and
                        // only the one-element cumulative array, 1 or 0, is filled.
                        if (PDistrExt == null)
                        {
                                lbResult = LantarioHypergeoDProb_Core(out rc, x, x_count, s, n, M, pCumulative, null, null, null, null, error_buffer);
                        }
                        else
                        {
                                // The shift array is passed only when UseShiftValue is true;
                                // otherwise it is null while bounds, min and max are still
                                // supplied.
                                lbResult = LantarioHypergeoDProb_Core(out rc, x, x_count, s, n, M, pCumulative, PDistrExt.pBoundsMode, PDistrExt.pMin, PDistrExt.pMax,
                                        PDistrExt.UseShiftValue ? PDistrExt.pShift : null, error_buffer);
                                PDistrExt = null;
                        }
                        // -------------
                        if (lbResult == 0)		//false
                        {
                                // Status zero means failure: the message is read from the same
                                // static buffer every evaluation of this class writes into.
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
