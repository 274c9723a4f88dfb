/*
 * Builds the text of a LantarioStepUniform formula from min, max and step, plus optional bound and
 * seed arguments, and returns that text to the spreadsheet. Evaluate coerces each required
 * argument to a double in order and formats it at PARAM_VIEW_PRECISION. It joins them with
 * Utils.list_delimiter and appends whatever CDistrExtendedParams builds from the remaining
 * arguments. An argument that fails to convert, or a failed bound check, returns an error string
 * instead.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioStepUniformObject
    /// </summary>
    public class LantarioStepUniformObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioStepUniformObject";
        public LantarioStepUniformObject()
        {
            // Indices 0 to 2 (min, max, step) are required. Indices 3 to 5 are optional and are
            // read only by CDistrExtendedParams.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // min
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // max
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },            // step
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
        /// This is the index where the optional arguments start. It must match the number of
        /// required entries, or step would be read as minbound.
        /// </summary>
        public static int BaseParametersCount = 3;
        public static int PARAM_VIEW_PRECISION = 15;


        /// <summary>
        /// Arguments are only coerced to numbers here. Zero or negative step and min greater than
        /// max are passed through. Example: 0, 10, 2 give "LantarioStepUniform(0" + delimiter +
        /// "10" + delimiter + "2)".
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Arguments are handled in order min, max, step. The first one that fails to convert
            // ends the call with its message, so later arguments are not checked.
            string ret = "LantarioStepUniform(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: min is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error: max is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg3 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref oarg3))
                return "Error: step is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg3, PARAM_VIEW_PRECISION);
            param.Trim();
            // No delimiter follows step, so the MakeString text is appended directly after it.
            ret += param;


            // Example: 0, 10, 2 and a seed make Count 4, which exceeds 3, so parsing starts at
            // index 3. With only three arguments the result is closed right away.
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
