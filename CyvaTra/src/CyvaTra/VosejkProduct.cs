/*
 * Exposes a spreadsheet function that gathers an expression, a j range and a k range with optional
 * increments, and passes them to a native routine in ModelRisk_CoreForLIB.dll that returns a
 * single number. The expression, kStart and kFinish may each be a number or text. A number is
 * turned into text by dbl_to_str_no_lastzeros with 15 as its precision argument, so the routine
 * receives these three as strings, and receives kStart and kFinish as doubles as well. jStart and
 * jFinish must be numbers. Status 0 returns the message from the class-wide error buffer.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;

namespace CyvaTra
{
    public class VosejkProduct : ICustomFunction
    {
        /// <summary>
        /// Strings are marshalled as UTF-16 because of CharSet.Unicode; a return byte of 0 signals
        /// failure, and the result comes back through Sum.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte VosejkProduct_LIBCore(out double Sum,
            string strDist, double jStart, double jFinish, double kStart, string strkParamStart,
            double kFinish, string strkParamFinish, double jIncrement, double kIncrement,
            byte[] error_buffer);

        private string functionName = "VosejkProduct";

        ParameterInfo[] functionParameters;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public VosejkProduct()
        {
            // Five required slots (expression, jStart, jFinish, kStart, kFinish) and three that
            // may be omitted (jIncrement, kIncrement, NonVolatile); empty cells are not converted
            // to 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
            };
        }

        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        bool IFunction.Volatile
        {
            get { return true; } 
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //first argument expression-------------------
            string strExpression = "";
            double dExpression = 0;

            // The numeric reading is tried first, so an expression of 2.5 is rendered to text; the
            // argument is taken as a string only when it is not numeric, and a value that is
            // neither is rejected.
            if (Utils.coerce_to_double(parameters[0], ref dExpression) == true)
            {
                Utils.dbl_to_str_no_lastzeros(ref strExpression, dExpression, 15);
            }
            else
            {
                if (Utils.coerce_to_string(parameters[0], ref strExpression) == false)
                    return "Error: Expression is not valid";
            }

            //second arg
            double jStart = 0;
            if (Utils.coerce_to_double(parameters[1], ref jStart) == false) 
                return "Error: jStart value is not valid";

            //third arg - jFinish
            double jFinish = 0;
            if (Utils.coerce_to_double(parameters[2], ref jFinish) == false) 
                return "Error: jFinish value is not valid";

            //fourth arg - kStart must be valu, exptession or ref
            if (!parameters[3].IsText && !parameters[3].IsNumeric)
                return "Error: kStart must be a value, expression or ref";

            //fifth arg - kFinish must be valu, exptession or ref
            if (!parameters[4].IsText && !parameters[4].IsNumeric)
                return "Error: kFinish must be a value, expression or ref"; 

            //sixth argument - jIncrement
            double jIncrement = 1;
            // bAutomatic stays true when jIncrement is omitted, letting the step direction follow
            // the range.
            bool bAutomatic = true;
            if (parameters.Count > 5)
            {
                if (!Utils.param_is_missing(parameters[5]))
                {
                    if (Utils.coerce_to_double(parameters[5], ref jIncrement) == false)
                        return "Error: jIncrement value is not valid";

                    if (jIncrement == 0)
                        return "Error: jIncrement must be <> 0";

                    bAutomatic = false;
                }
            }

            // For example, jStart 10 and jFinish 1 with no jIncrement give a step of -1, while
            // jStart 1 and jFinish 10 keep +1; an explicit 0 was already rejected.
            if (bAutomatic)
            {
                if (jFinish < jStart)
                    jIncrement = -1;
            }

            //seven argument kIncrement
            double kIncrement = 1;
            // Unlike jIncrement, kIncrement keeps its default of 1 even when kFinish is below
            // kStart; an explicit 0 is rejected.
            if (parameters.Count > 6)
            {
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (Utils.coerce_to_double(parameters[6], ref kIncrement) == false) 
                        return "Error: kIncrement value is not valid";

                    if (kIncrement == 0)
                        return "Error: kIncrement must be <> 0";
                }
            }

            //fourth argument  kStart can be a reference, value or expression
            string strkStart = "";
            // Starts as NaN; the native call receives both this double and the text in strkStart,
            // which is either the rendered number or the argument's string.
            double dkStart = double.NaN;

            if (Utils.coerce_to_double(parameters[3], ref dkStart) == true)
            {
                Utils.dbl_to_str_no_lastzeros(ref strkStart, dkStart, 15);
            }
            else
            {
                if (Utils.coerce_to_string(parameters[3], ref strkStart) == false) 
                    return "Error: kStart Expression is not valid";
            }            

            //fifth argument can be a reference, value or expression
            string strkFinish = "";
            double dkFinish = double.NaN;

            if (Utils.coerce_to_double(parameters[4], ref dkFinish) == true)
            {
                Utils.dbl_to_str_no_lastzeros(ref strkFinish, dkFinish, 15);
            }
            else
            {
                if (Utils.coerce_to_string(parameters[4], ref strkFinish) == false) 
                    return "Error: kFinish Expression is not valid";
            }

            //eighth argument
            bool bNonVolatile = false;
            if (parameters.Count > 7)
            {
                if (Utils.GetDefaultArgBool(parameters[7], ref bNonVolatile) == false)
                    return "Error: NonVolatile must be TRUE(1) or FALSE(0)";
            }

            double Sum;            
            // Called once per evaluation with the shared error_buffer; by this point jIncrement
            // has been defaulted, flipped or validated, and kIncrement defaulted or validated.
            byte rc = VosejkProduct_LIBCore(out Sum, strExpression, jStart, jFinish, dkStart, strkStart, dkFinish, strkFinish,
                jIncrement, kIncrement, error_buffer);

            //prepare output -------------------
            if (rc == 0)
            {
                // Status 0 means failure, and the message comes from error_buffer; any other
                // status returns Sum.
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return Sum;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
