/*
 * Provides VosejSumInf as a volatile spreadsheet function that checks an expression, a start
 * value, a third numeric value, an optional step and an optional timeout flag. It then calls the
 * native VosejSumInf_LIBCore routine once. Failures before the call come back as fixed error
 * texts. A failing native call returns the message stored in the class-wide static error buffer.
 */
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class VosejSumInf : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The buffer is shared by all calls of this class and filled by the native routine when it
        /// returns a zero byte.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte VosejSumInf_LIBCore(out double Sum, string strDist, double jStart, double Accuracy, double jIncrement, int NoTimeOut, byte[] error_buffer);

        string functionName = "VosejSumInf";
        public VosejSumInf()
        {
            // Three required arguments and two optional ones. Empty cells are kept distinct from
            // zero so that a blank step can be detected.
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
            // A numeric first argument is formatted into its string form, so the native side
            // always receives the expression as text.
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
            // Unlike the other functions here, the step is not inferred from the bounds. With
            // jStart 10, jFinish 1 and no step given, the step stays 1. A supplied step of 0 is
            // rejected.
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref jIncrement)) return "Error: jIncrement value is not valid";
                    if (jIncrement == 0) return "Error: jIncrement must be <> 0";
                }
            }

            //bNoTimeOut
            bool bNoTimeOut = false;
            if (parameters.Count > 4)
            {
                // The flag must be something GetDefaultArgBool accepts as a boolean. Otherwise an
                // error text is returned before the native call.
                if (!Utils.GetDefaultArgBool(parameters[4], ref bNoTimeOut))
                    return "Error: bNoTimeOut must be TRUE(1) or FALSE(0)";
            }

            // The value read as jFinish is passed in the native routine's Accuracy position, and
            // the flag is sent as the integer 1 or 0.
            byte bOK = VosejSumInf_LIBCore(out double result, strDist, jStart, jFinish, jIncrement, bNoTimeOut ? 1 : 0, error_buffer);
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
