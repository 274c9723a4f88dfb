/*
 * Fits a LantarioChi distribution to a referenced range of samples and returns the resulting fit
 * object to the single cell holding the formula. Evaluate checks the output cell and the samples,
 * then calls the native fitting routine once for the estimate. When the second argument asks for
 * it, Evaluate calls the routine a second time for the estimate's uncertainty values. It then
 * passes both arrays, the samples and the cell reference to Utils.ReturnDistributionFitObject. Any
 * failed step returns an error string instead of a fit object.
 */
using System.Globalization;
using DevExpress.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioChi distribution to a single column of sample
    /// data and returns a fit object holding its one estimated parameter.
    /// </summary>
    public class LantarioChiFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fitting routine; a return of 1 means success, after which rc holds rc_len values.
        /// Evaluate supplies only the first seven arguments, so the shift, start-value and caching
        /// arguments keep their declared defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioChiFitP_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioChiFitP_Core([MarshalAs(UnmanagedType.LPArray,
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

        private string functionName = "LantarioChiFitObject";

        /// <summary>
        /// Slot 0 is the required data reference and slots 1 to 3 are optional numbers; empty
        /// arguments are not converted to zero.
        /// </summary>
        public LantarioChiFitObject()
        {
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
        /// Sizes both result arrays and sets the minimum sample count; with 1, only an empty sample
        /// set fails the length check.
        /// </summary>
        public static int rc_len = 1;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 0, cols = 0;
            string cellRef;
            // The result is a single fit object, so the formula must sit in exactly one output
            // cell. cellRef is the reference of the cell that the object is created for.
            int cells_count = Utils.GetOutputCellsCount(out cellRef, out rows, out cols, ref context);
            if (cells_count != 1)
                return "Error: Please select 1 cell";
            
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            // Stays false when there is no second argument; a value that Utils.GetDefaultArgBool
            // rejects returns an error rather than falling back to false.
            Boolean bReturnStdevs = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bReturnStdevs))
                    return "Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            // A new int array is zero-filled, so this first call runs with Uncertainty[0] = 0 and
            // fills rc with the estimate.
            int[] Uncertainty = new int[1];
            if (1 != LantarioChiFitP_Core(rc, rc_len, data, data_len, Uncertainty, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_st = null;
            if (bReturnStdevs)
            {
                rc_st = new double[rc_len];
                // The second call reuses the same data and bounds with the flag at 1 and writes
                // into rc_st, leaving rc intact.
                Uncertainty[0] = 1;
                if (1 != LantarioChiFitP_Core(rc_st, rc_len, data, data_len, Uncertainty, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // The label names the distribution inside the fit object; rc_st is still null here
            // when no uncertainty was requested.
            return Utils.ReturnDistributionFitObject(cellRef, "LantarioChi", rc, rc_st, rc_len, data, data_len);
        }

        /// <summary>
        /// The culture is ignored, so every locale sees the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion

        #endregion

    }
}
