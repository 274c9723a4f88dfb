/*
 * Registers a spreadsheet custom function that takes a range of x values, three numbers (s, alpha,
 * beta), an optional cumulative flag and further optional arguments, and returns one number
 * computed by a native routine. Evaluate reads each argument in order and returns a text message
 * naming the first invalid one. It then encodes the flag as a one-element int array and calls the
 * imported core entry point. Bounds and shift settings reach the native side only when more than
 * one optional argument is supplied. A zero byte result from the native call means failure, with
 * the message left in a buffer shared by all calls of this class.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Security.AccessControl;

namespace CyvaTra
{
    #region LantarioZTBetaNegBinProb

    /// <summary>
    /// Requires at least 4 arguments, can have more with additional input
    /// </summary>
    public class LantarioZTBetaNegBinProb : ICustomFunction
    {
        /// <summary>
        /// Argument layout for the engine: one array, three required numbers, three optional
        /// numbers. ConvertEmptyValueToZero is false throughout, so a blank cell is not silently
        /// read as 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        public LantarioZTBetaNegBinProb()
        {
            functionParameters = new ParameterInfo[] {
                //array input	
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };                                        
        }

        /// <summary>
        /// Required-argument count and index of the cumulative flag: x, s, alpha and beta fill
        /// indices 0 to 3, so the flag sits at parameters[4].
        /// </summary>
        public static int BaseParametersCount = 4; 

        string functionName = "LantarioZTBetaNegBinProb";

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
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Not volatile, so the engine only needs to recalculate a cell using this function when
        /// its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        #region DLL Entry
        /// <summary>
        /// Static and therefore shared by every instance and evaluation; the native routine writes
        /// error text into it, and ReturnErrorStr decodes it when the status is zero.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The status byte is zero on failure, and the value comes back through the first out
        /// parameter. Optional settings are arrays so null can be passed when they are unused.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTBetaNegBinProb_Core(
           out double rc,
           [In] double[] x, int x_count,
           double s, // by value, corresponds to "Double s" in Lib
           double alpha, // by value, corresponds to "Double alpha" in Lib
           double beta, // by value, corresponds to "Double beta" in Lib
           [In] int[] pCumulative = null, // "Boolean Cumulative0" in Lib
           [In] int[] pBoundsMode = null,
           [In] double[] pMin = null,
           [In] double[] pMax = null,
           [In] double[] pShiftValue = null, // Optional Shift
           [In, Out] byte[] error_bufer = null);
        #endregion

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams eclass = null;
            {
                {
                    ///
                    // argument conversion part
                    ///
                    double[] dParam1;
                    int dParam1Size;
                    // x must convert to a one-dimensional double array; dParam1Size is passed
                    // alongside it as x_count.
                    if (!CDigitsArray.InitSingleDimArray(parameters[0], out dParam1, out dParam1Size))
                    {
                        return "Error: x is not valid";
                    }


                    double dParam2 = 0, dParam3 = 0, dParam4 = 0;

                    // s, alpha and beta are checked in that order; the first that is not numeric
                    // ends evaluation with a text message rather than a spreadsheet error code.
                    if (!Utils.coerce_to_double(parameters[1], ref dParam2))
                        return "Error: s is not valid";
                    if (!Utils.coerce_to_double(parameters[2], ref dParam3))
                        return "Error: alpha is not valid";
                    if (!Utils.coerce_to_double(parameters[3], ref dParam4))
                        return "Error: beta is not valid";
                    // Stays false unless a fifth argument is supplied.
                    bool bCumulative = false;
                    if (parameters.Count > BaseParametersCount)
                    {
                        // Read from index BaseParametersCount; a value GetDefaultArgBool rejects
                        // stops evaluation.
                        if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                            return "Error: Cumulative is not valid";

                        // Extended settings exist only when six or seven arguments are given; with
                        // five, bounds and shift are passed as null.
                        if (parameters.Count > BaseParametersCount + 1)
                        {
                            // Built from the whole list plus the base count; if
                            // ReflectDistribBounds fails, its Error text is returned and the
                            // native routine is not called.
                            eclass = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                            if (!eclass.ReflectDistribBounds())
                                return eclass.Error;
                        }
                    }

                    // 1 when cumulative, 0 otherwise, wrapped so the native side receives an int
                    // pointer.
                    int[] dCumulative0 = new int[] { bCumulative ? 1 : 0 };

                    ///
                    // function execution part
                    ///
                    byte rc;
                    double res = 0;

                    if (eclass == null)
                    {
                        // All four optional pointers are null here.
                        rc = LantarioZTBetaNegBinProb_Core(
                           out res,
                           dParam1, dParam1Size,
                           dParam2, dParam3, dParam4, dCumulative0,
                           null, null, null, null, 
                           error_buffer);
                    }
                    else
                    {
                        // The shift is forwarded only when UseShiftValue is true; otherwise bounds
                        // alone are applied.
                        rc = LantarioZTBetaNegBinProb_Core(
                           out res,
                           dParam1, dParam1Size,
                           dParam2, dParam3,dParam4, dCumulative0,
                           eclass.pBoundsMode, eclass.pMin, eclass.pMax,
                           eclass.UseShiftValue ? eclass.pShift : null, 
                           error_buffer);
                       
                        eclass = null;
                    }

                    // Zero status: the result is discarded and the error text from error_buffer is
                    // returned.
                    if (rc == 0)
                    {
                        return Utils.ReturnErrorStr(ref error_buffer);
                    }

                    ///
                    // return value part
                    ///
                    return res;

                }
            }
        }

        /// <summary>
        /// The culture argument is ignored, so the name is the same in every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
    #endregion
}
