/*
 * Evaluates LantarioHSProb for spreadsheet cells by checking the cell arguments and passing them
 * to a native routine in the core DLL. Evaluate reads the x values as a one-dimensional array,
 * then mu and sigma. It then reads an optional cumulative flag, and builds a CDistrExtendedParams
 * only when more arguments follow. The native call returns a status byte and writes its number
 * through rc. On failure it writes a message into the class-wide error_buffer, which
 * Utils.ReturnErrorStr turns into the cell's text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
        // **************************************** Function 07
        public class LantarioHSProb : ICustomFunction
        {
                /// <summary>
                /// Argument schema built once in the constructor: the x array, two required
                /// numbers, then three optional numbers. Empty cells are not turned into zero, so
                /// blanks reach the coercion helpers as blanks.
                /// </summary>
                private readonly ParameterInfo[] functionParameters;
                private string functionName = "LantarioHSProb";
                // **
                private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                /// <summary>
                /// Index of the first optional argument: positions 0 to 2 are required, so position
                /// 3 is the cumulative flag and anything after it triggers CDistrExtendedParams.
                /// </summary>
                public static int BaseParametersCount = 3;		                						
                /// <summary>
                /// Returns a nonzero byte on success with the value in rc; on a zero return the
                /// caller reads the message from the buffer it passed in as the last argument.
                /// </summary>
                [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
                public static extern byte LantarioHSProb_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, 
                        double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null); 
                // **
                public LantarioHSProb()
                {
                        functionParameters = new ParameterInfo[] {
                                new ParameterInfo( ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
                        // A first argument that cannot be read as a single-dimension numeric array
                        // stops evaluation with a text error; x_count travels with x so the native
                        // side knows the length.
                        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count)) return "Error: x is not valid";
                        // mu
                        double mu = 0.0;
                        if (!Utils.coerce_to_double(parameters[1], ref mu)) return "Error: mu is not valid";
                        // sigma
                        double sigma = 0.0;
                        if (!Utils.coerce_to_double(parameters[2], ref sigma)) return "Error: sigma is not valid";
                        // Cumulative
                        bool cumulative = false;
                        // Example: with four arguments only the cumulative flag is read; with five
                        // or six, CDistrExtendedParams is also built from the full list and this
                        // base count.
                        if (parameters.Count > BaseParametersCount)
                        {
                                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                                if (parameters.Count > BaseParametersCount + 1)
                                {
                                        PDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                                        // Bound problems found by ReflectDistribBounds come back
                                        // as its Error text, returned unchanged as the cell value.
                                        if (!PDistrExt.ReflectDistribBounds()) return PDistrExt.Error;
                                }
                        }
                        // prepare arguments
                        int[] pCumulative = { cumulative ? 1 : 0 };
                        byte lbResult = 0;
                        double rc = 0.0;  // result
                        // Cumulative goes over as a one-element int array, 1 for true and 0 for
                        // false; without extended arguments the bounds, min, max and shift
                        // pointers are all null.
                        if (PDistrExt == null)
                        {
                                lbResult = LantarioHSProb_Core(out rc, x, x_count, mu, sigma, pCumulative, null, null, null, null, error_buffer);
                        }
                        else
                        {
                                // Shift is sent only when UseShiftValue is set, so bounds can be
                                // passed while shift stays null.
                                lbResult = LantarioHSProb_Core(out rc, x, x_count, mu, sigma, pCumulative, PDistrExt.pBoundsMode, PDistrExt.pMin, PDistrExt.pMax,
                                        PDistrExt.UseShiftValue ? PDistrExt.pShift : null, error_buffer);
                                PDistrExt = null;
                        }
                        // -------------
                        if (lbResult == 0)		//false
                        {
                                // A zero status means the native routine failed; its message from
                                // the shared static buffer is returned as text instead of a
                                // number.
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
