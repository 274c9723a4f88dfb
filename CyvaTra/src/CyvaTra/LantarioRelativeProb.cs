/*
 * Exposes the Relative distribution as a spreadsheet function, with the calculation left to a
 * native routine. Evaluate reads x, min and max, then a values array and a weights array that must
 * have the same length. An optional cumulative flag follows, and any arguments after it go to
 * CDistrExtendedParams for bound and shift settings. The native routine reports success with a
 * status byte. A zero status makes the function return the message left in the class-wide error
 * buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using static CyvaTra.Utils;

namespace CyvaTra
{
// *******************************************************************************************
//
// File:        File_03_037_LantarioRelativeProb.cs
//
// Description: Calculate the probability density for the Relative Distribution function
//
// *******************************************************************************************
//
public class LantarioRelativeProb : ICustomFunction
{
    /// <summary>
    /// Native entry point. values and weights are passed with their own counts. The flag uses the
    /// name pCumulative, so the calls below must use that same name for it.
    /// </summary>
    [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
    public static extern byte LantarioRelativeProb_Core(
            out double rc,
            double[] x, int x_count,
            double min,
            double max,
            double[] values,
            int values_count,
            double[] weights,
            int weights_count,
            int[]? pCumulative = null,
            int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            byte[]? error_bufer = null);

    /// <summary>
    /// Five leading arguments (x, min, max, values, weights). The cumulative flag is at index 5.
    /// </summary>
    public static int BaseParametersCount = 5;

    /// <summary>
    /// A single buffer reused by all calls of this class. Only the native routine writes to it, and
    /// it is read only after a failed call.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioRelativeProb";

    public LantarioRelativeProb()
    {
        // Three array arguments (x, values, weights) and two numbers are required. After them come
        // the optional flag and two extended-setting slots.
        functionParameters = [
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // x
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // min
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // max
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // values
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // weights
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Cumulative
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
       ];
    }

    // The name of the function as it will be displayed in Formula AutoComplete if your 
    // function is registered using the FunctionRepository.Register method.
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
    /// Not volatile, so the result is recomputed only when its inputs change.
    /// </summary>
    bool IFunction.Volatile { get { return false; } }

    private readonly ParameterInfo[] functionParameters;

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
    {
        CDistrExtendedParams? pExtendendParams = null;

        /// PDF(x) for x 
        double[]? x_values;
        int x_values_count;
        // x is read as a single-dimension array, while values and weights below use InitArray
        // instead.
        if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            return "Error: x is not valid";

        double min = 0;
        if (!Utils.coerce_to_double(parameters[1], ref min))
            return "Error: min is not valid";

        double max = 0;
        if (!Utils.coerce_to_double(parameters[2], ref max))
            return "Error: max is not valid";

        double[]? values_values;
        int values_values_count;
        // Each array comes back with its own count, and both counts go on to the native routine.
        if (!CDigitsArray.InitArray(parameters[3], out values_values, out values_values_count, false))
            return "Error: values is not valid";

        double[]? weights_values;
        int weights_values_count;
        if (!CDigitsArray.InitArray(parameters[4], out weights_values, out weights_values_count, false))
            return "Error: weights is not valid";

        // Checked before any native call. For example, three values with two weights return this
        // message at once.
        if (values_values_count != weights_values_count)
            return "Error: Values and weights arrays must be same size";

        bool fCumulative = false;

        // With exactly five arguments, the flag stays false and no extended settings are built.
        if (parameters.Count > BaseParametersCount)
        {
            // This reads the cumulative flag at index 5; only the message text differs from the
            // other distribution functions.
            if (!GetDefaultArgBool(parameters[LantarioRelativeProb.BaseParametersCount], ref fCumulative))
                return "Error: Relativetive is not valid";

            if (parameters.Count > LantarioRelativeProb.BaseParametersCount + 1)
            {
                // Built only when seven or more arguments are present, that is, the five base
                // ones, the flag and at least one setting. It is given the whole list and the base
                // count.
                pExtendendParams = new CDistrExtendedParams(parameters, LantarioRelativeProb.BaseParametersCount, false);
                // If the bound settings fail, the error text from the settings object is returned
                // and native code is skipped.
                if (!pExtendendParams.ReflectDistribBounds())
                    return pExtendendParams.Error;
            }
        }

        // The flag is encoded as a one-element int array, 1 when cumulative and 0 otherwise.
        int[] pCumulative = new int[1] { fCumulative ? 1 : 0 };

        byte status = 0;
        double ret = 0;

        // The first call passes only the base arguments and the flag, so the bound and shift
        // arrays keep their null defaults.
        if (pExtendendParams == null)
        {
            status = LantarioRelativeProb_Core(out ret,
                    x_values, x_values_count,
                    min,
                    max,
                    values_values, values_values_count,
                    weights_values, weights_values_count,
                    pCumulative: pCumulative,
                    error_bufer: error_buffer);
        }
        else
        {
            // The same call plus bound settings; the shift array is included only when
            // UseShiftValue is set.
            status = LantarioRelativeProb_Core(out ret,
                 x_values, x_values_count,
                 min,
                 max,
                 values_values, values_values_count,
                 weights_values, weights_values_count,
                 pCumulative: pCumulative,
                 pBoundsMode: pExtendendParams.pBoundsMode, pMin: pExtendendParams.pMin, pMax: pExtendendParams.pMax, pShiftValue: pExtendendParams.UseShiftValue ? pExtendendParams.pShift : null,
                 error_bufer: error_buffer);

            pExtendendParams = null;
        }

        // A zero status means failure, and the text is taken from the shared error buffer.
        if (status == 0)
            return ReturnErrorStr(ref error_buffer);

        // Success returns the one double that the native routine wrote to ret.
        return ret;
    }

    string IFunction.GetName(CultureInfo culture)
    {
        return functionName;
    }
}
}
