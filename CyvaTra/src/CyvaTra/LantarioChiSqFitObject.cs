/*
 * Produces a LantarioChiSq fit object from a range of sample values for a formula that occupies
 * one cell. Evaluate first checks the output cell, the sample count and the optional second
 * argument. It then runs the native fit into rc and, if requested, runs it again with the
 * uncertainty flag set, writing into rc_st. Utils.ReturnDistributionFitObject combines these
 * arrays with the samples and the cell reference. An error at any step comes back as a string in
 * place of the object.
 */
using System.Globalization;
using DevExpress.Internal;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioChiSq distribution to a single column of sample
    /// data and returns a fit object holding its one estimated parameter.
    /// </summary>
    public class LantarioChiSqFitObject : ICustomFunction
    {
        /// <summary>
        /// Built once by the constructor and handed to the spreadsheet through
        /// IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The SizeParamIndex settings marshal the rc array with rc_len elements and the samples
        /// with data_len elements, so those counts must match the arrays passed in.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioChiSqFitP_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioChiSqFitP_Core([MarshalAs(UnmanagedType.LPArray,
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

        private string functionName = "LantarioChiSqFitObject";

        public LantarioChiSqFitObject()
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
            // Marked volatile, so the native fit is rerun on every recalculation, not only when
            // the sample range changes.
            get { return true; }
        }

        public static int rc_len = 1;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows = 0, cols = 0;
            string cellRef;
            // Checked before the data is read, so a wrong selection costs no array conversion or
            // native call.
            int cells_count = Utils.GetOutputCellsCount(out cellRef, out rows, out cols, ref context);
            if (cells_count != 1)
                return "Error: Please select 1 cell";
            
            double[] data;
            int data_len;
            // If the first argument cannot be turned into a flat array of values,
            // Utils.ReturnErrorStr builds the error result.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double cMin, cMax;
            // The truncation bounds come from Utils, not from the formula's arguments, and both
            // native calls receive the same pair.
            Utils.CheckTruncData(out cMin, out cMax);

            Boolean bReturnStdevs = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bReturnStdevs))
                    return "Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            int[] Uncertainty = new int[1];
            // Success is exactly 1; any other byte is reported through Utils.GetFitCoreError,
            // which supplies the message.
            if (1 != LantarioChiSqFitP_Core(rc, rc_len, data, data_len, Uncertainty, cMin, cMax))
            {
                return Utils.GetFitCoreError();
            }

            // Stays null unless the uncertainty flag was set, and is passed on as null in that
            // case.
            double[] rc_st = null;
            if (bReturnStdevs)
            {
                rc_st = new double[rc_len];
                Uncertainty[0] = 1;
                if (1 != LantarioChiSqFitP_Core(rc_st, rc_len, data, data_len, Uncertainty, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }
            }

            // cellRef links the object to the output cell checked at the start; "LantarioChiSq"
            // names the fitted distribution.
            return Utils.ReturnDistributionFitObject(cellRef, "LantarioChiSq", rc, rc_st, rc_len, data, data_len);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            // The same name is returned whatever culture is passed.
            return functionName;
        }

        #endregion

        #endregion

    }
}
