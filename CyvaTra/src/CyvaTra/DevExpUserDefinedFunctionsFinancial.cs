/*
 * Exposes four probability-distribution functions to a DevExpress spreadsheet as custom worksheet
 * functions, each computed by a native library through P/Invoke. Every Evaluate follows the same
 * path: coerce the distribution's own arguments to doubles, read an optional U, hand any further
 * arguments to CDistrExtendedParams for bounds and shift, then ask Utils how many output cells the
 * formula fills. One cell calls the scalar native entry point; more cells call the array entry
 * point and reshape its flat result into a row-by-column CellValue grid. A native status byte of
 * zero becomes an error string read from a static buffer that all evaluations of that class share.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;



namespace CyvaTra
{
    #region LantarioErrorU
    /// <summary>
    /// Worksheet function with three distribution arguments (mu, sigma, nu), then U, then optional
    /// extended arguments.
    /// </summary>
    public class LantarioErrorU : ICustomFunction, IFunction
    {
        /// <summary>
        /// Index of U in the argument list; every argument after it is treated as an extended
        /// bounds or shift argument.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// One buffer per class, shared by every evaluation of this function; the native core
        /// writes its failure text here and Utils.ReturnErrorStr reads it back when the status byte
        /// is zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioErrorU";

        public LantarioErrorU()
        {
            // Eight slots: positions 0 to 3 are required (U included) and four optional slots take
            // the extended arguments. ConvertEmptyValueToZero is off so an empty cell reaches
            // Evaluate as empty rather than 0, which lets param_is_missing tell an omitted U from
            // a real zero.
            this.functionParameters = new ParameterInfo[] 
                          {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
                          };
        }

        #region ICustomFunction Members

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        /// <summary>
        /// Declaring Array lets Evaluate return a single number, an error string or a CellValue
        /// grid spread over several cells.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Array; }
        }

        /// <summary>
        /// Non-volatile, so the spreadsheet recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Any argument that fails to coerce ends evaluation with an error string, so the native
        /// code only receives parsed doubles.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null when nothing follows U; that null later selects the native call without
            // bounds or shift.
            CDistrExtendedParams df = null;
            //0. retreive parameters and check if they are valid
            double mu = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref mu)) return @"Error: mu is not valid";

            double sigma = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma)) return @"Error: sigma is not valid";

            double nu = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref nu)) return @"Error: nu is not valid";

            // -1.0 is what the native core receives when U is absent or its cell is empty.
            double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                // An empty U keeps the -1.0 default; a non-empty U that cannot be coerced aborts
                // with an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //is parameter missing
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return @"Error: U is not valid";

                // Strictly greater: at least one argument beyond U must exist before the extended
                // parser is built, e.g. five arguments with BaseParametersCount 3 gives 5 > 4.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole argument list plus the index of U, from which it locates
                    // the extended arguments.
                    df = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // Invalid bound settings end evaluation with the parser's own error text.
                    if (!df.ReflectDistribBounds()) return df.Error;
                    // When a fixed generator is allowed and a static value is available, that
                    // value is returned at once, skipping the output-size lookup and the native
                    // call.
                    if (df.IsAllowedFixedTwister())
                        if (df.IsStaticValue())
                            return df.GetStaticValue();
                }

            }
            //see what we have to return single value or array of values
            //two steps - first has user defined entire column and entire row be returned
            //second (if the desing interface returns R1C1 reference) check if just few cells are in use
            int nRows = 1, nCols = 1;
            // Fills nRows and nCols from the calling formula's range and returns the cell count
            // that picks the scalar or array branch.
            int outRange = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);
            // Native status: zero means failure.
            byte ups = 0;

            //if to return single value
            if (outRange == 1)
            {
                double rc_single = 0.0;
                // Without extended arguments the bounds, limit and shift arrays go to native code
                // as null and idTwister as -1.
                if (df == null)
                    ups = LantarioError_Core(out rc_single, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set; otherwise the
                    // native side receives null for it.
                    ups = LantarioError_Core(out rc_single, mu, sigma, nu, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    // Drops the parser once its arrays have been handed to the native call.
                    df = null;
                }
                // On failure the text the core left in error_buffer is returned instead of a
                // number.
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);
                //for unbound distribution just return infinity
                if (rc_single == double.MaxValue) return Utils.INFINITE_POSITIVE;
                // double.MinValue gets the negative marker, and any value Utils.is_infinity flags
                // gets INFINITE_ALL, so sentinels never reach the sheet as huge finite numbers.
                if (rc_single == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc_single)) return Utils.INFINITE_ALL;
                return rc_single;
            }
            else   //array function lopps in column miror mode
            {
                // Flat buffer sized to the cell count; the array core fills it in one call, with
                // rc_len telling it how many values to write.
                double[] rc_multi = new double[outRange];
                if (df == null)
                    ups = LantarioErrorArray_Core(rc_multi, outRange, mu, sigma, nu, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioErrorArray_Core(rc_multi, outRange, mu, sigma, nu, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                // Same failure handling as the scalar branch: no grid is built when the core
                // reports zero.
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Reshape row by row: ic runs across the columns of each row, so for a 2 x 3 range
                // rc_multi[0..2] fill row 0 and rc_multi[3..5] fill row 1.
                CellValue[,] myArray = new CellValue[nRows, nCols];
                int ic = 0;
                for (int i = 0; i < nRows; i++)
                {
                    // Each raw double passes through Utils.return_distrib_value to produce the
                    // CellValue stored in the grid.
                    for (int j = 0; j < nCols; j++)
                        myArray[i, j] = Utils.return_distrib_value(rc_multi[ic++]);
                }
                return myArray;
            }
        }

        #endregion //ICustomFunction Members

        /// <summary>
        /// Scalar native entry point: writes one result to rc and returns a status byte; the
        /// optional parameters default to the no-bounds, no-shift call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioError_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioError_Core(out double rc, double mu, double sigma, double nu, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// Array entry point: fills rc with rc_len values in one call, with the same argument order
        /// and status convention as the scalar call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioErrorArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioErrorArray_Core(double[] rc, int rc_len, double mu, double sigma, double nu, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    #endregion

    #region LantarioExponU
    /// <summary>
    /// Same evaluation flow with a single distribution argument, beta, so U sits at index 1 and
    /// extended arguments start after it.
    /// </summary>
    public class LantarioExponU : ICustomFunction, IFunction
    {
        public static int BaseParametersCount = 1;
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioExponU";

        public LantarioExponU()
        {
            // Six slots: beta and U are required, the four optional slots take extended arguments.
            this.functionParameters = new ParameterInfo[] 
                          {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
                          };
        }

        #region ICustomFunction Members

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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Matches the other classes' Evaluate except that only beta is parsed before U.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams df = null;
            //0. retreive parameters and check if they are valid
            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref beta)) return @"Error: beta is not valid";

            double U = -1.0;
            // With one base argument, U exists once the list has two entries; extended parsing
            // needs three or more.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //is parameter missing
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return @"Error: U is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    df = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!df.ReflectDistribBounds()) return df.Error;
                    // A static value short-circuits the native call exactly as in the other
                    // classes.
                    if (df.IsAllowedFixedTwister())
                        if (df.IsStaticValue())
                            return df.GetStaticValue();
                }

            }
            //see what we have to return single value or array of values
            //two steps - first has user defined entire column and entire row be returned
            //second (if the desing interface returns R1C1 reference) check if just few cells are in use
            int nRows = 1, nCols = 1;
            // The cell count from the calling range decides between the scalar and array native
            // calls.
            int outRange = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);
            byte ups = 0;

            //if to return single value
            if (outRange == 1)
            {
                double rc_single = 0.0;
                if (df == null)
                    ups = LantarioExpon_Core(out rc_single, beta, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioExpon_Core(out rc_single, beta, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                // A zero status returns the text from this class's own shared error_buffer.
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);
                //for unbound distribution just return infinity
                if (rc_single == double.MaxValue) return Utils.INFINITE_POSITIVE;
                // Sentinel extremes from the core map to the Utils infinity markers rather than
                // being shown as numbers.
                if (rc_single == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc_single)) return Utils.INFINITE_ALL;
                return rc_single;
            }
            else   //array function lopps in column miror mode
            {
                double[] rc_multi = new double[outRange];
                if (df == null)
                    ups = LantarioExponArray_Core(rc_multi, outRange, beta, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    // Shift is forwarded only when UseShiftValue is set, as in the scalar branch.
                    ups = LantarioExponArray_Core(rc_multi, outRange, beta, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Row-major reshape: ic advances along each row before moving down, consuming
                // rc_multi in order.
                CellValue[,] myArray = new CellValue[nRows, nCols];
                int ic = 0;
                for (int i = 0; i < nRows; i++)
                {
                    for (int j = 0; j < nCols; j++)
                        myArray[i, j] = Utils.return_distrib_value(rc_multi[ic++]);
                }
                return myArray;
            }
        }

        #endregion //ICustomFunction Members

        /// <summary>
        /// Scalar native entry point for this distribution; same status-byte and error-buffer
        /// convention as the other classes.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExpon_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExpon_Core(out double rc, double beta, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// Array counterpart writing rc_len values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExponArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExponArray_Core(double[] rc, int rc_len, double beta, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    #endregion

    #region LantarioExtValueMaxU
    /// <summary>
    /// Same flow with two distribution arguments, a and b, so U sits at index 2.
    /// </summary>
    public class LantarioExtValueMaxU : ICustomFunction, IFunction
    {
        public static int BaseParametersCount = 2;
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioExtValueMaxU";

        public LantarioExtValueMaxU()
        {
            // Seven slots: a, b and U are required, four optional slots take extended arguments.
            this.functionParameters = new ParameterInfo[] 
                          {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
                          };
        }

        #region ICustomFunction Members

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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Parses a and b, then U and the extended arguments, following the same order as the other
        /// classes.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams df = null;
            //0. retreive parameters and check if they are valid
            double a = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref a)) return @"Error: a is not valid";

            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref b)) return @"Error: b is not valid";

            double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //is parameter missing
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return @"Error: U is not valid";

                // For example four arguments give 4 > 3, so the fourth one onwards goes to
                // CDistrExtendedParams.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    df = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!df.ReflectDistribBounds()) return df.Error;
                    if (df.IsAllowedFixedTwister())
                        if (df.IsStaticValue())
                            return df.GetStaticValue();
                }

            }
            //see what we have to return single value or array of values
            //two steps - first has user defined entire column and entire row be returned
            //second (if the desing interface returns R1C1 reference) check if just few cells are in use
            int nRows = 1, nCols = 1;
            // The cell count from the calling range picks the scalar or array call below.
            int outRange = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);
            byte ups = 0;

            //if to return single value
            if (outRange == 1)
            {
                double rc_single = 0.0;
                if (df == null)
                    ups = LantarioExtValueMax_Core(out rc_single, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioExtValueMax_Core(out rc_single, a, b, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                // A zero status returns the core's error text in place of a value.
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);
                //for unbound distribution just return infinity
                if (rc_single == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc_single == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc_single)) return Utils.INFINITE_ALL;
                return rc_single;
            }
            else   //array function lopps in column miror mode
            {
                // Flat result buffer for the array core, one entry per output cell.
                double[] rc_multi = new double[outRange];
                if (df == null)
                    ups = LantarioExtValueMaxArray_Core(rc_multi, outRange, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioExtValueMaxArray_Core(rc_multi, outRange, a, b, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Rows are filled in order, each row taking the next nCols values from rc_multi.
                CellValue[,] myArray = new CellValue[nRows, nCols];
                int ic = 0;
                for (int i = 0; i < nRows; i++)
                {
                    for (int j = 0; j < nCols; j++)
                        myArray[i, j] = Utils.return_distrib_value(rc_multi[ic++]);
                }
                return myArray;
            }
        }

        #endregion //ICustomFunction Members

        /// <summary>
        /// Scalar native entry point taking a and b before U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExtValueMax_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMax_Core(out double rc, double a, double b, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// Array entry point with the same arguments plus the output buffer and its length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExtValueMaxArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMaxArray_Core(double[] rc, int rc_len, double a, double b, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    #endregion

    #region LantarioExtValueMinU
    /// <summary>
    /// Same flow as the maximum variant, with the same a and b arguments and U at index 2.
    /// </summary>
    public class LantarioExtValueMinU : ICustomFunction, IFunction
    {
        public static int BaseParametersCount = 2;
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioExtValueMinU";

        public LantarioExtValueMinU()
        {
            // Seven slots: a, b and U are required, four optional slots take extended arguments.
            this.functionParameters = new ParameterInfo[] 
                          {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false}, 
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                           new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
                          };
        }

        #region ICustomFunction Members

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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        /// <summary>
        /// Only the native entry points differ from the maximum variant; parsing and output
        /// handling are the same.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams df = null;
            //0. retreive parameters and check if they are valid
            double a = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref a)) return @"Error: a is not valid";

            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref b)) return @"Error: b is not valid";

            double U = -1.0;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //is parameter missing
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) return @"Error: U is not valid";

                // Extended arguments are parsed only when something follows U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    df = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!df.ReflectDistribBounds()) return df.Error;
                    if (df.IsAllowedFixedTwister())
                        if (df.IsStaticValue())
                            return df.GetStaticValue();
                }

            }
            //see what we have to return single value or array of values
            //two steps - first has user defined entire column and entire row be returned
            //second (if the desing interface returns R1C1 reference) check if just few cells are in use
            int nRows = 1, nCols = 1;
            // The cell count from the calling range picks the scalar or array call below.
            int outRange = Utils.GetOutputCellsCount(out nRows, out nCols, ref context);
            byte ups = 0;

            //if to return single value
            if (outRange == 1)
            {
                double rc_single = 0.0;
                if (df == null)
                    ups = LantarioExtValueMin_Core(out rc_single, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioExtValueMin_Core(out rc_single, a, b, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                // A zero status returns the text the core wrote into this class's shared
                // error_buffer.
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);
                //for unbound distribution just return infinity
                if (rc_single == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc_single == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc_single)) return Utils.INFINITE_ALL;
                return rc_single;
            }
            else   //array function lopps in column miror mode
            {
                // Flat result buffer for the array core, one entry per output cell.
                double[] rc_multi = new double[outRange];
                if (df == null)
                    ups = LantarioExtValueMinArray_Core(rc_multi, outRange, a, b, ref U, null, null, null, null, -1, error_buffer);
                else
                {
                    ups = LantarioExtValueMinArray_Core(rc_multi, outRange, a, b, ref U, df.pBoundsMode, df.pMin, df.pMax, df.UseShiftValue ? df.pShift : null, -1, error_buffer);
                    df = null;
                }
                if (ups == 0) return Utils.ReturnErrorStr(ref error_buffer);

                // Row-major reshape identical to the other classes.
                CellValue[,] myArray = new CellValue[nRows, nCols];
                int ic = 0;
                for (int i = 0; i < nRows; i++)
                {
                    for (int j = 0; j < nCols; j++)
                        myArray[i, j] = Utils.return_distrib_value(rc_multi[ic++]);
                }
                return myArray;
            }
        }

        #endregion //ICustomFunction Members

        /// <summary>
        /// Scalar native entry point taking a and b before U.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExtValueMin_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMin_Core(out double rc, double a, double b, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// Array entry point writing rc_len values into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioExtValueMinArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMinArray_Core(double[] rc, int rc_len, double a, double b, ref double U,
           int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
           byte[] error_bufer = null);

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    #endregion

}
