/*
 * Fits a distribution to a single row or column of spreadsheet data through a native library and
 * returns the fit object into one cell. Evaluate checks the output cell count and turns the first
 * argument into a double array. It then requires at least rc_len values and calls the native fit
 * once for the parameter estimates. If the second argument is true, it calls the fit again with
 * the uncertainty flag set to 1 to fill an error array of the same size. The estimates, errors,
 * data and caller reference then go to Utils.ReturnDistributionFitObject.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioNormalFitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// One data argument that accepts a value or a cell range, then three optional scalar
        /// arguments. None of them turn empty cells into zero, so blanks stay empty instead of
        /// becoming 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioNormalFitObject()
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
        /// Native fit that writes rc_len values into rc from data_len points and returns 1 on
        /// success. Evaluate passes 0 in the uncertainty array to get the estimates and 1 to get
        /// the array it uses as errors.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalFitObject_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Static, so every instance shares it. It sets the minimum data count and the length of
        /// both the estimate and error arrays.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioNormalFitObject";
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
        /// Marked volatile, so the spreadsheet refits on every recalculation, not only when the
        /// data range changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Stops at the first failed check and returns a message string. On success it returns
        /// whatever ReturnDistributionFitObject builds.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // The result must occupy exactly one output cell. strRef, the caller's reference, is
            // passed on with the fit.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // A failed conversion of the first argument is reported through Utils.ReturnErrorStr
            // rather than as a plain string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Sets the shared count to 2 before the check, so the check and both arrays use two
            // slots. Example: one number gives data_len 1 < 2 and the error, while two numbers
            // pass.
            rc_len = 2;
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // cMin and cMax are filled here and passed unchanged to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            // When the second argument is absent, uncertainty stays false. A value that cannot be
            // read as a boolean returns an error.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // The first native pass uses a one-element uncertainty array left at 0. Any return
            // other than 1 yields the core's message from GetFitCoreError.
            if (!(LantarioNormalFitP_Core(rc,  rc_len,  data, data_len, new int[1], cMin, cMax)==1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // The second pass runs over the same data with the flag set to 1. If it fails, the
                // estimates already in rc are dropped and only the error is returned.
                if (!(LantarioNormalFitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            return Utils.ReturnDistributionFitObject(strRef, "LantarioNormal", rc, errors, rc_len,data, data_len);
        }

        #endregion #IFunction Members
    }
}
