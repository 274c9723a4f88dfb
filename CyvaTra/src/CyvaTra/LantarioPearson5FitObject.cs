/*
 * Turns a native two-parameter distribution fit into a spreadsheet function whose result is a fit
 * object in one cell. Evaluate rejects any target other than a single cell and flattens the first
 * argument into doubles. It requires at least rc_len values, then calls the native fit once for
 * the estimates. If the second argument is true, it calls the fit a second time with the
 * uncertainty flag at 1 for the errors. It hands everything to Utils.ReturnDistributionFitObject.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioPearson5FitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// The data argument accepts a value or cell range, followed by three optional values.
        /// ConvertEmptyValueToZero is off, so blanks are not read as 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioPearson5FitObject()
        {
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.ValueOrCellRange) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero = false },
            };
        }
        #endregion #RegisterUserFunction

        #region IFunction Members
        /// <summary>
        /// Writes rc_len fitted values into rc and returns 1 on success. The first element of the
        /// uncertainty array is 0 for the estimates pass and 1 for the errors pass.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson5FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static and shared across instances. It is both the result array length and the minimum
        /// sample size.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioPearson5FitObject";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name
        {
            get
            {
                return functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so the spreadsheet refits whenever it recalculates.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Checks run in order and the first failure returns a string; the native calls happen only
        /// after all input checks pass.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // Exactly one output cell is required; strRef is that cell's reference, kept for the
            // final object.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // If the first argument cannot be read as a flat double array, the message goes
            // through ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Example: data_len 1 is below rc_len 2 and returns the error; two values pass.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // cMin and cMax are taken from here and forwarded to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                // The second argument is optional; if given, it must read as a boolean, or the
                // call returns an error.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // Estimates pass with a zeroed flag array. A return other than 1 reports the core's
            // error.
            if (!(LantarioPearson5FitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax) == 1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // Errors pass on the same data with the flag at 1, filling errors. A failure
                // discards the estimates from the first pass.
                if (!(LantarioPearson5FitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // The object is labelled "LantarioPearson5". errors is null when no uncertainty was
            // asked for.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioPearson5", rc, errors, rc_len, data, data_len);
        }

        #endregion #IFunction Members
    }
}
