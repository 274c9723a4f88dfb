/*
 * Builds the text of a LantarioSkellam formula from two numeric arguments, lambda1 and lambda2,
 * plus optional bound and seed arguments, and returns that text to the spreadsheet instead of a
 * number. Evaluate converts each argument to a double, formats it at PARAM_VIEW_PRECISION and
 * joins the pieces with Utils.list_delimiter. Arguments past BaseParametersCount go to
 * CDistrExtendedParams, and a failed bound check there replaces the whole result with its error
 * text.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioSkellamObject
    /// </summary>
    public class LantarioSkellamObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSkellamObject";
        public LantarioSkellamObject()
        {
            // These positions match the indices Evaluate reads. Indices 0 and 1 are required, and
            // 2 to 4 are optional and handled together by CDistrExtendedParams.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // lambda1
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // lambda2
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
        /// This is the count of required arguments and the start index of the optional ones.
        /// Changing functionParameters without changing this value would shift which argument is
        /// read as minbound.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// This precision is used for lambda1 and lambda2 in this class only; it does not come from
        /// Utils.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;

        /// <summary>
        /// Example: lambda1 = 2 and lambda2 = 3.5 with no optional arguments give
        /// "LantarioSkellam(2" + delimiter + "3.5)". Only coercion to a number is checked here.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret = "LantarioSkellam(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: Lambda1 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error:  Lambda2 is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;


            // This block is reached only with three or more arguments. If ReflectDistribBounds
            // fails, the result is xparams.Error alone and the partly built formula is dropped.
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
