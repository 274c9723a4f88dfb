namespace CyvaTra
{
    using System;
    using System.Collections.Generic;
    using System.Linq;

    // Import spreadsheet-related classes and interfaces.
    using DevExpress.Spreadsheet;
    using DevExpress.Spreadsheet.Functions;

    // Inherit from the "ICustomFunction" interface.
    public class LantarioBMAObject : ICustomFunction
    {

        // Declare the name of your function.
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioBMAObject";
        ///////////////////////////////////////////////////////////
        public LantarioBMAObject()
        {
            // Both arguments are ranges so their cell references can be written into the formula
            // text.
            functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Range, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Range, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        ////////////////////////////////////////////////////////////
        public string Name
        { get { return functionName; } }
        /////////////////////////////////////////////////////////////
        // Init array of parameter descriptions to use during function evaluation.
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        // Specify the return type.
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }
        // Specify whether your function is volatile.
        bool IFunction.Volatile
        {
            get { return false; }
        }
        /// <summary>
        /// Builds LantarioBMA formula text from the given references instead of computing a value.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string ret_str = "LantarioBMA(";
            string str = "";
            //FitObjects
            if (parameters[0].IsEmpty) return "Error: Fit objects array is not valid";
            // Only a range can be written as a reference, so a literal array is rejected here.
            if (!parameters[0].IsRange) return "Error: Fit objects array is not valid";

            Utils.makeStringReference(out str, parameters[0]);
            ret_str += str;

            //Priors
            if (parameters.Count() > 1)
            {
                if (!Utils.param_is_missing(parameters[1]))
                {
                    // The separator follows the spreadsheet's list delimiter, so the text matches
                    // the current locale.
                    ret_str += Utils.list_delimiter + "";
                    if (parameters[1].IsEmpty) return "Error: {priors} array is missing";
                    // Priors may be a range, written as a reference, or a constant array, written
                    // as array text.
                    if (parameters[1].IsRange)
                    {
                        Utils.makeStringReference(out str, parameters[1]);
                    }
                    else //value
                    {
                        if (!Utils.arg_to_str_array(out str, parameters[1]))
                            return "Error: {priors} must be a valid array";
                    }
                    ret_str += str;
                }
            }

            // The closing bracket is added only after all arguments, so an early error return
            // never yields partial text.
            ret_str += ")";

            return ret_str;

       }

        // Set an external function name.
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


    }
}
