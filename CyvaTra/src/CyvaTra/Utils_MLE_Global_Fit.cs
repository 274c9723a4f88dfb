/*
 * Exposes six fit functions to DevExpress Spreadsheet formulas. Each class implements
 * ICustomFunction around one native fit routine imported from a DLL. Every Evaluate follows the
 * same path: it sizes the output from the calling cell range, reads the data array, takes
 * truncation bounds from Utils, and reads the optional uncertainty flag and U, plus S in the
 * LantarioZIBetaNegBinFit class. It then calls the native routine with a flat double buffer and
 * copies that buffer row by row into a CellValue grid, which it returns as an array result. A
 * native return other than 1 becomes an error through Utils.GetFitCoreError.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.Utils;

namespace CyvaTra
{
    //----------------------------------------------------------------------------------------------
    //Function LantarioZIBetaNegBinFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZIBetaNegBinFit : ICustomFunction
    {
        #region ICustomFunction

        /// <summary>
        /// Built once in the constructor and handed to the spreadsheet engine through
        /// IFunction.Parameters; their order fixes the formula argument positions that Evaluate
        /// reads by index.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Evaluate passes the output buffer as rc and its length as rc_len, and treats any return
        /// value other than 1 as failure. The optional defaults apply only to callers that omit
        /// arguments; Evaluate supplies every argument except bCahingFunction, which therefore
        /// stays 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBetaNegBinFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100, double S = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        /// <summary>
        /// The same string is returned by Name and by GetName for every culture, so the formula
        /// name is not localized.
        /// </summary>
        string functionName = "LantarioZIBetaNegBinFit";
        public LantarioZIBetaNegBinFit()
        {
            // The first argument is a required array holding the data; the other five are optional
            // scalars. ConvertEmptyValueToZero is false so blank arguments are not turned into 0
            // before Evaluate's helpers read them. Evaluate reads positions 0 to 3: data,
            // uncertainty flag, U and S.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile makes the engine recalculate the formula on every recalculation. A change to
        /// the truncation bounds kept in Utils, which are not formula arguments, is therefore
        /// picked up at the next recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Returns either an error result or a two-dimensional CellValue array shaped like the
        /// caller's output range. The output size must be known before the native buffer is
        /// allocated. All argument checks run before the native call, so a bad argument returns
        /// early and never reaches it.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // Reads the caller's output range from the evaluation context: the total cell count
            // plus its row and column counts. These later size both the native buffer and the
            // returned grid.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            // Converts the first argument to a flat double array and its length. iDim is passed as
            // data_len so the native side knows how many values to read. Invalid input ends
            // evaluation with an error string before anything else is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            // Truncation bounds come from Utils, not from this call's parameters, and are
            // forwarded unchanged as cMin and cMax.
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            // Each optional argument is read only if the formula supplied that many arguments;
            // otherwise its default stays. With a single argument the flag stays false.
            if (parameters.Count > 1)
            {
                // A value the helper cannot read as a boolean ends evaluation with a plain error
                // string rather than going through Utils.ReturnErrorStr.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            // U defaults to Utils.FITPARAM_INFINITY when fewer than three arguments are given. The
            // message mentions [0,1], but this method itself makes no range comparison; it only
            // checks the helper's result.
            double bestFitU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }

            // S follows the same pattern as U. It defaults to Utils.FITPARAM_INFINITY unless a
            // fourth argument is present, and only this class takes it.
            double bestFitS = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref bestFitS))
                    return "Error: s must be valid value";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // The flag travels as a one-element int array, 1 for true and 0 for false. Passing
            // outputValues together with output_cells_count ties the native write length to the
            // range size. On failure the method returns Utils.GetFitCoreError() and none of the
            // buffer is shown.
            if (1 != LantarioZIBetaNegBinFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, bestFitS, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            // Copies the flat buffer into the grid in row-major order. Example: with 2 rows, 3
            // columns and a count of 4, cells (0,0), (0,1), (0,2) and (1,0) get values, then the
            // method returns at iIter == 4, leaving (1,1) and (1,2) unassigned.
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    ret[i, j] = outputValues[iIter++];
                    // Returning as soon as iIter reaches the count keeps a grid larger than the
                    // buffer from reading past the end of outputValues.
                    if (iIter == output_cells_count) return ret;
                }

            // Reached when the early return never fires, for example when the grid holds fewer
            // cells than output_cells_count; the extra values are then dropped.
            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// Static, so one buffer is shared by every instance of this class and is sized by
        /// Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


    }


    //----------------------------------------------------------------------------------------------
    //Function LantarioZIBinomialFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZIBinomialFit : ICustomFunction
    {
        #region ICustomFunction

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// This import has no S parameter, so rc_len is the ninth argument. Evaluate passes
        /// output_cells_count by position, so any change to this signature must be matched at the
        /// call site.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIBinomialFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        /// <summary>
        /// Used both as the formula name and as the culture-independent result of GetName.
        /// </summary>
        string functionName = "LantarioZIBinomialFit";
        public LantarioZIBinomialFit()
        {
            // Five descriptors: the required data array, then four optional scalars. Evaluate
            // reads positions 0 to 2: data, uncertainty flag and U.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile so that truncation bounds read from Utils at each evaluation take effect
        /// without any argument changing.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // The row and column counts returned here shape the result grid; the cell count sizes
            // the native buffer.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            // Stops on a non-array first argument before the truncation bounds or optional
            // arguments are read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            // With two or fewer arguments U keeps Utils.FITPARAM_INFINITY, which is passed to the
            // native routine as is.
            double bestFitU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // Arguments map by position: -1 to idTwister, the buffer to rc, data and iDim, the
            // flag array, the two bounds, U, and output_cells_count to rc_len.
            if (1 != LantarioZIBinomialFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    ret[i, j] = outputValues[iIter++];
                    // Ends the copy once every buffer value has been placed, even in the middle of
                    // a row.
                    if (iIter == output_cells_count) return ret;
                }

            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// Shared by all instances through the static modifier.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    //----------------------------------------------------------------------------------------------
    //Function LantarioZIDelaporteFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZIDelaporteFit : ICustomFunction
    {
        #region ICustomFunction

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Same shape as the other single-U imports. bCahingFunction is never passed by Evaluate,
        /// so it keeps its default of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIDelaporteFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        string functionName = "LantarioZIDelaporteFit";
        public LantarioZIDelaporteFit()
        {
            // Five descriptors; Evaluate reads only positions 0 to 2, in the order data,
            // uncertainty flag, U.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // Must run first, because the buffer length and the grid shape both depend on the
            // range this reports.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            // Bounds are taken from Utils on every evaluation, so two cells with the same
            // arguments can differ if that state changes between them.
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            if (parameters.Count > 1)
            {
                // The result of GetDefaultArgBool decides between continuing and returning an
                // error; the flag itself is written through ref.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            double bestFitU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // A return of exactly 1 counts as success; 0 or any other byte sends the method to
            // Utils.GetFitCoreError.
            if (1 != LantarioZIDelaporteFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            // Fills row by row. For a 1 x 5 range with a count of 5, it fills all five columns and
            // returns from inside the loop at iIter == 5.
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    ret[i, j] = outputValues[iIter++];
                    if (iIter == output_cells_count) return ret;
                }

            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// A static buffer sized by Utils.ERROR_BUFFERS_SIZE, allocated once for the class.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    //----------------------------------------------------------------------------------------------
    //Function LantarioZIGeometricFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZIGeometricFit : ICustomFunction
    {
        #region ICustomFunction

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Declared with the same argument order as the other imports that have one U, so the
        /// Evaluate call passes output_cells_count as rc_len by position.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIGeometricFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        string functionName = "LantarioZIGeometricFit";
        public LantarioZIGeometricFit()
        {
            // The required array comes first so that parameters[0] in Evaluate is always the data
            // range.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // The count and shape come from the evaluation context, that is, from the cells the
            // formula occupies, not from the data length.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            // cMin and cMax reach the native routine exactly as Utils returns them; this method
            // does not compare them.
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            double bestFitU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // If the third argument cannot be read as a double, the method returns the U error
                // text and the native routine is not called.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // A fresh one-element flag array and a fresh output buffer are created for each
            // evaluation, so nothing carries over between calls.
            if (1 != LantarioZIGeometricFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            // iIter walks outputValues linearly while i and j walk the grid; the two stay in step
            // until the count is reached.
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    ret[i, j] = outputValues[iIter++];
                    if (iIter == output_cells_count) return ret;
                }

            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// Static and sized by Utils.ERROR_BUFFERS_SIZE, like the other classes' buffers.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    //----------------------------------------------------------------------------------------------
    //Function LantarioZILogarithmicFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZILogarithmicFit : ICustomFunction
    {
        #region ICustomFunction

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The byte return is compared with 1 in Evaluate; the 1e100 defaults apply only to callers
        /// that omit those arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZILogarithmicFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        string functionName = "LantarioZILogarithmicFit";
        public LantarioZILogarithmicFit()
        {
            // All optional descriptors are scalar values, unlike the first, which accepts an array
            // or range.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // outputRowNumTemp and outputColNumTemp start at 0 but are overwritten through the out
            // parameters.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            // Bounds are read before the optional arguments, but they do not depend on them.
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            double bestFitU = Utils.FITPARAM_INFINITY;
            // U is read only when at least three arguments are given; otherwise the
            // FITPARAM_INFINITY default reaches the native call.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // The uncertainty flag is converted to 1 or 0 inline, so the native side receives an
            // int, not a bool.
            if (1 != LantarioZILogarithmicFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    // Each assignment stores one double into a CellValue cell; iIter is
                    // incremented before the count check, so the check sees how many values have
                    // been copied so far.
                    ret[i, j] = outputValues[iIter++];
                    if (iIter == output_cells_count) return ret;
                }

            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// One instance per class, created when the class is first used.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    //----------------------------------------------------------------------------------------------
    //Function LantarioZINegBinFit
    //----------------------------------------------------------------------------------------------
    public class LantarioZINegBinFit : ICustomFunction
    {
        #region ICustomFunction

        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The last import in this group. Its signature matches the other single-U imports, so the
        /// same positional call pattern applies.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBinFit_Core(int idTwister, double[] rc, double[] data, int data_len,
                        int[] uncertainty, double cMin = 1e100, double cMax = 1e100, double U = 1e100,
                        int rc_len = 1, byte bCahingFunction = 0);

        string functionName = "LantarioZINegBinFit";
        public LantarioZINegBinFit()
        {
            // Five descriptors; the engine uses them to accept between one and five formula
            // arguments.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string outputAddress;
            int outputColNumTemp = 0;
            int outputRowNumTemp = 0;

            // The count reported here becomes both the native rc_len and the stop value of the
            // copy loop.
            int output_cells_count = Utils.GetOutputCellsCount(out outputAddress,
                                                    out outputRowNumTemp, out outputColNumTemp, ref context);

            double[] data = null;
            int iDim = 0;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out iDim))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            //get truncation ranges
            double truncActual_cmin, trunc_cmax;
            // As in the other classes, the truncation range is not a formula argument, which is
            // one reason the function is volatile.
            Utils.CheckTruncData(out truncActual_cmin, out trunc_cmax);

            //-------------------------
            bool bUncertainty_fit = false;

            if (parameters.Count > 1)
            {
                // A blank or omitted argument keeps bUncertainty_fit false unless the helper
                // writes a value.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertainty_fit))
                    return "Error: Uncertainty must boolean";
            }

            double bestFitU = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref bestFitU))
                    return "Error: U must be value in [0,1]";
            }
            //-------------------------

            double[] outputValues = new double[output_cells_count];

            // On success outputValues holds the values that the loop below lays out across the
            // calling range.
            if (1 != LantarioZINegBinFit_Core(-1, outputValues, data, iDim, new[] { bUncertainty_fit ? 1 : 0},
                    truncActual_cmin, trunc_cmax, bestFitU, output_cells_count))
                return Utils.GetFitCoreError();

            //put result into CellRange
            CellValue[,] ret = new CellValue[outputRowNumTemp, outputColNumTemp];
            int iIter = 0;
            for (int i = 0; i < outputRowNumTemp; i++)
                for (int j = 0; j < outputColNumTemp; j++)
                {
                    ret[i, j] = outputValues[iIter++];
                    // Example: with 3 rows, 1 column and a count of 2, cells (0,0) and (1,0) are
                    // filled and (2,0) stays unassigned.
                    if (iIter == output_cells_count) return ret;
                }

            return ret;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// Static field sized by Utils.ERROR_BUFFERS_SIZE and shared by all instances of this
        /// class.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

}
