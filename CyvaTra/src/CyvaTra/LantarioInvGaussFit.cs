/*
 * Implements a DevExpress Spreadsheet function that sends a data range to a native fitting routine
 * and spreads the routine's output over the calling cells. Evaluate gets the output size and shape
 * from Utils, flattens the first argument into a double array, and reads the optional uncertainty
 * flag and U. It then calls the imported core, which fills a results array, and lays those results
 * into a grid row by row. Any failure along the way returns error text instead of numbers.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioInvGaussFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioInvGaussFit";

        public LantarioInvGaussFit()
        {
            // Slot order is argument order. Evaluate reads index 0 as the data, 1 as the
            // uncertainty flag and 2 as U, so reordering these slots changes what each argument
            // means.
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
            // Volatile, so the sheet reevaluates this function on every recalculation, not only
            // when its inputs change.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int iRows = 0, iColumns = 0;

            // size is the number of cells to fill; iRows and iColumns give the grid shape used for
            // the result.
            int size = Utils.GetOutputCellsCount(out strRef, out iRows, out iColumns, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            Double TruncMin, TruncMax;
            // The truncation bounds come from Utils, not from an argument of this function.
            Utils.CheckTruncData(out TruncMin, out TruncMax);
            bool bUncertRet = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertRet))
                    return "Error: Uncertainty must boolean";
            }
            // If fewer than three arguments are given, U keeps Utils.FITPARAM_INFINITY and is
            // passed to the core unchanged.
            Double fU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref fU))
                    return "Error: U must be value in [0,1]";

            }
            var returnedValues = new double[size];
            int TwisterId = -1;
            // The flag is sent as a one-element int array holding 1 or 0. size is passed as
            // rc_len, and any return value other than 1 is treated as failure.
            if (
                LantarioInvGaussFit_Core(TwisterId, returnedValues,
                        data, data_len, new[] { bUncertRet ? 1 : 0 }, TruncMin, TruncMax, fU, size, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] rez = new CellValue[iRows, iColumns];

            int it = 0;
            // The grid is filled row-major and filling stops once size values are used. For a 2 by
            // 3 grid with size 6, values 0 to 2 fill row 0 and values 3 to 5 fill row 1.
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
            // The culture is ignored, so the name is the same in every locale.
            return functionName;
        }
        /// <summary>
        /// Omitted trailing arguments default to 1e100. Evaluate reads the results back from rc
        /// after the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvGaussFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100, int rc_len = 1, byte bCahingFunction = 0);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
