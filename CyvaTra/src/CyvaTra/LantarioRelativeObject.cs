/*
 * Registers a spreadsheet function that takes a min, a max, a values column and a weights column,
 * plus optional bound and seed arguments, and returns the text of a LantarioRelative formula
 * rather than a computed number. The constructor fixes the argument list that the engine reads
 * through IFunction.Parameters. Evaluate checks each required argument in order and appends its
 * text form, with Utils.list_delimiter between arguments, then passes any extra arguments to
 * CDistrExtendedParams. A failed check returns an "Error: ..." string in place of the formula.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;



namespace CyvaTra
{
    /// <summary>
    /// RETURN /dev/express custom function - LantarioRelativeObject
    /// </summary>
    public class LantarioRelativeObject : ICustomFunction
    {


        readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioRelativeObject";
        public LantarioRelativeObject()
        {
            // The order here sets the argument indices that Evaluate reads: 0 to 3 are required
            // and 4 to 6 are optional. ConvertEmptyValueToZero = false makes empty cells arrive as
            // empty values, not zero, which the IsEmpty checks on values and weights rely on.
            functionParameters = new ParameterInfo[] {

            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // min 0
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // max 1
            new ParameterInfo(ParameterType.RangeSingleColumn, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // values 2
            new ParameterInfo(ParameterType.RangeSingleColumn, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, // weights 3
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // minbound 4
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // maxbound 5
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // seed 6
            };
        }


        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Scalar;

        bool IFunction.Volatile => false;



        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// This is the index where the optional arguments start. It must equal the number of
        /// required entries in functionParameters, or CDistrExtendedParams would read weights as a
        /// bound.
        /// </summary>
        public static int BaseParametersCount = 4;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret = "LantarioRelative(";

            string param = "";
            CDistrExtendedParams xparams = null;

            double oarg = 0;



            // validation
            if (!Utils.coerce_to_double(parameters[0], ref oarg))
                return "Error: min is not valid";

            Utils.dbl_to_str_no_lastzeros(ref param, oarg, Utils.PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            double oarg2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref oarg2))
                return "Error: max is not valid";
            Utils.dbl_to_str_no_lastzeros(ref param, oarg2, Utils.PARAM_VIEW_PRECISION);
            param.Trim();
            ret += param;
            ret += Utils.list_delimiter;

            if (parameters[2].IsEmpty == true)
                return "Error: values is missing";
            // A cell reference is kept as reference text, so the formula points at the cells
            // instead of copying what they hold now. An inline array goes through arg_to_str_array
            // instead, and that path can fail with its own error.
            if (parameters[2].IsRange == true)
            {
                Utils.makeStringReference(out string rang, parameters[2]);
                ret += rang;
            }
            else
            { 
                string sall = "";
                if (!Utils.arg_to_str_array(out sall, parameters[2]))
                    return "Error: values must be a valid array";
                ret += sall;
            }
            ret += Utils.list_delimiter;




            if (parameters[3].IsEmpty == true)
                return "Error: weights is missing";
            if (parameters[3].IsRange == true)
            {
                Utils.makeStringReference(out string rang, parameters[3]);
                ret += rang;
            }
            else
            {
                string sall = "";
                if (!Utils.arg_to_str_array(out sall, parameters[3]))
                    return "Error: weights must be a valid array";
                ret += sall;
            }


            // This block runs only when more than four arguments are passed. No delimiter is
            // appended after weights, so the MakeString text follows the weights text directly.
            // Example: 0, 10, A1:A3, B1:B3 skip this block and give "LantarioRelative(0" +
            // delimiter + "10" + delimiter + the A1:A3 text + delimiter + the B1:B3 text + ")".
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
