/*
 * Checks the arguments of a spreadsheet call and returns the text of a LantarioTimeMA2 formula
 * built from them, instead of computing anything. Evaluate coerces six required numbers in order
 * and writes each one followed by Utils.list_delimiter. It then appends an optional logreturn flag
 * and, only if it is present, an optional LastValue. The first argument that fails to convert
 * stops the build and returns an error naming it from the names array.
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
    public class LantarioTimeMA2Object : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeMA2Object";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// These labels are used only in error text, and they are indexed in step with the six
        /// required arguments.
        /// </summary>
        static string[] names = new string[]{ "mu", "sigma", "B1", "B2", "Z[0]", "Z[-1]" };
 
        public LantarioTimeMA2Object()
        {
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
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
            // The result is formula text, not a number; each checked argument is written back into
            // a call to LantarioTimeMA2 so the model can be built from it later.
            string formula = "LantarioTimeMA2(";
            string temp_str = "";

            double values = 0;
            // After this loop, with delimiter D, the text is "LantarioTimeMA2(m D s D b1 D b2 D z0
            // D z1 D", written without spaces. Every value, including the sixth, ends with a
            // delimiter.
            for (int i = 0; i < 6; i++)
            {
                if (!Utils.coerce_to_double(parameters[i], ref values))
                    return "Error: " + names[i] + " is not valid";
                Utils.dbl_to_str_no_lastzeros(ref temp_str, values, 15);
                formula += temp_str + Utils.list_delimiter;
            }

            // With exactly six arguments nothing more is appended, so the result ends "z1D)" and
            // leaves the logreturn slot empty.
            if (parameters.Count > 6)  //default arg for logreturn
            {
                bool b = false; 
                // The flag is reset to empty text, so a blank logreturn still takes its place as
                // an empty entry between the delimiters.
                temp_str = "";
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref b))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    // Only these two spellings are written back, whatever form of TRUE or FALSE
                    // was accepted by Utils.GetDefaultArgBool.
                    temp_str = b ? "TRUE" : "FALSE";
                }
                formula += temp_str;

                if (parameters.Count > 7)  //default arg for LastValue
                {
                    // The delimiter before LastValue is added only when LastValue is present. For
                    // example, logreturn FALSE with LastValue 3 gives "...z1DFALSED3)".
                    if (!Utils.param_is_missing(parameters[7]))
                    {
                        formula += Utils.list_delimiter;
                        double values2 = 0;
                        if (!Utils.coerce_to_double(parameters[7], ref values2))
                            return "Error: LastValue is not valid";
                        Utils.dbl_to_str_no_lastzeros(ref temp_str, values2, 15);
                        formula += temp_str;
                    }
                }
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
