/*
 * Registers a spreadsheet function named LantarioLogTriangleProb that takes an x range, min, mode
 * and max, an optional cumulative flag and further bound arguments, and hands them all to the
 * native LantarioLogTriangleProb_Core export. Evaluate reads the arguments in a fixed order and
 * returns an error string at the first one it cannot read. It then makes one of two native calls,
 * depending on whether extended parameters were supplied. On failure the core returns a zero byte
 * and fills the class-wide static error_buffer, whose text becomes the cell result; on success the
 * double it wrote is returned.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioLogTriangleProb : ICustomFunction 
    {
        /// <summary>
        /// The argument order must match the native export exactly: the result comes first as an
        /// out value, then the x values with their count, then the three shape values, then the
        /// array arguments. For each array argument, null means that option is absent. A returned 0
        /// means failure, with message bytes written into error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogTriangleProb_Core(out double rc, double[] x, int x_count
                                    , double min, double mode, double max,
                                     int[] pCumulative = null,
                                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                        byte[] error_bufer = null);


        /// <summary>
        /// Every instance and every call of this class share this buffer, sized by
        /// Utils.ERROR_BUFFERS_SIZE, and it is read straight after a failing native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the leading arguments x, min, mode and max, so index 4 holds the cumulative flag
        /// and any argument after it turns on extended parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioLogTriangleProb";

        public LantarioLogTriangleProb() 
        {
            this.functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //min
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //mode
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //max
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //cumulative
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //pMin
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //pMax
        };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;

        /// <summary>
        /// Not volatile, so the spreadsheet recalculates this function only when its inputs change
        /// rather than on every recalculation.
        /// </summary>
        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext_params = null;



            // Turns the x argument into xArray with its element count x_count; if this fails, no
            // other argument is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] xArray, out int x_count)) { return "Error: x is not valid"; }


            double min = 0;
            if (!Utils.coerce_to_double(parameters[1], ref min)) return "Error: min is not valid";

            double mode = 0;
            if (!Utils.coerce_to_double(parameters[2], ref mode)) return "Error: mode is not valid";

            double max = 0;
            if (!Utils.coerce_to_double(parameters[3], ref max)) return "Error: max is not valid";



            bool cumulative = false;
            // With exactly four arguments, cumulative stays false and no extended parameters
            // exist. With five, only the flag is read; with six or seven, CDistrExtendedParams is
            // also built from the arguments starting at index 4.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative)) return "Error: Cumulative is not valid";
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the bounds cannot be applied, the text in ext_params.Error is returned as
                    // the result and the core is never called.
                    if (!ext_params.ReflectDistribBounds()) return ext_params.Error;
                }
            }

            // Passed as a one-element array because the core takes a pointer here; for example,
            // cumulative TRUE gives {1}, while FALSE or omitted gives {0}.
            int[] cumulativeT = new int[1] { cumulative ? 1 : 0 };

            byte rc_call = 0;
            double res = 0;
            if (ext_params == null)
            {
                // Without extended parameters, the bounds mode, min, max and shift pointers are
                // all null, so only the base arguments and the flag reach the core.
                rc_call = LantarioLogTriangleProb_Core(out res, xArray, x_count, min, mode, max, cumulativeT, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; otherwise null tells
                // the core that no shift applies.
                rc_call = LantarioLogTriangleProb_Core(out res, xArray, x_count, min, mode, max, cumulativeT,
                     ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, ext_params.UseShiftValue ? ext_params.pShift : null, error_buffer);
                ext_params = null;
            }

            

            // Zero from the core means failure, so the cell gets the message decoded from
            // error_buffer instead of res.
            if (rc_call == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
        }

        string IFunction.GetName(CultureInfo culture) => this.functionName;

    }
}
