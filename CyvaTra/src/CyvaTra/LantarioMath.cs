/*
 * Exposes distribution statistics as DevExpress Spreadsheet custom functions. Each one reads a
 * distribution expression from its first argument, passes it to a native routine in
 * ModelRisk_CoreForLIB.dll and turns the result into a cell value. Each Evaluate validates that
 * argument with Utils.GetDistributionExpressionOnly, then makes the native call, which fills a
 * double or a four-slot stats array and returns a byte status. A zero status turns that class's
 * static error_buffer into returned text through Utils.ReturnErrorStr. The mean, moments,
 * skewness, standard deviation, variance and raw-moment classes all call LantarioMoments_LIBCore
 * with idTwister -1 and use slots of its output, and most classes replace sentinel results such as
 * Double.MaxValue, or values flagged by Utils.is_infinity, with text like "Infinity" or
 * "Undefined".
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Linq;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    #region ModelRisk_CoreForLIB.dll mean functions

    /// <summary>
    /// Returns the first of the four values from LantarioMoments_LIBCore as a single cell result,
    /// or text when the call fails or the value is a sentinel.
    /// </summary>
    public class LantarioMean : ICustomFunction
    {
        /// <summary>
        /// Used both by Name and by GetName for every culture, so the formula name is the same in
        /// all locales.
        /// </summary>
        string functionName = "LantarioMean";
        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this class; the
        /// native routine writes its message here on failure and ReturnErrorStr reads it back. Its
        /// size comes from Utils.ERROR_BUFFERS_SIZE.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes four values into stats (mean, variance, skewness, kurtosis, as labelled by
        /// LantarioMoments) and returns 0 on failure. The stats array must hold at least four
        /// doubles.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] stats, string Distr, int idTwister, byte[] error_buffer);

        public LantarioMean()
        {
            // One required argument, the distribution; ConvertEmptyValueToZero is false so an
            // empty cell reaches Evaluate as empty instead of being turned into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        /// <summary>
        /// The name the function is registered and called under in formulas.
        /// </summary>
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// A Reference return type lets Evaluate hand back either a number or an explanatory
        /// string.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        /// <summary>
        /// Marked non-volatile, so the spreadsheet recalculates it when its inputs change rather
        /// than on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Steps run in order: extract the expression, fill stats, check the status byte, then test
        /// stats[0]. The Double.MaxValue test runs before is_infinity, so a MaxValue mean gives
        /// "Infinity" whatever is_infinity would say about it.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            // An invalid expression stops here with fixed text, before any native call and before
            // error_buffer is touched.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            // Sized to the four values the native routine writes.
            double[] stats = new double[4];
            // idTwister is passed as -1 here, as in every other LantarioMoments_LIBCore call in
            // this file.
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                // A zero status means the native side failed and left its message in error_buffer;
                // stats is not read in that case.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double mean = stats[0];
            if (mean == Double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(mean))
            {
                return "Undefined";
            }
            // The double converts implicitly to a ParameterValue.
            return mean;
        }

        /// <summary>
        /// Ignores the culture and returns the same name as Name.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }


    #endregion

    #region ModelRisk_CoreForLIB.dll meanExcess functions
    /// <summary>
    /// Wraps LantarioMeanExcessP_LIBCore: takes a distribution, a probability threshold and an
    /// optional XMax, and returns the single double the native routine writes to rc.
    /// </summary>
    public class LantarioMeanExcessP : ICustomFunction
    {
        string functionName = "LantarioMeanExcessP";
        /// <summary>
        /// Its own static buffer, separate from the other classes' buffers but shared by all calls
        /// of this one.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns 0 on failure, in which case rc is not read and error_buffer holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMeanExcessP_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMeanExcessP_LIBCore(out double rc, string Distr, double Pthreshold, double XMax, byte[] error_buffer);

        public LantarioMeanExcessP()
        {
            // Two required arguments and a third optional one; Evaluate checks parameters.Count()
            // to see whether XMax was supplied.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            // The distribution is validated first, so a bad threshold is only reported once the
            // distribution has been accepted.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            // NaN is only a starting value here; coerce_to_double must succeed or the function
            // returns before Pthreshold is used.
            double Pthreshold = double.NaN;
            if (!Utils.coerce_to_double(parameters[1], ref Pthreshold))
            {
                return "Error: Pthreshold must be a value.";
            }

            // XMax stays NaN when the third argument is omitted, and that NaN is what the native
            // routine receives; for example, a call with just a distribution and 0.9 gives
            // parameters.Count() of 2, so the native routine gets NaN for XMax.
            double XMax = double.NaN;
            if (parameters.Count() > 2)
            {
                // XMax is read with GetDefaultArgDouble rather than coerce_to_double, the helper
                // used for the required threshold; a false result returns the error text below.
                if (!Utils.GetDefaultArgDouble(parameters[2], ref XMax))
                {
                    return "Error: XMax must be a value.";
                }
            }


            double rc;
            // The result is returned as is: unlike the moment-based functions, no sentinel or
            // infinity check is applied to rc.
            if (LantarioMeanExcessP_LIBCore(out rc, DistrExp, Pthreshold, XMax, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return rc;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    /// <summary>
    /// Same as LantarioMeanExcessP, but the threshold is a value of x rather than a probability.
    /// </summary>
    public class LantarioMeanExcessX : ICustomFunction
    {
        string functionName = "LantarioMeanExcessX";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMeanExcessX_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMeanExcessX_LIBCore(out double rc, string Distr, double Xthreshold, double XMax, byte[] error_buffer);

        public LantarioMeanExcessX()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double Xthreshold = double.NaN;
            // Xthreshold is read with the same coercion as Pthreshold in LantarioMeanExcessP; only
            // the error text and the native entry point differ.
            if (!Utils.coerce_to_double(parameters[1], ref Xthreshold))
            {
                return "Error: Xthreshold must be a value.";
            }

            double XMax = double.NaN;
            // Same optional-argument rule as LantarioMeanExcessP: with only two arguments, XMax is
            // passed as NaN.
            if (parameters.Count() > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref XMax))
                {
                    return "Error: XMax must be a value.";
                }
            }


            double rc;
            // rc is returned unchecked, as in LantarioMeanExcessP.
            if (LantarioMeanExcessX_LIBCore(out rc, DistrExp, Xthreshold, XMax, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return rc;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
    #endregion ModelRisk_CoreForLIB.dll meanExcess functions

    #region ModelRisk_CoreForLIB.dll minMaxMoments functions

    /// <summary>
    /// Returns the value LantarioMin_LIBCore reports for a distribution, mapping the two extreme
    /// doubles to signed infinity text.
    /// </summary>
    public class LantarioMin : ICustomFunction
    {
        string functionName = "LantarioMin";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Writes a single double to the out parameter and returns 0 on failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMin_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMin_LIBCore(out double rc, string Distr, byte[] error_buffer);

        public LantarioMin()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double min;
            if (LantarioMin_LIBCore(out min, DistrExp, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Double.MaxValue and Double.MinValue act as signed markers: MaxValue gives
            // "+Infinity" and MinValue, the most negative double, gives "-Infinity".
            if (min == Double.MaxValue)
            {
                return "+Infinity";
            }
            if (min == Double.MinValue)
            {
                return "-Infinity";
            }
            // Only reached when neither marker matched; an is_infinity result then gives unsigned
            // "Infinity" text.
            if (Utils.is_infinity(min))
            {
                return "Infinity";
            }

            return min;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    #endregion ModelRisk_CoreForLIB.dll minMaxMoments functions

    #region ModelRisk_CoreForLIB.dll moments functions

    /// <summary>
    /// Array function that writes mean, variance, skewness and kurtosis, with or without labels,
    /// into the range the formula occupies; the shape of that range decides the layout.
    /// </summary>
    public class LantarioMoments : ICustomFunction
    {
        string functionName = "LantarioMoments";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] stats, string Distr, int idTwister, byte[] error_buffer);

        public LantarioMoments()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// The Array return type lets the result fill a multi-cell range instead of one cell.
        /// </summary>
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowCount = 0;
            int colCount = 0;
            // GetOutputCellsCount reads the size of the formula's output range from context into
            // rowCount and colCount.
            int numOutputs = Utils.GetOutputCellsCount(out rowCount, out colCount, ref context);

            int outputSize;
            int varyingSize;
            // outputSize is the longer side and varyingSize the shorter. A square range falls to
            // the else branch, so a 2x2 range gives 2 for both. Example: 2 rows by 4 columns gives
            // outputSize 4 and varyingSize 2.
            if (rowCount > colCount)
            {
                outputSize = rowCount;
                varyingSize = colCount;
            }
            else
            {
                outputSize = colCount;
                varyingSize = rowCount;
            }
            // Because && binds tighter than ||, the test rejects any range whose long side is not
            // 4 or whose short side is neither 1 nor 2. For example, 4x3 gives varyingSize 3 and
            // is rejected, and 4x4 gives varyingSize 4 and is rejected as well.
            if (outputSize != 4 || varyingSize != 2 && (outputSize != 4 || varyingSize != 1))
                return "Output area must be 2x4(4x2) or 1x4(4x1)";

            string DistrExp = "";
            // The shape check runs before the distribution is parsed, so a wrongly sized range
            // reports the shape error even when the distribution is also invalid.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double[] stats = new double[4];
            // Same native call and -1 argument as LantarioMean, but here all four slots are used.
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The array is indexed [row, column] and matches the size of the output range exactly.
            CellValue[,] outputValues = new CellValue[rowCount, colCount];

            // Tall layout: moment i goes in row i. Labels take column 0 only when there are two
            // columns, and values always take the last column (varyingSize - 1), so a single
            // column holds the values alone.
            if (rowCount > colCount)
            {
                if (varyingSize == 2)
                {
                    outputValues[0, 0] = "Mean";
                    outputValues[1, 0] = "Variance";
                    outputValues[2, 0] = "Skewness";
                    outputValues[3, 0] = "Kurtosis";
                }
                // Each slot is tested with is_infinity only; unlike the single-value functions, no
                // Double.MaxValue check is made, so a MaxValue result is written as a number.
                if (Utils.is_infinity(stats[0]))
                {
                    outputValues[0, varyingSize - 1] = "Undefined";
                }
                else
                {
                    outputValues[0, varyingSize - 1] = stats[0];
                }
                if (Utils.is_infinity(stats[1]))
                {
                    outputValues[1, varyingSize - 1] = "Undefined";
                }
                else
                {
                    outputValues[1, varyingSize - 1] = stats[1];
                }
                if (Utils.is_infinity(stats[2]))
                {
                    outputValues[2, varyingSize - 1] = "Undefined";
                }
                else
                {
                    outputValues[2, varyingSize - 1] = stats[2];
                }
                if (Utils.is_infinity(stats[3]))
                {
                    outputValues[3, varyingSize - 1] = "Undefined";
                }
                else
                {
                    outputValues[3, varyingSize - 1] = stats[3];
                }
            }
            else
            {
                // Wide layout, mirroring the tall one: moment i goes in column i, labels in row 0
                // when there are two rows, and values in the last row.
                if (varyingSize == 2)
                {
                    outputValues[0, 0] = "Mean";
                    outputValues[0, 1] = "Variance";
                    outputValues[0, 2] = "Skewness";
                    outputValues[0, 3] = "Kurtosis";
                }
                // Example: a 1x4 range gives varyingSize 1, so no labels are written and the four
                // values go in row 0, columns 0 to 3.
                if (Utils.is_infinity(stats[0]))
                {
                    outputValues[varyingSize - 1, 0] = "Undefined";
                }
                else
                {
                    outputValues[varyingSize - 1, 0] = stats[0];
                }
                if (Utils.is_infinity(stats[1]))
                {
                    outputValues[varyingSize - 1, 1] = "Undefined";
                }
                else
                {
                    outputValues[varyingSize - 1, 1] = stats[1];
                }
                if (Utils.is_infinity(stats[2]))
                {
                    outputValues[varyingSize - 1, 2] = "Undefined";
                }
                else
                {
                    outputValues[varyingSize - 1, 2] = stats[2];
                }
                if (Utils.is_infinity(stats[3]))
                {
                    outputValues[varyingSize - 1, 3] = "Undefined";
                }
                else
                {
                    outputValues[varyingSize - 1, 3] = stats[3];
                }
            }
            return outputValues;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    /// <summary>
    /// Returns the third of the four values from LantarioMoments_LIBCore as a single result.
    /// </summary>
    public class LantarioSkewness : ICustomFunction
    {
        string functionName = "LantarioSkewness";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Each class declares its own copy of this import, and all of them bind to the same
        /// LantarioMoments_LIBCore entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] stats, string Distr, int idTwister, byte[] error_buffer);

        public LantarioSkewness()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double[] stats = new double[4];
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double skewness = stats[2];
            // Double.MaxValue marks an infinite skewness and is checked before is_infinity, in the
            // same order as LantarioMean.
            if (skewness == Double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(skewness))
            {
                return "Undefined";
            }
            return skewness;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    /// <summary>
    /// Reports the square root of the variance slot from LantarioMoments_LIBCore.
    /// </summary>
    public class LantarioStDev : ICustomFunction
    {
        string functionName = "LantarioStDev";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] stats, string Distr, int idTwister, byte[] error_buffer);

        public LantarioStDev()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double[] stats = new double[4];
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The sentinels are tested on the variance before the root is taken, so "Infinity" and
            // "Undefined" come straight from the variance checks.
            double variance = stats[1];
            if (variance == Double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(variance))
            {
                return "Undefined";
            }
            // Example: a variance of 2.25 returns 1.5.
            return Math.Sqrt(variance);
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    /// <summary>
    /// Returns stats[1], the variance slot, with the same sentinel handling as LantarioStDev but
    /// without the square root.
    /// </summary>
    public class LantarioVariance : ICustomFunction
    {
        string functionName = "LantarioVariance";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] stats, string Distr, int idTwister, byte[] error_buffer);

        public LantarioVariance()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double[] stats = new double[4];
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double variance = stats[1];
            if (variance == Double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(variance))
            {
                return "Undefined";
            }
            return variance;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    #endregion ModelRisk_CoreForLIB.dll moments functions

    #region ModelRisk_CoreForLIB.dll Raw Moments functions

    /// <summary>
    /// Derives raw moments from the central statistics in two native steps and returns the first of
    /// them.
    /// </summary>
    public class LantarioRawMoment1 : ICustomFunction
    {
        string functionName = "LantarioRawMoment1";
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Here the four-slot output is named moments in the signature; it is the same array that
        /// the other classes call stats.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioMoments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMoments_LIBCore(double[] moments, string Distr, int idTwister, byte[] error_buffer);

        /// <summary>
        /// Returns nothing, so there is no status byte to check and error_buffer is not involved in
        /// this step.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "Calc_Raw_Moments_LIBCore", CharSet = CharSet.Unicode)]
        public static extern void Calc_Raw_Moments_LIBCore(double[] moments, double[] stats);

        public LantarioRawMoment1()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        #region ICustomFunction Members
        public string Name { get { return functionName; } }
        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Reference; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string DistrExp = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out DistrExp)) return "Error: Distribution is not valid";

            double[] stats = new double[4];
            if (LantarioMoments_LIBCore(stats, DistrExp, -1, error_buffer) == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            double[] rawMoments = new double[4];
            // The four values filled by LantarioMoments_LIBCore are passed first and rawMoments
            // second, and the code then reads rawMoments[0], so the result is taken from the
            // second array.
            Calc_Raw_Moments_LIBCore(stats, rawMoments);

            // Slot 0 is used as the first raw moment; the same MaxValue-then-is_infinity order as
            // in LantarioMean turns sentinels into text.
            double rawMoment = rawMoments[0];
            if (rawMoment == Double.MaxValue)
            {
                return "Infinity";
            }
            if (Utils.is_infinity(rawMoment))
            {
                return "Undefined";
            }
            return rawMoment;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }

    #endregion ModelRisk_CoreForLIB.dll Raw Moments functions
}
