/*
 * Implements a DevExpress Spreadsheet function that takes a data range and returns the values
 * produced by a native fitting core, spread across the calling cells. Evaluate asks Utils for the
 * output size and shape and flattens the first argument into doubles. It reads an optional
 * uncertainty flag and an optional U, then calls the core with a results array of that size. The
 * results are copied into a grid row-major, and error text is returned whenever a step fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioJohnsonUFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioJohnsonUFit";

        public LantarioJohnsonUFit()
        {
            // Positions map directly to indexes in Evaluate: 0 is the data, 1 is the uncertainty
            // flag and 2 is U.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.ValueOrRange, ParameterAttributes.Value) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Boolean, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}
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
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            // Marked volatile, so every recalculation reevaluates it.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int iRows = 0, iColumns = 0;

            // size sets how many results the core produces; iRows and iColumns shape the returned
            // grid.
            int size = Utils.GetOutputCellsCount(out strRef, out iRows, out iColumns, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            Double TruncMin, TruncMax;
            // The truncation limits are read through Utils rather than from arguments.
            Utils.CheckTruncData(out TruncMin, out TruncMax);
            bool bUncertRet = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertRet))
                    return "Error: Uncertainty must boolean";
            }
            // Without a third argument, U is left at Utils.FITPARAM_INFINITY.
            Double fU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref fU))
                    return "Error: U must be value in [0,1]";

            }
            var returnedValues = new double[size];
            int TwisterId = -1;
            // The boolean becomes a one-element int array holding 1 or 0, and size is passed as
            // rc_len. Only a return value of 1 counts as success.
            if (
                LantarioJohnsonUFit_Core(TwisterId, returnedValues,
                        data, data_len, new[] { bUncertRet ? 1 : 0 }, TruncMin, TruncMax, fU, size, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] rez = new CellValue[iRows, iColumns];

            int it = 0;
            // Each value goes to the next cell left to right, then to the next row, and the loop
            // returns as soon as size values are placed. For a 1 by 4 row with size 4, the values
            // map to columns 0 to 3.
            for (int i = 0; i < iRows; i++)
            {
                for (int j = 0; j < iColumns; j++)
                {
                    rez[i, j] = returnedValues[it++];
                    if (it == size)
                        return rez;
                }
            }
            return rez;

        }
        string IFunction.GetName(CultureInfo culture)
        {
            // The culture argument has no effect on the name.
            return functionName;
        }
        /// <summary>
        /// Trailing parameters default to 1e100. Results come back through rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonUFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100, int rc_len = 1, byte bCahingFunction = 0);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
