/*
 * Exposes a native routine as a DevExpress spreadsheet function. Evaluate reads x, mu, sigma and
 * excesskurt, then an optional Cumulative flag. When more arguments follow, it also reads bound
 * settings from CDistrExtendedParams, and it returns an error string at the first value that
 * fails. It then calls LantarioNormalMixProb10_Core, taking the value from rc on success and the
 * message from the shared error_buffer on failure.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioNormalMixProb10 : ICustomFunction
    {
        const string _MRDLLname = "ModelRisk_CoreForLIB.dll";
        /// <summary>
        /// Static, so all instances and calls share one buffer; the native routine writes failure
        /// text here for ReturnErrorStr to read.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Seven entries in argument order: x as an array, three required values, then three
        /// optional ones; none of them turns an empty cell into 0.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        // Wrapper for LantarioNormalMixProb10 function

        [DllImport(_MRDLLname, EntryPoint = "LantarioNormalMixProb10_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalMixProb10_Core(
            out double rc,
            double[] x,
            int x_count,
            double mu,
            double sigma,
            double excesskurt,
            int[] pCumulative = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)]byte[] error_bufer = null
        );

        private string functionName = "LantarioNormalMixProb10";

        public LantarioNormalMixProb10()
        {
            // Define the function's parameter list
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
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
        /// Required-argument count, also used as the index of Cumulative and as the start index
        /// given to CDistrExtendedParams; here Cumulative is parameters[4].
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams xtdParams = null;  // CDistrExtendedParams class does all major job of retrieving and converting arguments

            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] x, out int x_count))
                return "Error: x is not valid";

            double mu = 0.0;
            // Checks stop at the first failure, so bad mu and bad sigma together report only mu.
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double sigma = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            double excesskurt = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref excesskurt))
                return "Error: excesskurt is not valid";

            // calculating Cumulative from optional argument #4

            bool Cumulative = false;
            // With 4 arguments Cumulative stays false; with 5 it is read but 5 > 5 fails, so
            // xtdParams stays null; with 6 or 7 the bound settings are built too.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                // calculating CDistrExtendedParams from parameter arguments 4,5 and 6

                if (parameters.Count > BaseParametersCount+1)
                {
                    xtdParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // On rejection its Error text becomes the cell result and the native routine
                    // is never called.
                    if (!xtdParams.ReflectDistribBounds())
                        return xtdParams.Error;
                }
            }

            // The native side takes the flag as a one-element int array holding 1 or 0.
            int[] pCumulative = new int[1] { Cumulative ? 1 : 0 };

            byte Result = 0;
            double rc = 0.0;

            // callng C++ library

            if (xtdParams == null)
            {
                Result = LantarioNormalMixProb10_Core(out rc, x, x_count, mu, sigma, excesskurt, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array goes in only when UseShiftValue is set; otherwise null takes its
                // place.
                Result = LantarioNormalMixProb10_Core(out rc, x, x_count, mu, sigma, excesskurt, pCumulative, xtdParams.pBoundsMode, xtdParams.pMin, xtdParams.pMax, xtdParams.UseShiftValue ? xtdParams.pShift : null, error_buffer);
                xtdParams = null;
            }

            // A zero byte means failure: rc is ignored and the text in error_buffer is returned.
            if (Result == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // special case for zero return
            if (rc == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            // Any rc not exactly equal to EVALUATE_RET_ZERO_PROB is returned as a number.
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
