/*
 * Fits a distribution to a data array through a native core library and returns a fit object for
 * the calling cell. Evaluate requires a single output cell, then turns the first argument into a
 * double array and checks its length. It reads the truncation bounds and the optional uncertainty
 * flag, then calls the native fit for the point estimate, plus a second time with the uncertainty
 * flag set when asked. Both result arrays, the data and the cell address go to
 * Utils.ReturnDistributionFitObject.
 */
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioExponFitObject Function
    /// Lantario exponential Fitting function (Returns a Lantario exponential object with fitted values).
    /// Fits a mean to the data using a maximum likelihood estimate method. 
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty.
    /// </summary>
    /// <example>
    /// =LantarioExponFitObject(data,uncertainty)
    /// </example>
    public class LantarioExponFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Number of fitted values the native call writes into rc. It also serves as the minimum
        /// data length Evaluate accepts.
        /// </summary>
        public static int rc_len = 1;

        #region Register External functions in Dll

        /// <summary>
        /// Returns 1 on success. It fills rc with rc_len fitted values, and uncertainty[0] selects
        /// the point-estimate run (0) or the uncertainty run (1).
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioExponFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        public LantarioExponFitObject()
        {
            // Declares one required array argument followed by three optional value arguments.
            // Only the first two are read by Evaluate.
            functionParameters = new ParameterInfo[]
            {
            new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // has_uncertainty
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        #region ICustomFunction Members

        private string functionName = "LantarioExponFitObject";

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
        /// Marked volatile, so the spreadsheet recalculates the function on every recalculation
        /// rather than only when its inputs change.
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

            // The output must be exactly one cell. The address captured here is later passed on so
            // the fit object can be tied to that cell.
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

            // With rc_len = 1, an empty array (data_len 0) is rejected here, while any array of
            // one or more values reaches the native fit.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";
           
            /* Check the trunc arguments */
            double cMin, cMax;
            // The truncation bounds are filled by Utils and passed unchanged to both native calls.
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // The uncertainty flag is read only when a second argument was supplied; otherwise it
            // stays false and only the point estimate is computed.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // A newly created int array holds 0, so this first call asks for the plain point
            // estimate.
            int[] uncertainObj = new int[1];
            if ((double)LantarioExponFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                // Setting the flag to 1 before the second call makes the core run in uncertainty
                // mode and write into the separate rcUn array. This keeps rc intact.
                uncertainObj[0] = 1;
                if ((double)LantarioExponFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }

            // rcUn stays null when no uncertainty was requested, so the resulting object then
            // carries only the point estimate.
            return Utils.ReturnDistributionFitObject(address, "LantarioExpon", rc, rcUn, rc_len, data, data_len);
        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
