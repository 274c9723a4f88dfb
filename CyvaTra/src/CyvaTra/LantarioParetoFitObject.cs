/*
 * Exposes a spreadsheet function that fits a two-parameter distribution to sample data through a
 * native library and returns a fit object into one cell. Evaluate checks the output cell count and
 * converts the first argument to a double array. It requires at least rc_len values and runs the
 * native fit for the estimates. If the second argument is true, it runs the fit again with the
 * uncertainty flag at 1 to get errors. All results go to Utils.ReturnDistributionFitObject with
 * the data and cell reference.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioParetoFitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// Declares one value-or-range data argument and three optional values. Empty cells are not
        /// converted to zero in any of them.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioParetoFitObject()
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
        /// Native fit that fills rc with rc_len values and returns 1 on success. Evaluate passes 0
        /// in the uncertainty array for estimates and 1 for errors.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioParetoFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static and shared. Its value 2 sizes rc and errors and is the smallest data count
        /// accepted.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioParetoFitObject";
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
        /// Volatile, so the fit is recomputed on every recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a message string as soon as any check or native call fails; otherwise it returns
        /// the built fit object.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // The function must fill exactly one cell; strRef holds that cell's reference for the
            // result.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // Bad or unconvertible data is reported through ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len at 2, one value fails (1 < 2) and two values are enough.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // The bounds filled here are passed as cMin and cMax to each native call.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                // The uncertainty flag defaults to false and changes only if a second argument is
                // given and reads as a boolean.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // First native pass, with the flag array at 0. Any return other than 1 becomes the
            // core's error message.
            if (!(LantarioParetoFitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax) == 1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // Second pass with the flag at 1 writes into errors. If it fails, the estimates in
                // rc are not returned.
                if (!(LantarioParetoFitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // The object is tagged "LantarioPareto". errors is null when uncertainty is off.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioPareto", rc, errors, rc_len, data, data_len);
        }

        #endregion #IFunction Members
    }
}
