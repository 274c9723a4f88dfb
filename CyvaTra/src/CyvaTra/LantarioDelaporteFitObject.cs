/*
 * Fits the three-parameter LantarioDelaporte distribution to the values in a referenced range and
 * returns a fit object for the formula's single output cell. Evaluate gathers and checks its
 * inputs, then calls the native fitting entry point once or twice through a shared one-element
 * flag array. It hands every result to Utils.ReturnDistributionFitObject. Error strings are
 * returned in place of the object whenever a check or a native call fails.
 */
using System.Globalization;
using DevExpress.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioDelaporte distribution to a column of sample data
    /// and returns a fit object holding three estimated parameters.
    /// </summary>
    public class LantarioDelaporteFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The native routine fills rc in place and reports only a status through its byte return,
        /// so the estimates never come back as a return value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioDelaporteFitP_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioDelaporteFitP_Core([MarshalAs(UnmanagedType.LPArray,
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

        private string functionName = "LantarioDelaporteFitObject";

        public LantarioDelaporteFitObject()
        {
            // Order matters: position 0 must be the sample reference, and position 1 is the
            // optional flag read in Evaluate.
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
        /// Used as the array size for both native outputs and as the minimum number of samples,
        /// here 3.
        /// </summary>
        public static int rc_len = 3;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 0, cols = 0;
            string cellRef;
            int cells_count = Utils.GetOutputCellsCount(out cellRef, out rows, out cols, ref context);
            // Anything but exactly one output cell gets an error string before any sample data is
            // read.
            if (cells_count != 1)
                return "Error: Please select 1 cell";
            
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // For example, two samples give 2 < 3 and stop here, so the native routine is never
            // called with fewer samples than parameters.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // Fills cMin and cMax through out parameters; the same values go to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            Boolean bReturnStdevs = false;
            if (parameters.Count > 1)
            {
                // Read only when a second argument is present; a value that is rejected ends the
                // call with an error.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bReturnStdevs))
                    return "Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            int[] Uncertainty = new int[1];
            // First pass, with Uncertainty[0] still 0 from array creation; a result other than 1
            // stops the function before the optional second pass.
            if (1 != LantarioDelaporteFitP_Core(rc, rc_len, data, data_len, Uncertainty, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_st = null;
            if (bReturnStdevs)
            {
                rc_st = new double[rc_len];
                // Only this element changes between the two passes, and the separate output arrays
                // keep the estimates in rc unchanged.
                Uncertainty[0] = 1;
                if (1 != LantarioDelaporteFitP_Core(rc_st, rc_len, data, data_len, Uncertainty, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rc_st is null when no uncertainty was requested, and rc_len is passed as the element
            // count of each result array.
            return Utils.ReturnDistributionFitObject(cellRef, "LantarioDelaporte", rc, rc_st, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // Returns the same name whatever the culture.
            return functionName;
        }

        #endregion

        #endregion

    }
}
