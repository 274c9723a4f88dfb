/*
 * Provides a DevExpress Spreadsheet function that fits data through a native core routine, with an
 * optional lower and upper bound in addition to the uncertainty flag and U. Evaluate collects the
 * output size and shape, flattens the first argument into doubles, and reads up to four optional
 * arguments in fixed positions. Each of these starts at Utils.FITPARAM_INFINITY when absent. The
 * core writes its results into an array of the output size, and those values are copied into a
 * rows-by-columns grid. A bad argument or a failed core call returns error text instead.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioJohnsonBFit : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioJohnsonBFit";

        public LantarioJohnsonBFit()
        {
            // Seven slots are declared, and Evaluate reads positions 0 to 4 by index: data,
            // uncertainty flag, U, Min and Max.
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
            // Volatile, so the result is recomputed on every sheet recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int iRows = 0, iColumns = 0;

            // Both the count of values requested from the core and the size of the result grid
            // come from the evaluation context.
            int size = Utils.GetOutputCellsCount(out strRef, out iRows, out iColumns, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            Double TruncMin, TruncMax;
            // The truncation bounds are taken from Utils rather than from the arguments.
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

            // Min and Max stay at Utils.FITPARAM_INFINITY unless the fourth or fifth argument is
            // supplied. Supplying Max alone still leaves Min at that default.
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
            // Min and Max go before the uncertainty array in this signature, which differs from
            // the fits that take no bounds. A return value other than 1 means failure.
            if (
                LantarioJohnsonBFit_Core(TwisterId, returnedValues,
                        data, data_len, fMin, fMax, new[] { bUncertRet ? 1 : 0 }, TruncMin, TruncMax, fU, size, 0) != 1)
                return Utils.GetFitCoreError();

            CellValue[,] rez = new CellValue[iRows, iColumns];

            int it = 0;
            // Values are copied row by row until size values are used. For a 3 by 1 column with
            // size 3, row i gets value i.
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
            // The same name is returned for any culture.
            return functionName;
        }
        /// <summary>
        /// Arguments left out take 1e100. rc must hold at least rc_len doubles, because Evaluate
        /// reads the results from it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioJohnsonBFit_Core(int idTwister, double[] rc, double[] data, int data_len, double Min = 1e100, double Max = 1e100, int[] uncertainty = null, double cMin = 1e100, double cMax = 1e100, double U = 1e100, int rc_len = 1, byte bCahingFunction = 0);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
