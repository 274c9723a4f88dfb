using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioFFitObject Function
    /// Lantario F Fitting function (Returns a Lantario F object with fitted values). 
    /// Fits an xi and zeta parameter to the data using a maximum likelihood estimate method. 
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty. Fitted parameters are given in the 
    /// order xi and zeta.
    /// </summary>
    /// <example>
    /// =LantarioFFitObject(data)
    /// </example>
    public class LantarioFFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two fitted parameters, xi then zeta. This is also the minimum number of data values.
        /// </summary>
        public static int rc_len = 2;

       
        #region Register External functions in Dll

        /// <summary>
        /// The native call writes rc_len doubles into rc and returns 1 when the fit succeeds.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioFFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        public LantarioFFitObject()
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

        private string functionName = "LantarioFFitObject";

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
        /// Volatile, so the fit is recomputed at every recalculation.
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

            // Only one output cell is accepted, because the object is a single value.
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

            // For rc_len = 2, a range with one value is refused.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            /* Check the trunc arguments */
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // The uncertainty flag is optional and false by default.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // Zero in the flag selects the point-estimate fit for the first call.
            int[] uncertainObj = new int[1];
            if ((double)LantarioFFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            // The uncertainty fit writes into rcUn with the flag set to 1, so rc keeps the point
            // estimates.
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                uncertainObj[0] = 1;
                if ((double)LantarioFFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rc and rcUn are in the order xi, zeta, and rcUn is null when uncertainty is off.
            return Utils.ReturnDistributionFitObject(address, "LantarioF", rc, rcUn, rc_len, data, data_len);
        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
