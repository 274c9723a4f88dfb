/*
 * Spreadsheet function LantarioSpliceProb that checks an x array, a low and a high distribution
 * expression and a splice point, plus an optional cumulative flag and optional bound settings. It
 * passes them to LantarioSpliceProb_LIBCore in ModelRisk_CoreForLIB.dll, which writes one double
 * through its out parameter. Any argument that fails parsing ends evaluation with its own error
 * string. When more than five arguments are given, a CDistrExtendedParams built from the argument
 * list supplies bounds mode, min, max and an optional shift; otherwise those four are sent as
 * null. A core return of 0 turns into the text in the class-wide static error_buffer.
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
    public class LantarioSpliceProb : ICustomFunction
    {

        // Declare the name of your function.
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioSpliceProb";
        ///////////////////////////////////////////////////////////
        public LantarioSpliceProb()
        {
            // Seven arguments. The x array, low distribution, high distribution and splice point
            // are required (BaseParametersCount is 4). The cumulative flag and two further values
            // are optional.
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
        //call LantarioSpliceProb_LIBCore of modelrisk dll
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
            CharSet = System.Runtime.InteropServices.CharSet.Unicode,
            EntryPoint = "LantarioSpliceProb_LIBCore")]
        public static extern byte LantarioSpliceProb_LIBCore(out double rc, double[] x, int x_count,
                                                        string lpstrLowDistribution,
                                                        string lpstrHighDistribution,
                                                          double SplicePoint,
                                                          [Optional, DefaultParameterValue((Object)null)] int[] pCumulative,
                                                          [Optional, DefaultParameterValue((Object)null)] int[] pBoundsMode,
                                                          [Optional,DefaultParameterValue((Object)null)] double[] pMin,
                                                          [Optional,DefaultParameterValue((Object)null)] double[] pMax,
                                                          [Optional, DefaultParameterValue((Object)null)] double[] pShiftValue,
                                                          [Optional, DefaultParameterValue((Object)null)] byte[] error_bufer);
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
            // Not volatile, so it is not forced to re-evaluate on every recalculation, unlike
            // LantarioBMA.
            get { return false; }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext = null;
            // x holds the points to evaluate, and x_count, their number, is passed to the core
            // alongside the array.
            double[] x; int x_count;
            //x
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
            {
                return "Error: x is not valid";
            }
            //Low Distribution
            string lpstrLowDistribution = "";
            // Only the distribution expression is taken from each distribution argument; a failure
            // on either one returns that argument's own message.
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out lpstrLowDistribution))
                return "Error: Low Distribution is not valid";
            //High Distribuiton
            string lpstrHighDistribution = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[2], out lpstrHighDistribution))
                return "Error: High Distribution is not valid";
            //SplicePoint
            double SplicePoint = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref SplicePoint))
                return "Error: SplicePoint is not valid";
            //Cumulative
            bool cumulative = false;
            //BoundsMode
            if (parameters.Count > LantarioSpliceProb.BaseParametersCount)
            {
                // The fifth argument, at index BaseParametersCount, is the cumulative flag. It
                // stays false when not given and is sent to the core as 1 or 0 in a one-element
                // array.
                if (!Utils.GetDefaultArgBool(parameters[LantarioSpliceProb.BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";
                // Bound settings are read only when at least six arguments are present.
                // CDistrExtendedParams receives the whole list and the same base index, and any
                // error it reports is returned as it stands.
                if (parameters.Count > LantarioSpliceProb.BaseParametersCount + 1)
                {
                    ext = new CDistrExtendedParams(parameters, LantarioSpliceProb.BaseParametersCount, false);
                    if (!ext.ReflectDistribBounds()) 
                        return ext.Error;
                }
            }
            //splice call
            int[] pCumulative = new int[] { cumulative ? 1 : 0 };
            byte rc = 0;
            double result = 0;//c# out double
            // Without bound settings, the core gets null for bounds mode, min, max and shift.
            if (ext == null)
            {
                rc = LantarioSpliceProb_LIBCore(out result, x, x_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pCumulative, null, null, null, null, LantarioSpliceProb.error_buffer);
            }
            else
            {
                // The shift array is passed only when ext.UseShiftValue is set; otherwise null
                // goes in its place.
                rc = LantarioSpliceProb_LIBCore(out result, x, x_count, lpstrLowDistribution, lpstrHighDistribution, SplicePoint, pCumulative,
                ext.pBoundsMode, ext.pMin, ext.pMax, ext.UseShiftValue ? ext.pShift : null, LantarioSpliceProb.error_buffer);
                ext = null;
            }
            //result
            if (rc == 0)
            {
                // A return of 0 from the core means failure; the text it wrote into the static
                // error_buffer becomes the cell value.
                return Utils.ReturnErrorStr(ref LantarioSpliceProb.error_buffer);
            }
            
            // On success the single double from the out parameter is returned unchanged, with no
            // mapping of special values.
            return result;
        }
        // Set an external function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        ////////////////////////////////////////////////////
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        //parameter count
        public static int BaseParametersCount = 4;
    }
}
