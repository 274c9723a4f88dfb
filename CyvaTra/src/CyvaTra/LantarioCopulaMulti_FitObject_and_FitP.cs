/*
 * Registers spreadsheet functions that fit multivariate copulas to a block of data: five return a
 * fit object and two return only the fitted parameter. Each fit-object function first checks that
 * it occupies a single output cell. It then reads the data array and two optional flags, and runs
 * a shared fit routine that fills the parameters and a four-slot statistics array. When
 * uncertainty is requested, it refits the parameters through a native core call. The parameters
 * become a generator text, which is cached with the statistics under the cell's reference and
 * returned as a fit object, while the parameter-only functions return the core's number directly.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Diagnostics.Contracts;
using System.Globalization;
using System.Runtime.Versioning;
using System.Security.Cryptography;




namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits a Clayton copula and returns a fit object whose generator
    /// text carries one fitted parameter. The Frank and Gumbel fit objects below take the same
    /// steps with a different copula type, core entry point and text prefix.
    /// </summary>
    public class LantarioCopulaMultiClaytonFitObject : ICustomFunction
    {


        /// <summary>
        /// Argument descriptions handed to the host through IFunction.Parameters; built once in the
        /// constructor and never replaced afterwards.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit in the core library that writes the fitted parameter to alpha and returns 1
        /// on success; any other return means a message was written into error_buffer. Flags cross
        /// the boundary as ints, with 1 for true and 0 for false.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiClaytonFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);


        /// <summary>
        /// The same text is returned by Name and by GetName, so the function is known by one name
        /// in every culture.
        /// </summary>
        private string functionName = "LantarioCopulaMultiClaytonFitObject";

        /// <summary>
        /// One buffer for the whole class, shared by every instance and every call, sized by
        /// Utils.ERROR_BUFFERS_SIZE. The core writes its failure message here and ReturnErrorStr
        /// reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Declares three positional arguments: a required data range accepted as a reference or
        /// array, then the optional Data_In_Rows and Uncertainty flags. ConvertEmptyValueToZero is
        /// off on all three, so an empty value is not turned into 0 before Evaluate sees it.
        /// </summary>
        public LantarioCopulaMultiClaytonFitObject()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Declares a single value as the result; the fit object, error texts and N/A all travel
        /// back as that one value.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// Volatile, so the host recalculates the function on every sheet recalculation, not only
        /// when the data changes. Each recalculation reruns the base fit and, with uncertainty on,
        /// the core call as well.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns either an error text or the fit object from Utils.ReturnFitObject. The steps run
        /// in a fixed order: cell check, data parse, flags, base fit, optional refit, generator
        /// text, cache, return. Any early return leaves the cache untouched.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            // The fit object is tied to one output cell through strRef, so a multi-cell
            // selection is refused before any work is done.
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            // InitArray fills data with the range's values and reports its length, row count and
            // column count. A range it cannot read ends the call with an error text before any
            // fitting is done.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            // Both flags start as false, so a call with only the data passes Data_In_Rows as 0 and
            // never reaches the core call below.
            bool Data_In_Rows = false;
            // The count check lets trailing optional arguments be left off. GetDefaultArgBool
            // writes the flag by reference, and a false return ends the call with an error text.
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; };

            //-----------------------------
            // start calculations
            double Alpha;
            // Four slots for the fit statistics. The base fit fills them, and the same array is
            // then cached and returned with the fit object.
            double[] fit_statistics = new double[4];

            //error check and calculate non-uncertainty 
            Utils.CopulaMultiFit_CalcParamsAndStatistics(copula_type.clayton, out Alpha, null, 0, fit_statistics, data, data_len, rows, cols, Data_In_Rows ? 1 : 0);

            // At this point Alpha holds the base fit. With uncertainty on, the core overwrites it
            // with a refit, while fit_statistics keep the base-fit values because the array is not
            // passed to the core. A core return other than 1 abandons the result and returns the
            // buffered message instead.
            if (Uncertainty)
            {
                //calculate value with uncertainty
                if (1 != LantarioCopulaMultiClaytonFitP_Core(out Alpha, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
                {
                    // ReturnErrorStr turns the bytes the core wrote into the shared static buffer
                    // into the cell's error text.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }

            // The generator text starts as the copula call name and its opening bracket; the
            // formatted parameter and closing bracket are appended below.
            string gen_str = "LantarioCopulaMultiClayton(";
            string cacheStr = "";
            // Alpha is written with up to 15 digits and trailing zeros dropped. For example, 1.25
            // gives "LantarioCopulaMultiClayton(1.25)".
            Utils.dbl_to_str_no_lastzeros(ref cacheStr, Alpha, 15);
            gen_str += cacheStr + ")";
            // The statistics and generator text are stored under the output cell's reference
            // before the fit object is built; the last argument is passed as null.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_statistics, gen_str, null);

            // The fit object bundles the cell reference, the generator text and the statistics,
            // and is what the single output cell receives.
            return Utils.ReturnFitObject(strRef, gen_str, fit_statistics);

        }

        /// <summary>
        /// Returns the fixed function name whatever culture is requested.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Frank copula fit object. Its flow matches the Clayton fit object, differing only in the
    /// copula type passed to the base fit, the core entry point and the generator text prefix.
    /// </summary>
    public class LantarioCopulaMultiFrankFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Same signature and return convention as the Clayton core: 1 on success with the
        /// parameter in alpha, otherwise a message in error_buffer.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiFrankFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaMultiFrankFitObject";

        /// <summary>
        /// Separate from the other classes' buffers, but shared by every call to this function.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Same three arguments as the other fit objects: the data range first, then the two
        /// optional flags by position.
        /// </summary>
        public LantarioCopulaMultiFrankFitObject()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            // Same single-cell rule as the Clayton fit object; outRows and outCols are filled, but
            // only the count is tested.
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            // The data range is read the same way in every class here, and an unreadable range
            // returns an error text.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            // The same Data_In_Rows value reaches both the base fit and the core refit, so both
            // read the data with one layout.
            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; };


            //-----------------------------
            // start calculations
            double Alpha;
            // Statistics come only from the base fit and are not changed by the optional refit.
            double[] fit_statistics = new double[4];

            //error check
            Utils.CopulaMultiFit_CalcParamsAndStatistics(copula_type.frank, out Alpha, null, 0, fit_statistics, data, data_len, rows, cols, Data_In_Rows ? 1 : 0);


            // The Frank core is called only with uncertainty on. Its out parameter replaces the
            // base-fit value in Alpha, and a failure returns the buffered message instead of a fit
            // object.
            if (Uncertainty)
            {
                //calculate with uncertainty
                if (1 != LantarioCopulaMultiFrankFitP_Core(out Alpha, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }

            string gen_str = "LantarioCopulaMultiFrank(";
            string cacheStr = "";
            Utils.dbl_to_str_no_lastzeros(ref cacheStr, Alpha, 15);
            gen_str += cacheStr + ")";
            // Caches the statistics and the Frank generator text under the output cell's reference
            // before returning.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_statistics, gen_str, null);

            // The reference, text and statistics passed here match the ones just cached.
            return Utils.ReturnFitObject(strRef, gen_str, fit_statistics);

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

    /// <summary>
    /// Gumbel copula fit object, following the same steps as the Clayton and Frank fit objects with
    /// one scalar parameter.
    /// </summary>
    public class LantarioCopulaMultiGumbelFitObject : ICustomFunction
    {

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 1 on success with the refitted parameter in alpha; any other value means
        /// error_buffer holds a message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiGumbelFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaMultiGumbelFitObject";

        /// <summary>
        /// Static buffer shared by all calls to this function, handed to the core on each refit.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioCopulaMultiGumbelFitObject()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            // A multi-cell output range is refused here before any data is read.
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            // Nothing past this point runs when the data range cannot be read.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; };

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; };

            //-----------------------------
            // start calculations
            double Alpha;
            // Filled by the base fit; the refit below leaves it unchanged.
            double[] fit_statistics = new double[4];

            //error check and calculate non-uncertainty
            Utils.CopulaMultiFit_CalcParamsAndStatistics(copula_type.gumbel, out Alpha, null, 0, fit_statistics, data, data_len, rows, cols, Data_In_Rows ? 1 : 0);

            // Without uncertainty, the base fit's Alpha goes straight into the generator text;
            // with it, the core's refit takes its place or the call ends with the buffered error.
            if (Uncertainty)
            {
                //calculate with uncertainty
                if (1 != LantarioCopulaMultiGumbelFitP_Core(out Alpha, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }

            // Prefix for the Gumbel generator text; the formatted parameter and a closing bracket
            // follow.
            string gen_str = "LantarioCopulaMultiGumbel(";
            string cacheStr = "";
            Utils.dbl_to_str_no_lastzeros(ref cacheStr, Alpha, 15);
            gen_str += cacheStr + ")";
            // Caching happens only after a successful fit and formatting, so a failed evaluation
            // adds no entry.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_statistics, gen_str, null);

            return Utils.ReturnFitObject(strRef, gen_str, fit_statistics);

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

    /// <summary>
    /// Fits a normal copula whose parameter is a square matrix rather than a single number. The
    /// base fit and the core call therefore both receive a matrix buffer allocated here instead of
    /// an out double.
    /// </summary>
    public class LantarioCopulaMultiNormalFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The core writes the refitted matrix into rc, with rc_len passed as the caller's buffer
        /// length; no scalar comes back from this entry point.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiNormalFitP_Core(double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);



        private string functionName = "LantarioCopulaMultiNormalFitObject";

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioCopulaMultiNormalFitObject()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            // The single-cell rule applies here too, so an array entry over several cells returns
            // an error text.
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; }

            //-----------------------------
            // start calculations
            double Alpha;
            // The matrix side is the row count when Data_In_Rows is true and the column count
            // otherwise. For example, 200 rows by 3 columns with Data_In_Rows false gives
            // alpha_len 3.
            int alpha_len = Data_In_Rows ? rows : cols;
            // Holds alpha_len * alpha_len doubles, so 3 gives 9. The base fit fills it, and with
            // uncertainty on the core overwrites it in place, so the text is built from whatever
            // it holds last.
            double[] alpha = new double[alpha_len * alpha_len];
            // Four statistics from the base fit, cached and returned unchanged even after a refit.
            double[] fit_statistics = new double[4];

            //error check and calculate non-uncertainty
            Utils.CopulaMultiFit_CalcParamsAndStatistics(copula_type.normal, out Alpha, alpha, alpha_len * alpha_len, fit_statistics, data, data_len, rows, cols, Data_In_Rows ? 1 : 0);


            // The refit writes straight into alpha, so no copy is needed before formatting; on
            // failure the buffered message is returned.
            if (Uncertainty)
            {
                //calculate with uncertainty
                if (1 != LantarioCopulaMultiNormalFitP_Core(alpha, alpha_len * alpha_len, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }

            string gen_str = "LantarioCopulaMultiNormal(";
            string cacheStr = "";
            // array_to_str writes the alpha_len by alpha_len matrix as text. If it fails, the call
            // returns N/A and nothing is cached for the cell.
            if (!Utils.array_to_str(out cacheStr, alpha, alpha_len, alpha_len)) return "N/A";
            gen_str += cacheStr + ")";
            // Stores the statistics with the matrix-based generator text under the cell reference.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_statistics, gen_str, null);

            return Utils.ReturnFitObject(strRef, gen_str, fit_statistics);

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Fits a t copula with two results, a scalar Nu and a square matrix, which are joined into one
    /// generator text.
    /// </summary>
    public class LantarioCopulaMultiTFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns Nu through the out parameter and the matrix through rc; both replace the
        /// base-fit values only when the call returns 1.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiTFitP_Core(out double Nu, double[] rc, int rc_len, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);


        private string functionName = "LantarioCopulaMultiTFitObject";

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioCopulaMultiTFitObject()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            // The output range must be one cell, as for the other fit objects.
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; }

            //-----------------------------
            // start calculations
            double Nu;
            // Sized as in the normal fit object. For example, 4 rows with Data_In_Rows true gives
            // a buffer of 16 doubles.
            int alpha_len = Data_In_Rows ? rows : cols;
            double[] alpha = new double[alpha_len * alpha_len];
            // Statistics from the base fit only; the refit below does not touch them.
            double[] fit_statistics = new double[4];

            //error check and calculate non-uncertainty
            Utils.CopulaMultiFit_CalcParamsAndStatistics(copula_type.t_copula, out Nu, alpha, alpha_len * alpha_len, fit_statistics, data, data_len, rows, cols, Data_In_Rows ? 1 : 0);


            // With uncertainty on, the core replaces both Nu and the matrix together; a failure
            // returns the buffered message and nothing from this call is cached.
            if (Uncertainty)
            {
                //calculate with uncertainty
                if (1 != LantarioCopulaMultiTFitP_Core(out Nu, alpha, alpha_len * alpha_len, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }

            string gen_str = "LantarioCopulaMultiT(";
            string cacheStr = "";
            Utils.dbl_to_str_no_lastzeros(ref cacheStr, Nu, 15);
            // Nu comes first and is followed by the list delimiter. The matrix text is appended
            // after it, so the generated string has the form
            // "LantarioCopulaMultiT(nu<delimiter>matrix)".
            gen_str += cacheStr + Utils.list_delimiter; // nu
            // A formatting failure here drops the partly built text and returns N/A, so no entry
            // is cached.
            if (!Utils.array_to_str(out cacheStr, alpha, alpha_len, alpha_len)) return "N/A";
            gen_str += cacheStr + ")"; // rank correlation
            // Caches the statistics under the cell reference together with the text holding both
            // Nu and the matrix.
            Utils.FitStatsCache_AddCommon_LIBCore(strRef, fit_statistics, gen_str, null);

            return Utils.ReturnFitObject(strRef, gen_str, fit_statistics);

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

    // This one returns LantarioCopulaMultiClayton
    public class LantarioCopulaMultiClaytonFitP : ICustomFunction
    {


        /// <summary>
        /// Argument descriptions for the parameter-only Clayton function, set once in the
        /// constructor.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The same core entry point the Clayton fit object imports; here it is the only fit step.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiClaytonFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);


        private string functionName = "LantarioCopulaMultiClaytonFitP";

        /// <summary>
        /// Static buffer for this class alone, shared by all its calls.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Unlike the fit objects, the data argument is declared as Array only, without Reference;
        /// the two optional flags are the same.
        /// </summary>
        public LantarioCopulaMultiClaytonFitP()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns the fitted Clayton parameter as a plain number, or an error text. No base fit,
        /// statistics or cache are involved. The core receives the Uncertainty flag as 1 or 0, and
        /// its result is returned either way.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            // The same single-cell rule as the fit objects, so an entry over several cells returns
            // an error text.
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; }

            //-----------------------------
            // start calculations
            double Alpha;
            // A return other than 1 means failure and yields the buffered message; otherwise Alpha
            // is the result.
            if (1 != LantarioCopulaMultiClaytonFitP_Core(out Alpha, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The double becomes the cell's value through ParameterValue's conversion.
            return Alpha;

        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }

    // This one returns LantarioCopulaMultiFrank
    public class LantarioCopulaMultiFrankFitP : ICustomFunction
    {
        /// <summary>
        /// Argument descriptions for the parameter-only Frank function, matching the Clayton one.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Shared Frank core entry point; 1 means success with the parameter in alpha.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioCopulaMultiFrankFitP_Core(out double alpha, double[] data, int rows, int cols, int Data_In_Rows, int Uncertainty, int idTwister = -1, byte[] error_buffer = null);


        private string functionName = "LantarioCopulaMultiFrankFitP";

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Declares the data as Array only, followed by the optional Data_In_Rows and Uncertainty
        /// flags.
        /// </summary>
        public LantarioCopulaMultiFrankFitP()
        {

            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {ConvertEmptyValueToZero = false},     // data (either in rows or columns)
		        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false},      // Data_In_Rows
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {ConvertEmptyValueToZero = false}      // Uncertainty
            };
        }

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

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Parameter-only Frank counterpart of the Clayton function above: one core call, no
        /// statistics and no cache.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string strRef;
            int outRows, outCols;
            int returned_cell_count = Utils.GetOutputCellsCount(out strRef, out outRows, out outCols, ref context);
            if (returned_cell_count != 1)
                return "Error: Please select single cell";

            double[] data;
            int data_len, rows, cols;
            // An unreadable data range returns an error text before the core is called.
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, out rows, out cols, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool Data_In_Rows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref Data_In_Rows)) return "Error: Uncertainty must boolean"; }

            bool Uncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref Uncertainty)) return "Error: Uncertainty must boolean"; }

            //-----------------------------
            // start calculations
            double Alpha;
            // The Uncertainty flag goes straight to the core, and any return other than 1 yields
            // the buffered message.
            if (1 != LantarioCopulaMultiFrankFitP_Core(out Alpha, data, rows, cols, Data_In_Rows ? 1 : 0, Uncertainty ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // The Frank parameter is returned as the cell's numeric value.
            return Alpha;

        }

        /// <summary>
        /// Returns the fixed function name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
