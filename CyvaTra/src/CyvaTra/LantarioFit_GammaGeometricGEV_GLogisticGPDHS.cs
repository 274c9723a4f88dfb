/*
 * Registers six spreadsheet functions. Each one fits a numeric data array to a distribution by
 * calling its own entry point in the native ModelRisk_CoreForLIB.dll library. Every Evaluate
 * follows the same path. It reads the size of the calling range, turns the first argument into a
 * flat double array, and gets truncation bounds from Utils.CheckTruncData. It then reads the
 * optional uncertainty flag and U, lets the native call fill a result buffer sized to the output,
 * and copies that buffer row by row into a cell grid. LantarioGPDFit also passes three optional
 * fixed parameters, with NaN meaning not fixed.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that fits data through LantarioGammaFit_Core. The other five classes
    /// below reuse its argument handling and output layout.
    /// </summary>
    public class LantarioGammaFit : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors, built once in the constructor and handed to the spreadsheet
        /// through IFunction.Parameters. Only the first slot is required.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit entry point, returning 1 on success. Evaluate reads rc after the call, so the
        /// native side is expected to write up to rc_len doubles into it. Evaluate passes every
        /// argument through rc_len, which leaves bCahingFunction at its default of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGammaFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        /// <summary>
        /// Exposed both by Name and by GetName, so the function is called the same in every
        /// culture.
        /// </summary>
        private string functionName = "LantarioGammaFit";

        /// <summary>
        /// Five slots: data, uncertainty flag, U, then two more optional values. Setting
        /// ConvertEmptyValueToZero to false keeps blank arguments from arriving as 0, so a blank U
        /// is not read as a real zero.
        /// </summary>
        public LantarioGammaFit()
        {
            // Slot order matters because Evaluate reads parameters by index: 0 is data, 1 is the
            // uncertainty flag, 2 is U.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        /// <summary>
        /// The spreadsheet uses this array to check argument count and kind before Evaluate runs.
        /// </summary>
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Volatile, so the spreadsheet recalculates the function on every recalculation and reruns
        /// the native fit each time, even when the data is unchanged.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Each failed check returns early with an error value, so the native call runs only once
        /// data, the uncertainty flag and U have all been parsed. The result is a rows by cols grid
        /// filled from the native buffer.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The output size is read from the calling cells before anything else because rc is
            // allocated from it. For a 2x3 spill range, rows is 2, cols is 3 and
            // numOfOutputCells bounds how many values are requested.
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            // The data argument is flattened into a one-dimensional array, and its length is kept
            // separately because the native call takes both. If conversion fails, the message is
            // wrapped by Utils.ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            // These bounds become the cMin and cMax arguments of the native call. They come from
            // Utils, not from this function's arguments.
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            // Optional arguments can be missing from the list entirely, so each index is guarded
            // by a Count check before it is read. Without a second argument, the uncertainty flag
            // stays false.
            if (parameters.Count > 1)
            {
                // A value that cannot be read as a boolean stops the evaluation, and the message
                // text is returned directly as the cell value.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            // U starts at Utils.FITPARAM_INFINITY and keeps that value when the third argument is
            // absent.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // Only a failed read is rejected here; the range quoted in the message is not
                // checked in this method.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            // The buffer length matches the output cell count, and the same count is passed as
            // rc_len, so the native side is told how many slots it may fill.
            double[] rc = new double[numOfOutputCells];
            // The uncertainty flag crosses to native code as a one-element int array holding 1 for
            // true and 0 for false. The first argument is passed as -1.
            byte success = LantarioGammaFit_Core(-1, rc, data, data_len,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            // Any return value other than 1 counts as failure, and Utils.GetFitCoreError supplies
            // the value shown in the cell.
            if (success != 1)
                return Utils.GetFitCoreError();

            // Results are laid out row by row, left to right. With rows 2, cols 3 and 4 output
            // values, row 0 gets rc[0..2], row 1 column 0 gets rc[3], and the loop returns early.
            // Cells past that keep their default value.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            // Reached only when every cell of the grid is filled before index reaches
            // numOfOutputCells.
            return outout;

        }

        /// <summary>
        /// The culture argument is ignored, so localized sheets use the same function name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static, so there is one buffer per class, shared by all its instances, sized by
        /// Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Same flow as LantarioGammaFit, but the data is fitted to a geometric distribution through
    /// its own native entry point.
    /// </summary>
    public class LantarioGeometricFit : ICustomFunction
    {
        /// <summary>
        /// Same five-slot layout as LantarioGammaFit, so the two are called with the same
        /// arguments.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Same signature as LantarioGammaFit_Core, so the geometric and gamma fits differ only in
        /// the native entry point they call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometricFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        /// <summary>
        /// Both Name and GetName return this text, so it is the formula name users type.
        /// </summary>
        private string functionName = "LantarioGeometricFit";

        public LantarioGeometricFit()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Marked volatile like the other fits, so the native fit runs again on each recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Any change to the parsing or output steps here must be mirrored in the sibling classes,
        /// which carry their own copies.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The calling range sets both the buffer length and the grid shape used after the
            // native call.
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            // A data argument that cannot be flattened to one dimension ends the call before any
            // fit options are read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            // The truncation bounds are fetched even when no fit options are given, because the
            // native call always takes cMin and cMax.
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // When the third argument is missing from the list, U keeps the
                // Utils.FITPARAM_INFINITY default.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            double[] rc = new double[numOfOutputCells];
            // rc_len is set to numOfOutputCells, so the native code is told the real buffer length
            // instead of the default of 1.
            byte success = LantarioGeometricFit_Core(-1, rc, data, data_len,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            if (success != 1)
                return Utils.GetFitCoreError();

            // Filled row-major. For a 1x3 range with 3 outputs, rc[0], rc[1] and rc[2] go to
            // columns 0, 1 and 2, and the loop returns at the third cell.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            return outout;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static buffer sized by Utils.ERROR_BUFFERS_SIZE, shared by every LantarioGeometricFit
        /// instance.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Same flow as LantarioGammaFit, fitting a generalized extreme value distribution.
    /// </summary>
    public class LantarioGEVFit : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Its argument list matches the gamma and geometric entry points: data, uncertainty array,
        /// bounds, U, buffer length and the bCahingFunction flag.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEVFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        private string functionName = "LantarioGEVFit";

        /// <summary>
        /// Argument slots match LantarioGammaFit, so the uncertainty flag and U sit at the same
        /// positions.
        /// </summary>
        public LantarioGEVFit()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        /// <summary>
        /// Reads the output range, data, truncation bounds, uncertainty flag and U in that order,
        /// then writes the GEV fit results into the calling range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            // data_len comes from the converted array and is passed to the native call next to the
            // data.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            if (parameters.Count > 1)
            {
                // With a second argument present, it must read as a boolean or the evaluation
                // stops with the message below.
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            double[] rc = new double[numOfOutputCells];
            // On success, rc holds numOfOutputCells values, which the loop below places into the
            // grid.
            byte success = LantarioGEVFit_Core(-1, rc, data, data_len,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            // Failure is detected only through the byte result. rc is not read in that case.
            if (success != 1)
                return Utils.GetFitCoreError();

            // Grid dimensions come from GetOutputCellsCount, not from the number of values the fit
            // produces.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            return outout;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static per class, so LantarioGEVFit has its own buffer, separate from the other
        /// classes'.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Same flow as LantarioGammaFit, fitting a generalized logistic distribution.
    /// </summary>
    public class LantarioGLogisticFit : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogisticFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        private string functionName = "LantarioGLogisticFit";

        public LantarioGLogisticFit()
        {
            // Five slots, of which Evaluate reads indices 0 to 2.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // Called before anything else, since the result buffer and grid are both sized from
            // it.
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            // The bounds are passed unchanged as cMin and cMax.
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // A U that cannot be read as a double returns the message as the cell value,
                // before any native call is made.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            double[] rc = new double[numOfOutputCells];
            // The one-element int array carries the flag as 1 or 0, in the same way as in the
            // other fits.
            byte success = LantarioGLogisticFit_Core(-1, rc, data, data_len,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            if (success != 1)
                return Utils.GetFitCoreError();

            // With rows 3, cols 1 and 2 outputs, rc[0] and rc[1] fill rows 0 and 1, the loop
            // returns, and row 2 keeps its default value.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            return outout;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Shared by all LantarioGLogisticFit instances because it is static.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Spreadsheet function for the GPD fit. Beyond the shared flow, it lets the caller pin any of
    /// three parameters, labeled A, B and C, by value.
    /// </summary>
    public class LantarioGPDFit : ICustomFunction
    {
        /// <summary>
        /// Eight slots. Evaluate reads indices 0 to 5, and the fixed parameters sit at 3, 4 and 5.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Unlike the other entry points, the three fixed parameters come before the uncertainty
        /// array and are passed by ref, so the native side gets their addresses. Evaluate does not
        /// read them after the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            ref double Fixed_A, ref double Fixed_B, ref double Fixed_C, int[] uncertainty,
            double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
            int rc_len = 1, byte bCahingFunction = 0);

        private string functionName = "LantarioGPDFit";

        public LantarioGPDFit()
        {
            // Slot 3 is fixed A, slot 4 fixed B and slot 5 fixed C, matching the order of the ref
            // arguments in the native call.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // fixed parameter A
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  // fixed parameter B
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // fixed parameter C
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // Output size comes first here too, because both rc and the grid depend on it.
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                // U is parsed before the fixed parameters. An unreadable U ends the evaluation
                // even when fixed parameters are given.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            // NaN marks a parameter as not fixed. It stays NaN when the argument is absent,
            // missing, or not convertible to a number.
            double XLL_fixedA = double.NaN;
            if (parameters.Count > 3)
            {
                // The missing check comes first, so a missing argument never reaches
                // coerce_to_double. A failed conversion resets the value to NaN, whatever the call
                // left in it.
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_double(parameters[3], ref XLL_fixedA))
                        XLL_fixedA = double.NaN;
            }
            // If parameters[4] holds 2.5, fixed B becomes 2.5, while A and C stay NaN unless their
            // own slots hold numbers.
            double XLL_fixedB = double.NaN;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                    if (!Utils.coerce_to_double(parameters[4], ref XLL_fixedB))
                        XLL_fixedB = double.NaN;
            }
            // Slot 5 follows the same rule: missing or non-numeric input leaves fixed C as NaN.
            double XLL_fixedC = double.NaN;
            if (parameters.Count > 5)
            {
                if (!Utils.param_is_missing(parameters[5]))
                    if (!Utils.coerce_to_double(parameters[5], ref XLL_fixedC))
                        XLL_fixedC = double.NaN;
            }

            // Sized from the output range, as in the other fits. The fixed parameters do not
            // change the buffer length.
            double[] rc = new double[numOfOutputCells];

            // The fixed values are passed by reference in A, B, C order, followed by the
            // uncertainty array, the bounds, U and the buffer length.
            byte success = LantarioGPDFit_Core(-1, rc, data, data_len,
                ref XLL_fixedA, ref XLL_fixedB, ref XLL_fixedC,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            // A return value other than 1 makes the cell show Utils.GetFitCoreError instead of
            // results.
            if (success != 1)
                return Utils.GetFitCoreError();

            // Row-major copy. When numOfOutputCells is smaller than rows times cols, the remaining
            // cells keep their default value.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            return outout;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static buffer shared by all LantarioGPDFit instances.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

    /// <summary>
    /// Same flow as LantarioGammaFit, calling the HS fit entry point of the native core.
    /// </summary>
    public class LantarioHSFit : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// HS entry point, with the same argument list as the gamma fit.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHSFit_Core(int idTwister, double[] rc, double[] data, int data_len,
            int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100, int rc_len = 1, byte bCahingFunction = 0);

        private string functionName = "LantarioHSFit";

        /// <summary>
        /// Same five slots as LantarioGammaFit. Only data is required.
        /// </summary>
        public LantarioHSFit()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // uncert
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strRef;
            int rows = 0;
            int cols = 0;
            // The rows and cols read here later shape the grid returned to the calling range.
            int numOfOutputCells = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);

            // init data
            double[] data;
            int data_len;
            // Any data that cannot be made into a single-dimension array ends the evaluation with
            // this wrapped message.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            double args_minXLL;
            double args_maxXLL;
            Utils.CheckTruncData(out args_minXLL, out args_maxXLL);

            // fit options
            bool uncert = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncert))
                    return "Error: Uncertainty must boolean";
            }

            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
            }

            double[] rc = new double[numOfOutputCells];
            // -1 and the uncertainty array are passed in the same way as in the other five fits,
            // and the output count is passed as rc_len.
            byte success = LantarioHSFit_Core(-1, rc, data, data_len,
                new Int32[] { uncert ? 1 : 0 },
                args_minXLL, args_maxXLL, U, numOfOutputCells);

            if (success != 1)
                return Utils.GetFitCoreError();

            // Filled from rc in reading order until numOfOutputCells values are placed or the grid
            // is full.
            CellValue[,] outout = new CellValue[rows, cols];
            int index = 0;
            for (int r_i = 0; r_i < rows; ++r_i)
                for (int c_i = 0; c_i < cols; ++c_i)
                {
                    outout[r_i, c_i] = rc[index++];
                    if (index == numOfOutputCells)
                        return outout;
                }

            return outout;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Static, so one buffer serves every LantarioHSFit instance.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
