using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// LantarioFatigueFitObject Function
    /// Lantario Fatigue Fitting function (Returns a Lantario Fatigue object with fitted values).
    /// Fits an alpha, beta and shift to the data using a maximum likelihood estimate method.
    /// If 'uncertainty' is true then the resulting object includes uncertainty arguments. This means that the command 
    /// can be used iteratively without double counting parameter uncertainty. Fitted parameters are given in the 
    /// order alpha, beta and shift.
    /// </summary>
    /// <example>
    /// =LantarioFatigueFitObject(data,uncertainty)
    /// </example>
    public class LantarioFatigueFitObject : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Three fitted parameters: alpha, beta and shift. This also sets the minimum number of
        /// data values.
        /// </summary>
        public static int rc_len = 3;

        #region Register External functions in Dll

        /// <summary>
        /// Returns 1 on success and fills rc with rc_len doubles. Shift fitting is part of the
        /// three outputs, not the Shift argument.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioFatigueFitP_Core(double[]? rc, int rc_len, double[] data, int data_len, int[]? uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[]? Shift = null, byte[]? UseStartValues = null, double[]? StartVal = null, byte bCahingFunction = 0);

        #endregion Register External functions in Dll

        private readonly ParameterInfo[] functionParameters;

        public LantarioFatigueFitObject()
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

        private string functionName = "LantarioFatigueFitObject";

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
        /// Volatile, so the fit is rerun on every recalculation.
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

            // The distribution object occupies a single cell, so other selections are refused.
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

            // With rc_len = 3, at least three values are needed.
            if (data_len < rc_len)
                return "Error: The size of the input array should be more or equal to the number of estimated parameters.";
            /* Check the trunc arguments */
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            bool hasUncertainy = false;
            // If the uncertainty argument is missing, only the point fit runs.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref hasUncertainy))
                    return "Error: Uncertainty must boolean";
            }

            double[] rc = new double[rc_len];

            // The array starts at 0, which selects the plain maximum likelihood fit.
            int[] uncertainObj = new int[1];
            if ((double)LantarioFatigueFitP_Core(rc, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
            {
                return Utils.GetFitCoreError();
            }

            double[] rcUn = null;
            // A second call with the flag set to 1 gives the uncertainty parameters in a separate
            // buffer.
            if (hasUncertainy)
            {
                rcUn = new double[rc_len];
                uncertainObj[0] = 1;
                if ((double)LantarioFatigueFitP_Core(rcUn, rc_len, data, data_len, uncertainObj, cMin, cMax, Shift: null, UseStartValues: null, StartVal: null) != 1)
                {
                    return Utils.GetFitCoreError();
                }
            }


            // Both arrays are in the order alpha, beta, shift, and rcUn is null without
            // uncertainty.
            return Utils.ReturnDistributionFitObject(address, "LantarioFatigue", rc, rcUn, rc_len, data, data_len);
        }


        // The GetName method returns the function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        #endregion ICustomFunction Members
    }
}
