/*
 * Exposes a DevExpress spreadsheet function that fits the LantarioZIDelaporte distribution, with
 * four parameters, to one range of data through a native routine and returns a fit object for the
 * calling cell. Evaluate requires exactly one output cell, converts the data to a double array and
 * checks its length. It then takes truncation bounds from Utils and reads an optional boolean
 * uncertainty flag. The native fit runs with the flag at 0, and again with it at 1 when
 * uncertainty is asked for. The results, the data and the cell address are passed to
 * Utils.ReturnDistributionFitObject; every failure returns an error string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Numerics;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Evaluate keeps nothing in fields, so each call is independent of earlier ones.
    /// </summary>
    public class LantarioZIDelaporteFitObject : ICustomFunction
    {
        #region Shared
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZIDelaporteFitObject";
        public LantarioZIDelaporteFitObject()
        {
            // The first argument is the required data range or array and the next three are
            // optional values. Empty cells are not converted to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// A return of 1 means success to Evaluate. SizeConst = 4 on rc and StartVal matches
        /// rc_len, and the two must stay equal. Evaluate passes only the leading arguments through
        /// cMax; the rest use their defaults.
        /// </summary>
        [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporteFitP_Core([MarshalAs(UnmanagedType.LPArray, SizeConst = 4, ArraySubType = UnmanagedType.R8), Out] double[] rc,
                                                  int rc_len,
                                                  [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2), Out] double[] data,
                                                  int data_len,
                                                  [MarshalAs(UnmanagedType.LPArray, SizeConst = 1, ArraySubType = UnmanagedType.I4), Out] int[] uncertainty,
                                                  double cMin = 1e+100,
                                                  double cMax = 1e+100,
                                                  [MarshalAs(UnmanagedType.LPArray, SizeConst = 1), Out] double[] Shift = null,
                                                  [MarshalAs(UnmanagedType.LPArray, SizeConst = 1, ArraySubType = UnmanagedType.I1), Out] byte[] UseStartValues = null,
                                                  [MarshalAs(UnmanagedType.LPArray, SizeConst = 4, ArraySubType = UnmanagedType.R8), Out] double[] StartVal = null,
                                                  byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion

        /// <summary>
        /// Count of fitted parameters: it sets the size of rc and rc_sim and the smallest accepted
        /// data length.
        /// </summary>
        public static int rc_len = 4;
        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Recomputed on every spreadsheet recalculation.
        /// </summary>
        bool IFunction.Volatile => true;
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string address;
            int outputRows = 0;
            int outputColumns = 0;
            // Any selection other than a single cell is refused. The address returned here goes to
            // the fit object at the end.
            int numberOfitems = Utils.GetOutputCellsCount(out address, out outputRows, out outputColumns, ref  context);
            if (numberOfitems != 1)
                return "Error: Please select 1 cell";



            double[] temp;
            int data_len;
            // With rc_len 4, three data values give an error and four or more are fitted.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out temp, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin;
            double cMax;
            // The bounds come from Utils, not from the arguments, and are reused unchanged for the
            // second fit.
            Utils.CheckTruncData(out cMin, out cMax);

            bool bUncertainty = false;
            // Without a second argument, uncertainty stays off. A non-boolean second argument
            // returns an error string.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // The zero-filled new int[1] selects the plain fit, whose four estimates land in rc.
            if (1 != LantarioZIDelaporteFitP_Core(rc, rc_len, temp, data_len, new int[1], cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_sim = null;
            if (bUncertainty)
            {
                rc_sim = new double[rc_len];
                // The flag array { 1 } asks for the uncertainty fit over the same data and bounds.
                // A failure here discards rc and returns the error.
                if (1 != LantarioZIDelaporteFitP_Core(rc_sim, rc_len, temp, data_len, new int[] { 1 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

            }
            // rc_sim is null unless uncertainty was requested, so the fit object gets either one
            // or two parameter sets.
            return Utils.ReturnDistributionFitObject(address, "LantarioZIDelaporte", rc, rc_sim, rc_len, temp, data_len);
        }

        string IFunction.GetName(CultureInfo culture) => functionName;
    }
}
