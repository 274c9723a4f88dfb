/*
 * Exposes LantarioLogUniformProb as a spreadsheet function that takes x values, min and max, plus
 * optional cumulative and extended bound arguments, and forwards them to the native
 * LantarioLogUniformProb_Core export. Evaluate validates each argument in turn and stops at the
 * first one it cannot read, returning an error string. It then chooses one of two core calls,
 * depending on whether extended parameters were built. A zero byte from the core means failure,
 * and the message written into the shared static error_buffer is returned in place of the number.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioLogUniformProb : ICustomFunction
    {
        /// <summary>
        /// Argument positions must line up with the native export: the out result first, then x
        /// with its count, min, max, and the array arguments. Any array argument left null counts
        /// as not supplied.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniformProb_Core(out double rc, double[] x, int x_count
                                    , double min, double max,
                                     int[] pCumulative = null,
                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                        byte[] error_bufer = null);


        /// <summary>
        /// One buffer serves every instance and call of this class; Evaluate reads it only when the
        /// core has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading arguments x, min and max, so index 3 is the cumulative flag and a
        /// fifth or later argument triggers extended parameters.
        /// </summary>
        public static int BaseParametersCount = 3;
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogUniformProb";

        public LantarioLogUniformProb()
        {
            this.functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //min
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //max
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //cumulative
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //pMin
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //pMax
        };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext_params = null;



            // If x cannot be turned into xArray with its count, the function returns at once
            // without reading min or max.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] xArray, out int x_count)) { return "Error: x is not valid"; }


            double min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref min)) return "Error: min is not valid";

            double max = 0;
            if (!Utils.coerce_to_double(parameters[2], ref max)) return "Error: max is not valid";


            bool cumulative = false;
            // Example: with three arguments, cumulative is false. With four, only the flag is
            // read. With five or six, CDistrExtendedParams is also built starting at index 3.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bounds failure returns ext_params.Error as the cell result before any
                    // native call.
                    if (!ext_params.ReflectDistribBounds()) return ext_params.Error;
                }
            }

            // A one-element int array stands in for the flag pointer, holding 1 for TRUE and 0 for
            // FALSE or omitted.
            int[] cumulativeT = new int[1] { cumulative ? 1 : 0 };

            byte rc_call = 0;
            double res = 0;
            if (ext_params == null)
            {
                // All four extended pointers are null here, so the core uses only min, max and the
                // flag.
                rc_call = LantarioLogUniformProb_Core(out res, xArray, x_count, min, max, cumulativeT, null, null, null, null, error_buffer);
            }
            else
            {
                // Shift values are sent only when UseShiftValue is set, and null is sent
                // otherwise.
                rc_call = LantarioLogUniformProb_Core(out res, xArray, x_count, min, max, cumulativeT,
                     ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, ext_params.UseShiftValue ? ext_params.pShift : null, error_buffer);
                ext_params = null;
            }



            // A zero return code means the core failed and res is not used.
            if (rc_call == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }

        string IFunction.GetName(CultureInfo culture) => this.functionName;
    }
}
