/*
 * Provides a DevExpress Spreadsheet function that passes a data range to a native fitting core and
 * returns the values it produces, spread over the calling cells. Evaluate obtains the output count
 * and shape from Utils, flattens the first argument into doubles, and reads an optional
 * uncertainty flag and U. It then calls the core with a results array of that count. The output is
 * copied into a grid row-major, and error text replaces the result whenever parsing or the core
 * call fails.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioKumaraswamyFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioKumaraswamyFit";

        public LantarioKumaraswamyFit()
        {
            // Order matters: Evaluate reads index 0 as the data, 1 as the uncertainty flag and 2
            // as U.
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
            // Volatile, so it is reevaluated on every recalculation, whether or not its inputs
            // change.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int iRows = 0, iColumns = 0;

            // size is how many results are requested; iRows and iColumns set the shape of the
            // returned array.
            int size = Utils.GetOutputCellsCount(out strRef, out iRows, out iColumns, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            Double TruncMin, TruncMax;
            // The truncation bounds are read from Utils instead of from arguments.
            Utils.CheckTruncData(out TruncMin, out TruncMax);
            bool bUncertRet = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertRet))
                    return "Error: Uncertainty must boolean";
            }
            // U defaults to Utils.FITPARAM_INFINITY when the third argument is absent.
            Double fU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref fU))
                    return "Error: U must be value in [0,1]";

            }
            var returnedValues = new double[size];
            int TwisterId = -1;
            // The flag is passed as a one-element int array, 1 for true and 0 for false. rc_len is
            // size, and a return value other than 1 is treated as failure.
            if (
                LantarioKumaraswamyFit_Core(TwisterId, returnedValues,
                        data, data_len, new[] { bUncertRet ? 1 : 0 }, TruncMin, TruncMax, fU, size, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] rez = new CellValue[iRows, iColumns];

            int it = 0;
            // Results fill cells left to right and top to bottom, and the loop returns once size
            // values are placed. With 3 rows, 2 columns and size 6, row 2 gets values 4 and 5.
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
            // The name does not vary with culture.
            return functionName;
        }
        /// <summary>
        /// Omitted trailing arguments take 1e100. The core's output is read back from rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamyFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100, int rc_len = 1, byte bCahingFunction = 0);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
