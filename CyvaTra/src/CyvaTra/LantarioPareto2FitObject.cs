/*
 * Wraps a native two-parameter distribution fit as a spreadsheet function that returns a fit
 * object into a single cell. Evaluate requires exactly one output cell, flattens the first
 * argument into doubles and demands at least rc_len values. It calls the native fit with the
 * uncertainty flag at 0 for estimates and, if the second argument is true, at 1 for errors. The
 * results then go, with the data and caller reference, to Utils.ReturnDistributionFitObject.
 */
using DevExpress.Utils.Extensions;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioPareto2FitObject : ICustomFunction
    {
        #region #RegisterUserFunction
        /// <summary>
        /// The first parameter takes the data as a value or range; the other three are optional
        /// values. None of them map empty cells to zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        public LantarioPareto2FitObject()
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
        /// Returns 1 when the fit succeeds and writes rc_len doubles into rc. Evaluate sets
        /// uncertainty[0] to 0 for estimates and to 1 for the error array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPareto2FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static and shared by all instances. At 2 it sets both the minimum sample size and the
        /// length of the result arrays.
        /// </summary>
        public static int rc_len = 2;
        private string functionName = "LantarioPareto2FitObject";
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
        /// Volatile, so the spreadsheet reruns the fit on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        /// <summary>
        /// The first check that fails returns its message string; only a full pass reaches the
        /// fit-object builder.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            var count = Utils.GetOutputCellsCount(out strRef,
    out rows, out cols, ref context);
            // Exactly one output cell is required; strRef records it for the returned object.
            if (count != 1)
                return "Error: Please select 1 cell";


            double[] data;
            int data_len;



            // A first argument that cannot be turned into a one-dimensional double array is
            // reported through ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // Example: a single number gives data_len 1 < 2 and the error; two or more numbers
            // pass.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // cMin and cMax come from here and are forwarded unchanged to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                // If present, the second argument must be readable as a boolean. If it is absent,
                // no error pass is made.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            double[] rc = new double[rc_len];
            // Estimates pass, using a one-element flag array left at 0. A return other than 1
            // yields GetFitCoreError.
            if (!(LantarioPareto2FitP_Core(rc, rc_len, data, data_len, new int[1], cMin, cMax) == 1))
            {
                return Utils.GetFitCoreError();
            }

            double[] errors = null;
            if (uncertainty)
            {
                errors = new double[rc_len];
                // Error pass over the same data with the flag at 1, written into errors. A failure
                // here drops the computed estimates.
                if (!(LantarioPareto2FitP_Core(errors, rc_len, data, data_len, new int[1] { 1 }, cMin, cMax) == 1))
                {
                    return Utils.GetFitCoreError();
                }
            }
            // The object is named "LantarioPareto2". errors stays null without uncertainty.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioPareto2", rc, errors, rc_len, data, data_len);
        }

        #endregion #IFunction Members
    }
}
