/*
 * Registers as a DevExpress spreadsheet custom function whose output is formula text. s, alpha and
 * beta are coerced to doubles, formatted with PARAM_VIEW_PRECISION, and joined by
 * Utils.list_delimiter between LantarioBetaNegBin( and ). The engine reads the argument layout set
 * in the constructor, three required then three optional, through Parameters. For optional
 * arguments, Evaluate creates a CDistrExtendedParams over the whole list, checks
 * ReflectDistribBounds, and appends its MakeString text; any failure along the way returns a
 * message instead.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress;
using DevExpress.Spreadsheet;
using System.Collections;
using System.Configuration; //needed for 2.0
using System.Text.RegularExpressions; //string regex replacing, for 2.0
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Builds the LantarioBetaNegBin formula text from s, alpha and beta, in that order.
    /// </summary>
    public class LantarioBetaNegBinObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index where optional arguments begin and the count Evaluate compares against; keep it
        /// equal to the required entries declared in the constructor.
        /// </summary>
        public static int BaseParametersCount = 3; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBetaNegBinObject"; //better for different languages in the future
        /// <summary>
        /// Precision handed to dbl_to_str_no_lastzeros for every argument; being public and static,
        /// it is shared by all instances.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;
   

        public LantarioBetaNegBinObject()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string function_result = "LantarioBetaNegBin("; //Initialization
            string tmp = "";

            CDistrExtendedParams ext_params = null;



            double s = 0;
             
            // s is only required to be a number here; no check that it is positive or whole is
            // made before it is written.
            if (!Utils.coerce_to_double(parameters[0], ref s)) return "Error: s is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, s, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double alpha = 0;
             
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) return "Error: alpha is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, alpha, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            function_result += Utils.list_delimiter;

            double beta = 0;
             
            if (!Utils.coerce_to_double(parameters[2], ref beta)) return "Error: beta is not valid";


            Utils.dbl_to_str_no_lastzeros(ref tmp, beta, PARAM_VIEW_PRECISION);
            tmp.Trim();



            function_result += tmp;

            
            // For example, 4 arguments give Count 4, greater than 3, so the argument at index 3
            // goes to CDistrExtendedParams; 3 arguments skip this block.
            if (parameters.Count > BaseParametersCount)
            {
                ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!(ext_params.ReflectDistribBounds())) return ext_params.Error;
                function_result += ext_params.MakeString();
            }

            function_result += ")";

            return function_result;
        }


        /// <summary>
        /// Ignores culture and returns the same name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
