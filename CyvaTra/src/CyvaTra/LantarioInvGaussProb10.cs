/*
 * Exposes a DevExpress spreadsheet function that passes an array x and the numbers mu and lambda
 * to the native LantarioInvGaussProb10_Core routine and returns the single double it produces.
 * Evaluate reads the arguments by position and stops at the first one that fails to convert,
 * returning an error string that names it. It then reads an optional cumulative flag and, only
 * when further arguments follow, the bounds and shift settings held by CDistrExtendedParams. If
 * the native call returns 0, the result is the text left in the shared error buffer; otherwise it
 * is the double, or Utils.szero when the double equals Utils.EVALUATE_RET_ZERO_PROB.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioInvGaussProb10 : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so all instances of this class share one buffer. It is passed to every native
        /// call and is read back through Utils.ReturnErrorStr only when a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// The number of required arguments (x, mu, lambda). It is also the index of the cumulative
        /// flag (3) and the offset handed to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGaussProb10_Core(out double rc, double[] x, int x_count, double mu, double lambda,
              int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        string functionName = "LantarioInvGaussProb10";

        public LantarioInvGaussProb10()
        {
            // Evaluate reads these by position, so x, mu and lambda must stay at indexes 0 to 2,
            // with the three optional slots after them. Empty cells reach Evaluate as empty values
            // rather than as zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                };
        }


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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams CurrentExtParams = null;

            double[] x = null;
            int x_count = 0;
            // The array and its length go to the native call as separate arguments, so x_count has
            // to describe the values filled into x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double mu = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double lambda = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref lambda))
                return "Error: lambda is not valid";

                bool b_Cumulative = false;
             // With 3 arguments the flag stays false, and with 4 it is read. Extended settings are
             // built only with 5 or 6 arguments, so bounds can never be given without a cumulative
             // flag in front of them.
             if (parameters.Count > BaseParametersCount)
             {
                 if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref b_Cumulative))
                    return "Error: Cumulative is not valid";

                 if (parameters.Count > BaseParametersCount + 1)
                {
                    CurrentExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!CurrentExtParams.ReflectDistribBounds())
                        return CurrentExtParams.Error;
                }
             }
             // The native side takes the flag as a one-element int array. TRUE becomes {1}, and
             // FALSE or an omitted flag becomes {0}.
             int[] p_Cumulative = { b_Cumulative ? 1 : 0 };

            double retVal = 0.0;

            byte retDistrCore = 0;
            if (CurrentExtParams == null)
            {
                retDistrCore = LantarioInvGaussProb10_Core(out retVal, x, x_count, mu, lambda, p_Cumulative, null, null, null, null, error_buffer);
            }
            else
            {
                retDistrCore = LantarioInvGaussProb10_Core(out retVal, x, x_count, mu, lambda, p_Cumulative,
                                                CurrentExtParams.pBoundsMode, CurrentExtParams.pMin, CurrentExtParams.pMax, CurrentExtParams.UseShiftValue ? CurrentExtParams.pShift : null, 
                                                error_buffer);
                CurrentExtParams = null;
            }

            if (retDistrCore == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
          }

            if (retVal == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
