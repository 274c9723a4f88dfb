/*
 * Checks the arguments of a spreadsheet call and returns the text of a LantarioTimeSeasonalGBM
 * formula. Evaluate walks the first four slots: mu, sigma, the s1 array and p1. Numbers are
 * coerced and formatted, and the s1 array is turned into text by Utils.obj_array_arg. It then adds
 * an optional pair made of the s2 array and p2, followed by an optional logreturn flag and an
 * optional LastValue, with Utils.list_delimiter separating the slots. The first invalid argument
 * stops the build and returns an error message.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Linq;
using System.Resources;

namespace CyvaTra
{
    /// <summary>
    /// This type defines a custom function object.
    /// </summary>
    public class LantarioTimeSeasonalGBMObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioTimeSeasonalGBMObject";

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// These labels are used only in error text. Index 2, s1, is never used, because s1 has its
        /// own messages.
        /// </summary>
        static string[] names = new string[]{ "mu", "sigma", "s1", "p1" };
    
        public LantarioTimeSeasonalGBMObject()
        {
            // The parameter order is mu, sigma, s1, p1, s2, p2, logreturn, LastValue. Declaring p1
            // optional lets a call be entered without it, but Evaluate still requires p1.
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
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
            // The result is formula text for LantarioTimeSeasonalGBM built from the checked
            // arguments; the arguments are never evaluated as a model here.
            string formula = "LantarioTimeSeasonalGBM(";
            string temp_str = "";

            double values = 0;
            // After this loop, with delimiter D, the text is "LantarioTimeSeasonalGBM(mu D sigma D
            // s1 D p1 D", written without spaces.
            for (int i = 0; i < 4; i++)
            {
                if (i == 2) //array to check
                {
                    // A blank s1 is reported as missing, while an s1 that obj_array_arg cannot
                    // convert gets the "valid array" message.
                    if (!Utils.param_is_missing(parameters[2]))
                    {
                        if (!Utils.obj_array_arg(parameters[2], out temp_str))
                            return "Error: {s1} must be a valid array";
                        formula += temp_str + Utils.list_delimiter;
                    }
                    else
                    {
                        return "Error: {s1} array missing";
                    }
                }
                else
                {
                    // An omitted argument (p1 is declared optional) is not valid, the same as a blank one.
                    if (i >= parameters.Count || !Utils.coerce_to_double(parameters[i], ref values))
                        return "Error: " + names[i] + " is not valid";
                    Utils.dbl_to_str_no_lastzeros(ref temp_str, values, 15);
                    formula += temp_str + Utils.list_delimiter;
                }
            }

            // The s2 and p2 slots are touched only when a fifth argument exists, so a
            // four-argument call ends "p1D)".
            if (parameters.Count > 4)  //default arg for second array and first estimate of p1 (s2 and p2)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    if (!Utils.obj_array_arg(parameters[4], out temp_str))
                        return "Error: {s2} must be a valid array";
                    formula += temp_str + Utils.list_delimiter;

                    double values2 = 0;
                    // Once s2 is given, p2 becomes mandatory. It fails if a sixth argument is
                    // absent or cannot be coerced to a number.
                    if (parameters.Count < 6 || !Utils.coerce_to_double(parameters[5], ref values2))
                        return "Error: p2 is not valid";
                    Utils.dbl_to_str_no_lastzeros(ref temp_str, values2, 15);
                    formula += temp_str + Utils.list_delimiter;

                }
                else
                {
                    // When s2 is blank, two delimiters keep the s2 and p2 slots empty, and a p2
                    // value is not read. With logreturn TRUE, the text becomes "...p1DDDTRUE".
                    formula += Utils.list_delimiter + Utils.list_delimiter;
                }
            }

            // When there are five or six arguments and no logreturn, the text ends with the p2
            // delimiter (or the two empty slots) directly before ")".
            if (parameters.Count > 6)  //default arg for logreturn
            {
                bool b = false;
                // The flag is reset to empty text, so a blank logreturn leaves an empty entry in
                // its slot.
                temp_str = "";
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref b))
                        return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    temp_str = b ? "TRUE" : "FALSE";
                }
                formula += temp_str;

                if (parameters.Count > 7)  //default arg for LastValue
                {
                    // The delimiter before LastValue is added only when LastValue is present, so a
                    // blank LastValue adds nothing at all.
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
