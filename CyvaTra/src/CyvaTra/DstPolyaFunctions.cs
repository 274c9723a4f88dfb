/*
 * Registers spreadsheet custom functions that check and convert cell arguments and either pass
 * them to native entry points in MeldeRia_CoreForLIB.dll or, for LantarioCombinedObject, only
 * build formula text. Each class builds its ParameterInfo list in its constructor, and that order
 * fixes the argument indexes Evaluate reads. Evaluate converts the required arguments first, then
 * reads optional ones past BaseParametersCount: a Cumulative flag or a U value, then a
 * CDistrExtendedParams object for any later arguments. It calls the native code, treats a zero
 * byte return as failure and turns the shared static error buffer into the returned text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    /*********************************************************************************************
    
     FUNCTION_BLOCK_BEGIN LantarioZTPolyaProb

        Name             : function LantarioZTPolyaProb
        Description      : Implements extended  LantarioZTPolyaProb_Core function.
        Parameters       :  
            (I):  System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> input args parameters
            (I):  DevExpress.Spreadsheet.Functions.EvaluationContext context additional context data
        Function Returns : 
            DevExpress.Spreadsheet.Functions.ParameterValue
    
    FUNCTION_BLOCK_END LantarioZTPolyaProb
    *********************************************************************************************/
    public class LantarioZTPolyaProb : ICustomFunction
    {
        /// <summary>
        /// Argument list built once in the constructor and exposed through IFunction.Parameters;
        /// its order is the index order Evaluate uses.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native entry point: a zero return byte means failure, with the message written into
        /// error_bufer, and the result comes back through rc. Optional settings are passed as
        /// one-element arrays, and Evaluate passes null for those it does not supply.
        /// </summary>
        [DllImport("MeldeRia_CoreForLIB.dll", EntryPoint = "LantarioZTPolyaProb_Core", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTPolyaProb_Core(out double rc, double[] x, int x_count, double alpha, double beta, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        /// <summary>
        /// Number of leading arguments (x, alpha, beta); index 3 is Cumulative, and any argument
        /// after it turns on the bounds handling.
        /// </summary>
        public static int BaseParametersCount = 3;

        private string functionName = "LantarioZTPolyaProb";

        public LantarioZTPolyaProb()
        {
            // Six slots: x as an array, alpha and beta as required values, then three optional
            // values. ConvertEmptyValueToZero false keeps blank cells as empty values instead of
            // turning them into 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }


        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters{get { return functionParameters; }}
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Not volatile, so the spreadsheet recalculates this cell only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Static, so every evaluation of this function shares one buffer; the native call fills it
        /// and ReturnErrorStr reads it back when the call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext_params = null;
            double[] x;
            int x_count;

            // x may be a range or an array; InitSingleDimArray flattens it into x and its element
            // count x_count, and both go to the native call together.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count)) { return "Error: x is not valid"; }
            double alpha = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha)) { return "Error: alpha is not valid"; }
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta)) { return "Error: beta is not valid"; }

            bool cumul = false;
            // With four arguments only Cumulative is read; with five or six, the whole list and
            // the base count go to CDistrExtendedParams.
            if (parameters.Count > BaseParametersCount)  
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumul)) { return "Error: Cumulative is not valid"; }
                if (parameters.Count > BaseParametersCount + 1) // if we have more parameters they need to be for the distribution bounding, so create the object
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // ReflectDistribBounds must succeed before its arrays are used; if it fails,
                    // its Error text becomes the cell value.
                    if (!ext_params.ReflectDistribBounds()) { return ext_params.Error; }
                }
            }

            // Native code takes Cumulative as a one-element int array, 1 for true and 0 for false.
            int[] pCumulative = { cumul ? 1 : 0 };
            byte rc_core = 0;
            double rc_result = 0;
            // Without extended parameters, the bounds mode, min, max and shift pointers go as
            // null; with them, the shift array is sent only when UseShiftValue is set.
            if (ext_params == null) { rc_core = LantarioZTPolyaProb_Core(out rc_result, x, x_count, alpha, beta, pCumulative, null, null, null, null, error_buffer); }
            else
            {
                rc_core = LantarioZTPolyaProb_Core(out rc_result, x, x_count, alpha, beta, pCumulative, ext_params.pBoundsMode, ext_params.pMin, ext_params.pMax, (ext_params.UseShiftValue ? ext_params.pShift : null), error_buffer);
                ext_params = null;
            }
            

            // A zero return means the native call failed, and the message text from the buffer is
            // returned instead of a number.
            if (rc_core == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
            return rc_result; 
        }

        /// <summary>
        /// Gives the same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




    /*********************************************************************************************
    
     FUNCTION_BLOCK_BEGIN LantarioCombined

        Name             : function LantarioCombined
        Description      : Implements extended LantarioCombined_LIBCore function.
        Parameters       :  
            (I):  System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> input args parameters
            (I):  DevExpress.Spreadsheet.Functions.EvaluationContext context additional context data
        Function Returns : 
            DevExpress.Spreadsheet.Functions.ParameterValue
    
    FUNCTION_BLOCK_END LantarioCombined
    *********************************************************************************************/
#region Combined Dependences Dll
    /*
     -------- dependences Dll for _Dev: ----------------------
     LantarioCombined_LIBCore
     CDistrExtendedParams 
    */
#endregion
    public class LantarioCombined : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Scalar entry point: one double is returned through rc. The array entry point below
        /// instead fills a caller-allocated rc of rc_len values. Evaluate passes -1 as idTwister to
        /// both.
        /// </summary>
        [DllImport("MeldeRia_CoreForLIB.dll", EntryPoint = "LantarioCombined_LIBCore", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombined_LIBCore(out double rc, string[] lpstrDistributionArray, double[] Weights, int DistributionsCount, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);
        [DllImport("MeldeRia_CoreForLIB.dll", EntryPoint = "LantarioCombined_Array_LIBCore", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombined_Array_LIBCore(double[] rc, int rc_len, string[] lpstrDistributionArray, double[] Weights, int DistributionsCount, double[] pU = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Arguments 0 to 2 are distributions, weights and names; index 3 is U, and any argument
        /// after it creates CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        private string functionName = "LantarioCombined";

        public LantarioCombined()
        {
            // Eight slots: three arrays (names optional), then five optional values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
           
        }


        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters{get { return functionParameters; }}
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        /// <summary>
        /// Volatile, so the cell is recalculated on every sheet recalculation and not only when its
        /// inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ext_params = null;
            string[] distrib;
            // Both a false return and a null array give the same error, so distrib is non-null
            // from here on.
            if (!Utils.GetDistributionsArrayOnly(parameters[0], out distrib)) { return "Error: Distributions array is not valid"; }
            if (distrib == null) { return "Error: Distributions array is not valid"; }
            int distrib_count = distrib.Length;

            int rows_weights = 0;
            double[] weights;
            // rows_weights is the element count of the weights, checked against the other arrays
            // below.
            if (!CDigitsArray.InitArray(parameters[1], out weights, out rows_weights, false)) { return "Error: {Weights} array not valid"; }

            string[] namess;
            // Defaults to distrib_count, so leaving out names still passes the size check.
            // Example: 3 distributions and 3 weights with no names pass; 3 weights with 2
            // distributions fail. Only the length of names is used here.
            int rows_names = distrib_count;
            if (parameters.Count > 2)
            {
                if (!Utils.coerce_to_string_array(parameters[2], out namess)) { return "Error: Namess array is not valid"; }
                if (namess == null) { return "Error: Namess array is not valid"; }
                rows_names = namess.Length;
            }
            
            if (distrib_count != rows_names || distrib_count != rows_weights || rows_weights != rows_names) { return "Error: Arrays Distribution, Weights and Names must be of same size"; }

            // u stays -1 when argument 3 is absent or left blank; it is sent to native code as a
            // one-element array either way.
            double u = -1;
            if (parameters.Count > BaseParametersCount)  
            {
                // A blank U slot is skipped, not rejected, so later bounds arguments can still be
                // given without a U.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref u)) { return "Error: U is not valid"; }
                }
                if (parameters.Count > BaseParametersCount + 1) 
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_params.ReflectDistribBounds()) { return ext_params.Error; }
                    // When the extended parameters allow a fixed twister and hold a static value,
                    // that value is returned directly and no native call is made.
                    if (ext_params.IsAllowedFixedTwister()) if (ext_params.IsStaticValue()) return ext_params.GetStaticValue();
                }
            }

            int rows;
            int columns;
            // The size of the calling cell range comes from context. A single cell takes the
            // scalar path, and a larger range takes the array path, which returns a rows by
            // columns result.
            int cells_count = Utils.GetOutputCellsCount(out rows, out columns, ref context);
            
            double[] u_param = { u };
            byte rc_core = 0;
            if (cells_count == 1)
            {
                double rc_result = 0;
                rc_core = LantarioCombined_LIBCore(out rc_result, distrib, weights, distrib_count, u_param, -1 /*idTwister*/, error_buffer);
                u_param = null;

                if (rc_core == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                // Maps sentinel results to spreadsheet values: double.MaxValue to
                // INFINITE_POSITIVE, double.MinValue to INFINITE_NEGATIVE, and any other infinity
                // to INFINITE_ALL.
                if (rc_result == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc_result == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc_result)) return Utils.INFINITE_ALL;
                return rc_result; 
            }
            else
            {
                // Buffer of cells_count values that the native array call fills; the loop below
                // reads it row by row. For a 2 by 3 range, row 0 takes elements 0 to 2 and row 1
                // takes 3 to 5.
                double[] rc_result = new double[cells_count];
                rc_core = LantarioCombined_Array_LIBCore(rc_result, cells_count, distrib, weights, distrib_count, u_param, -1 /*idTwister*/, error_buffer);
                u_param = null;

                if (rc_core == 0) { return Utils.ReturnErrorStr(ref error_buffer); }


                CellValue[,] result_array = new CellValue[rows, columns];
                int i = 0;
                for (int r = 0; r < rows; r++)
                {
                    // Each element goes through return_distrib_value, which takes the place of the
                    // sentinel checks used on the scalar path.
                    for (int c = 0; c < columns; c++) result_array[r, c] = Utils.return_distrib_value(rc_result[i++]);
                }
                return result_array;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }


    /*********************************************************************************************
    
     FUNCTION_BLOCK_BEGIN LantarioCombinedObject

        Name             : function LantarioCombinedObject
        Description      : Builds the LantarioCombined object string.
        Parameters       :  
            (I):  System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> input args parameters
            (I):  DevExpress.Spreadsheet.Functions.EvaluationContext context additional context data
        Function Returns : 
            DevExpress.Spreadsheet.Functions.ParameterValue
    
    FUNCTION_BLOCK_END LantarioCombinedObject
    *********************************************************************************************/
    public class LantarioCombinedObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Distributions, weights and names come before the extras; every argument from index 3 on
        /// goes to CDistrExtendedParams in string mode, and its MakeString output is added to the
        /// text.
        /// </summary>
        public static int BaseParametersCount = 3;

        private string functionName = "LantarioCombinedObject";

        public LantarioCombinedObject()
        {
            // Typed Any so that a range argument arrives as a range (IsRange) and can be written
            // out through makeStringReference, not read as values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Any, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Any, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Any,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters{get { return functionParameters; }}
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // This function only builds text of the form LantarioCombined(distributions, weights,
            // names, extras). It computes nothing and calls no native code.
            string ret_obj = "LantarioCombined(";
            // Holds the text for one argument at a time and is reset before the next argument is
            // read.
            string arg_buff = "";

            CDistrExtendedParams ext_params = null;
            if (parameters[0].IsEmpty) { return "Error: Distribution array is missing"; }
            // A range is written as a reference through makeStringReference; other inputs are
            // expanded into literal text below.
            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out arg_buff, parameters[0]);
            }
            else
            {
                int e_rows = 0;
                string[] elements;
                if (!CStrArray.InitArray(parameters[0], out elements, out e_rows, false))
                { return "Error: distributions array is not valid. Please refer to the help file for allowed options"; }
                if (elements == null)
                {
                    return "Error: distributions array is not valid. Please refer to the help file for allowed options";
                }
                // A single element must itself be text: the leading equal sign and the quotes are
                // removed, then ConvertDistribToObject is applied. Several elements become a brace
                // list of quoted items, for example A and B give {"A" then array_col_separator
                // then "B"}.
                if (e_rows == 1)
                {
                    if (!parameters[0].IsText) { return "Error: Distribution is not valid"; }
                    arg_buff = parameters[0].TextValue;
                    Utils.RemoveEqual(ref arg_buff);
                    Utils.RemoveQuotas(ref arg_buff);
                    Utils.ConvertDistribToObject(ref arg_buff);

                }
                else
                {
                    arg_buff = "{";
                    for (int i = 0; i < e_rows; i++)
                    {
                        arg_buff += $"\"{elements[i]}\"";
                        if (i < e_rows - 1) {arg_buff += Utils.array_col_separator;}
                    }
                    arg_buff += "}";
                }
            }
            ret_obj += arg_buff;
            // list_delimiter separates the distributions from the weights and the weights from the
            // names; none is added after the names, and MakeString output is appended directly.
            ret_obj += Utils.list_delimiter;

            arg_buff = "";
            if (parameters[1].IsEmpty) { return "Error: weights array is missing"; }
            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out arg_buff, parameters[1]);
            }
            else
            {
                // Weights that are not a range are turned into array text by arg_to_str_array; if
                // that fails, an error is returned.
                if (!Utils.arg_to_str_array(out arg_buff, parameters[1])) return "Error: weigths must be a valid array";
            }
            ret_obj += arg_buff;
            ret_obj += Utils.list_delimiter;

            arg_buff = "";
            // Names are optional. When they are absent or empty, nothing is written for them, but
            // the delimiter after the weights stays, leaving an empty slot.
            if (parameters.Count > 2 && !parameters[2].IsEmpty)
            {
                if (parameters[2].IsRange)
                {
                    Utils.makeStringReference(out arg_buff, parameters[2]);
                }
                else
                {
                    int e_rows = 0;
                    string[] namess;
                    if (!CStrArray.InitArray(parameters[2], out namess, out e_rows, false))
                    { return "Error: Names array is not valid. Please refer to the help file for allowed options"; }
                    if (namess == null)
                    {
                        return "Error: Names array is not valid. Please refer to the help file for allowed options";
                    }
                    // Handled the same way as the distributions: one text element is cleaned and
                    // converted, and several become a quoted brace list.
                    if (e_rows == 1)
                    {
                        if (!parameters[2].IsText) { return "Error: Names is not valid"; }
                        arg_buff = parameters[2].TextValue;
                        Utils.RemoveEqual(ref arg_buff);
                        Utils.RemoveQuotas(ref arg_buff);
                        Utils.ConvertDistribToObject(ref arg_buff);

                    }
                    else
                    {
                        arg_buff = "{";
                        for (int i = 0; i < e_rows; i++)
                        {
                            arg_buff += $"\"{namess[i]}\"";
                            if (i < e_rows - 1){arg_buff += Utils.array_col_separator;}  
                        }
                        arg_buff += "}";
                    }
                }
            }
            ret_obj += arg_buff;

            // Any argument past the names makes the extended parameters validate themselves and
            // append their text before the closing parenthesis.
            if (parameters.Count > BaseParametersCount) 
            {
                ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!ext_params.ReflectDistribBounds()) { return ext_params.Error; }
                ret_obj += ext_params.MakeString(); 
            }

            ret_obj += ")";
            return ret_obj; 
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




    /*********************************************************************************************
    
     FUNCTION_BLOCK_BEGIN LantarioCombinedProb

        Name             : function LantarioCombinedProb
        Description      : Implements extended  LantarioCombinedProb_LIBCore function.
        Parameters       :  
            (I):  System.Collections.Generic.IList<DevExpress.Spreadsheet.Functions.ParameterValue> input args parameters
            (I):  DevExpress.Spreadsheet.Functions.EvaluationContext context additional context data
        Function Returns : 
            DevExpress.Spreadsheet.Functions.ParameterValue
    
    FUNCTION_BLOCK_END LantarioCombinedProb
    *********************************************************************************************/
#region CombinedProb dependences Dll
    /*
     //----------------------------------------  CombinedProb  --------------------------------------------
        LantarioCombinedProb_LIBCore
        CDistrExtendedParams 
    */
#endregion
    public class LantarioCombinedProb : ICustomFunction
    {
        /// <summary>
        /// Declared argument list; its order fixes the indexes that Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The first four arguments are x, the distributions, the weights and the names. Names is
        /// marked optional in the parameter list, and it is coerced and counted when given. Index 4 is
        /// Cumulative.
        /// </summary>
        public static int BaseParametersCount = 4;

        /// <summary>
        /// Takes x with its count, then the distributions with their weights and count, Cumulative
        /// as a one-element int array, and the error buffer. UseLog10 keeps its default of 0
        /// because Evaluate does not pass it.
        /// </summary>
        [DllImport("MeldeRia_CoreForLIB.dll", EntryPoint = "LantarioCombinedProb_LIBCore", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioCombinedProb_LIBCore(out double rc, double[] x, int x_count, string[] lpstrDistributionArray, double[] Weights, int DistributionsCount, int[] pCumulative = null, byte[] error_bufer = null, int UseLog10 = 0);
       
        private string functionName = "LantarioCombinedProb";

        public LantarioCombinedProb()
        {
            // Seven slots: x, distributions and weights as required arrays, names as an optional
            // array, then three optional values.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value,  ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }


        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters {get { return functionParameters; }}
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }


        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams ext_params = null;
            double[] input_array;
            int rows_x;
            // x is flattened, and rows_x is its element count, passed as x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out input_array, out rows_x)) { return "Error: x is not valid"; }

            string[] distrib;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out distrib)) { return "Error: Distributions array is not valid"; }
            if (distrib == null) { return "Error: Distributions array is not valid"; }
            int distrib_count = distrib.Length;

            int rows_weights = 0;
            double[] weights;
            if (!CDigitsArray.InitArray(parameters[2], out weights, out rows_weights, false)) { return "Error: {Weights} array not valid"; }

            string[] namess;
            int rows_names = distrib_count;
            // Names are read only when a fourth argument exists; otherwise rows_names keeps
            // distrib_count and the size check depends on the weights alone.
            if (parameters.Count > 3)
            {
                if (!Utils.coerce_to_string_array(parameters[3], out namess)) { return "Error: Namess array is not valid"; }
                if (namess == null) { return "Error: Namess array is not valid"; }
                rows_names = namess.Length;
            }
            if (distrib_count != rows_names || distrib_count != rows_weights || rows_weights != rows_names) { return "Error: Arrays Distribution, Weights and Names must be of same size"; }

            bool cumul = false;
            // Cumulative is at index 4; any later arguments build CDistrExtendedParams, which must
            // pass ReflectDistribBounds or its Error text is returned.
            if (parameters.Count > BaseParametersCount)  
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumul)) { return "Error: Cumulative is not valid"; }
                if (parameters.Count > BaseParametersCount + 1) 
                {
                    ext_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ext_params.ReflectDistribBounds()) { return ext_params.Error; }
                }
            }

            // 1 for a cumulative result, 0 otherwise, sent as a one-element array.
            int[] pCumulative = { cumul ? 1 : 0 };
            byte rc_core = 0;
            double rc_result = 0;
            // The native call gets no bounds arrays; it takes x, the distributions, the weights,
            // Cumulative and the shared error buffer.
            rc_core = LantarioCombinedProb_LIBCore(out rc_result, input_array, rows_x, distrib, weights, distrib_count, pCumulative, error_buffer);

            // A zero return byte means failure, and the buffer's message is returned in place of
            // the result.
            if (rc_core == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
            return rc_result; 
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
