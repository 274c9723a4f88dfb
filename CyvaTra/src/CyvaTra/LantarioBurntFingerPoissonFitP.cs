/*
 * Provides a volatile spreadsheet function that passes a one-dimensional data range and an
 * optional uncertainty flag to a native core routine, then writes the two doubles it produces into
 * the calling cell range. Evaluate confirms the output range is a single row, column or cell,
 * reads the data and the flag, and returns an error string at the first failure. It then allocates
 * the result buffer from the static rc_len and copies the results cell by cell.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioBurntFingerPoissonFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Evaluate calls this overload with the output buffer first. A return value of 1 means
        /// rc_len values were written, and the later parameters (Shift, start values, caching flag)
        /// keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurntFingerPoissonFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoissonFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100,
                                                                     double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = (byte)0);
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBurntFingerPoissonFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBurntFingerPoissonFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null,
                                                      double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// This static field is shared by every instance. Evaluate resets it to 2 each time, so the
        /// buffer size and copy limit match this function.
        /// </summary>
        public static int rc_len = 2;

        private string functionName = "LantarioBurntFingerPoissonFitP";

        public LantarioBurntFingerPoissonFitP()
        {
            // Evaluate reads arguments by index in this order: 0 is data and 1 is uncertainty.
            functionParameters = new ParameterInfo[]  {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },    //data
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //uncertainty
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //cMin
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //cMax
                };
        }
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Object; } }

        /// <summary>
        /// Since the function is marked volatile, each recalculation triggers a new native call.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int outputRowsCount = 0, outputColumnsCount = 0;
            int outputLength = Utils.GetOutputCellsCount(out strRef, out outputRowsCount, out outputColumnsCount, ref context);
            // Evaluation continues when at least one dimension is 1. For example, a 1x2 row and a
            // 5x1 column are both accepted, while a 2x2 block returns the message.
            if (outputColumnsCount != 1 && outputRowsCount != 1)
                return "Output CellRange must be one-dimensional";

            // Read array
            double[] dData;
            int nDataCount;
            // The data argument must convert to a flat array of doubles, and nDataCount is the
            // length handed to the core.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dData, out nDataCount))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;

            double cMin;
            double cMax;
            // The truncation bounds come from CheckTruncData, not from the cMin and cMax argument
            // slots.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] params_out = new double[rc_len];

            // Uncertainty is sent as a one-element int array containing 0 or 1. Any result other
            // than 1 is replaced by the core's error text.
            if (1 != LantarioBurntFingerPoissonFitP_Core(params_out, rc_len, dData, nDataCount, new int[] { (bUncertainty ? (byte)1 : (byte)0) }, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] FinalArray = new CellValue[outputRowsCount, outputColumnsCount];
            int j = 0;
            // The copy runs row by row and returns after the second value. A one-cell range
            // receives just the first value, and any cells past the second are left unassigned.
            for (int dR = 0; dR < outputRowsCount; dR++)
            {
                for (int dC = 0; dC < outputColumnsCount; dC++)
                {
                    FinalArray[dR, dC] = params_out[j++];
                    if (j == rc_len)
                        return FinalArray;
                }
            }

            return FinalArray;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
