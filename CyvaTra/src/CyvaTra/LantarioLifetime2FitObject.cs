/*
 * Wraps a native routine that fits a two-parameter distribution, labelled "LantarioLifetime2", to
 * spreadsheet data. Evaluate first requires a single output cell and a data array at least as long
 * as the parameter count. It then reads truncation bounds from Utils.CheckTruncData and an
 * optional uncertainty flag. The routine is called with uncertainty 0 and, only if the flag is
 * true, again with 1. Both result arrays go to Utils.ReturnDistributionFitObject, and any failure
 * stops with an error string.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioLifetime2FitObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetime2FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        string functionName = "LantarioLifetime2FitObject";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two fitted parameters, so the data must hold at least two values. This static value also
        /// sizes rc and rc_sim.
        /// </summary>
        public static int rc_len = 2;
        public LantarioLifetime2FitObject()
        {
            functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },  new ParameterInfo(ParameterType.String, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.String, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new ParameterInfo(ParameterType.String, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }
        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.String;

        /// <summary>
        /// Volatile makes the spreadsheet re-evaluate this function on every recalculation, not
        /// only when the data changes.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int cols, rows;
            string strRef;
            int count = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // A multi-cell output selection gets an error text instead of a fit.
            if (count != 1)
                return "Error: Please select 1 cell";

            double[] p_par;
            int p_n_par;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out p_par, out p_n_par))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            if (p_n_par < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";  
            
            double cMin, cMax;         
            Utils.CheckTruncData(out cMin, out cMax);
            bool useUncertainty = false;
            if (parameters.Count > 1)
            {
                bool bTmp = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bTmp))
                    return "Error: Uncertainty must boolean";
                useUncertainty = bTmp;
            }

            double[] rc = new double[rc_len];
            // A return value other than 1 aborts the evaluation with the core's error text, so no
            // partial result is built.
            if (1 != LantarioLifetime2FitP_Core(rc, rc_len, p_par, p_n_par, new int[] { 0 }, cMin, cMax,null, null, null))
            {
                return Utils.GetFitCoreError();
            }
            double[] rc_sim = null;
            // The second call runs only on request and fills a separate array. rc_sim therefore
            // stays null when no uncertainty fit was asked for.
            if (useUncertainty)
            {
                rc_sim = new double[rc_len];
                if(1 != LantarioLifetime2FitP_Core(rc_sim, rc_len, p_par, p_n_par, new int[] { 1 }, cMin, cMax, null, null, null))
                {
                    return Utils.GetFitCoreError();
                }

            }
            return Utils.ReturnDistributionFitObject(strRef, "LantarioLifetime2", rc, rc_sim, rc_len, p_par, p_n_par);
        }

        string IFunction.GetName(CultureInfo culture) => functionName;
    }
}
