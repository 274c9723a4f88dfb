/*
 * Provides a spreadsheet function that fits a three-parameter distribution to a data range through
 * a native library and places a fit object in a single cell. Evaluate verifies the single output
 * cell and converts the first argument to doubles. It requires at least rc_len points and runs the
 * native fit for the estimates. When the second argument is true, it runs the fit again with the
 * uncertainty flag at 1 for the errors. Results are returned through
 * Utils.ReturnDistributionFitObject.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioPearson6FitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// One data parameter (a value or range) and three optional value parameters. None of them
        /// convert empty cells to zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioPearson6FitObject()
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
        /// Native fit that returns 1 on success and writes rc_len doubles into rc. Evaluate uses 0
        /// in the uncertainty array for estimates and 1 for errors.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson6FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static and shared. At 3 it sets the length of rc and errors and the fewest data points
        /// accepted.
        /// </summary>
        public static int rc_len = 3;
        private string functionName = "LantarioPearson6FitObject";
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
        /// Volatile, so the fit reruns on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Returns a message string at the first failed step; only a full pass returns the fit
        /// object.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // The result must go to exactly one cell; strRef identifies it for the fit object.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // A first argument that cannot be converted to a one-dimensional double array returns
            // its error through ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len at 3, two values give 2 < 3 and the error; three or more pass.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // The cMin and cMax produced here are passed to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                // Uncertainty stays false unless a second argument is given; that argument must
                // read as a boolean.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // Estimates pass with the flag array at 0. Any return other than 1 gives
            // GetFitCoreError.
            if (!(LantarioPearson6FitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax) == 1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // Errors pass with the flag at 1, writing into errors. If it fails, the estimates
                // already computed are not returned.
                if (!(LantarioPearson6FitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // The object is tagged "LantarioPearson6". errors remains null without uncertainty.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioPearson6", rc, errors, rc_len, data, data_len);
        }

        #endregion #IFunction Members
    }
}
