/*
 * Defines a spreadsheet function that takes a data array and a percentile and returns the single
 * number the native core computes for them. Evaluate converts the array, rejects a percentile that
 * is not a number or lies outside 0 to 1, and then calls the core with twister id -1. On failure
 * it returns the text the core wrote into the shared static error buffer. It is volatile, so every
 * recalculation calls the core again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioNBootPercentile : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioNBootPercentile";
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// SizeParamIndex = 2 points at w, the count of Data, and the percentile follows it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNBootPercentile_Core([Out] out double rc,
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2)] double[] Data, int w, double Percentile, int idTwister, byte[] error_bufer = null);

        public LantarioNBootPercentile()
        {
            // The second parameter is a single value, not an array, and its range is checked in
            // Evaluate.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) {ConvertEmptyValueToZero=false}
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
            // The function returns one value, not an array, so it fills a single cell.
            get { return ParameterType.Value; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Getting data
            double[] Data;
            int len1, row, cols;

            if (!CDigitsArray.InitArray(parameters[0], out Data, out len1, out row, out cols, false))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // The percentile is a cumulative probability, so it must lie between 0 and 1.
            double percentile = 0;
            // A value written as a percentage, such as 95, fails the range check below; 0.95
            // passes.
            if (!Utils.coerce_to_double(parameters[1], ref percentile))
                return "Error: percentile is not valid";
            if (percentile < 0 || percentile > 1)
                return "Error: percentile must be in [0, 1]";

            // calling function
            double returnvalue;
            // Only a return of exactly 1 counts as success; any other byte sends back the text in
            // error_buffer.
            if (1 != LantarioNBootPercentile_Core(out returnvalue, Data, len1, percentile, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return returnvalue;
        }


        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
