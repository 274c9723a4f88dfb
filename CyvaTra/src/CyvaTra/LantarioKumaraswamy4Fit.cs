/*
 * Exposes a DevExpress Spreadsheet function that runs a native fitting core on a data range, with
 * optional Min and Max arguments, and spills the output over the calling cells. Evaluate
 * determines how many cells to fill and their shape, flattens the data argument, and reads the
 * uncertainty flag, U, Min and Max by position. Any of those four that is absent keeps its
 * default. The core fills a results array of the output size, and those values are copied row by
 * row into the returned grid. A failure at any step yields error text.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioKumaraswamy4Fit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioKumaraswamy4Fit";

        public LantarioKumaraswamy4Fit()
        {
            // Seven slots are declared; Evaluate reads positions 0 to 4 as data, uncertainty flag,
            // U, Min and Max, in that order.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.ValueOrRange, ParameterAttributes.Value) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Boolean, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},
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
            // Volatile, so every recalculation of the sheet reevaluates it.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int iRows = 0, iColumns = 0;

            // The number of results and the shape of the grid both come from the cells the formula
            // occupies.
            int size = Utils.GetOutputCellsCount(out strRef, out iRows, out iColumns, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            Double TruncMin, TruncMax;
            // The truncation bounds come from Utils, not from any argument here.
            Utils.CheckTruncData(out TruncMin, out TruncMax);
            bool bUncertRet = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertRet))
                    return "Error: Uncertainty must boolean";
            }
            Double fU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref fU))
                    return "Error: U must be value in [0,1]";

            }
            // Min and Max each remain Utils.FITPARAM_INFINITY unless their own argument is given,
            // so setting only Max leaves Min at that default.
            Double fMin = Utils.FITPARAM_INFINITY, fMax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref fMin))
                {
                    return "Error: Min is invalid";
                }
            }
            if (parameters.Count > 4)
            {
                if (!Utils.GetDefaultArgDouble(parameters[4], ref fMax))
                {
                    return "Error: Max is invalid";
                }
            }

            var returnedValues = new double[size];
            int TwisterId = -1;
            // Min and Max are passed ahead of the uncertainty array, matching the import's
            // parameter order. Any return value other than 1 is reported through
            // Utils.GetFitCoreError.
            if (
                LantarioKumaraswamy4Fit_Core(TwisterId, returnedValues,
                        data, data_len, fMin, fMax, new[] { bUncertRet ? 1 : 0 }, TruncMin, TruncMax, fU, size, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] rez = new CellValue[iRows, iColumns];

            int it = 0;
            // Filling is row-major and stops after size values. For a 2 by 2 grid with size 4,
            // values 0 and 1 go to row 0 and values 2 and 3 go to row 1.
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
            // The culture is ignored and one name serves all locales.
            return functionName;
        }
        /// <summary>
        /// Defaults of 1e100 apply to omitted trailing arguments. Evaluate reads its results from
        /// rc, which it sizes to rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioKumaraswamy4Fit_Core(int idTwister, double[] rc, double[] data, int data_len, double Min = 1e100, double Max = 1e100, int[] uncertainty = null, double cMin = 1e100, double cMax = 1e100, double U = 1e100, int rc_len = 1, byte bCahingFunction = 0);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
