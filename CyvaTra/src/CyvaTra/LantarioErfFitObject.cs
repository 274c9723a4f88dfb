/*
 * Builds a LantarioErf fit object from sample data for the single cell that holds the formula. The
 * input checks come first, followed by one native fit for the single parameter estimate. An
 * optional second native fit then runs with the uncertainty flag set. The combined results go to
 * Utils.ReturnDistributionFitObject together with the samples and the cell reference. A failure at
 * any point returns an error string.
 */
using System.Globalization;
using DevExpress.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioErf distribution to a column of sample data and
    /// returns a fit object holding one estimated parameter.
    /// </summary>
    public class LantarioErfFitObject : ICustomFunction
    {
        /// <summary>
        /// Exposed read-only through IFunction.Parameters; the array is created once per instance.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// SizeParamIndex 1 and 3 tie the rc and data arrays to rc_len and data_len, so those
        /// counts must match the lengths of the arrays passed in.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioErfFitP_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioErfFitP_Core([MarshalAs(UnmanagedType.LPArray,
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

        private string functionName = "LantarioErfFitObject";

        public LantarioErfFitObject()
        {
            functionParameters = [
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None)
                {
                    // Empty values in this argument are not converted to zero.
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
            // Volatile, so each sheet recalculation refits the data through the native call.
            get { return true; }
        }

        /// <summary>
        /// A single parameter, so the length check rejects only a range that yields no values, and
        /// both output arrays have one element.
        /// </summary>
        public static int rc_len = 1;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 0, cols = 0;
            string cellRef;
            int cells_count = Utils.GetOutputCellsCount(out cellRef, out rows, out cols, ref context);
            // Refused before anything else runs, so no samples are read for a bad selection.
            if (cells_count != 1)
                return "Error: Please select 1 cell";
            
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // Bounds for truncated data are supplied by Utils and forwarded unchanged to each
            // native call.
            Utils.CheckTruncData(out cMin, out cMax);

            Boolean bReturnStdevs = false;
            if (parameters.Count > 1)
            {
                // The second argument, if given, must pass Utils.GetDefaultArgBool; otherwise the
                // function returns an error instead of assuming false.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bReturnStdevs))
                    return "Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            int[] Uncertainty = new int[1];
            // Uncertainty[0] is 0 here from array creation, and the estimate in rc is used only
            // after a return of exactly 1.
            if (1 != LantarioErfFitP_Core(rc, rc_len, data, data_len, Uncertainty, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            double[] rc_st = null;
            if (bReturnStdevs)
            {
                rc_st = new double[rc_len];
                // The flag is set to 1 for the second pass, which writes into rc_st so the
                // estimate in rc is kept.
                Uncertainty[0] = 1;
                if (1 != LantarioErfFitP_Core(rc_st, rc_len, data, data_len, Uncertainty, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // "LantarioErf" is the label stored with the fit; rc_st is null when uncertainty was
            // not requested.
            return Utils.ReturnDistributionFitObject(cellRef, "LantarioErf", rc, rc_st, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The culture is not consulted, so the same name is returned everywhere.
            return functionName;
        }

        #endregion

        #endregion

    }
}
