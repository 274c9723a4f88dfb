/*
 * Turns three spreadsheet arguments, plus optional extras, into the text of a
 * LantarioLogTriangle(...) call instead of a computed number. Evaluate converts min, mode and max
 * in order. It appends each formatted value after the prefix, with Utils.list_delimiter between
 * them. CDistrExtendedParams then validates and formats any further arguments before the closing
 * parenthesis. A failed conversion or bounds check returns an error message instead of the call
 * text.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
namespace CyvaTra
{
    public class LantarioLogTriangleObject : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLogTriangleObject";

        /// <summary>
        /// Evaluate reads indexes 0 to 2 by hand and starts the extended parameters at this index,
        /// so this value must equal the number of required entries below.
        /// </summary>
        public static int BaseParametersCount = 3; //remaining params are extended params
        public static int PARAM_VIEW_PRECISION = 15;

        public LantarioLogTriangleObject()
        {
            // Three required and three optional numbers, so three to six arguments are accepted.
            // With ConvertEmptyValueToZero off, an empty cell is not turned into 0, and
            // coerce_to_double decides whether to accept it.
            functionParameters = new ParameterInfo[]
            {
              new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero= false } //min
              , new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero= false } //mode
              , new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero= false } //max
              , new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero= false }
              , new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero= false }
              , new ParameterInfo(ParameterType.Number, ParameterAttributes.IsOptional) { ConvertEmptyValueToZero= false }
             };
        }


        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }

        bool IFunction.Volatile { get { return false; } }


        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            string s = "LantarioLogTriangle(";
            string s1 = "";
            CDistrExtendedParams extParams = null;

            double par1 = 0.0;
            // The first argument that fails ends evaluation with its own message, and later
            // arguments are not checked.
            if (!Utils.coerce_to_double(parameters[0], ref par1)) return "Error: min is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s1, par1, PARAM_VIEW_PRECISION);
            s1.Trim(); s += s1; s += Utils.list_delimiter;


            double par2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref par2)) return "Error: mode is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s1, par2, PARAM_VIEW_PRECISION);
            s1.Trim(); s += s1; s += Utils.list_delimiter;


            double par3 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref par3)) return "Error: max is not valid";
            Utils.dbl_to_str_no_lastzeros(ref s1, par3, PARAM_VIEW_PRECISION);
            s1.Trim(); s += s1;

            // Example: min 1, mode 2 and max 5 with no fourth argument skip this block and return
            // the prefix, the three formatted numbers and ")".
            if (parameters.Count > BaseParametersCount)
            {
                extParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extParams.ReflectDistribBounds()) return extParams.Error;
                s += extParams.MakeString();
            }

            s += ")";
            return s;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
