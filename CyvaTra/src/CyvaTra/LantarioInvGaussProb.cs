/*
 * Evaluates LantarioInvGaussProb for spreadsheet cells from an x array and the numbers mu and
 * lambda, computed by a native routine. Arguments are checked in order, and the first failure
 * returns an error string. An optional cumulative flag follows. Any arguments after that become
 * bounds, min, max and shift arrays through CDistrExtendedParams. The native call then either puts
 * its value in rc or writes a message into the shared static error_buffer, and the status byte
 * decides which one reaches the cell.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
namespace CyvaTra
{
        // **************************************** Function 12
        public class LantarioInvGaussProb : ICustomFunction
        {
                /// <summary>
                /// Six entries: the x array, two required numbers and three optional ones; blank
                /// cells are not converted to zero.
                /// </summary>
                private readonly ParameterInfo[] functionParameters;
                private string functionName = "LantarioInvGaussProb";
                // **
                private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
                /// <summary>
                /// mu and lambda with x fill positions 0 to 2, so position 3 is the cumulative flag
                /// and later arguments are extended ones.
                /// </summary>
                public static int BaseParametersCount = 3;		                						
                /// <summary>
                /// The native routine takes mu then lambda after x and its count, returns nonzero
                /// on success, and writes failures into the passed error buffer.
                /// </summary>
                [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
                public static extern byte LantarioInvGaussProb_Core(out double rc, double[] x, int x_count, double mu, double lambda, int[] pCumulative = null, int[] pBoundsMode = null, 
                        double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null); 
                // **
                public LantarioInvGaussProb()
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
                /// <summary>
                /// Non-volatile, so recalculation happens only when an input changes.
                /// </summary>
                bool IFunction.Volatile { get { return false; } }
                // -----------------------------------
                ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
                {		// x
                        CDistrExtendedParams PDistrExt = null;
                        // Evaluation stops with a text error if the first argument is not a
                        // one-dimensional numeric array; x_count gives the native side the array
                        // length.
                        if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count)) return "Error: x is not valid";
                        // mu
                        double mu = 0.0;
                        if (!Utils.coerce_to_double(parameters[1], ref mu)) return "Error: mu is not valid";
                        // lambda
                        double lambda = 0.0;
                        if (!Utils.coerce_to_double(parameters[2], ref lambda)) return "Error: lambda is not valid";
                        // Cumulative
                        bool cumulative = false;
                        // Example: four arguments read only the cumulative flag; five or six also
                        // build CDistrExtendedParams from the full list with base count 3.
                        if (parameters.Count > BaseParametersCount)
                        {
                                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                                if (parameters.Count > BaseParametersCount + 1)
                                {
                                        PDistrExt = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                                        // A bounds failure returns the Error text from
                                        // CDistrExtendedParams and skips the native call.
                                        if (!PDistrExt.ReflectDistribBounds()) return PDistrExt.Error;
                                }
                        }
                        // prepare arguments
                        int[] pCumulative = { cumulative ? 1 : 0 };
                        byte lbResult = 0;
                        double rc = 0.0;  // result
                        // The cumulative flag goes over as a one-element array of 1 or 0; with no
                        // extended arguments the other optional arrays stay null.
                        if (PDistrExt == null)
                        {
                                lbResult = LantarioInvGaussProb_Core(out rc, x, x_count, mu, lambda, pCumulative, null, null, null, null, error_buffer);
                        }
                        else
                        {
                                // Shift is sent only when UseShiftValue is set; bounds mode, min
                                // and max are always taken from the extended parameters on this
                                // path.
                                lbResult = LantarioInvGaussProb_Core(out rc, x, x_count, mu, lambda, pCumulative, PDistrExt.pBoundsMode, PDistrExt.pMin, PDistrExt.pMax,
                                        PDistrExt.UseShiftValue ? PDistrExt.pShift : null, error_buffer);
                                PDistrExt = null;
                        }
                        // -------------
                        if (lbResult == 0)		//false
                        {
                                // Status zero means failure, and the cell shows the message the
                                // native routine left in the static buffer.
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
