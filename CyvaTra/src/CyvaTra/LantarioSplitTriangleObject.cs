/*
 * Assembles the text of a LantarioSplitTriangle formula from three values (low, medium, high) and
 * three matching probabilities, plus optional bound and seed arguments. Evaluate reads the six
 * required arguments in a fixed order, coerces each one to a double and formats it at
 * PARAM_VIEW_PRECISION. It joins them with Utils.list_delimiter, so a value's position in the text
 * is all that pairs it with its probability. Arguments past index 5 go to CDistrExtendedParams,
 * and the first failure anywhere returns an error string instead of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioSplitTriangleObject
    /// </summary>
    public class LantarioSplitTriangleObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSplitTriangleObject";
        public LantarioSplitTriangleObject()
        {
            // Indices 0 to 2 are the values and 3 to 5 their probabilities, in the same order
            // Evaluate reads them. Indices 6 to 8 are the optional bound and seed arguments.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // low
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // medium
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // high
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // lowP
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // mediumP
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // highP
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // minbound
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // maxbound
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // seed
            };
        }


        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Scalar;
        bool IFunction.Volatile => false;



        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Six arguments are required, so the optional ones start at index 6. Adding or removing a
        /// required entry above means changing this value as well.
        /// </summary>
        public static int BaseParametersCount = 6;
        public static int PARAM_VIEW_PRECISION = 15;


        /// <summary>
        /// Each of the six arguments is only coerced to a number. No ordering of low, medium and
        /// high and no probability range is checked here. Example: 1, 5, 9, 0.1, 0.5, 0.9 become
        /// "LantarioSplitTriangle(1" + delimiter + "5" + delimiter + … + "0.9)".
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret = "LantarioSplitTriangle(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: low is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error: medium is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg3 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref oarg3))
                return "Error: high is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg3, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            // The probabilities are formatted exactly like the values. Nothing here links lowP to
            // low apart from their order in the output.
            double oarg4 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref oarg4))
                return "Error: lowP is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg4, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg5 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref oarg5))
                return "Error: mediumP is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg5, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg6 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref oarg6))
                return "Error: highP is not valid";

            // highP is the last required argument, so no delimiter is added after it.
            Utils.dbl_to_str_no_lastzeros(ref param, oarg6, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;


            // Example: nine arguments give Count 9, which exceeds 6, so minbound, maxbound and
            // seed at indices 6 to 8 go to CDistrExtendedParams. Its MakeString text is placed
            // before the closing parenthesis. With exactly six arguments the text ends right after
            // highP.
            if (parameters.Count > BaseParametersCount)
            {
                // parameters
                xparams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!xparams.ReflectDistribBounds())
                    return xparams.Error;
                ret += xparams.MakeString();
            }

            ret += ")";


            return ret;
        }

        /// <summary>
        /// The culture argument is ignored, so every locale gets the same name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
