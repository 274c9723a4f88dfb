/*
 * Registers a volatile spreadsheet function that takes a one-dimensional data range plus optional
 * uncertainty, Min and Max arguments, passes them to a native core routine, and writes the four
 * doubles it returns into the caller's output range. Evaluate checks the output shape first, then
 * validates each argument in turn and returns an error string at the first bad one. Only after all
 * checks pass does it size the result buffer from the static rc_len and make the native call.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using CyvaTra;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioBetaSubjFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The native entry point fills rc with rc_len doubles and returns 1 on success. Evaluate
        /// does not pass Shift, UseStartValues, StartVal or the caching flag, so those take the
        /// null or zero defaults declared here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioBetaSubjFitP_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaSubjFitP_Core(double[] rc, int rc_len, double[] data, int data_len, double Min, double Max, int[] uncertainty, double cMin = 1e+100,
                                                                     double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = (byte)0);

        /// <summary>
        /// This field is static, so every instance shares it. Evaluate sets it back to 4 before
        /// allocating params_out, which keeps the buffer length and the copy limit equal.
        /// </summary>
        public static int rc_len = 4;
        private string functionName = "LantarioBetaSubjFitP";

        public LantarioBetaSubjFitP()
        {
            // Evaluate reads arguments by position in this order: index 0 is data, 1 is
            // uncertainty, 2 is Min and 3 is Max.
            functionParameters = new ParameterInfo[]  {
                new ParameterInfo(ParameterType.ReferenceArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },    //data
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //uncertainty
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //Min
                new ParameterInfo(ParameterType.Object, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },       //Max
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
            // The range is refused only when neither dimension is 1. A 1x4 row, a 4x1 column and a
            // single cell all pass, while a 2x3 block fails.
            if (outputColumnsCount != 1 && outputRowsCount != 1)
                return "Output CellRange must be one-dimensional";

            // Read array
            double[] dData;
            int nDataCount;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dData, out nDataCount))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            rc_len = 4;

            double cMin;
            double cMax;
            // The cMin and cMax sent to the core come from CheckTruncData, not from the fifth and
            // sixth arguments.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }

            // Min and Max start at Utils.FITPARAM_INFINITY and are changed only through
            // GetDefaultArgDouble when those arguments are present.
            double dMin = Utils.FITPARAM_INFINITY;
            double dMax = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref dMin))
                {
                    return "Error: Min is invalid";
                }
            }
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref dMax))
                {
                    return "Error: Max is invalid";
                }
            }

            double[] params_out = new double[rc_len];

            // The uncertainty flag is sent as a one-element int array holding 0 or 1. Any return
            // value other than 1 is turned into the core's error text.
            if (1 != LantarioBetaSubjFitP_Core(params_out, rc_len, dData, nDataCount, dMin, dMax, new int[] { (bUncertainty ? (byte)1 : (byte)0) }, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            CellValue[,] FinalArray = new CellValue[outputRowsCount, outputColumnsCount];
            int j = 0;
            // Results are copied row by row, and the method returns once rc_len values are
            // written. A 1x6 range gets the four values in its first four cells and leaves the
            // last two unassigned, while a 3x1 range receives only the first three values.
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
