/*
 * Estimates the three LantarioDagum parameters from a referenced sample range and returns them as
 * a fit object for the one cell containing the formula. The steps run in a fixed order: output
 * cell check, sample extraction, length check, truncation bounds and the optional uncertainty
 * flag. Next come the native fit for the estimates, an optional second native fit for their
 * uncertainty values, and finally Utils.ReturnDistributionFitObject. The first failing step
 * returns its error string and skips the rest.
 */
using System.Globalization;
using DevExpress.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioDagum distribution to a column of sample data and
    /// returns a fit object holding three estimated parameters.
    /// </summary>
    public class LantarioDagumFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns a byte that Evaluate treats as success only when it is 1. cMin and cMax default
        /// to 1e100, but Evaluate always supplies them explicitly.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioDagumFitP_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioDagumFitP_Core([MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.R8, SizeParamIndex = 1)]
            double[] rc, int rc_len, [MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.R8, SizeParamIndex = 3)]
            double[] data, int data_len,
            [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4, SizeParamIndex = 2)]
            int[] uncertainty, Double cMin = 1e100, Double cMax = 1e100,
            [MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.R8, SizeConst = 2)]
            Double[] Shift = null,
            [MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.U1, SizeConst = 3)]
            Byte[] UseStartValues = null,
            [MarshalAs(UnmanagedType.LPArray,
                ArraySubType = UnmanagedType.R8, SizeConst = 7)]
            Double[] StartVal = null, Byte bCahingFunction = 0
        );

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region "Main"

        private string functionName = "LantarioDagumFitObject";

        public LantarioDagumFitObject()
        {
            // The data reference is mandatory; the three numeric arguments after it may be
            // omitted, and omitted ones stay empty rather than becoming 0.
            functionParameters = [
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false
                }
                ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                }
                ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                }
                ,
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                }
            ];
        }

        #region ICustomFunction Members

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Three parameters, so rc and rc_st each hold three values and at least three samples are
        /// required.
        /// </summary>
        public static int rc_len = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 0, cols = 0;
            string cellRef;
            int cells_count = Utils.GetOutputCellsCount(out cellRef, out rows, out cols, ref context);
            // A count other than 1, including a multi-cell range, ends the call here with an error
            // string.
            if (cells_count != 1)
                return "Error: Please select 1 cell";
            
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // Worked case: a range giving 2 values fails because 2 < 3, while 3 or more values go
            // on to the fit.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            Boolean bReturnStdevs = false;
            if (parameters.Count > 1)
            {
                // The flag is read only when a second argument exists; otherwise bReturnStdevs
                // stays false and only one native call is made.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bReturnStdevs))
                    return "Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            int[] Uncertainty = new int[1];
            // The zero-filled Uncertainty array makes this the estimates call; on success rc holds
            // the three estimates.
            if (1 != LantarioDagumFitP_Core(rc, rc_len, data, data_len, Uncertainty, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_st = null;
            if (bReturnStdevs)
            {
                rc_st = new double[rc_len];
                // The second call differs from the first only in this flag and in its output
                // array, rc_st.
                Uncertainty[0] = 1;
                if (1 != LantarioDagumFitP_Core(rc_st, rc_len, data, data_len, Uncertainty, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The data and its length are passed along with both result arrays, so the fit object
            // receives the samples as well as the estimates.
            return Utils.ReturnDistributionFitObject(cellRef, "LantarioDagum", rc, rc_st, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The culture argument does not affect the name returned.
            return functionName;
        }

        #endregion

        #endregion

    }
}
