/*
 * Exposes six spreadsheet functions. Each one fits one distribution to sample data by calling a
 * native fitting routine, then returns the fitted result as a single fit-object value built by
 * Utils. Each Evaluate follows the same path. It checks that the formula occupies one cell,
 * flattens the first argument into a double array and requires at least rc_len values. It then
 * reads the truncation bounds and an optional uncertainty flag, and calls its native entry point
 * once for the best-fit parameters and, if asked, a second time for the uncertainty variant. The
 * classes differ in their entry point, their rc_len and the distribution name passed to
 * Utils.ReturnDistributionFitObject.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits the LantarioSkellam distribution, with two estimated
    /// parameters. The host reads its name and parameter list and calls Evaluate on each
    /// recalculation.
    /// </summary>
    public class LantarioSkellamFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter that fills rc with rc_len values and returns a byte. Evaluate treats only
        /// 1 as success and otherwise returns Utils.GetFitCoreError. The uncertainty argument is a
        /// one-element int array holding 0 for the best fit or 1 for the uncertainty variant. cMin
        /// and cMax default to 1e100, but Evaluate always passes the truncation bounds, so only
        /// Shift, UseStartValues, StartVal and the caching byte keep their defaults.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSkellamFitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioSkellamFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                                double cMin = 1e100,
                                double cMax = 1e100,
                                double[] Shift = null,
                                byte[] UseStartValues = null,
                                double[] StartVal = null,
                                byte bCahingFunction = 0);
        /// <summary>
        /// Parameter count of this fit. It sizes rc and rcU, is passed to the native call, and is
        /// also the minimum sample count: one data value is rejected, two are accepted. Being
        /// public and static, it is shared by every instance and open to writes from other code.
        /// </summary>
        static public int rc_len = 2;
        /// <summary>
        /// Returned by both Name and GetName, so the function is known by this text whatever the
        /// culture.
        /// </summary>
        private string functionName = "LantarioSkellamFitObject";

        /// <summary>
        /// Built once in the constructor and exposed through IFunction.Parameters. readonly fixes
        /// the array reference, not the entries inside it.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Static, so one buffer of Utils.ERROR_BUFFERS_SIZE bytes is allocated per class and
        /// shared by all its instances.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioSkellamFitObject()
        {
            // Four declared arguments: a required range or array of samples, then three optional
            // single values. Evaluate reads index 0 as the data and index 1 as the uncertainty
            // flag.
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            // With ConvertEmptyValueToZero off, blank cells arrive as empty values instead of
            // being turned into zeros that would enter the fit as real samples.
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Produces either the fit object from Utils.ReturnDistributionFitObject or an error
        /// string. Each failed check returns at once, so later steps, and especially the native
        /// calls, run only on validated input.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            // Reports how many cells the calling formula spans and fills strRef with its
            // reference, which later labels the fit object. rows and cols receive the shape of
            // that range.
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            // The function returns one value, so a formula entered over several cells is refused
            // before any data is read.
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            // Flattens parameters[0] into data and its count. False means the argument could not
            // be turned into such an array, and that message goes through Utils.ReturnErrorStr,
            // unlike the plain strings returned by the other checks.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
           { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
           else if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            // Supplies the lower (tl) and upper (tr) truncation bounds that reach the native
            // fitter as cMin and cMax. The order of tl and tr in the call matters.
            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            // The uncertainty argument is optional. When it is absent, bUncertainty stays false
            // and only one native call is made. A supplied value that GetDefaultArgBool cannot
            // read as boolean ends the call with an error.
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            // The native routine is told rc_len alongside rc, so the array length and the count
            // passed must agree.
            double[] rc = new double[rc_len];
            // First pass, with flag 0, writes the best-fit parameters into rc. If it fails, the
            // function returns immediately and no uncertainty pass runs.
            if (1 != LantarioSkellamFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            // Stays null in the plain case, and ReturnDistributionFitObject receives that null.
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                // Second pass on the same data and bounds, with flag 1, fills rcU. Its failure
                // returns an error even though rc was already computed.
                if (1 != LantarioSkellamFitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }
            // Packs the cell reference, the distribution name, both result arrays and the original
            // samples into the returned value.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioSkellam", rc, rcU, rc_len, data, data_len);
        }
        /// <summary>
        /// Ignores culture and always gives the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
    /// <summary>
    /// LantarioSkewNormalFitObject
    /// </summary>
    public class LantarioSkewNormalFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter for LantarioSkewNormal. It fills rc with three values and returns 1 on
        /// success; Evaluate treats any other byte as a failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSkewNormalFitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioSkewNormalFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                              double cMin = 1e100,
                              double cMax = 1e100,
                              double[] Shift = null,
                              byte[] UseStartValues = null,
                              double[] StartVal = null,
                              byte bCahingFunction = 0);
        /// <summary>
        /// Three fitted parameters, so data needs at least three samples: two values produce the
        /// size error, three reach the native call.
        /// </summary>
        static public int rc_len = 3;
        private string functionName = "LantarioSkewNormalFitObject";

        private readonly ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioSkewNormalFitObject()
        {
            // Same argument layout as the other fit functions: required data at index 0, then
            // three optional values with blanks kept as empty.
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Same validation and fitting sequence as the other fit functions, with the
        /// three-parameter count applied to the size check and to both result arrays.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
           { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
           else if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            // Truncation bounds are read even when no uncertainty is requested, because every
            // native call receives them.
            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            double[] rc = new double[rc_len];
            // Best-fit pass with flag 0. With rc_len 3, rc arrives holding three zeros and returns
            // holding the three fitted values.
            if (1 != LantarioSkewNormalFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                // The uncertainty pass reuses the same bounds and data, so the two result arrays
                // come from identical input.
                if (1 != LantarioSkewNormalFitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }
            // The text "LantarioSkewNormal" names the distribution inside the fit object,
            // separately from the function name "LantarioSkewNormalFitObject".
            return Utils.ReturnDistributionFitObject(strRef, "LantarioSkewNormal", rc, rcU, rc_len, data, data_len);
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
    /// <summary>
    /// LantarioSlashFitObject
    /// </summary>
    public class LantarioSlashFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter for LantarioSlash, called through the same signature as the other fitters,
        /// with rc_len fixed at 2 for this class.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSlashFitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioSlashFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                              double cMin = 1e100,
                              double cMax = 1e100,
                              double[] Shift = null,
                              byte[] UseStartValues = null,
                              double[] StartVal = null,
                              byte bCahingFunction = 0);
        /// <summary>
        /// Two fitted parameters, so the minimum sample count is two.
        /// </summary>
        static public int rc_len = 2;
        private string functionName = "LantarioSlashFitObject";

        private readonly ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// The constructor runs per instance, but rc_len and error_buffer are static and shared by
        /// every instance of this class.
        /// </summary>
        public LantarioSlashFitObject()
        {
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Returns either an error string or the LantarioSlash fit object.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
           { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
           else if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            // tl becomes cMin and tr becomes cMax in both native calls below.
            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            double[] rc = new double[rc_len];
            // A return value other than 1, such as 0, is reported through Utils.GetFitCoreError.
            if (1 != LantarioSlashFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                // Runs only when the uncertainty argument was true, and a new rcU array is
                // allocated for each evaluation.
                if (1 != LantarioSlashFitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }
            // rcU is null here unless the second pass ran and succeeded.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioSlash", rc, rcU, rc_len, data, data_len);
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
    /// <summary>
    /// Spreadsheet function that fits the LantarioStudent3 distribution, with three estimated
    /// parameters.
    /// </summary>
    public class LantarioStudent3FitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter for LantarioStudent3. The one-element int array passes the uncertainty
        /// mode by reference to the native code.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudent3FitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioStudent3FitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                              double cMin = 1e100,
                              double cMax = 1e100,
                              double[] Shift = null,
                              byte[] UseStartValues = null,
                              double[] StartVal = null,
                              byte bCahingFunction = 0);
        /// <summary>
        /// Three parameters, so at least three samples are needed before fitting.
        /// </summary>
        static public int rc_len = 3;
        private string functionName = "LantarioStudent3FitObject";

        private readonly ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioStudent3FitObject()
        {
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Follows the shared sequence: cell check, data conversion, size check, bounds, optional
        /// flag, then one or two native passes.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            // Data conversion failure and insufficient length are separate errors, so the user can
            // tell an unreadable argument from too few values.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
           { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
           else if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            double[] rc = new double[rc_len];
            // The native fit for LantarioStudent3 receives the three-slot rc array and the bounds
            // tl and tr.
            if (1 != LantarioStudent3FitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                if (1 != LantarioStudent3FitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }
            // Hands over both parameter sets and the samples, so the fit object carries the data
            // it was fitted on.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioStudent3", rc, rcU, rc_len, data, data_len);
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
    /// <summary>
    /// LantarioStudentFitObject
    /// </summary>
    public class LantarioStudentFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter for LantarioStudent, with a single estimated parameter.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioStudentFitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioStudentFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                              double cMin = 1e100,
                              double cMax = 1e100,
                              double[] Shift = null,
                              byte[] UseStartValues = null,
                              double[] StartVal = null,
                              byte bCahingFunction = 0);
        /// <summary>
        /// One parameter, so a single sample passes the size check, while zero-length data is
        /// rejected.
        /// </summary>
        static public int rc_len = 1;
        private string functionName = "LantarioStudentFitObject";

        private readonly ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioStudentFitObject()
        {
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Same flow as the other fit functions. Here rc and rcU each hold one value.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
           { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
           else if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            double[] rc = new double[rc_len];
            // Best-fit pass. rc has length 1 and rc_len 1 is passed alongside it.
            if (1 != LantarioStudentFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                if (1 != LantarioStudentFitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }
            // Labels the result "LantarioStudent", distinct from "LantarioStudent3" in the class
            // above.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioStudent", rc, rcU, rc_len, data, data_len);
        }
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
    /// <summary>
    /// Spreadsheet function that fits the LantarioTriangle distribution with three estimated
    /// parameters. It has a second native import besides the fitter.
    /// </summary>
    public class LantarioTriangleFitObject : ICustomFunction
    {
        /// <summary>
        /// Native fitter that Evaluate calls for both the best-fit pass and the uncertainty pass.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTriangleFitP_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioTriangleFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty,
                              double cMin = 1e100,
                              double cMax = 1e100,
                              double[] Shift = null,
                              byte[] UseStartValues = null,
                              double[] StartVal = null,
                              byte bCahingFunction = 0);
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTriangleFitObject_Core", CharSet = CharSet.Unicode)]
        static public extern byte LantarioTriangleFitObject_Core(out double rc, double[] x, int x_count,
                  double mu, double sigma,
                  int[] pCumulative = null,
                  int[] pBoundsMode = null,
                  double[] pMin = null,
                  double[] pMax = null,
                  double[] pShiftValue = null,
                  byte[] error_bufer = null);
        /// <summary>
        /// Three parameters. Evaluate also writes 3 into this field on every call before using it.
        /// </summary>
        static public int rc_len = 3;
        private string functionName = "LantarioTriangleFitObject";

        private readonly ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTriangleFitObject()
        {
            functionParameters = new ParameterInfo[4];
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;}
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType ///Type of data returned by function.
        { get { return ParameterType.Value; } }

        bool IFunction.Volatile ///Note that volatile function must be recalculated every time. 
        { get { return true; } }
        /// <summary>
        /// Same flow as the other fit functions, except that rc_len is assigned before the size
        /// check instead of being read as initialised.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef; int rows = 0; int cols = 0;
            int cells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            if (cells != 1) return "Error: Please select 1 cell";
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            { return Utils.ReturnErrorStr("Error: data must be a valid array!"); }
            // Resets the shared static count to 3 on every evaluation, so the size check, both
            // arrays and the native calls use three even if other code changed this public field.
            // Example: data of 2 values gives the size error, data of 3 values proceeds.
            rc_len = 3;
            if (data_len < rc_len) return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

            double tr, tl; Utils.CheckTruncData(out tl, out tr);
            bool bUncertainty = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty)) return "Error: Uncertainty must boolean"; }

            double[] rc = new double[rc_len];
            // Best-fit pass with the three-slot rc array and the truncation bounds.
            if (1 != LantarioTriangleFitP_Core(rc, rc_len, data, data_len, new int[1] { 0 }, tl, tr))
            { return Utils.GetFitCoreError(); }
            double[] rcU = null;
            if (bUncertainty)
            {
                rcU = new double[rc_len];
                // Uncertainty pass with flag 1, run only when the optional boolean argument was
                // true.
                if (1 != LantarioTriangleFitP_Core(rcU, rc_len, data, data_len, new int[1] { 1 }, tl, tr))
                { return Utils.GetFitCoreError(); }
            }

            // Builds the LantarioTriangle fit object from the reference, both result arrays and
            // the samples.
            return Utils.ReturnDistributionFitObject(strRef, "LantarioTriangle", rc, rcU, rc_len, data, data_len);
        }
        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }       
    }
}
