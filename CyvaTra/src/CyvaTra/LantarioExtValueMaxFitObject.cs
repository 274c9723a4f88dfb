using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioExtValueMaxFitObject Function
    /// Lantario extreme value maximum Fitting function (Returns a Lantario extreme value maximum object with fitted values).
    /// Fits a scale and shape parameter to the data using a maximum likelihood estimate method.. 
    /// The distribution does not have defined minimum and maximum values.
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty. Fitted parameters are given in the 
    /// order shape and scale.
    /// </summary>
    /// <example>
    /// =LantarioExtValueMaxFitObject(data)
    /// </example>
    public class LantarioExtValueMaxFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two fitted parameters, given in the order shape then scale. This is also the minimum
        /// number of data values.
        /// </summary>
        public static int rc_len = 2;
 
        #region Register External functions in Dll

        /// <summary>
        /// The native fit fills rc with rc_len doubles and returns 1 on success. Any other return
        /// value is reported through the core error text.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioExtValueMaxFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        public LantarioExtValueMaxFitObject()
        {
            functionParameters = new ParameterInfo[]
            {
            new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // has_uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region ICustomFunction Members

        private string functionName = "LantarioExtValueMaxFitObject";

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
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Volatile, so each recalculation runs the native fit again.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        //The Evaluate method performs custom function calculations.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string address;
            int rows = 0, cols = 0;

            // The result is one object in one cell, so ranges of several cells are rejected.
            int iReturnCellsNumber = Utils.GetOutputCellsCount(out address, out rows, out cols, ref context);
            if (iReturnCellsNumber != 1)
                return "Error: Please select 1 cell";

            /* Check that the input data is an array*/
            double[] data;
            int data_len;
            if (CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len) == false)
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // With rc_len = 2, a single data value is refused.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";
            /* Check the trunc arguments */
            double cMin, cMax;
            // The truncation bounds come from Utils and are shared by both fitting calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // Uncertainty is read only when it is supplied. Otherwise only the point fit is
            // produced.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // The flag starts at 0 for the plain maximum likelihood fit.
            int[] uncertainObj = new int[1];
            if ((double)LantarioExtValueMaxFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            // Uncertainty parameters come from a second call with the flag set to 1, written into
            // rcUn rather than rc.
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                uncertainObj[0] = 1;
                if ((double)LantarioExtValueMaxFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // Passes the point estimates and, when requested, the uncertainty estimates, both
            // rc_len long.
            return Utils.ReturnDistributionFitObject(address, "LantarioExtValueMax", rc, rcUn, rc_len, data, data_len);
        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
