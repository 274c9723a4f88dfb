/*
 * Builds the text of a LantarioAggregateDiscrete call from up to seven spreadsheet arguments
 * without computing anything. The constructor fixes the argument slots, and the interface
 * properties report the name, the slots, a single-value result and volatility. Evaluate walks the
 * arguments in order and appends each one's text after the opening prefix, closing with ')'. Any
 * failed check returns a single text message in place of the expression, so a caller gets either a
 * complete expression or an error string, never a partial expression.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that builds the text of a LantarioAggregateDiscrete expression from its
    /// arguments and returns it as a string; no calculation happens here.
    /// </summary>
    public class LantarioAggregateDiscreteObject : ICustomFunction
    {
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the first argument after frequency, x values, {p}, Step and MaxP; a call with
        /// more arguments than this carries extended parameters in slots 5 and 6.
        /// </summary>
        public static int BaseParametersCount = 5;
        readonly private DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        string functionName = "LantarioAggregateDiscreteObject";

        #region Constructor
        public LantarioAggregateDiscreteObject()
        {
            // Slot order fixes argument positions: 0 frequency, 1 and 2 the required x and {p}
            // arrays or ranges, 3 Step, 4 MaxP, 5 and 6 extended parameters.
            // ConvertEmptyValueToZero is off so empty arguments stay empty for the IsEmpty and
            // param_is_missing checks.
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[7] {
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Reference | DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion Constructor

        #region Properties
        public string Name
        {
            get { return functionName; }
        }

        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        DevExpress.Spreadsheet.Functions.ParameterType IFunction.ReturnType
        {
            get { return DevExpress.Spreadsheet.Functions.ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, so the spreadsheet re-evaluates this on every recalculation, not only when
            // arguments change.
            get { return true; }
        }
        #endregion Properties

        #region Main Lantario function
        DevExpress.Spreadsheet.Functions.ParameterValue IFunction.Evaluate(IList<DevExpress.Spreadsheet.Functions.ParameterValue> parameters, EvaluationContext context)
        {
            // A delimiter follows each argument up to Step, so positions stay fixed even when Step
            // or MaxP is absent. With a text frequency, two ranges and neither Step nor MaxP, the
            // result is prefix, frequency, delimiter, x text, delimiter, {p} text, delimiter,
            // empty Step, delimiter, empty MaxP, ')'.
            string retstr = "LantarioAggregateDiscrete(";
            string myDistrib = "";
            CDistrExtendedParams extendedParams = null;

            // The frequency is required; an empty first argument ends the call before any text is
            // built.
            if (parameters[0].IsEmpty)
                return "Error: Frequency is missing";

            // A range contributes whatever makeStringReference produces for it; any other argument
            // must be text and passes through ConvertDistribToObject, which can rewrite it in
            // place before it is appended.
            if (parameters[0].IsRange)
            {
                string refstr;
                Utils.makeStringReference(out refstr, parameters[0]);
                retstr += refstr;
            }
            else
            {
                if (!parameters[0].IsText)
                    return "Error: Frequency Distribution is not valid";
                else
                {
                    myDistrib = parameters[0].TextValue;
                    Utils.ConvertDistribToObject(ref myDistrib);
                    retstr += myDistrib;
                }
            }

            retstr += Utils.list_delimiter;


            if (parameters[1].IsEmpty)
                return "Error: x values array is missing";
            else
            {
                // Both range and array forms are accepted; an array goes through arg_to_str_array,
                // and a false result from it aborts with an error string.
                if (parameters[1].IsRange)
                    Utils.makeStringReference(out myDistrib, parameters[1]);
                else
                {
                    if (!Utils.arg_to_str_array(out myDistrib, parameters[1]))
                        return "Error: probabilities must be a valid array";
                }
                retstr += myDistrib;
            }

            retstr += Utils.list_delimiter;


            if (parameters[2].IsEmpty)
                return "Error: {p} array is missing";
            else
            {
                if (parameters[2].IsRange)
                    Utils.makeStringReference(out myDistrib, parameters[2]);
                else
                {
                    if (!Utils.arg_to_str_array(out myDistrib, parameters[2]))
                        return "Error: {p} be a valid array";
                }
                retstr += myDistrib;
            }

            retstr += Utils.list_delimiter;

            double step = 0;
            myDistrib = "";

            // Step is read only when a fourth argument exists and param_is_missing does not flag
            // it; a value coerce_to_double rejects ends the call, otherwise it is formatted with
            // precision argument 15.
            if (parameters.Count > 3 && !Utils.param_is_missing(parameters[3]))
            {
                if (!Utils.coerce_to_double(parameters[3], ref step))
                    return "Error: Step must be a value";

                Utils.dbl_to_str_no_lastzeros(ref myDistrib, step, 15);
                myDistrib.Trim();
            }

            retstr += myDistrib; // This will add an empty distrib, if parameters[3] is missing     		
            retstr += Utils.list_delimiter;


            double maxp = 0;
            myDistrib = "";
            // MaxP follows the same rules as Step, but no delimiter follows it here, so extended
            // text comes straight after it.
            if (parameters.Count > 4 && !Utils.param_is_missing(parameters[4]))
            {
                if (!Utils.coerce_to_double(parameters[4], ref maxp))
                    return "Error: MaxP must be a value";

                Utils.dbl_to_str_no_lastzeros(ref myDistrib, maxp, 15);
                myDistrib.Trim();
            }

            retstr += myDistrib; // This will add an empty distrib, if parameters[4] is missing     		

            // ReflectDistribBounds must succeed before MakeString's text is appended; on failure
            // its Error text becomes the whole result.
            if (parameters.Count > BaseParametersCount)
            {
                // Extended params specified											
                extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!extendedParams.ReflectDistribBounds())
                    return extendedParams.Error;

                retstr += extendedParams.MakeString();
            }

            retstr += ")"; // Close expression

            return retstr;
        }
        #endregion Main Lantario function        
        /// <summary>
        /// The name is the same for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    } // End of LantarioAggregateDiscreteObject
} // End of namespace CyvaTra
