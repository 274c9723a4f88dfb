/*
 * Exposes VosejSum as a volatile spreadsheet function that validates an expression, a start bound,
 * a finish bound and an optional step, then sends them to the native VosejSum_LIBCore routine. The
 * expression always reaches the native side as text, and numeric input is formatted first. A
 * non-zero byte from the native call yields the out value as the cell result. A zero byte yields
 * the text the native code left in the class-wide error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class VosejSum : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// This static buffer is reused by every call of this class. Its contents only have meaning
        /// right after the native routine has returned a zero byte.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte VosejSum_LIBCore(out double Sum, string strDist, double jStart, double jFinish, double jIncrement, byte[] error_buffer);

        string functionName = "VosejSum";
        public VosejSum()
        {
            // Slots 0 to 2 are required and slots 3 and 4 are optional. ConvertEmptyValueToZero is
            // false, so a blank step cell reaches param_is_missing as blank rather than as 0.
            functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //0 j1
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //1 j2
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //2 j3
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //3 j4
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }}; //4 j5
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //item 1 - string distribution
            string strDist = "";
            double valueDiv = 0;
            // The expression is tried as a number first and formatted into a string. If it is not
            // a number it must coerce to a string, or the call ends with an error text.
            if (Utils.coerce_to_double(parameters[0], ref valueDiv))
                Utils.dbl_to_str_no_lastzeros(ref strDist, valueDiv, 15);
            else if (!Utils.coerce_to_string(parameters[0], ref strDist))
                return "Error: Expression is not valid";

            //jStart
            double jStart = 0;
            if (!Utils.coerce_to_double(parameters[1], ref jStart)) return "Error: jStart value is not valid";

            //jFinish
            double jFinish = 0;
            if (!Utils.coerce_to_double(parameters[2], ref jFinish)) return "Error: jFinish value is not valid";

            //jIncrement
            double jIncrement = 1;
            // bBlank records whether a step was supplied. Only a missing step lets the bounds
            // choose the direction: jStart 5 and jFinish 2 make the step -1. An explicit step,
            // even a positive one with start above finish, is passed on unchanged.
            bool bBlank = true;
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref jIncrement)) return "Error: jIncrement value is not valid";
                    // An explicit zero step is refused here, before the native routine is called.
                    if (jIncrement == 0) return "Error: jIncrement must be <> 0";
                    bBlank = false;
                }
            }
            if (bBlank)
            {
                if (jStart > jFinish) jIncrement = -1;
            }

            //NonVolatile
            bool bNonVolatile = false;
            if (parameters.Count > 4)
            {
                // The optional flag must read as a boolean, or an error text is returned. Its
                // value is not part of the native call below.
                if (!Utils.GetDefaultArgBool(parameters[4], ref bNonVolatile))
                    return "Error: NonVolatile must be TRUE(1) or FALSE(0)";
            }

            // The native result is used only when the returned byte is non-zero.
            byte bOK = VosejSum_LIBCore(out double result, strDist, jStart, jFinish, jIncrement, error_buffer);
            if (bOK == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
