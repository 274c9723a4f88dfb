/*
 * Wraps the native LantarioZISkellamProb_Core routine as a DevExpress spreadsheet function
 * returning a number. The constructor declares seven slots: an x array, Lambda1, Lambda2 and p,
 * then three optional numbers. Evaluate checks the required arguments in that order and returns an
 * "Error:" text on the first failure. It then adds an optional Cumulative flag and, with more
 * arguments, bounds and shift arrays from CDistrExtendedParams. The native status byte selects
 * between rc and the message written to the shared error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioZISkellamProb : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// x, Lambda1, Lambda2 and p precede the optional arguments, so index 4 is Cumulative and
        /// the offset given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 4;
        /// <summary>
        /// A single static buffer serves every instance and call; failed native calls leave their
        /// message here.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Values are matched by position, so Lambda1, Lambda2 and P must be passed in this order;
        /// the local p fills P.
        /// </summary>
        [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZISkellamProb_Core(out double rc, double[] x, int x_count, double Lambda1, double Lambda2, double P,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            byte[] error_bufer = null);

        string functionName = "LantarioZISkellamProb";

        public LantarioZISkellamProb()
        {
            // Must cover the four required slots plus three optional numbers: 4 + 3 = 7.
            const int ParameterCount = 7;
            functionParameters = new ParameterInfo[ParameterCount];
            functionParameters[0] = new ParameterInfo(ParameterType.InlineArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[1] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[2] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            functionParameters[3] = new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false };
            // Optional from this slot, so a call may end after p.
            functionParameters[4] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[5] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
            functionParameters[6] = new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false };
        }

        // ICustomFunction implementation
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distrParams = null;

            //x array value
            double[] xdouble;
            int x_count;
            // Fails with the "x is not valid" text if the first argument cannot become a
            // one-dimensional double array.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out xdouble, out x_count))
                return "Error: x is not valid";

            double Lambda1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref Lambda1))
                return "Error: Lambda1 is not valid";

            double Lambda2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref Lambda2))
                return "Error:  Lambda2 is not valid";

            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref p))
                return "Error:  P is not valid";

            bool Cumulative = false;
            // For example, five arguments read only Cumulative, while six or seven also build
            // distrParams starting at index 4.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative)) //Cumulative
                    return "Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A false result returns distrParams.Error, so the native call never sees
                    // rejected bounds.
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;
                }
            }
            // The flag is passed as a one-element int array: TRUE becomes {1}, FALSE {0}.
            int[] cumulative = new int[] { Cumulative ? 1 : 0 };

            byte result = 0;
            double rc = 0.0;
            if (distrParams == null) //without arrays for bounds mode, min, max, shift
            {
                // Without extended arguments, bounds mode, min, max and shift stay null.
                result = LantarioZISkellamProb_Core(out rc, xdouble, x_count, Lambda1, Lambda2, p,
                    pCumulative: cumulative,
                    error_bufer: error_buffer);
            }
            else //with arrays for bounds mode, min, max, shift
            {
                result = LantarioZISkellamProb_Core(out rc, xdouble, x_count, Lambda1, Lambda2, p,
                    pCumulative: cumulative,
                    pBoundsMode: distrParams.pBoundsMode, pMin: distrParams.pMin, pMax: distrParams.pMax, pShiftValue: distrParams.UseShiftValue ? distrParams.pShift : null,
                    error_bufer: error_buffer);
                distrParams = null;
            }

            // A zero status byte means failure; rc is discarded and the buffered message is
            // returned as text.
            if (result == 0) //error happend
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return rc;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
}
