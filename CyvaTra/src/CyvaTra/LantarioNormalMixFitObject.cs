/*
 * Provides a one-cell spreadsheet function that fits a three-parameter distribution to a list of
 * numbers through a native library. Evaluate checks for a single output cell, converts the first
 * argument to doubles and rejects lists shorter than rc_len. It then runs the native fit for
 * estimates and optionally runs it again with the uncertainty flag set to get per-parameter
 * errors. Both result arrays, the data and the cell reference are passed to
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
    public class LantarioNormalMixFitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// Declares the data range plus three optional values. ConvertEmptyValueToZero is false on
        /// each, so blank cells are not read as zeros.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioNormalMixFitObject()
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
        /// Native fit that writes rc_len results into rc and returns 1 on success. The first
        /// element of the uncertainty array picks estimates (0) or the values Evaluate stores as
        /// errors (1).
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalMixFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static and shared. It gives the parameter count that sizes rc and errors and the fewest
        /// data points accepted.
        /// </summary>
        public static int rc_len = 3;
        private string functionName = "LantarioNormalMixFitObject";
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
        /// Volatile, so the fit is recomputed on every sheet recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// Each check returns a message string at once; later steps run only if all earlier ones
        /// pass.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // The fit object must land in exactly one cell. strRef identifies that cell for the
            // object built at the end.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // Turns the first argument into a flat double array; failure goes through
            // ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len at its initial 3, two numbers give data_len 2 < 3 and the error, while
            // three numbers pass.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // These bounds are passed as cMin and cMax to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            // The optional second argument must read as a boolean; if it is absent, uncertainty
            // stays false.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // Estimates pass: the flag array holds 0. Any return other than 1 reports the core's
            // error.
            if (!(LantarioNormalMixFitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax) == 1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // Error pass: same data and bounds, flag set to 1, results written into errors. If
                // this pass fails, the whole call fails even though rc was filled.
                if (!(LantarioNormalMixFitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // The fit object is tagged "LantarioNormalMix". errors is null unless uncertainty was
            // requested.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioNormalMix", rc, errors, rc_len, data, data_len);
        }

        #endregion #IFunction Members
    }
}
