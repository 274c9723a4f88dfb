using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioExtValueMinFitObject Function
    /// Lantario extreme value minimum Fitting function (Returns a Lantario extreme value minimum object with fitted values). 
    /// Fits a scale and shape parameter to the data using a maximum likelihood estimate method.. 
    /// The distribution does not have defined minimum and maximum values.
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty. Fitted parameters are given in the 
    /// order shape and scale.
    /// </summary>
    /// <example>
    /// =LantarioExtValueMinFitObject(data)
    /// </example>
    public class LantarioExtValueMinFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two fitted parameters, shape then scale. This is also the least number of data values
        /// accepted.
        /// </summary>
        public static int rc_len = 2;

        #region Register External functions in Dll

        /// <summary>
        /// The native routine returns 1 on success and writes rc_len doubles into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioExtValueMinFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        public LantarioExtValueMinFitObject()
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

        private string functionName = "LantarioExtValueMinFitObject";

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
        /// Volatile, so it is re-evaluated on every recalculation.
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

            // The fitted object must go into exactly one cell.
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

            // For rc_len = 2, at least two values are required.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            /* Check the trunc arguments */
            double cMin, cMax;
            // The same truncation bounds are passed to the point fit and to the uncertainty fit.
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // Uncertainty is optional and false unless given.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // A zero flag on the first call requests point estimates only.
            int[] uncertainObj = new int[1];
            if ((double)LantarioExtValueMinFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            // Setting the shared flag to 1 makes the second call return uncertainty parameters
            // into rcUn.
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                uncertainObj[0] = 1;
                if ((double)LantarioExtValueMinFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rcUn is null when no uncertainty was asked for. Otherwise it matches rc in length
            // and order.
            return Utils.ReturnDistributionFitObject(address, "LantarioExtValueMin", rc, rcUn, rc_len, data, data_len);
        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
