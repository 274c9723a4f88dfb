/*
 * Checks the arguments of a spreadsheet call and returns the text of a LantarioTimeYule formula
 * built from them, rather than a computed value. Evaluate coerces n0, beta and t in order and
 * formats each one. It then appends an optional Log10 flag, with Utils.list_delimiter separating
 * the slots. The first argument that fails to convert returns an error naming it from the names
 * array, and the optional flag has its own TRUE/FALSE message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Resources;

namespace CyvaTra
{
    /// <summary>
    /// This type defines a custom function object.
    /// </summary>
    public class LantarioTimeYuleObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeYuleObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// These labels are used only in error text, and they are indexed in step with the three
        /// required arguments.
        /// </summary>
        static string[] names = new string[]{ "n0", "beta", "t" };
        
        public LantarioTimeYuleObject()
        {
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        public string Name
        {
            get
            {
                return this.functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Double;
            }
        }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // The result is formula text for LantarioTimeYule built from the checked arguments.
            string formula = "LantarioTimeYule(";
            string temp_str = "";

            double values = 0;
            // After this loop, with delimiter D, the text is "LantarioTimeYule(n0 D beta D t D",
            // written without spaces. The delimiter after t is written even when no Log10 follows.
            for (int i = 0; i < 3; i++)
            {
                if (!Utils.coerce_to_double(parameters[i], ref values))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref temp_str, values, 15);
                formula += temp_str + Utils.list_delimiter;
            }

            // A three-argument call skips this block and ends "tD)", so the Log10 slot is left
            // empty.
            if (parameters.Count > 3)  //default arg for Log10
            {
                bool b = false;
                // The flag is reset to empty text, so a blank Log10 gives the same "tD)" result as
                // leaving it out.
                temp_str = "";
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[3], ref b))
                        return "Error: Log10 must be TRUE or FALSE (1 or 0)";
                    // Only these two spellings are written back, whatever input
                    // Utils.GetDefaultArgBool accepted as true or false.
                    temp_str = b ? "TRUE" : "FALSE";
                }
                formula += temp_str;
            }
            // The closing parenthesis is added on every path that gets this far; each error path
            // returns earlier without it.
            formula += ")";
            return formula;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
