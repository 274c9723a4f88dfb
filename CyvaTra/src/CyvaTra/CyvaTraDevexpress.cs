/*
 * Registers spreadsheet custom functions that fit discrete distributions to a row or column of
 * numbers by calling a native fitting library. Five of the classes share one flow. Evaluate checks
 * that the formula occupies a single cell and flattens the first argument into a double array. It
 * rejects data shorter than rc_len, reads bounds and an optional uncertainty flag, and calls the
 * native core once for point estimates and, if asked, a second time for uncertainty values. It
 * then hands both arrays to Utils.ReturnDistributionFitObject. LantarioBernoulliFitP instead
 * spills its fitted values into a one-dimensional output range, and every failing step returns an
 * error string in place of a result.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;
using System.Threading;
using DevExpress.Spreadsheet;
using System.Collections;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function returning a fit object with three fitted values (rc_len = 3) to its
    /// single calling cell. Instances share only the static rc_len and error_buffer.
    /// </summary>
    public class LantarioZTDelaporteFitObject : ICustomFunction
    {
        /// <summary>
        /// Argument metadata built once in the constructor and exposed through
        /// IFunction.Parameters; the engine maps formula arguments onto parameters[0..3] in this
        /// order.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTDelaporteFitObject";

        /// <summary>
        /// Native fitting entry point that writes rc_len values into rc. Callers pass uncertainty 0
        /// for the first call and 1 for the second, and forward cMin and cMax from Utils. Arguments
        /// they omit take the defaults shown, so Shift, UseStartValues and StartVal reach native
        /// code as null pointers. A return of 1 is treated as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTDelaporteFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        public string Name => functionName;

        public LantarioZTDelaporteFitObject()
        {
            // The first argument is required and accepts a cell reference or an array constant;
            // the other three are optional values. ConvertEmptyValueToZero = false stops blank
            // cells from being handed over as 0.
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
        /// Volatile means the engine re-evaluates this formula on every recalculation, so each
        /// recalculation reruns the native fit, plus the uncertainty pass when requested.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns either an error string or the value built by Utils.ReturnDistributionFitObject;
        /// checks run in order and the first failure ends evaluation before any later native call.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            String strRef;
            int outputRows = 0, outputCols = 0;
            // Reads the calling range from the context. strRef names it and later labels the fit
            // object, outputRows and outputCols give its shape, and the return value is its cell
            // count.
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            // A fit object lives in one cell, so a formula entered across, say, a 2x1 range gets
            // only this message.
            if (outputCount != 1)
                return "Error: Please select 1 cell";

            Double[] dataArray;
            int data_len;
            // Flattens the first argument into dataArray with data_len entries; a false return
            // ends evaluation with an error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // At least as many observations as fitted values are required: with rc_len = 3, a
                // two-value range is rejected before any native call.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                Double cMin, cMax;
                // The bounds come from Utils rather than from formula arguments and go unchanged
                // to both native calls, so point estimates and uncertainty values use the same
                // bounds.
                Utils.CheckTruncData(out cMin, out cMax);

                // Defaults to false, so a formula with only the data argument gets point estimates
                // alone.
                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    // The flag changes only through ref; a false return means the second argument
                    // could not be read as a boolean.
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                // A fresh buffer is created on every evaluation, sized by rc_len, and native code
                // fills it.
                Double[] rc = new Double[rc_len];
                byte bRes = LantarioZTDelaporteFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { 0 }, cMin, cMax);
                // Any byte other than 1 counts as failure; the message comes from
                // Utils.GetFitCoreError and rc is discarded.
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    // Stays null unless uncertainty was requested, and ReturnDistributionFitObject
                    // receives that null.
                    Double[] drc = null;
                    if (bUncertaintyParameter)
                    {
                        drc = new Double[rc_len];
                        // Second pass over the same data and bounds with uncertainty 1 into a
                        // separate buffer, so rc keeps the point estimates.
                        bRes = LantarioZTDelaporteFitP_Core(drc, rc_len, dataArray, data_len, new Int32[] { 1 }, cMin, cMax);
                        if (bRes != 1)
                        {
                            return Utils.GetFitCoreError();
                        }
                    }

                    // Packs the range reference, the distribution label, both result arrays and
                    // the source data into the cell's value. The label drops the "FitObject"
                    // suffix of the function name.
                    return Utils.ReturnDistributionFitObject(strRef, "LantarioZTDelaporte", rc, drc, rc_len, dataArray, data_len);
                }
            }
        }

        /// <summary>
        /// Returns the same name for every culture, matching Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Number of fitted values; sets the size of rc and drc and the minimum data length. It is
        /// public, static and not readonly, so a change anywhere affects every instance.
        /// </summary>
        public static int rc_len = 3;
    }

    /// <summary>
    /// Same flow as LantarioZTDelaporteFitObject but with one fitted value (rc_len = 1). Results
    /// are labelled "LantarioZTGeometric".
    /// </summary>
    public class LantarioZTGeometricFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTGeometricFitObject";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTGeometricFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        public string Name => functionName;

        public LantarioZTGeometricFitObject()
        {
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
            String strRef;
            int outputRows = 0, outputCols = 0;
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            if (outputCount != 1)
                return "Error: Please select 1 cell";

            Double[] dataArray;
            int data_len;
            // Flattens the data argument; a false return ends evaluation with an error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // With rc_len = 1, this check fails only when data_len is 0.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                Double cMin, cMax;
                // The same bounds feed both native calls.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                Double[] rc = new Double[rc_len];
                // Point-estimate pass, with uncertainty 0.
                byte bRes = LantarioZTGeometricFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { 0 }, cMin, cMax);
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    Double[] drc = null;
                    if (bUncertaintyParameter)
                    {
                        drc = new Double[rc_len];
                        // Uncertainty pass into its own buffer; a failure here discards the point
                        // estimates already in rc.
                        bRes = LantarioZTGeometricFitP_Core(drc, rc_len, dataArray, data_len, new Int32[] { 1 }, cMin, cMax);
                        if (bRes != 1)
                        {
                            return Utils.GetFitCoreError();
                        }
                    }

                    // drc is null here unless the uncertainty flag was true.
                    return Utils.ReturnDistributionFitObject(strRef, "LantarioZTGeometric", rc, drc, rc_len, dataArray, data_len);
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// One fitted value, so a single observation passes the length check.
        /// </summary>
        public static int rc_len = 1;
    }

    /// <summary>
    /// Same flow as the other fit-object classes, with two fitted values (rc_len = 2). Results are
    /// labelled "LantarioZTNegBin".
    /// </summary>
    public class LantarioZTNegBinFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTNegBinFitObject";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTNegBinFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        public string Name => functionName;

        public LantarioZTNegBinFitObject()
        {
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
            String strRef;
            int outputRows = 0, outputCols = 0;
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            if (outputCount != 1)
                return "Error: Please select 1 cell";

            Double[] dataArray;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // With rc_len = 2, a single-value range is rejected here.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                Double cMin, cMax;
                // The same bounds feed both native calls.
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                Double[] rc = new Double[rc_len];
                // Point-estimate pass, with uncertainty 0, filling both entries of rc.
                byte bRes = LantarioZTNegBinFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { 0 }, cMin, cMax);
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    Double[] drc = null;
                    if (bUncertaintyParameter)
                    {
                        drc = new Double[rc_len];
                        // Uncertainty pass with the same data and bounds, writing two values into
                        // drc.
                        bRes = LantarioZTNegBinFitP_Core(drc, rc_len, dataArray, data_len, new Int32[] { 1 }, cMin, cMax);
                        if (bRes != 1)
                        {
                            return Utils.GetFitCoreError();
                        }
                    }

                    // The fit object carries both rc and drc, or rc with a null drc.
                    return Utils.ReturnDistributionFitObject(strRef, "LantarioZTNegBin", rc, drc, rc_len, dataArray, data_len);
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two fitted values; sets the buffer sizes and the minimum of two observations.
        /// </summary>
        public static int rc_len = 2;
    }

    /// <summary>
    /// Same flow as the other fit-object classes, with one fitted value (rc_len = 1). Results are
    /// labelled "LantarioZTPoisson".
    /// </summary>
    public class LantarioZTPoissonFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTPoissonFitObject";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPoissonFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        public string Name => functionName;

        public LantarioZTPoissonFitObject()
        {
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
            String strRef;
            int outputRows = 0, outputCols = 0;
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            if (outputCount != 1)
                return "Error: Please select 1 cell";

            Double[] dataArray;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // Only an empty data array fails here while rc_len is 1.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                Double cMin, cMax;
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                Double[] rc = new Double[rc_len];
                // Point-estimate pass, with uncertainty 0.
                byte bRes = LantarioZTPoissonFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { 0 }, cMin, cMax);
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    Double[] drc = null;
                    if (bUncertaintyParameter)
                    {
                        drc = new Double[rc_len];
                        // Uncertainty pass, run only when the second argument is true.
                        bRes = LantarioZTPoissonFitP_Core(drc, rc_len, dataArray, data_len, new Int32[] { 1 }, cMin, cMax);
                        if (bRes != 1)
                        {
                            return Utils.GetFitCoreError();
                        }
                    }

                    // Builds the fit object labelled "LantarioZTPoisson" from the calling range
                    // reference.
                    return Utils.ReturnDistributionFitObject(strRef, "LantarioZTPoisson", rc, drc, rc_len, dataArray, data_len);
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// One fitted value.
        /// </summary>
        public static int rc_len = 1;
    }

    /// <summary>
    /// Same flow as the other fit-object classes, with two fitted values (rc_len = 2). Results are
    /// labelled "LantarioZTPolya".
    /// </summary>
    public class LantarioZTPolyaFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioZTPolyaFitObject";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZTPolyaFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        public string Name => functionName;

        public LantarioZTPolyaFitObject()
        {
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
            String strRef;
            int outputRows = 0, outputCols = 0;
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            if (outputCount != 1)
                return "Error: Please select 1 cell";

            Double[] dataArray;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // With rc_len = 2, at least two observations are needed.
                if (data_len < rc_len)
                    return "Error: The size of the input array should be more or equal to the number of estimated parameters.";

                Double cMin, cMax;
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                Double[] rc = new Double[rc_len];
                // Point-estimate pass, with uncertainty 0.
                byte bRes = LantarioZTPolyaFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { 0 }, cMin, cMax);
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    Double[] drc = null;
                    if (bUncertaintyParameter)
                    {
                        drc = new Double[rc_len];
                        // Uncertainty pass into drc; if it fails, no fit object is returned at
                        // all.
                        bRes = LantarioZTPolyaFitP_Core(drc, rc_len, dataArray, data_len, new Int32[] { 1 }, cMin, cMax);
                        if (bRes != 1)
                        {
                            return Utils.GetFitCoreError();
                        }
                    }

                    // Builds the fit object labelled "LantarioZTPolya".
                    return Utils.ReturnDistributionFitObject(strRef, "LantarioZTPolya", rc, drc, rc_len, dataArray, data_len);
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Two fitted values.
        /// </summary>
        public static int rc_len = 2;
    }

    /// <summary>
    /// Unlike the fit-object classes, writes fitted values straight into the calling range and
    /// makes a single native call. Its first argument is declared as ParameterType.Array without
    /// the Reference flag.
    /// </summary>
    public class LantarioBernoulliFitP : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioBernoulliFitP";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliFitP_Core(double[] rc, Int32 rc_len, double[] data, Int32 data_len, Int32[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);

        /// <summary>
        /// Overload of the same native export with another parameter list: a scalar out result, mu,
        /// sigma and optional arrays. C# binds a call to it only when the arguments match, and
        /// Evaluate uses the array-based form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliFitP_Core(out double rc, double[] x, Int32 x_count, double mu,
                                                          double sigma, Int32[] pCumulative = null,
                                                          Int32[] pBoundsMode = null, double[] pMin = null,
                                                          double[] pMax = null, double[] pShiftValue = null,
                                                          byte[] error_bufer = null);

        public string Name => functionName;

        public LantarioBernoulliFitP()
        {
            // The data argument accepts an array only; the three optional values mirror the other
            // classes.
            functionParameters = new ParameterInfo[] {   new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                          new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } };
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
            String strRef;
            int outputRows = 0, outputCols = 0;
            int outputCount = Utils.GetOutputCellsCount(out strRef, out outputRows, out outputCols, ref context);

            // Rejects only when both dimensions exceed 1. A 1x4 or 4x1 range passes, while a 2x3
            // range gets this message, and the cell count itself is not checked.
            if (outputCols != 1 && outputRows != 1)
                return "Output CellRange must be one-dimensional";

            Double[] dataArray;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out dataArray, out data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            else
            {
                // Resets the shared static rc_len to 1 before it sizes rc, so a value set
                // elsewhere does not carry into this fit.
                rc_len = 1;

                Double cMin, cMax;
                Utils.CheckTruncData(out cMin, out cMax);

                bool bUncertaintyParameter = false;
                if (parameters.Count > 1)
                {
                    if (!Utils.GetDefaultArgBool(parameters[1], ref bUncertaintyParameter))
                        return "Error: Uncertainty must boolean";
                }

                Double[] rc = new Double[rc_len];
                // One native call. The uncertainty flag goes straight into the uncertainty array,
                // so when true the core runs with 1 in place of 0 instead of in addition to it.
                byte bRes = LantarioBernoulliFitP_Core(rc, rc_len, dataArray, data_len, new Int32[] { bUncertaintyParameter ? 1 : 0 }, cMin, cMax);
                if (bRes != 1)
                {
                    return Utils.GetFitCoreError();
                }
                else
                {
                    // Result matrix shaped like the calling range.
                    CellValue[,] outputArray = new CellValue[outputRows, outputCols];
                    int counter = 0;
                    // Fills the matrix row by row and returns as soon as rc_len values are copied.
                    // With rc_len = 1 and a 1x3 range, only [0,0] receives rc[0] and the other two
                    // elements stay unassigned.
                    for (int r = 0; r < outputRows; r++)
                        for (int c = 0; c < outputCols; c++)
                        {
                            outputArray[r, c] = rc[counter++];
                            if (counter == rc_len)
                                return outputArray;
                        }
                    // Reached only if the loops finish before rc_len values are copied, that is,
                    // when the range holds fewer cells than rc_len.
                    return outputArray;
                }
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Initial value; Evaluate also sets it to 1 on each call.
        /// </summary>
        public static int rc_len = 1;
    }
}
