/*
 * Spreadsheet function LantarioSpliceProb10 that validates, in order, an x array, low and high
 * distribution expressions, a splice point, an optional cumulative flag and optional bound
 * settings. It sends them to LantarioSpliceProb10_LIBCore in ModelRisk_CoreForLIB.dll. The core
 * writes a single double through its out parameter and returns 0 on failure, in which case the
 * text left in the class-wide static error_buffer is returned. Bound settings come from a
 * CDistrExtendedParams that is built only when more than five arguments are given.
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
    public class LantarioSpliceProb10 : ICustomFunction
    {

        // Declare the name of your function.
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Separate formula name with the same arguments as LantarioSpliceProb but a different core
        /// entry point.
        /// </summary>
        string functionName = "LantarioSpliceProb10";
        ///////////////////////////////////////////////////////////
        public LantarioSpliceProb10()
        {
            // x, the two distributions and the splice point are required (BaseParametersCount is
            // 4). The fifth argument is the cumulative flag, and the last two are optional values
            // read by CDistrExtendedParams.
            functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        /////////////////////////////////////////////////////////
        //call LantarioSpliceProb10_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioSpliceProb10_LIBCore")]
        public static extern byte LantarioSpliceProb10_LIBCore(out double rc, double[] x, int x_count,
        string lpstrLowDistribution, string lpstrHighDistribution, double SplicePoint, [Optional,DefaultParameterValue((Object)null)] int[] pCumulative, [Optional, DefaultParameterValue((Object)null)] int[] pBoundsMode, [Optional, DefaultParameterValue((Object)null)] double[] pMin, [Optional, DefaultParameterValue((Object)null)] double[] pMax, [Optional, DefaultParameterValue((Object)null)] double[] pShiftValue, [Optional, DefaultParameterValue((Object)null)] byte[] error_bufer);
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
        /// <summary>
        /// Same flow as LantarioSpliceProb, plus a mapping of the core's zero-probability marker to
        /// a fixed value.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext = null;
            // x_count is the number of values read into x and goes to the core next to the array.
            double[] x; int x_count;
            //x
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            //Low Distribution
            string lpstrLowDistribution = "";
            // Each distribution argument must yield a distribution expression string; the low one
            // is checked first, so its error wins when both fail.
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrLowDistribution))
                return "Error: Low Distribution is not valid";
            //High Distribuiton
            string lpstrHighDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out lpstrHighDistribution))
                return "Error: High Distribution is not valid";
            //SplicePoint
            double SplicePoint = 0.0;
            // The splice point must coerce to a double.
            if (!Utils.coerce_to_double(parameters[3], ref SplicePoint))
                return "Error: SplicePoint is not valid";
            //Cumulative
            bool cumulative = false;
            //BoundsMode
            if (parameters.Count > LantarioSpliceProb10.BaseParametersCount)
            {
                // The argument at index BaseParametersCount sets cumulative, which otherwise stays
                // false and is later sent as 1 or 0 in a one-element array.
                if (!Utils.GetDefaultArgBool(parameters[LantarioSpliceProb10.BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";
                // A CDistrExtendedParams is made only with at least six arguments. It is given the
                // whole list and the base index, and a false ReflectDistribBounds returns its
                // Error text.
                if (parameters.Count > LantarioSpliceProb10.BaseParametersCount + 1)
                {
                    ext = new CDistrExtendedParams(parameters, LantarioSpliceProb10.BaseParametersCount, false);
                    if (!ext.ReflectDistribBounds())
                        return ext.Error;
                }
            }
            //splice call
            byte rc = 0;
            double result = 0;//c# out double
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            // With no bound settings, the bounds mode, min, max and shift pointers are all null.
            if (ext == null)
            {
                rc = LantarioSpliceProb10_LIBCore(out result, x, x_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pCumulative, null, null, null, null, LantarioSpliceProb10.error_buffer);
            }
            else
            {
                // The shift is sent only when ext.UseShiftValue is true.
                rc = LantarioSpliceProb10_LIBCore(out result, x, x_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pCumulative,
                ext.pBoundsMode, ext.pMin, ext.pMax, ext.UseShiftValue ? ext.pShift : null, LantarioSpliceProb10.error_buffer);
                ext = null;
            }
            //result
            if (rc == 0)
            {
                // The core returned 0, so its message is read from the static error_buffer shared
                // by every evaluation of this function.
                return Utils.ReturnErrorStr(ref LantarioSpliceProb10.error_buffer);
            }
            else if (result == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            // Reached only when the core succeeded and result is not the zero-probability marker;
            // the double is returned as the core wrote it.
            return result;
        }
        // Set an external function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // Name returns the same field, so the formula name does not depend on the culture.
            return functionName;
        }
        ////////////////////////////////////////////////////
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        //parameters count
        public static int BaseParametersCount = 4;
    }
}
