/*
 * Makes the native LantarioParetoProb10_Core export callable from a DevExpress spreadsheet.
 * Evaluate reads x, theta and a, then an optional Cumulative flag and, when more arguments follow,
 * bound settings via CDistrExtendedParams. Each conversion that fails returns an error string at
 * once. A nonzero byte from the native call means rc holds the value; zero means the message in
 * the static error_buffer is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioParetoProb10 : ICustomFunction
    {
        const string _MRDLLname = "ModelRisk_CoreForLIB.dll";
        /// <summary>
        /// Shared by all instances and calls because it is static; native failures write here and
        /// ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six entries, one per argument: x as an array, theta and a required, then three optional
        /// values, none turning empty cells into 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        // Wrapper for LantarioParetoProb10 function

        [DllImport(_MRDLLname, EntryPoint = "LantarioParetoProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioParetoProb10_Core(
            out double rc,
            double[] x,
            int x_count,
            double theta,
            double a,
            int[] pCumulative = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] error_bufer = null
        );

        private string functionName = "LantarioParetoProb10";

        public LantarioParetoProb10()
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
        /// Required-argument count; it doubles as the Cumulative index, parameters[3], and as where
        /// CDistrExtendedParams begins reading.
        /// </summary>
        public static int BaseParametersCount = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xtdParams = null;  // CDistrExtendedParams class does all major job of retrieving and converting arguments

            // The array and its count go to the native routine side by side.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double theta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref theta))
                return "Error: theta is not valid";

            double a = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref a))
                return "Error: a is not valid";

            // calculating Cumulative from optional argument #3

            bool Cumulative = false;
            // Example: 4 arguments give Cumulative from parameters[3] but fail 4 > 4, so the
            // native bound arrays are null; 5 or 6 arguments also build xtdParams; 3 leave
            // Cumulative false.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                // calculating CDistrExtendedParams from parameter arguments 3,4 and 5

                if (parameters.Count > BaseParametersCount+1)
                {
                    xtdParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Rejected bounds return the Error text before any native call.
                    if (!xtdParams.ReflectDistribBounds())
                        return xtdParams.Error;
                }
            }

            // The native routine reads the flag as one int, 1 or 0.
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte Result = 0;
            double rc = 0.0;

            // callng C++ library

            if (xtdParams == null)
            {
                // Without extended settings all four bound arrays are null.
                Result = LantarioParetoProb10_Core(out rc, x, x_count, theta, a, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bounds mode, min and max pass as built; shift only when UseShiftValue is true,
                // else null.
                Result = LantarioParetoProb10_Core(out rc, x, x_count, theta, a, pCumulative, xtdParams.pBoundsMode, xtdParams.pMin, xtdParams.pMax, xtdParams.UseShiftValue ? xtdParams.pShift : null, error_buffer);
                xtdParams = null;
            }

            // On a zero byte rc is disregarded and the error_buffer message is returned.
            if (Result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // special case for zero return
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            // An rc that differs from EVALUATE_RET_ZERO_PROB by exact comparison is returned
            // unchanged as a number.
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
