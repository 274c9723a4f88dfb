/*
 * Spreadsheet function LantarioSpliceU that reads a low and a high distribution expression, a
 * splice point, an optional U and optional bound settings, and gets values from
 * ModelRisk_CoreForLIB.dll. When the formula fills one cell, it calls LantarioSplice_LIBCore for a
 * single double and maps double.MaxValue, double.MinValue and infinities to the Utils.INFINITE_*
 * values. When it fills several cells, it calls LantarioSplice_Array_LIBCore once for all of them
 * and converts each value through Utils.return_distrib_value. Bound settings come from a
 * CDistrExtendedParams, which can also supply a static value that is returned without any core
 * call. Core failures (return 0) become the text in the class-wide static error_buffer.
 */
namespace CyvaTra
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.InteropServices;

    // Import spreadsheet-related classes and interfaces.
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;

    // Inherit from the "ICustomFunction" interface.
    public class LantarioSpliceU : ICustomFunction
    {

        // Declare the name of your function.
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSpliceU";
        ///////////////////////////////////////////////////////////
        public LantarioSpliceU()
        {
            // Low distribution, high distribution and splice point are required
            // (BaseParametersCount is 3); U and two further values are optional.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        /////////////////////////////////////////////////////////
        //call LantarioSplice_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioSplice_LIBCore")]
        public static extern byte LantarioSplice_LIBCore(out double rc, string lpstrLowDistribution,
                                                          string lpstrHighDistribution,
                                                          double SplicePoint,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pU,
                                                          [Optional, DefaultParameterValue((Object)null)] int[] pBoundsMode,
                                                          [Optional,DefaultParameterValue((Object)null)] double[] pMin,
                                                          [Optional,DefaultParameterValue((Object)null)] double[] pMax,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pShiftValue, [Optional, DefaultParameterValue((Object)(-1))] int idTwister, 
                                                          [Optional, DefaultParameterValue((Object)null)] byte[] error_bufer);
        //call LantarioSplice_Array_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioSplice_Array_LIBCore")]
        public static extern byte LantarioSplice_Array_LIBCore(double[] rc, int rc_len, string lpstrLowDistribution,
                                                          string lpstrHighDistribution,
                                                          double SplicePoint,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pU,
                                                          [Optional, DefaultParameterValue((Object)null)] int[] pBoundsMode,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pMin,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pMax,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pShiftValue, [Optional, DefaultParameterValue((Object)(-1))] int idTwister, [Optional, DefaultParameterValue((Object)null)] byte[] error_bufer);
        ////////////////////////////////////////////////////////////
        public string Name
        { get { return functionName; } }
        /////////////////////////////////////////////////////////////
        // Init array of parameter descriptions to use during function evaluation.
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        // Specify the return type.
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        // Specify whether your function is volatile.
        bool IFunction.Volatile
        {
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext = null;
            //Low Distribution
            string lpstrLowDistribution = "";
            // Each distribution argument must give a distribution expression string; the low one
            // is checked first.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out lpstrLowDistribution))
                return "Error: Low Distribution is not valid";
            //High Distribuiton
            string lpstrHighDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrHighDistribution))
                return "Error: High Distribution is not valid";
            //SplicePoint
            double SplicePoint = 0.0;
            // The splice point must coerce to a double, or evaluation stops here.
            if (!Utils.coerce_to_double(parameters[2], ref SplicePoint))
                return "Error: SplicePoint is not valid";
            //U
            double U = -1;
            //BoundsMode
            if (parameters.Count > LantarioSpliceU.BaseParametersCount)
            {
                // U, at index BaseParametersCount, keeps -1 when absent or missing; a present
                // value that cannot be coerced to a double stops evaluation.
                if (!Utils.param_is_missing(parameters[LantarioSpliceU.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioSpliceU.BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // Bound settings are read only when at least five arguments are present.
                // CDistrExtendedParams receives the whole list and the base index, and a false
                // ReflectDistribBounds returns its Error text.
                if (parameters.Count > LantarioSpliceU.BaseParametersCount + 1)
                {
                    ext = new CDistrExtendedParams(parameters, LantarioSpliceU.BaseParametersCount, false);
                    // After bounds are applied, if ext allows a fixed twister and holds a static
                    // value, that value is returned at once, before the output range is measured
                    // or the core is called.
                    if (!ext.ReflectDistribBounds()) 
                        return ext.Error;
                    //one static can return
                    if (ext.IsAllowedFixedTwister())
                        if(ext.IsStaticValue())
                            return ext.GetStaticValue();
                }
            }

            //output cells count
            int rows = 1, cols = 1;
            // Measured only after the static shortcut. output_cells_count chooses between the
            // single-value and the array core call, and rows and cols lay out the array result.
            int output_cells_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            //splice call
            double[] pU=new double[] {U};
            // rc is set by whichever core call runs, and each path checks it before using its
            // result.
            byte rc = 0;
            // One output cell: the scalar entry point writes one double through its out parameter.
            if (output_cells_count == 1)
            {
                double result = 0;//c# out double
                if (ext == null)
                {
                    // Without ext, bounds mode, min, max and shift are all null; idTwister is -1
                    // in every call in this method.
                    rc = LantarioSplice_LIBCore(out result, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pU, null, null, null, null, -1, LantarioSpliceU.error_buffer);
                }
                else
                {
                    // The shift goes in only when ext.UseShiftValue is true.
                    rc = LantarioSplice_LIBCore(out result, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pU,
                    ext.pBoundsMode, ext.pMin, ext.pMax, ext.UseShiftValue ? ext.pShift : null, -1, LantarioSpliceU.error_buffer);
                    ext = null;
                }
                //release array
                pU = null;
                //result
                if (rc == 0)
                {
                    // Zero means failure; the message is the text the core wrote into the shared
                    // static error_buffer.
                    return Utils.ReturnErrorStr(ref LantarioSpliceU.error_buffer);
                }
                else if (result == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (result == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL; 

                // Reached only after success when the value is finite and is neither
                // double.MaxValue nor double.MinValue, since those are turned into
                // Utils.INFINITE_* values above.
                return result;
            }
            else
            {
                //array result returned
                double[] result = new double[output_cells_count];//c# out double[]
                // Several output cells: result has one slot per cell, and the array entry point
                // fills all of them in one call with the same U, splice point and bounds.
                if (ext == null)
                {
                    rc = LantarioSplice_Array_LIBCore(result, output_cells_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pU, null, null, null, null, -1, LantarioSpliceU.error_buffer);
                }
                else
                {
                    rc = LantarioSplice_Array_LIBCore(result, output_cells_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pU,
                    ext.pBoundsMode, ext.pMin, ext.pMax, ext.UseShiftValue ? ext.pShift : null, -1, LantarioSpliceU.error_buffer);
                    ext = null;
                }
                //release array
                pU = null;
                // The same failure check as the scalar path, but with no MaxValue, MinValue or
                // infinity mapping at this level; each cell goes through
                // Utils.return_distrib_value instead.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref LantarioSpliceU.error_buffer);
                }
                //return distributional array
                CellValue[,] retCellValues = new CellValue[rows, cols];
                int k = 0;
                // k runs across the range row by row, so in a 3x2 range cell (2,1) receives
                // result[5].
                for (int ir = 0; ir < rows; ir++)
                {
                    for (int ic = 0; ic < cols; ic++)
                        retCellValues[ir, ic] = Utils.return_distrib_value(result[k++]);
                }
                // The 2-D array fills the calling range, one value per cell.
                return retCellValues;
            }
        }
        // Set an external function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // Name returns the same field, so lookup by name does not depend on the culture passed
            // in.
            return functionName;
        }
        ////////////////////////////////////////////////////
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        //base parameter count
        public static int BaseParametersCount=3;
    }
}
