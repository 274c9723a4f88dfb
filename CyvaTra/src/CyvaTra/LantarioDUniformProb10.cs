/*
 * Exposes a spreadsheet function that takes a list of values and an x array, checks them and
 * passes them to a native core routine. Evaluate reads x and then values and stops at the first
 * argument that fails, returning an error string. After that it reads an optional cumulative flag
 * and, if further arguments follow, bound and shift settings through CDistrExtendedParams. The
 * core returns 0 on failure and leaves its message in the class-wide error_buffer; on success the
 * out double becomes the cell value.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function for LantarioDUniformProb10 over a list of values, evaluated at each
    /// point of x by the native core. It takes no probabilities array.
    /// </summary>
    public class LantarioDUniformProb10 : ICustomFunction
    {
        /// <summary>
        /// Five slots: two required arrays, then three optional values.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by all instances and calls of this class; the core fills it and
        /// Utils.ReturnErrorStr reads it after a failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments, so the optional cumulative flag sits at index 2.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Native entry point; unlike the paired-list functions it receives only values and their
        /// count, with no probabilities array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDUniformProb10_Core(out double rc, double[] x, int x_count, double[] values, int values_count, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        private string functionName = "LantarioDUniformProb10";
        public LantarioDUniformProb10()
        {

            functionParameters = new ParameterInfo[BaseParametersCount + 3];
            // Index 0 is x and index 1 is values, both taken as arrays of values.
            functionParameters[0] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            functionParameters[1] = new ParameterInfo(ParameterType.ArrayOfValues, ParameterAttributes.Required);
            // Empty cells stay empty instead of becoming 0, leaving their treatment to the readers
            // in Evaluate.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1].ConvertEmptyValueToZero = false;

            // Slot 2 is the cumulative flag; slots 3 and 4 are read by CDistrExtendedParams from
            // index BaseParametersCount.
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3].ConvertEmptyValueToZero = false;
            functionParameters[4].ConvertEmptyValueToZero = false;
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Not volatile, so recalculation happens only when inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            int x_count;
            double[] x;
            // The count returned here is passed to the core together with x.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }

            double[] values;
            int values_count;
            // values_count goes to the core together with values; no other array has to match it.
            if (!CDigitsArray.InitArray(parameters[1], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }

            bool bCumulative = false;

            // With 5 arguments, 5 > 2 reads the flag at index 2 and 5 > 3 builds extParams; with 3
            // arguments only the flag is read.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: DUniformtive is not valid";
                if (parameters.Count > BaseParametersCount + 1)
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If ReflectDistribBounds fails, its message in extParams.Error becomes the
                    // cell value.
                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }

            // The flag travels as an int array holding 1 or 0; it stays 0 when only x and values
            // are given.
            int[] pCumulative = new int[1] { bCumulative ? 1 : 0 };

            byte ret = 0;
            double rc = 0.0;
            if (extParams == null)
            {
                // No extended arguments: bounds mode, min, max and shift all go as null.
                ret = LantarioDUniformProb10_Core(out rc, x, x_count, values, values_count, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift goes to the core only when UseShiftValue is set, and null otherwise.
                ret = LantarioDUniformProb10_Core(out rc, x, x_count, values, values_count, pCumulative, extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null, error_buffer);
                extParams = null;
            }

            // A zero return means failure; the message from error_buffer replaces the result.
            if (ret == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The core's sentinel Utils.EVALUATE_RET_ZERO_PROB is displayed as Utils.szero.
            if (rc == Utils.EVALUATE_RET_ZERO_PROB) return Utils.szero;
            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
