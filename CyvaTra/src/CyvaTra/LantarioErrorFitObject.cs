using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioErrorFitObject Function
    /// Lantario error Fitting function (Returns a Lantario error object with fitted values). 
    /// The function fits a median, shape and complexity to the data using a maximum likelihood estimate method. 
    /// The distribution does not have defined minimum and maximum values.
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty. Fitted parameters are given in the 
    /// order median, shape and complexity. 
    /// </summary>
    /// <example>
    /// =LantarioErrorFitObject(data,uncertainty)
    /// </example>
    public class LantarioErrorFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of fitted parameters (median, shape and complexity). It sets the size of each
        /// result buffer and the smallest number of data values accepted.
        /// </summary>
        public static int rc_len = 3;

        #region Register External functions in Dll

        /// <summary>
        /// The native fit writes rc_len doubles into rc and returns 1 on success. Any other value
        /// is treated as a failed fit. The rc buffer must hold at least rc_len elements.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioErrorFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Four arguments are declared: the data range, the uncertainty flag and two more optional
        /// values. Evaluate reads only the first two.
        /// </summary>
        public LantarioErrorFitObject()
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

        private string functionName = "LantarioErrorFitObject";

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
        /// Volatile, so the fit runs again on every recalculation, not only when the data range
        /// changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        //The Evaluate method performs custom function calculations.
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string address;
            int rows = 0, cols=0;

            // The distribution object fills exactly one cell, so an array formula over several
            // cells is refused. The address is kept to build the object.
            int iReturnCellsNumber=  Utils.GetOutputCellsCount(out address, out rows, out cols, ref context);
            if (iReturnCellsNumber != 1)
                return "Error: Please select 1 cell";
            

            /* Check that the input data is an array*/
            double[] data;
            int data_len;
            // Turns the range into a flat array of numbers. If that fails, an error string is
            // returned before anything is sent to the native code.
            if(CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len) == false)
            {   
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

            // At least as many values as fitted parameters are needed. With rc_len = 3, a two-cell
            // range is refused.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            /* Check the trunc arguments */
            double cMin, cMax;
            // Truncation bounds are taken from Utils and passed through to both native calls
            // unchanged.
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // Uncertainty is optional. When it is omitted, hasUncertainy stays false and only the
            // point fit runs.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }
           
            double[]? startVal = null;
            byte[]? useStartValues = null;
          
            double[] rc = new double[rc_len];

            // A new int array starts at 0, so the first call asks for a plain maximum likelihood
            // fit without uncertainty.
            int[] uncertainObj = new int[1];
            if ((double)LantarioErrorFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: useStartValues, StartVal: startVal) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            // The uncertainty fit is a second native call into its own buffer, so rc keeps the
            // point estimates.
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                // The same one-element array is reused, and setting it to 1 switches the native
                // call to uncertainty mode.
                uncertainObj[0] = 1;
                if ((double)LantarioErrorFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: useStartValues, StartVal: startVal) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rcUn stays null when uncertainty was not requested. Both arrays are read for rc_len
            // values, in the order median, shape, complexity.
            return Utils.ReturnDistributionFitObject(address, "LantarioError", rc, rcUn, rc_len, data, data_len);

        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
