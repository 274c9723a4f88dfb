/*
 * Defines a volatile spreadsheet function that sends a one-dimensional data range and an optional
 * uncertainty flag to a native core routine, then spills the two doubles it returns into the
 * calling range. Evaluate validates the output shape, then the data, then the flag, and stops with
 * an error string at the first failure. The result buffer is sized from the static rc_len, which
 * Evaluate resets on every call.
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
    public class LantarioBinomialFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Evaluate calls this array-based overload. Here rc receives rc_len values and a return of
        /// 1 means success; any trailing arguments not supplied keep their declared defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBinomialFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomialFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100,
                                                                     double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = (byte)0);
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBinomialFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBinomialFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null,
                                                      double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// This field is shared across instances and is set to 2 inside Evaluate just before
        /// params_out is allocated.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioBinomialFitP";

        public LantarioBinomialFitP()
        {
            // Evaluate reads these by position: index 0 is the data range and index 1 is the
            // uncertainty flag.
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
        /// Because the function is volatile, the engine re-runs Evaluate, and so the native call,
        /// on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int outputRowsCount = 0, outputColumnsCount = 0;
            int outputLength = Utils.GetOutputCellsCount(out strRef, out outputRowsCount, out outputColumnsCount, ref context);
            // Only a range with more than one row and more than one column is refused. A single
            // cell also passes.
            if (outputColumnsCount != 1 && outputRowsCount != 1)
                return "Output CellRange must be one-dimensional";

            // Read array
            double[] dData;
            int nDataCount;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dData, out nDataCount))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 2;

            double cMin;
            double cMax;
            // The truncation bounds passed to the core are produced by CheckTruncData, not read
            // from the argument list.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            // The flag is optional. When it is absent, false is kept and 0 goes to the core.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            double[] params_out = new double[rc_len];

            if (1 != LantarioBinomialFitP_Core(params_out, rc_len, dData, nDataCount, new int[] { (bUncertainty ? (byte)1 : (byte)0) }, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] FinalArray = new CellValue[outputRowsCount, outputColumnsCount];
            int j = 0;
            // Cells are filled in row-major order, and the method returns as soon as both values
            // are placed. For a 1x1 range only the first value is written; for a 1x5 range, cells
            // three to five stay unassigned.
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
