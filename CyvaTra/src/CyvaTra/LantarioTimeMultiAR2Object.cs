using System;
using DevExpress.Spreadsheet;                                                                                           // Contains the Workbook class that serves as a top-level class for all spreadsheet features.
using DevExpress.Spreadsheet.Functions;                                                                                 // Implements the ICustomFunction interface that is required for a custom Microsoft Excel function
using System.Collections.Generic;                                                                                       // Contains the IList<T> interface that represents a strongly-typed list of objects that can be accessed by index.
using System.Collections;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Custom Excel function implementation.
    /// </summary>
    public class LantarioTimeMultiAR2Object : ICustomFunction                                                                     // Implement the ICustomFunction interface.
    {
        /// <summary>
        /// The order of these entries sets the argument positions. Evaluate reads the arguments by
        /// the same indices, so reordering one without the other sends values to the wrong checks.
        /// </summary>
        readonly ParameterInfo[] functionParameters;                                                                    // Edit the parameters variable declaration.
        /// <summary>
        /// This is the name the function is registered under. The text built by Evaluate uses the
        /// name without the Object suffix, so the two names differ.
        /// </summary>
        string functionName = "LantarioTimeMultiAR2Object";

        /// <summary>
        /// Builds nine parameters: six required arrays (mu, phi1, phi2, CovMatrix, y[0], y[-1])
        /// followed by the optional logreturn, LastValues and DataInRows, in the positions Evaluate
        /// reads them.
        /// </summary>
        public LantarioTimeMultiAR2Object()                                                                                   // Add the default class constructor.
        {
            // Initialize the parameter information.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    // Keeps an empty required argument as an empty value rather than zero, so the
                    // missing check in Evaluate can report it by name instead of passing a zero
                    // along.
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.String, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                },
                new ParameterInfo(ParameterType.String, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false                                                                     // Forces the system to pass valid missing arguments and optional arguments as empty values.
                }
            };

        }

        #region ICustomFunction Members

        #region Properties

        /// <summary>Gets the function name.
        /// Required by the DevExpress.Spreadsheet.Functions.ICustomFunction interface.
        /// </summary>        
        public string Name                                                                                                      // Rename the Name property.
        {
            get
            {
                // Returns the same text as GetName, so both lookups agree.
                return functionName;
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Provides access to the function's parameters.
        /// Required by the DevExpress.Spreadsheet.Functions.IFunction interface.
        /// </summary>
        /// <value>An array of ParameterInfo objects that describes attributes specific to formal parameters.</value>
        ParameterInfo[] IFunction.Parameters                                                                                    // Edit the Parameters property.
        {
            get
            {
                // Returns the same array instance on every call; it is built once in the
                // constructor.
                return functionParameters;
            }
        }

        /// <summary>
        /// Returns the type of value that is returned as a result of executing the function.
        /// Required by the DevExpress.Spreadsheet.Functions.IFunction interface.
        /// </summary>
        /// <value>A ParameterType value that specifies the return type.</value>
        ParameterType IFunction.ReturnType                                                                                      // Specify the returned value type.
        {
            get
            {
                // Error messages come back as ordinary text, so the cell shows the message rather
                // than a spreadsheet error value.
                return ParameterType.String;
            }
        }

        /// <summary>
        /// Indicates the volatility of the function: if a function is volatile, it is recalculated on every recalculation of the workbook.
        /// Required by the DevExpress.Spreadsheet.Functions.IFunction interface.
        /// </summary>        
        bool IFunction.Volatile                                                                                                 // Determine whether the function is volatile.
        {
            get
            {
                // Not volatile because the result depends only on the arguments, so it need not be
                // recomputed on every workbook recalculation.
                return false;
            }
        }

        /// <summary>
        /// Executes the function based on the arguments passed to it.
        /// Required by the DevExpress.Spreadsheet.Functions.IFunction interface.
        /// </summary>                
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)                          // Specify the current function behavior.
        {
            // Builds the text of an equivalent formula call. With delimiter d and all nine
            // arguments it reads
            // LantarioTimeMultiAR2(<mu>d<phi1>d<phi2>d<CovMatrix>d<y[0]>d<y[-1]>dTRUEd<LastValues>dFALSE).
            string retstr = "LantarioTimeMultiAR2(";
            string ArgStr = "";
            // The bound must equal the number of required parameters and the length of names, or
            // names is indexed past its end. Checking stops at the first bad argument, so only one
            // error is reported, in argument order.
            for (int i = 0; i < 6; i++)
            {
                if (Utils.param_is_missing(parameters[i])) return "Error: " + names[i] + " is missing";
                if (!Utils.obj_array_arg(parameters[i], out ArgStr)) return "Error: " + names[i] + " must be a valid array";
                // Each required argument is followed by a delimiter, so the first optional
                // argument lands directly after it.
                retstr += ArgStr + Utils.list_delimiter;
            }
            // Optional arguments are written only up to the last one the caller supplied, so
            // omitted trailing arguments add nothing.
            if (parameters.Count > 6)
            {
                bool logreturn = false;
                ArgStr = "";
                // A missing logreturn still keeps its slot as empty text, so LastValues and
                // DataInRows stay in position. Omitting it but giving LastValues yields
                // ...<y[-1]>dd<LastValues>).
                if (!Utils.param_is_missing(parameters[6]))
                {
                    if (!Utils.GetDefaultArgBool(parameters[6], ref logreturn)) return "Error: logreturn must be TRUE or FALSE (1 or 0)";
                    // Whatever input form is accepted, the output always carries the literal TRUE
                    // or FALSE.
                    ArgStr = logreturn ? "TRUE" : "FALSE";
                }
                retstr += ArgStr;
                if (parameters.Count > 7)
                {
                    // The delimiter is written before this slot whether or not LastValues is
                    // given, so later positions hold.
                    retstr += Utils.list_delimiter;
                    ArgStr = "";
                    if (!Utils.param_is_missing(parameters[7]))
                    {
                        // This message names LastValues in braces and does not come from names.
                        if (!Utils.obj_array_arg(parameters[7], out ArgStr)) return "Error: {LastValues} is not valid";
                        retstr += ArgStr;
                    }
                    if (parameters.Count > 8)
                    {
                        retstr += Utils.list_delimiter;
                        ArgStr = "";
                        if (!Utils.param_is_missing(parameters[8]))
                        {
                            bool DataInRows = false;
                            if (!Utils.GetDefaultArgBool(parameters[8], ref DataInRows)) return "Error: DataInRows must be TRUE or FALSE (1 or 0)";
                            // The output is normalised to the literal TRUE or FALSE, as for
                            // logreturn.
                            ArgStr = DataInRows ? "TRUE" : "FALSE";
                        }
                        retstr += ArgStr;
                    }
                }
            }
            retstr += ")";
            return retstr;
        }
        /// <summary>
        /// Gets the function name.
        /// Required by the DevExpress.Spreadsheet.Functions.IFunction interface.
        /// </summary>
        /// <param name="culture">Culture-specific data.</param>
        /// <returns>A string that specifies the function name.</returns>
        string IFunction.GetName(CultureInfo culture)                                                                           // Specify the function name.
        {
            return functionName;
        }
        #endregion


        #endregion

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Labels for error messages, indexed by argument position. The order must match the first
        /// six entries of functionParameters.
        /// </summary>
        private static string[] names = { "mu", "phi1", "phi2", "CovMatrix", "y[0]", "y[-1]" };
    }
}
