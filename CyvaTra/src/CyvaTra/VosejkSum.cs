/*
 * Defines VosejkSum, a volatile spreadsheet function that takes an expression, the j bounds, and k
 * bounds that may be numbers or expressions, plus optional j and k steps and a flag. The k bounds
 * are first checked for type, then coerced to a number and to text, and both forms go to the
 * native VosejkSum_LIBCore routine. A zero byte from that call returns the error text the native
 * code left in the shared static buffer. A non-zero byte returns the out value.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class VosejkSum : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// One static buffer serves every call of this class. The native routine writes to it, and
        /// ReturnErrorStr reads it after a call fails.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte VosejkSum_LIBCore(out double Sum, string strDist, double jStart, double jFinish, double kStart, string strkParamStart, double kFinish, string strkParamFinish, double jIncrement, double kIncrement, byte[] error_buffer);

        string functionName = "VosejkSum";
        public VosejkSum()
        {
            // Five required arguments: the expression, jStart, jFinish, kStart and kFinish.
            // Optional slots 5 to 7 hold the j step, the k step and the flag. Empty cells are not
            // converted to zero, so blank steps can be detected.
            functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //0 j1
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //1 j2
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //2 j3
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //3 j4
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //4 j5
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //5 j6..
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //6 k1
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }}; //7 k2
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
            // A numeric expression is formatted into a string, so the native routine always gets
            // the expression as text.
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

            //k1Start
            if (!parameters[3].IsText && !parameters[3].IsNumeric)
                return "Error: kStart must be a value, expression or ref";

            //k1Finish
            if (!parameters[4].IsText && !parameters[4].IsNumeric)
                return "Error: kFinish must be a value, expression or ref";

            //jIncrement
            double jIncrement = 1;
            // Only the j step takes its direction from the bounds when it is blank: jStart 8 and
            // jFinish 3 give -1. An explicit step is kept as given, but 0 is rejected.
            bool bBlank = true;
            if (parameters.Count > 5)
            {
                if (!Utils.param_is_missing(parameters[5]))
                {
                    if (!Utils.coerce_to_double(parameters[5], ref jIncrement)) return "Error: jIncrement value is not valid";
                    if (jIncrement == 0) return "Error: jIncrement must be <> 0";
                    bBlank = false;
                }
            }
            if (bBlank)
            {
                if (jStart > jFinish) jIncrement = -1;
            }

            //kIncrement
            double kIncrement = 1;
            // The k step defaults to 1 and is never inferred. The k bounds may be text, so they
            // are not compared here. With kStart 5, kFinish 1 and no k step, the step stays 1. An
            // explicit 0 is rejected.
            if (parameters.Count > 6)
            {
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.coerce_to_double(parameters[6], ref kIncrement)) return "Error: kIncrement value is not valid";
                    if (kIncrement == 0) return "Error: kIncrement must be <> 0";
                }
            }

            //item 4 - x1
            string strkParamStart = "";
            // The value starts as NaN and is passed that way unless coerce_to_double assigns it.
            // When the argument is numeric, its string form is also built, so the native call gets
            // both a number and text for the same bound.
            double valuekParamStart = double.NaN;
            if (Utils.coerce_to_double(parameters[3], ref valuekParamStart))
                Utils.dbl_to_str_no_lastzeros(ref strkParamStart, valuekParamStart, 15);
            else if (!Utils.coerce_to_string(parameters[3], ref strkParamStart))
                return "Error: kStart Expression is not valid";

            //item 5 - x2
            string strkParamFinish = "";
            double valuekParamFinish = double.NaN;
            // kFinish is converted the same way as kStart. The earlier IsText/IsNumeric check has
            // already rejected values that are neither text nor a number.
            if (Utils.coerce_to_double(parameters[4], ref valuekParamFinish))
                Utils.dbl_to_str_no_lastzeros(ref strkParamFinish, valuekParamFinish, 15);
            else if (!Utils.coerce_to_string(parameters[4], ref strkParamFinish))
                return "Error: kFinish Expression is not valid";

            //NonVolatile
            bool bNonVolatile = false;
            // The flag in the last slot must read as a boolean, or an error text is returned. It
            // is not among the values passed to the native routine.
            if (parameters.Count > 7)
            {
                if (!Utils.GetDefaultArgBool(parameters[7], ref bNonVolatile))
                    return "Error: NonVolatile must be TRUE(1) or FALSE(0)";
            }

            // The native arguments follow the order of its declared parameters: each k bound
            // appears as its number and then its text, and the j step comes before the k step.
            byte bOK = VosejkSum_LIBCore(out double result, strDist, jStart, jFinish, valuekParamStart, strkParamStart, valuekParamFinish, strkParamFinish, jIncrement, kIncrement, error_buffer);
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
