/*
 * Exposes a volatile spreadsheet function that reads a one-dimensional data range and an optional
 * uncertainty flag, calls a native core routine, and places the three doubles it returns into the
 * caller's output range. Evaluate checks the output range, the data and the flag in that order,
 * returning a message as soon as one is invalid. A nonzero-size buffer taken from the static
 * rc_len collects the native results before they are copied out.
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
    public class LantarioBradfordFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// This is the overload Evaluate uses. It writes rc_len doubles into rc and signals success
        /// by returning 1, and the parameters after cMax fall back to their declared defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBradfordFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradfordFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100,
                                                                     double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = (byte)0);
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBradfordFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBradfordFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null,
                                                      double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// This value is static, so all instances see the same field. Evaluate reassigns 3 on each
        /// call before using it to size the buffer and bound the copy loop.
        /// </summary>
        public static int rc_len = 3;

        private string functionName = "LantarioBradfordFitP";

        public LantarioBradfordFitP()
        {
            // The position in this list matches the index Evaluate reads: parameters[0] holds the
            // data and parameters[1] holds uncertainty.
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

        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int outputRowsCount = 0, outputColumnsCount = 0;
            int outputLength = Utils.GetOutputCellsCount(out strRef, out outputRowsCount, out outputColumnsCount, ref context);
            // The shape check fails only when both the row count and the column count differ from
            // 1. For example, 3x1 passes and 3x2 is rejected.
            if (outputColumnsCount != 1 && outputRowsCount != 1)
                return "Output CellRange must be one-dimensional";

            // Read array
            double[] dData;
            int nDataCount;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dData, out nDataCount))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 3;

            double cMin;
            double cMax;
            // CheckTruncData supplies the cMin and cMax values that go to the core, independent of
            // what the caller passed.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] params_out = new double[rc_len];

            // The boolean is converted to 0 or 1 and wrapped in a one-element int array. A core
            // result other than 1 returns GetFitCoreError instead of numbers.
            if (1 != LantarioBradfordFitP_Core(params_out, rc_len, dData, nDataCount, new int[] { (bUncertainty ? (byte)1 : (byte)0) }, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] FinalArray = new CellValue[outputRowsCount, outputColumnsCount];
            int j = 0;
            // Values are copied row-major until three are written. A 2x1 range keeps only the
            // first two values, while a 1x4 range leaves its fourth cell unassigned.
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
