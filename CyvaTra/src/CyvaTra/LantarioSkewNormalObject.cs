/*
 * Turns mu, sigma and alpha, plus optional bound and seed arguments, into the text of a
 * LantarioSkewNormal formula that is returned to the spreadsheet as a string. Evaluate checks the
 * three required arguments in order, formats each one at PARAM_VIEW_PRECISION and separates them
 * with Utils.list_delimiter. Any remaining arguments go to CDistrExtendedParams, which either adds
 * its own text or supplies the error returned in place of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioSkewNormalObject
    /// </summary>
    public class LantarioSkewNormalObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSkewNormalObject";
        public LantarioSkewNormalObject()
        {
            // Indices 0 to 2 (mu, sigma, alpha) are required and read one by one in Evaluate.
            // Indices 3 to 5 are the optional bound and seed arguments.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // mu
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // sigma
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // alpha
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
        /// This is the start index of the optional arguments. It must stay equal to the number of
        /// required entries above, or CDistrExtendedParams would take alpha as minbound.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;


        /// <summary>
        /// Each argument is only coerced to a number here; no range check is made on sigma or
        /// alpha. Example: 0, 1, 4 give "LantarioSkewNormal(0" + delimiter + "1" + delimiter +
        /// "4)".
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret = "LantarioSkewNormal(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: mu is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error:  sigma is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg3 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref oarg3))
                return "Error:  alpha is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg3, PARAM_VIEW_PRECISION);
            param.Trim();
            // No delimiter follows alpha, so the MakeString text is appended directly after it.
            ret += param;




            // Checks run in argument order, so a bad mu is reported even when sigma is also bad.
            // Example: mu, sigma, alpha and a minbound give Count 4, which exceeds 3, so parsing
            // of the optional part starts at index 3.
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
