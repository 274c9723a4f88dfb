/*
 * Exposes five spreadsheet custom functions through DevExpress's ICustomFunction interface. Each
 * one fits a distribution to a data range by passing the numbers to a native routine, then spills
 * the returned parameter values into the calling cells. Every class follows the same path: check
 * that the calling range is a single row or column, flatten the first argument into a double
 * array, read truncation bounds and optional arguments, call its native fit routine with a result
 * buffer of rc_len entries, and copy that buffer into a CellValue grid sized to the calling range.
 * The classes differ only in the function name, the result count (4, 3, 2, 2 and 3) and which
 * extra scalar they forward. Any failed step returns a text value instead of the grid.
 */
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System;
using DevExpress.Spreadsheet;

namespace CyvaTra
{   
    /// <summary>
    /// Fit function that takes optional Min and Max bounds and yields four fitted values.
    /// </summary>
    public class LantarioBeta4FitP : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and returned to the spreadsheet engine. Its order matters,
        /// because Evaluate reads arguments by position.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit entry point. It fills rc with rc_len doubles, and Evaluate treats any return
        /// value other than 1 as failure. The uncertainty flag travels as a one-element int array
        /// holding 0 or 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4FitP_Core(double[] rc, int rc_len, double[] data, int data_len, double Min, double Max, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4FitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        string functionName = "LantarioBeta4FitP";
        public LantarioBeta4FitP()
        {
            // Index 0 is the required data array and the rest are optional scalars.
            // ConvertEmptyValueToZero is false on every entry so a blank argument is not passed in
            // as zero, which lets an omitted argument keep its default in Evaluate.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(type: ParameterType.Array, attributes: ParameterAttributes.Required)
                 {
                     ConvertEmptyValueToZero = false
                 },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                }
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
        /// <summary>
        /// Volatile makes the engine re-evaluate this function on every recalculation, not only
        /// when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }
        /// <summary>
        /// Number of values the native fit writes, which is also how many output cells get filled.
        /// Evaluate assigns it again before allocating the result buffer, so the buffer length
        /// always matches what is passed as rc_len.
        /// </summary>
        public static int rc_len = 4;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Returns either a rows-by-columns grid of fitted values or a string describing the first
        /// check that failed.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string functionCallsource;
            int rows = 0, columns = 0;

            // Supplies the height and width of the range holding the formula through the out
            // parameters. Those two values size the output grid later.
            int OutputCellsCount = Utils.GetOutputCellsCount(out functionCallsource, out rows, out columns, ref context);
            // A 1x4 or 4x1 range passes, and so does a single cell. A 2x3 range is rejected before
            // any data is read.
            if (!(columns == 1 || rows == 1)) return $"Output CellRange must be one-dimensional"; // we presume everything done is one-dimensional

            double[] data;
            int data_len;

            // Flattens argument 0 into data and reports its length in data_len. If the helper
            // returns false, the error text is built with Utils.ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr($"Error: data must be a valid array!");
            }

            rc_len = 4;
            // cMin and cMax come from the shared helper rather than from this call's arguments,
            // and they are forwarded to the native fit unchanged.
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool uncertainty_mode = false;

            // Argument 1 is optional. When it is absent, uncertainty_mode stays false and the fit
            // runs with flag 0.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode)) return @"Error: Uncertainty must boolean";
            }

            // Both bounds start at Utils.FITPARAM_INFINITY and keep that value unless arguments 2
            // and 3 are supplied and parse as doubles.
            double mMin = Utils.FITPARAM_INFINITY;
            double mMax = Utils.FITPARAM_INFINITY;



            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref mMin))
                {
                    return @"Error: Min is invalid";
                }
            }

            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgDouble(parameters[3], ref mMax))
                {
                    return @"Error: Max is invalid";
                }
            }


            // Fresh buffer on each call, sized from the just-assigned rc_len so the native side
            // never writes past its end.
            double[] rc = new double[rc_len];

            // Shift, UseStartValues and StartVal are passed as null and the caching byte as 0, so
            // only data, bounds, truncation and the uncertainty flag reach the fit. On failure the
            // message comes from Utils.GetFitCoreError instead of the local buffer.
            if (1 != LantarioBeta4FitP_Core(rc, rc_len, data, data_len, mMin, mMax, new int[] { uncertainty_mode ? 1 : 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            // Values are copied in row-major order, one per cell. With a 1x6 range and rc_len 4,
            // cells 0 to 3 receive rc[0] to rc[3] and the method returns, leaving cells 4 and 5
            // unassigned. With a 1x2 range, only rc[0] and rc[1] are shown.
            CellValue[,] retVal = new CellValue[rows, columns];
            int i = 0;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    retVal[r, c] = rc[i++];
                    // Stops as soon as every fitted value is placed, so i never indexes past the
                    // end of rc.
                    if (i == rc_len) return retVal;
                }

            return retVal;
        }

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }




    /// <summary>
    /// Fit function that forwards an optional N to the native routine and yields three fitted
    /// values.
    /// </summary>
    public class LantarioBetaBinomialFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Unlike the bounded fit, this entry point takes no Min or Max. Its extra double N sits
        /// between Shift and UseStartValues, and a return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomialFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, double N = 1e+100, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaBinomialFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        string functionName = "LantarioBetaBinomialFitP";
        public LantarioBetaBinomialFitP()
        {
            // Declares five entries: the data array plus four optional scalars. Evaluate reads
            // indices 0 to 2.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(type: ParameterType.Array, attributes: ParameterAttributes.Required)
                 {
                     ConvertEmptyValueToZero = false
                 },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                }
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
        /// Three fitted values. Evaluate assigns this again on every call before sizing rc.
        /// </summary>
        public static int rc_len = 3;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string functionCallsource;
            int rows = 0, columns = 0;

            // Same one-dimensional check as the other fits: only a single row or single column of
            // cells is accepted.
            int OutputCellsCount = Utils.GetOutputCellsCount(out functionCallsource, out rows, out columns, ref context);
            if (!(columns == 1 || rows == 1)) return $"Output CellRange must be one-dimensional"; // we presume everything done is one-dimensional

            double[] data;
            int data_len;

            // Argument 0 must flatten to a single-dimension double array, or the call ends with an
            // error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr($"Error: data must be a valid array!");
            }

            rc_len = 3;
            // Truncation bounds from the shared helper are passed straight through to the native
            // fit.
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool uncertainty_mode = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode)) return @"Error: Uncertainty must boolean";
            }

            // Argument 2, when present, replaces the Utils.FITPARAM_INFINITY default of mN. A
            // value that does not parse returns the error text shown.
            double mN = Utils.FITPARAM_INFINITY;

            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref mN)) return @"Error: s must be valid value";
            }


            double[] rc = new double[rc_len];

            // mN is passed in the N slot after a null Shift. UseStartValues and StartVal are null,
            // and the caching byte is 0.
            if (1 != LantarioBetaBinomialFitP_Core(rc, rc_len, data, data_len, new int[] { uncertainty_mode ? 1 : 0 }, cMin, cMax, null, mN, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            // For a 3x1 column, rows 0 to 2 receive rc[0] to rc[2] and the method returns. A 2x1
            // column shows only the first two values.
            CellValue[,] retVal = new CellValue[rows, columns];
            int i = 0;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    retVal[r, c] = rc[i++];
                    if (i == rc_len) return retVal;
                }

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Fit function with no extra scalar beyond the uncertainty flag. It yields two fitted values.
    /// </summary>
    public class LantarioBetaFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Array form of the native fit: data, uncertainty flag and truncation bounds in, rc_len
        /// doubles out, and 1 on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        string functionName = "LantarioBetaFitP";
        public LantarioBetaFitP()
        {
            // Declares four entries, but Evaluate reads only the data array at index 0 and the
            // uncertainty flag at index 1.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(type: ParameterType.Array, attributes: ParameterAttributes.Required)
                 {
                     ConvertEmptyValueToZero = false
                 },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                }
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
        /// Two fitted values, assigned again in Evaluate before rc is allocated.
        /// </summary>
        public static int rc_len = 2;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string functionCallsource;
            int rows = 0, columns = 0;

            // Rows and columns of the calling range decide the shape of the returned grid, as in
            // the other fits.
            int OutputCellsCount = Utils.GetOutputCellsCount(out functionCallsource, out rows, out columns, ref context);
            if (!(columns == 1 || rows == 1)) return $"Output CellRange must be one-dimensional"; // we presume everything done is one-dimensional

            double[] data;
            int data_len;

            // The data argument must convert to a flat double array. Otherwise an error string is
            // returned and no native call is made.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr($"Error: data must be a valid array!");
            }

            rc_len = 2;
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool uncertainty_mode = false;

            // Only optional argument read here. An absent flag leaves uncertainty mode off.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode)) return @"Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            // Shift, UseStartValues and StartVal are null and the caching byte is 0, so the fit
            // sees only data, truncation bounds and the flag.
            if (1 != LantarioBetaFitP_Core(rc, rc_len, data, data_len, new int[] { uncertainty_mode ? 1 : 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            // Row-major copy that stops after the second value. A single-cell range receives just
            // rc[0].
            CellValue[,] retVal = new CellValue[rows, columns];
            int i = 0;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    retVal[r, c] = rc[i++];
                    if (i == rc_len) return retVal;
                }

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Same argument handling as LantarioBetaFitP, bound to a different native routine, and also
    /// returning two fitted values.
    /// </summary>
    public class LantarioBetaGeometricFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native fit with the same argument list as LantarioBetaFitP_Core. It writes rc_len
        /// doubles into rc and returns 1 on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaGeometricFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);


        string functionName = "LantarioBetaGeometricFitP";
        public LantarioBetaGeometricFitP()
        {
            // One required data array and three optional scalars are declared. Evaluate reads the
            // first two.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(type: ParameterType.Array, attributes: ParameterAttributes.Required)
                 {
                     ConvertEmptyValueToZero = false
                 },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                }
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
        /// Two fitted values, assigned again in Evaluate before rc is allocated.
        /// </summary>
        public static int rc_len = 2;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string functionCallsource;
            int rows = 0, columns = 0;

            // Output range dimensions decide the grid shape. A two-dimensional range is rejected
            // at the next step.
            int OutputCellsCount = Utils.GetOutputCellsCount(out functionCallsource, out rows, out columns, ref context);
            if (!(columns == 1 || rows == 1)) return $"Output CellRange must be one-dimensional"; // we presume everything done is one-dimensional

            double[] data;
            int data_len;

            // Argument 0 is flattened into data. Failure returns an error string built by
            // Utils.ReturnErrorStr.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr($"Error: data must be a valid array!");
            }

            rc_len = 2;
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool uncertainty_mode = false;

            // The optional uncertainty flag defaults to false when it is not supplied.
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode)) return @"Error: Uncertainty must boolean";
            }


            double[] rc = new double[rc_len];

            // Only data, the truncation bounds and the uncertainty flag carry information. The
            // remaining pointer arguments are null and the caching byte is 0.
            if (1 != LantarioBetaGeometricFitP_Core(rc, rc_len, data, data_len, new int[] { uncertainty_mode ? 1 : 0 }, cMin, cMax, null, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            // For a 1x5 range, cells 0 and 1 receive rc[0] and rc[1] and the method returns. The
            // other three cells stay unassigned.
            CellValue[,] retVal = new CellValue[rows, columns];
            int i = 0;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    retVal[r, c] = rc[i++];
                    if (i == rc_len) return retVal;
                }

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }


    /// <summary>
    /// Fit function that forwards an optional s to the native routine and yields three fitted
    /// values. It declares a single native entry point.
    /// </summary>
    public class LantarioBetaNegBinFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// The extra double s sits between Shift and UseStartValues. As with the other fits, only a
        /// return of 1 counts as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBetaNegBinFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, double s = 1e+100, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);


        string functionName = "LantarioBetaNegBinFitP";
        public LantarioBetaNegBinFitP()
        {
            // Five entries are declared. Evaluate reads the data array, the uncertainty flag and s
            // at indices 0 to 2.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(type: ParameterType.Array, attributes: ParameterAttributes.Required)
                 {
                     ConvertEmptyValueToZero = false
                 },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                },
                new ParameterInfo(type: ParameterType.Value, attributes: ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero= false
                }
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
        /// Three fitted values, assigned again in Evaluate so rc and the copy loop agree on the
        /// count.
        /// </summary>
        public static int rc_len = 3;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string functionCallsource;
            int rows = 0, columns = 0;

            // Dimensions of the calling range size the result grid, and a range wider than one row
            // and one column is rejected.
            int OutputCellsCount = Utils.GetOutputCellsCount(out functionCallsource, out rows, out columns, ref context);
            if (!(columns == 1 || rows == 1)) return $"Output CellRange must be one-dimensional"; // we presume everything done is one-dimensional

            double[] data;
            int data_len;

            // Argument 0 must convert to a single-dimension double array, or the function returns
            // an error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            {
                return Utils.ReturnErrorStr($"Error: data must be a valid array!");
            }

            rc_len = 3;
            // Truncation bounds come from the shared helper and are forwarded unchanged.
            Utils.CheckTruncData(out double cMin, out double cMax);
            bool uncertainty_mode = false;

            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref uncertainty_mode)) return @"Error: Uncertainty must boolean";
            }

            // ms keeps Utils.FITPARAM_INFINITY unless argument 2 is present and parses as a
            // double. A bad value returns the error text.
            double ms = Utils.FITPARAM_INFINITY;

            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref ms)) return @"Error: s must be valid value";
            }


            double[] rc = new double[rc_len];

            // ms is passed in the s slot after a null Shift. UseStartValues and StartVal are null
            // and the caching byte is 0.
            if (1 != LantarioBetaNegBinFitP_Core(rc, rc_len, data, data_len, new int[] { uncertainty_mode ? 1 : 0 }, cMin, cMax, null, ms, null, null, 0))
            {
                return Utils.GetFitCoreError();
            }

            // Same row-major copy as the other fits. For a 1x3 range, all three values fill the
            // row and the method returns at i == 3.
            CellValue[,] retVal = new CellValue[rows, columns];
            int i = 0;
            for (int r = 0; r < rows; r++)
                for (int c = 0; c < columns; c++)
                {
                    retVal[r, c] = rc[i++];
                    if (i == rc_len) return retVal;
                }

            return retVal;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

}
