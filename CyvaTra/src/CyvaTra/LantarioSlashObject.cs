/*
 * Produces the text of a LantarioSlash formula from a mode and a scale, plus optional bound and
 * seed arguments, and returns it as a string rather than a computed value. Evaluate coerces each
 * required argument to a double and stops at the first one that fails. The formatted values are
 * joined with Utils.list_delimiter, and CDistrExtendedParams handles anything after index 1.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioSlashObject
    /// </summary>
    public class LantarioSlashObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioSlashObject";
        public LantarioSlashObject()
        {
            // Index 0 is mode and index 1 is scale; both are required. Indices 2 to 4 are read
            // only through CDistrExtendedParams.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // mode
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // scale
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
        /// This is the offset where the optional arguments begin. It is also the count that
        /// parameters.Count must exceed before the optional part is parsed.
        /// </summary>
        public static int BaseParametersCount = 2;
        public static int PARAM_VIEW_PRECISION = 15;


        /// <summary>
        /// Both required arguments must coerce to numbers. Example: mode 5 and scale 2 give
        /// "LantarioSlash(5" + delimiter + "2)". Scale is not checked for sign here.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret = "LantarioSlash(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: mode is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error: scale is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;


            // Example: mode 5, scale 2 and a minbound give Count 3, which exceeds 2, so
            // CDistrExtendedParams reads from index 2 onward. With only two arguments the text
            // closes right after scale.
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
