/*
 * Turns the native LantarioPareto2Prob10_Core export into a DevExpress spreadsheet function.
 * Evaluate converts x, b and q, then an optional Cumulative flag and, when further arguments are
 * given, bound settings through CDistrExtendedParams. It stops with an error string at the first
 * failure. The native call reports success in its byte result and the value in rc; on failure its
 * message is taken from the static error_buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioPareto2Prob10 : ICustomFunction
    {
        const string _MRDLLname = "ModelRisk_CoreForLIB.dll";
        /// <summary>
        /// Static, so the same buffer serves every instance and call; it holds native failure text
        /// until ReturnErrorStr reads it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six descriptors in argument order: an array x, two required values, then three optional
        /// ones; empty cells are not turned into 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        // Wrapper for LantarioPareto2Prob10 function

        [DllImport(_MRDLLname, EntryPoint = "LantarioPareto2Prob10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto2Prob10_Core(
            out double rc,
            double[] x,
            int x_count,
            double b,
            double q,
            int[] pCumulative = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] error_bufer = null
        );

        private string functionName = "LantarioPareto2Prob10";

        public LantarioPareto2Prob10()
        {
            // Define the function's parameter list
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; } 
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Required-argument count, used as the index of Cumulative (parameters[3]) and as the
        /// start index for CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xtdParams = null;  // CDistrExtendedParams class does all major job of retrieving and converting arguments

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double b = 0.0;
            // Conversions return at the first failure, so a call with bad b and bad q reports only
            // b.
            if (!Utils.coerce_to_double(parameters[1], ref b))
                return "Error: b is not valid";

            double q = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref q))
                return "Error: q is not valid";

            // calculating Cumulative from optional argument #3

            bool Cumulative = false;
            // Trace: 3 arguments skip this block; 4 read Cumulative, and 4 > 4 fails, so there are
            // no bound settings; 5 or 6 also build xtdParams.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                // calculating CDistrExtendedParams from parameter arguments 3,4 and 5

                if (parameters.Count > BaseParametersCount+1)
                {
                    xtdParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds are rejected, the Error text is returned and the native
                    // routine is not called.
                    if (!xtdParams.ReflectDistribBounds())
                        return xtdParams.Error;
                }
            }

            // Passed as a one-element int array: 1 when Cumulative is true, else 0.
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte Result = 0;
            double rc = 0.0;

            // callng C++ library

            if (xtdParams == null)
            {
                // No extended settings: bounds mode, min, max and shift all go in as null.
                Result = LantarioPareto2Prob10_Core(out rc, x, x_count, b, q, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift is forwarded only when UseShiftValue is set; null is passed otherwise.
                Result = LantarioPareto2Prob10_Core(out rc, x, x_count, b, q, pCumulative, xtdParams.pBoundsMode, xtdParams.pMin, xtdParams.pMax, xtdParams.UseShiftValue ? xtdParams.pShift : null, error_buffer);
                xtdParams = null;
            }

            // Result 0 signals failure, and the buffered message replaces rc as the answer.
            if (Result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // special case for zero return
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
