using Basic;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.ExceptionServices;
using System.Runtime.InteropServices;
using System.Threading;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a two-parameter gamma distribution to a numeric range through
    /// the native core and returns a fit object for the single calling cell. The five classes that
    /// follow use the same flow and differ only in the core entry point, rc_len, the distribution
    /// tag and, for GPD, the fixed-parameter arguments.
    /// </summary>
    public class LantarioGammaFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioGammaFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioGammaFitObject()
        {
            // Slot 0 is the required data range and slot 1 is the uncertainty flag. Evaluate never
            // reads slots 2 and 3, so values entered there have no effect. ConvertEmptyValueToZero
            // is false so that blank cells are not passed on as zeros.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        /// <summary>
        /// A return of 1 means success, and Evaluate treats any other byte as a failure. Only rc,
        /// rc_len, data, data_len, uncertainty, cMin and cMax are passed by the shown calls. Shift,
        /// UseStartValues, StartVal and bCahingFunction keep their declared defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// This is the number of values the core writes into rc and std_rc. It also sets the
        /// minimum data length, so gamma needs at least 2 points. It is static and shared by every
        /// instance, so it must stay equal to what the core fills.
        /// </summary>
        public static int rc_len = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }

        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                // Because the function is volatile, every recalculation refits and calls the
                // native core again, including the second call when uncertainty is on.
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                // A range that cannot be turned into a one-dimensional double array stops here,
                // before any native call is made.
                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // The fit needs at least as many points as estimated values. For gamma a 1-cell
                // range is rejected and a 2-cell range is accepted.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                // A missing second argument leaves bUncertainty false, which means a single core
                // call and a null std_rc.
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // The uncertainty array holds 0 on this call, so rc receives the point estimates.
                // The same cMin and cMax limits are passed to both calls.
                if (1 != LantarioGammaFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                // This second pass runs only after the point fit has succeeded. With the flag set
                // to 1 the core fills a separate array, and rc is left as it was.
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    if (1 != LantarioGammaFitP_Core(std_rc, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioGamma", rc, std_rc, rc_len, data, data_len);
            }
        }

        /// <summary>
        /// The same name is returned for every culture, so the function is not localised.
        /// </summary>
        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function that fits a geometric distribution with a single estimated value, using
    /// the same single-cell flow as the gamma fit.
    /// </summary>
    public class LantarioGeometricFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioGeometricFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioGeometricFitObject()
        {
            // Slot 0 is the data range and slot 1 is the uncertainty flag. Slots 2 and 3 are
            // declared but never read.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// A return of 1 means success. Only the leading arguments plus cMin and cMax are supplied,
        /// and the rest keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Only one value is estimated, so a range with a single value already passes the length
        /// check.
        /// </summary>
        public static int rc_len = 1;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }
        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                // Because the function is volatile, each recalculation repeats the native fit.
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            // A formula spread over more than one cell is rejected, because the object is bound to
            // one address.
            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // With rc_len set to 1, only a range that yields no values is rejected here.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // Passing 0 here produces the point estimate in rc.
                if (1 != LantarioGeometricFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                // Passing 1 fills std_rc, and this happens only when the flag was set and the
                // first fit succeeded.
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    if (1 != LantarioGeometricFitP_Core(std_rc, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioGeometric", rc, std_rc, rc_len, data, data_len);
            }
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function that fits a three-parameter GEV distribution to a range. Its flow is
    /// the same as the other fit objects.
    /// </summary>
    public class LantarioGEVFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioGEVFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioGEVFitObject()
        {
            // Slot 0 is the data range and slot 1 is the uncertainty flag. Slots 2 and 3 are
            // accepted but not read by Evaluate.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// A return of 1 means success. Optional trailing arguments are left at their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEVFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Three estimated values means the data must hold at least 3 points. Two values are
        /// rejected and three are accepted.
        /// </summary>
        public static int rc_len = 3;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }
        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            // Only a single-cell formula gets a fit object.
            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // Here rc_len is 3, so ranges of 1 or 2 values return the size error instead of
                // reaching the core.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // Passing 0 produces the point estimates for all three parameters in rc.
                if (1 != LantarioGEVFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                // The uncertainty pass reuses data, cMin and cMax unchanged and writes to a
                // separate array.
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    if (1 != LantarioGEVFitP_Core(std_rc, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioGEV", rc, std_rc, rc_len, data, data_len);
            }
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function that fits a three-parameter generalised logistic distribution to a
    /// range, using the shared fit-object flow.
    /// </summary>
    public class LantarioGLogisticFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioGLogisticFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioGLogisticFitObject()
        {
            // Slot 0 is the data range and slot 1 is the uncertainty flag. Slots 2 and 3 are not
            // read.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// A return of 1 means success. Only cMin and cMax are given beyond the required arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogisticFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Three values are estimated, so at least 3 data points are required.
        /// </summary>
        public static int rc_len = 3;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }

        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            // A formula spanning several cells is refused before any parsing.
            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // With 3 estimated values, a range of 2 values fails here.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // Passing 0 produces the point estimates.
                if (1 != LantarioGLogisticFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                // The second core call runs only for a true flag and only after a successful point
                // fit.
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    if (1 != LantarioGLogisticFitP_Core(std_rc, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioGLogistic", rc, std_rc, rc_len, data, data_len);
            }
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function that fits a three-parameter generalised Pareto distribution. Unlike the
    /// other classes, it can pass up to three fixed parameter values to the core.
    /// </summary>
    public class LantarioGPDFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioGPDFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioGPDFitObject()
        {
            // There are seven slots: the data range, the uncertainty flag, three fixed parameters
            // in slots 2 to 4, and two further optional doubles that Evaluate never reads.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// Fixed_A, Fixed_B and Fixed_C sit between data_len and the uncertainty array and are
        /// passed by reference, so the core may write back into them. A return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDFitP_Core(double[] rc, int rc_len, double[] data, int data_len, ref double Fixed_A, ref double Fixed_B, ref double Fixed_C, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Three values are estimated, so at least 3 data points are required.
        /// </summary>
        public static int rc_len = 3;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }

        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            // Only a single-cell formula is accepted.
            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // Fewer than 3 values stops here, whether or not fixed parameters were supplied.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                // Read 3rd fitting parameter
                double Fixed_A = double.NaN;
                if (parameters.Count > 2)
                {
                    // For a missing argument the value stays NaN. For one that cannot be coerced,
                    // it is reset to NaN in case the coercion wrote part of a value.
                    if (!Utils.param_is_missing(parameters[2]))
                        if (!Utils.coerce_to_double(parameters[2], ref Fixed_A))
                            Fixed_A = double.NaN;
                }

                // Read 4th fitting parameter
                double Fixed_B = double.NaN;
                // This follows the same rule as Fixed_A. An omitted or non-numeric fourth argument
                // gives NaN.
                if (parameters.Count > 3)
                {
                    if (!Utils.param_is_missing(parameters[3]))
                        if (!Utils.coerce_to_double(parameters[3], ref Fixed_B))
                            Fixed_B = double.NaN;
                }

                // Read 5th fitting parameter
                double Fixed_C = double.NaN;
                // This follows the same rule for the fifth argument, so NaN is passed when nothing
                // usable was supplied.
                if (parameters.Count > 4)
                {
                    if (!Utils.param_is_missing(parameters[4]))
                        if (!Utils.coerce_to_double(parameters[4], ref Fixed_C))
                            Fixed_C = double.NaN;
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // This call produces the point fit with uncertainty 0. The fixed values are passed
                // by reference, so anything the core writes back into them is what the next call
                // sees.
                if (1 != LantarioGPDFitP_Core(rc, rc_len, data, data_len, ref Fixed_A, ref Fixed_B, ref Fixed_C, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    // The uncertainty call receives Fixed_A, Fixed_B and Fixed_C as the first call
                    // left them, not as they were parsed. Reordering or reusing these variables
                    // changes what this pass receives.
                    if (1 != LantarioGPDFitP_Core(std_rc, rc_len, data, data_len, ref Fixed_A, ref Fixed_B, ref Fixed_C, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioGPD", rc, std_rc, rc_len, data, data_len);
            }
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function that fits a two-parameter hyperbolic secant distribution using the
    /// shared single-cell fit-object flow.
    /// </summary>
    public class LantarioHSFitObject : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        private string functionName = "LantarioHSFitObject"; // the name of the function as it will appear in Excel
        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters; // Describes all parameters

        // The constructor that defines input parameters and their types.
        public LantarioHSFitObject()
        {
            // Slot 0 is the data range and slot 1 is the uncertainty flag. Slots 2 and 3 are
            // ignored.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] { new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.NumericRange, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Double, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
        }

        // Provide the name of the function, as it will be called in Excel
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        // Provide an array of the function's parameters
        DevExpress.Spreadsheet.Functions.ParameterInfo[] DevExpress.Spreadsheet.Functions.IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// A return of 1 means success, and the optional trailing arguments are left at their
        /// defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHSFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1E+100, double cMax = 1E+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        /// <summary>
        /// Two estimated values means at least 2 data points are required.
        /// </summary>
        public static int rc_len = 2;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        // Define the type that's returned by the function.
        DevExpress.Spreadsheet.Functions.ParameterType DevExpress.Spreadsheet.Functions.IFunction.ReturnType
        {
            get
            {
                return DevExpress.Spreadsheet.Functions.ParameterType.Double;
            }
        }

        // Is the function volatile and needs to be reevaluated even if it was already calculated?
        bool DevExpress.Spreadsheet.Functions.IFunction.Volatile
        {
            get
            {
                return true;
            }
        }

        // Here you define the actions that are performed when the function is called
        DevExpress.Spreadsheet.Functions.ParameterValue DevExpress.Spreadsheet.Functions.IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string sOutputCellAddress;
            int rows = 0;
            int cols = 0;
            // The total number of cells wuth this formula - we need only 1
            int iOutputCellsCount = Utils.GetOutputCellsCount(out sOutputCellAddress, out rows, out cols, ref context);

            // The object belongs to one cell address, so multi-cell formulas are rejected.
            if (iOutputCellsCount != 1)
                return "Error: Please select 1 cell";
            else
            {
                //Range of data
                double[] data;
                int data_len;

                if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                {
                    return Utils.ReturnErrorStr("Error: data must be a valid array!");
                }

                // With rc_len set to 2, a single-value range is rejected.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                double cMin, cMax;

                // === Truncated data ============================================================================
                Utils.CheckTruncData(out cMin, out cMax);

                //Uncertainty
                bool bUncertainty = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty))
                        return "Error: Uncertainty must boolean";
                }

                //Fit the values
                double[] rc = new double[rc_len];
                // Passing 0 produces the point estimates in rc.
                if (1 != LantarioHSFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, cMin, cMax))
                {
                    return Utils.GetFitCoreError();
                }

                double[] std_rc = null;
                // The uncertainty values are computed in a second core call only when the flag is
                // set.
                if (bUncertainty)
                {
                    std_rc = new double[rc_len];
                    if (1 != LantarioHSFitP_Core(std_rc, rc_len, data, data_len, new int[] { 1 }, cMin, cMax))
                    {
                        return Utils.GetFitCoreError();
                    }
                }

                //Place all parameters as an array in the object
                return Utils.ReturnDistributionFitObject(sOutputCellAddress, "LantarioHS", rc, std_rc, rc_len, data, data_len);
            }
        }

        string DevExpress.Spreadsheet.Functions.IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
