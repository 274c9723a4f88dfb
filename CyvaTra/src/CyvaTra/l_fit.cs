/*
 * Exposes six worksheet functions to a DevExpress spreadsheet. Each class bridges one formula call
 * to one native fitting routine in ModelRisk_CoreForLIB.dll. Evaluate measures the caller's output
 * block and flattens the first argument into a double array. It gathers truncation bounds from
 * Utils, then the optional uncertainty flag and U value from the formula, plus an N value for the
 * zero-inflated beta-binomial fit, and passes everything to the native routine. On success the
 * returned values are laid out row by row over the output block; on any failure the cell receives
 * a text error instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Registers a worksheet function under the name held in functionName and forwards its
    /// evaluation to LantarioTriangleFit_Core; the five classes below repeat this shape with a
    /// different native entry point.
    /// </summary>
    public class LantarioTriangleFit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioTriangleFit_Core")]
        public static extern Byte LantarioTriangleFit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// GetName returns this string for every culture and the public Name property returns it
        /// too, so the formula name does not vary with the workbook's locale.
        /// </summary>
        private string functionName = "LantarioTriangleFit";

        readonly ParameterInfo[] functionParameters;
        public LantarioTriangleFit()
        {
            // The first entry is a required reference for the data range and the rest are optional
            // scalars. ConvertEmptyValueToZero is false, so a blank argument reaches the Utils
            // readers as empty rather than as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        /// <summary>
        /// Marked volatile, so the spreadsheet re-evaluates this function on every recalculation,
        /// not only when the data range changes.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Arguments are checked in order: data, then the uncertainty flag, then U. The first bad
        /// one ends the call with a text message before any native code runs.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            // rows and columns give the shape of the cell block the formula occupies, and
            // outputCellsCount is how many values the native routine is asked to produce; both
            // size the buffers used below.
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            // Flattens the data range into a one-dimensional array and reports its length in
            // data_len; if that fails, the error text is built through Utils.ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            // The truncation bounds are not formula arguments; Utils.CheckTruncData supplies both
            // of them for this call.
            Utils.CheckTruncData(out cMin, out cMax);

            // A one-element Int32 array, so the native side receives the flag by reference. It
            // stays 0 when the formula gives only the data argument.
            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                // A second argument that cannot be read as a boolean returns this message as the
                // cell's text result; otherwise true maps to 1 and false to 0.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            // U starts at Utils.FITPARAM_INFINITY and keeps that value unless a third argument is
            // present and read successfully.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // The first argument is passed as -1, and rc_len receives outputCellsCount, which
            // equals rc's length. bCahingFunction is left at its default of 0.
            Byte success = LantarioTriangleFit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, outputCellsCount);

            // Only a return byte of exactly 1 counts as success; any other value returns the error
            // from Utils.GetFitCoreError and no cells are filled.
            if (success != 1)
                return Utils.GetFitCoreError();

            // Fills the block row by row from rc. Example: in a 2 by 3 block with outputCellsCount
            // 6, rc[0], rc[1] and rc[2] go to row 0 and rc[3], rc[4] and rc[5] go to row 1; after
            // result[1,2] is set, cPos is 6 and the loop returns.
            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    result[i, j] = rc[cPos++];
                    // Stops once every computed value is placed, so if the block holds more cells
                    // than outputCellsCount, the later cells are left unset.
                    if (cPos == outputCellsCount)
                        return result;
                }
            // Reached only when rows times columns is smaller than outputCellsCount, in which case
            // the values past the block's last cell are dropped.
            return result;
            }
    }

    /// <summary>
    /// Same bridge as the triangle fit, but forwarding to LantarioUniformFit_Core. The native
    /// signature and the declared formula arguments are identical.
    /// </summary>
    public class LantarioUniformFit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioUniformFit_Core")]
        public static extern Byte LantarioUniformFit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioUniformFit";

        readonly ParameterInfo[] functionParameters;
        public LantarioUniformFit()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Each early return happens before rc is allocated, so a rejected argument never reaches
        /// the native routine.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            // cMin and cMax are out parameters, so CheckTruncData must assign both before they are
            // passed on.
            Utils.CheckTruncData(out cMin, out cMax);

            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                // Maps the boolean onto the 0 or 1 integer the native routine reads through
                // pUncert.
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // An unreadable third argument stops the call here; a readable one overwrites the
                // FITPARAM_INFINITY default.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // Arguments are passed positionally in the extern's order, so outputCellsCount lands
            // in rc_len.
            Byte success = LantarioUniformFit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, outputCellsCount);

            if (success != 1)
                return Utils.GetFitCoreError();

            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    result[i, j] = rc[cPos++];
                    // Compares after the post-increment, so cPos already counts the value just
                    // written.
                    if (cPos == outputCellsCount)
                        return result;
                }
            return result;
            }
    }

    /// <summary>
    /// Forwards to LantarioWeibull3Fit_Core with the same argument handling as the two fits above.
    /// </summary>
    public class LantarioWeibull3Fit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioWeibull3Fit_Core")]
        public static extern Byte LantarioWeibull3Fit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioWeibull3Fit";

        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The declared parameter list fixes how many arguments the formula accepts; Evaluate
        /// checks parameters.Count before reading each optional one.
        /// </summary>
        public LantarioWeibull3Fit()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            // The output size comes from the calling cell block rather than from any formula
            // argument, so resizing the block changes how many values are requested.
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            // The flag only changes from 0 when a second argument is present and reads as true.
            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // When the formula omits the third argument, U stays at Utils.FITPARAM_INFINITY
                // rather than at the 1e+100 default declared on the extern.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // rc is allocated by the caller and filled in place by the native routine; its
            // contents are read only after the success check.
            Byte success = LantarioWeibull3Fit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, outputCellsCount);

            if (success != 1)
                return Utils.GetFitCoreError();

            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    // Each double converts to a CellValue as it is stored.
                    result[i, j] = rc[cPos++];
                    if (cPos == outputCellsCount)
                        return result;
                }
            // Also the return path when rows or columns is zero, since the loop body never runs.
            return result;
            }
    }

    /// <summary>
    /// Forwards to LantarioWeibullFit_Core; argument reading and result layout match
    /// LantarioWeibull3Fit.
    /// </summary>
    public class LantarioWeibullFit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioWeibullFit_Core")]
        public static extern Byte LantarioWeibullFit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioWeibullFit";

        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Builds a fresh parameter array for each instance, which the Parameters property then
        /// returns as is.
        /// </summary>
        public LantarioWeibullFit()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            // Must run before rc is created, because rc's length and the result grid both depend
            // on its outputs.
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            // Truncation is applied through the bounds Utils returns, not through any argument of
            // this formula.
            Utils.CheckTruncData(out cMin, out cMax);

            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            // Only parameters[2] feeds U; the value passes to the native routine without a range
            // check here.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // The returned byte is the only success signal; rc is not inspected when it differs
            // from 1.
            Byte success = LantarioWeibullFit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, outputCellsCount);

            if (success != 1)
                return Utils.GetFitCoreError();

            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    // cPos walks rc linearly while i and j walk the grid, so rc[k] lands at row k
                    // / columns, column k % columns.
                    result[i, j] = rc[cPos++];
                    if (cPos == outputCellsCount)
                        return result;
                }
            return result;
            }
    }

    /// <summary>
    /// Forwards to LantarioZIBetaBinomialFit_Core. This is the only class whose native call takes
    /// an extra N value after U, and it declares one more formula parameter than the others.
    /// </summary>
    public class LantarioZIBetaBinomialFit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioZIBetaBinomialFit_Core")]
        public static extern Byte LantarioZIBetaBinomialFit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, double N = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioZIBetaBinomialFit";

        readonly ParameterInfo[] functionParameters;
        public LantarioZIBetaBinomialFit()
        {
            // Six entries here against five in the other classes, making room for the fourth
            // argument read into N.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            // N defaults to Utils.FITPARAM_INFINITY and is replaced only when a fourth argument is
            // present and readable as a double.
            double N = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                // A fourth argument that cannot be read as a double ends the call with this text.
                if (!Utils.GetDefaultArgDouble(parameters[3], ref N))
                    return "Error: s must be valid value";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // N sits between U and rc_len in the extern signature, so outputCellsCount must follow
            // N positionally to reach rc_len.
            Byte success = LantarioZIBetaBinomialFit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, N, outputCellsCount);

            if (success != 1)
                return Utils.GetFitCoreError();

            // The layout loop is unaffected by N; only the count of values requested from the
            // native routine shapes it.
            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    result[i, j] = rc[cPos++];
                    if (cPos == outputCellsCount)
                        return result;
                }
            return result;
            }
    }

    /// <summary>
    /// Forwards to LantarioZIBetaGeometricFit_Core. Unlike the beta-binomial fit, it takes no N
    /// argument, so its call has the same shape as the first four classes.
    /// </summary>
    public class LantarioZIBetaGeometricFit : ICustomFunction
    {
        /* 
        	clMin,clMax,U Optional values
        	n_rc	:	lenght of results	
            uncert
        */
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Winapi, EntryPoint = "LantarioZIBetaGeometricFit_Core")]
        public static extern Byte LantarioZIBetaGeometricFit_Core(Int32 idTwister, double[] rc, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, Int32 rc_len = 1, byte bCahingFunction = 0);

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioZIBetaGeometricFit";

        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Five parameter slots, one fewer than the beta-binomial fit, since no N is read here.
        /// </summary>
        public LantarioZIBetaGeometricFit()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        #region IFunction implementation
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef = "";
            int rows = 0;
            int columns = 0;
            // Called before the data check, so the output block is measured even for calls that
            // later fail validation.
            int outputCellsCount = Utils.GetOutputCellsCount(out strRef, out rows, out columns, ref context);

            double[] data;
            Int32 data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //trunc
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);

            // Starts at 0 so a formula with only the data argument requests no uncertainty.
            Int32[] pUncert = { 0 };
            if (parameters.Count > 1)
            {
                bool bDefault = false;
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDefault))
                    return "Error: Uncertainty must boolean";
                if (bDefault)
                    pUncert[0] = 1;
                else
                    pUncert[0] = 0;
            }


            // The U default and its error message are the same as in the other fits.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            /* evaluate	*/
            double[] rc = new double[outputCellsCount];
            // Passes U straight into the U position; there is no N slot in this extern.
            Byte success = LantarioZIBetaGeometricFit_Core(-1, rc, data, data_len, pUncert, cMin, cMax, U, outputCellsCount);

            if (success != 1)
                return Utils.GetFitCoreError();

            // The result grid always matches the calling block's shape, whatever count the native
            // routine was asked for.
            CellValue[,] result = new CellValue[rows, columns];
            int cPos = 0;
            int i = 0, j = 0;
            for (i = 0; i < rows; i++)
                for (j = 0; j < columns; j++)
                {
                    result[i, j] = rc[cPos++];
                    if (cPos == outputCellsCount)
                        return result;
                }
            // Final return when the grid fills before every value in rc is placed.
            return result;
            }
    }
}
