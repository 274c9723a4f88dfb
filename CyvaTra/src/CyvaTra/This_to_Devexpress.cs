/*
 * Exposes native statistics routines as DevExpress spreadsheet functions, one class per function,
 * each implementing ICustomFunction and forwarding its inputs to an entry point in
 * ModelRisk_CoreForLIB.dll. Every Evaluate follows the same path: reject use across more than one
 * output cell, coerce the data arguments to doubles with validity flags, parse an optional
 * simulation ID, find the reference of the calling cell, then call the native routine. A success
 * byte of 1 returns the native result as the cell value. Any other byte returns text built from a
 * static per-class error buffer that the native call fills. Bad arguments come back as error
 * strings rather than exceptions.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic; 
using NLog;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function taking a value or cell, a percentile p and an optional simulation ID;
    /// the inputs are checked here and the result comes from LantarioSimCVARx_LIBCore.
    /// </summary>
    public class LantarioSimCVARx : ICustomFunction
    {
        /// <summary>
        /// Built once in the constructor and handed to the engine through IFunction.Parameters; its
        /// order fixes the argument positions that Evaluate reads by index.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point: a return of 1 means rc holds the result, any other value means a
        /// message was written into error_buffer. CharSet.Unicode marshals both reference strings
        /// as UTF-16. SaveDataOnly is never passed by Evaluate, so it keeps its default of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimCVARx_LIBCore(out double rc,string strFncRef, string strVarRef ,
                                                    int bValidData, double data , double p,
                                                    int idSimul, int AllSimuls,byte[] error_buffer = null, int  error_len = 0,int SaveDataOnly=0);

        string functionName = "LantarioSimCVARx";
        /// <summary>
        /// Static, so one buffer is shared by every instance of this class and every evaluation; it
        /// is passed to the native call and read back through Utils.ReturnErrorStr only after a
        /// failed call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Counts the two required arguments (data and p); Evaluate uses fixed indices rather than
        /// this field.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioSimCVARx()
        {
           // Empty-value conversion is off for every argument, so a blank cell is not turned into
           // 0 before the coercion helpers judge it. Only the third argument, the simulation ID,
           // is optional.
           functionParameters = new ParameterInfo[] {
               new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {  ConvertEmptyValueToZero = false}  //range1
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {  ConvertEmptyValueToZero=false},  //p
               new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
               {  ConvertEmptyValueToZero = false}  //simulation
            };
           
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        /// <summary>
        /// Marked volatile, so the engine recalculates the function on every recalculation rather
        /// than only when its arguments change.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Steps run in a fixed order: reject multi-cell use, read the data argument, read p, read
        /// the optional simulation ID, resolve the calling cell, then call the native core.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);
            

            // Only single-cell use is allowed; for example, the formula entered as an array over a
            // 2x1 block gives a count of 2 and this message.
            if (output_cells_count != 1) return "Error: LantarioSimCVARx cannot be used as an array function";

            // Defaults: no reference, NaN data, data flagged valid, and the all-simulations flag
            // set with idSimul at -1 until a valid ID is given.
            string strVarRef = "";
            double data = Double.NaN;
            double p = Double.NaN;

            int bValidData1 = 1;
            int idSimul = -1;
            int AllSimuls = 1;

            //first input variable
            if (parameters[0].IsRange) //range input
            {
                // Any exception while reading the range is swallowed; strVarRef and data keep
                // whatever was set before the throw, and bValidData1 stays 1.
                try
                {
                    // For a range argument both its A1 reference and its current value are sent,
                    // so the native side learns where the data came from as well as the number.
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();

                    // A value that cannot be coerced does not end evaluation; it is passed on with
                    // bValidData1 = 0.
                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data) == false)
                    {
                        bValidData1 = 0;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // A literal or computed value has no reference, so strVarRef stays empty for the
                // native call.
                if (Utils.coerce_to_double(parameters[0], ref data) == false)
                {
                    bValidData1 = 0;
                }
            }

            //p
            if (parameters.Count > 1)
            {
                // Unlike the data argument, an unusable p ends evaluation at once, whether
                // coercion reports false or throws.
                try
                {
                    if (Utils.coerce_to_double(parameters[1], ref p) == false) return "Error: percentile value is not valid";
                }
                catch
                {
                    return "Error: percentile value is not valid";
                }
            }

            //simulation
            if (parameters.Count > 2)
            {
                // An exception inside this block is swallowed and leaves idSimul and AllSimuls at
                // their defaults, so the call falls back to all simulations.
                try 
                { 
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[2], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    // Only a helper result of 1 passes; 1e-10 is the tolerance handed to it for
                    // how close asimul must be to a whole number.
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    // The cast truncates toward zero; a value such as 0 or -4 passes the integer
                    // check but is rejected on the next line.
                    idSimul = (int)asimul;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    // A specific simulation was requested, so the all-simulations flag is cleared
                    // and idSimul now carries the ID.
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            // The calling cell's reference is passed as strFncRef to the native call; the sheet
            // and cell indices also returned are not used afterwards.
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }
            
            //now call the function
            double rc;
            byte bSuccess;
            // rc is read only when the call reports success; on failure the buffer holds the
            // message instead.
            bSuccess = LantarioSimCVARx_LIBCore(out rc, ActiveReference, strVarRef, bValidData1, data, p, idSimul, AllSimuls, error_buffer, 200);
            // Success returns the number directly; any other byte returns the text that
            // Utils.ReturnErrorStr builds from error_buffer.
            if (bSuccess == 1)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        /// <summary>
        /// Returns the same name for every culture, so the function name is not localized.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }








    /// <summary>
    /// Spreadsheet function over two conditions, each made of a data value, a comparison symbol and
    /// a limit, plus an optional simulation ID; the conditions are parsed here and evaluated by
    /// LantarioSimJointProb_LIBCore.
    /// </summary>
    public class LantarioSimJointProb : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Each condition is sent as validity flag, data, operator code and limit, in that order
        /// for both pairs.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimJointProb_LIBCore(out double rc, string strFncRef,
                                                        int bValidData1, double data1, int op1, double lim1,
                                                        int bValidData2, double data2, int op2, double lim2,
                                                        int idSimul, int AllSimuls, byte[] error_buffer = null,int  error_len = 0);

        string functionName = "LantarioSimJointProb";
        /// <summary>
        /// One static buffer per class, shared by all evaluations of this function, filled by the
        /// native call on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Operator codes sent to the native call; SJP_OP_INVALID marks a symbol that could not be
        /// parsed.
        /// </summary>
        const int SJP_OP_LT = 0;
        const int SJP_OP_LE = 1;
        const int SJP_OP_GT = 2;
        const int SJP_OP_GE = 3;
        const int SJP_OP_INVALID = -1;

        /// <summary>
        /// Six required arguments (two triples); it also serves as the index of the optional
        /// simulation ID in Evaluate.
        /// </summary>
        public static int BaseParametersCount = 6;

        public LantarioSimJointProb()
        {
           // Argument layout is X1, operator, limit, X2, operator, limit, then the optional ID;
           // Evaluate reads by these positions.
           functionParameters = new ParameterInfo[] {
               new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X1
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X1 operator
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X1 value
               
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X2
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X2 operator
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
               {ConvertEmptyValueToZero=false}  //X2 value
               ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
               {ConvertEmptyValueToZero=false}  //optional
            };
           
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Maps a comparison argument to an operator code after trimming surrounding spaces; for
        /// example " &lt;= " gives SJP_OP_LE (1). Matching is exact, so "=&lt;" or "=" give
        /// SJP_OP_INVALID, as does an argument that cannot be read as text.
        /// </summary>
        static int parse_inequality_symbol(ParameterValue p)
        {
            string strOp="";

            if (Utils.coerce_to_string(p, ref strOp) == false) return SJP_OP_INVALID;
            // Guards against the helper reporting success while leaving a null string, which would
            // make Trim throw.
            if (strOp== null) return SJP_OP_INVALID;

            strOp = strOp.Trim();

            if (strOp == "<") return SJP_OP_LT;
            if (strOp == "<=") return SJP_OP_LE;

            if (strOp == ">") return SJP_OP_GT;
            if (strOp == ">=") return SJP_OP_GE;

            return SJP_OP_INVALID; //invalid
        }

        /// <summary>
        /// Reads both data values, the operators and the limits, then the optional ID, resolves the
        /// calling cell and calls the native core; a NaN result on success is shown as text.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);
            

            if (output_cells_count != 1) return "Error: LantarioSimJointProb cannot be used as an array function";

            //read variables
            double x1 = Double.NaN,x2=Double.NaN, lim1=Double.NaN, lim2=Double.NaN;
            // Each validity flag starts at 1 and drops to 0 when either the data value or the
            // limit of that pair cannot be coerced.
            int x1_isValid = 1, x2_isValid = 1;
            
            
            // Operators start at -1, the same value as SJP_OP_INVALID, until they are parsed.
            int op1 = -1, op2 = -1;
            int idSimul = -1;
            int AllSimuls = 1;
            //first pair
            if (parameters[0].IsRange)
            {
                // Range values are read with exceptions swallowed; unlike the single-input
                // functions, no reference string is taken for either pair.
                try
                {
                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref x1) == false) x1_isValid = 0;
                }
                catch
                {
                }
            }
            else
            {
                if (Utils.coerce_to_double(parameters[0], ref x1) == false) x1_isValid = 0;
            }

            //second pair
            if (parameters[3].IsRange)
            {
                try
                {
                    if (Utils.coerce_to_double(parameters[3].RangeValue.Value, ref x2) == false) x2_isValid = 0;
                }
                catch
                {
                }
            }
            else
            {
                if (Utils.coerce_to_double(parameters[3], ref x2) == false) x2_isValid = 0;
            }

            // Unparsed symbols are not rejected here; the -1 code goes to the native call as is.
            op1 = parse_inequality_symbol(parameters[1]);
            op2 = parse_inequality_symbol(parameters[4]);

            // A bad limit does not end evaluation; it marks its whole pair invalid, the same as
            // bad data would.
            if (Utils.coerce_to_double(parameters[2], ref lim1) == false) x1_isValid = 0;

            
            if (Utils.coerce_to_double(parameters[5], ref lim2) == false) x2_isValid = 0;

            
            //simulation
            if (parameters.Count > BaseParametersCount)
            {
                // An exception here is swallowed, keeping idSimul at -1 and AllSimuls at 1.
                try
                {
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[BaseParametersCount], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    // Truncating cast; IDs below 1 that passed the integer check are rejected
                    // next.
                    idSimul = (int)asimul;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            
            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            // The caller's reference identifies this formula's cell to the native routine; the
            // indices are not used.
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }
            
            //now call the function
            double rc;
            byte bSuccess;
            // Both pairs are passed in the same order as the operator and limit arguments were
            // read.
            bSuccess = LantarioSimJointProb_LIBCore(out rc, ActiveReference,
                                            x1_isValid, x1, op1, lim1,
                                            x2_isValid, x2, op2, lim2,
                                            idSimul, AllSimuls, error_buffer, 200);

            
            if (bSuccess == 1)
            {
                // A NaN result on success is turned into the text "N/A" instead of a numeric NaN;
                // this check appears only in this function.
                if (double.IsNaN(rc)) return "N/A";
                return rc;
            }
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }




    /// <summary>
    /// Spreadsheet function over a single value or cell with an optional simulation ID, forwarded
    /// to LantarioSimKurtosis_LIBCore.
    /// </summary>
    public class LantarioSimKurtosis : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimKurtosis_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data,
                                                        int idSimul, int AllSimuls, byte[] error_buffer = null,int  error_len = 0);

        string functionName = "LantarioSimKurtosis";
        /// <summary>
        /// Static buffer shared by every evaluation of this function; read only after the native
        /// call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Counts both arguments, the optional ID included; Evaluate does not use it.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioSimKurtosis()
        {
            // One required data argument and one optional simulation ID, both keeping empty values
            // instead of turning them into 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
                {  ConvertEmptyValueToZero = false}  //range1
                ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}  //simulation
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);
           

            if (output_cells_count != 1) return "Error: LantarioSimKurtosis cannot be used as an array function";

            string strVarRef = "";
            double data = Double.NaN;

            int bValidData1 = 1;
            // idSimul defaults to 1 here, not -1 as in the percentile and joint functions;
            // AllSimuls = 1 still tells the native call to use all simulations.
            int idSimul = 1;
            int AllSimuls = 1;

            //first input variable
            if (parameters[0].IsRange) //range input
            {
                // A failure while reading the range is swallowed, leaving the data flagged valid.
                try
                {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();

                    // Non-numeric content is passed on with bValidData1 = 0 instead of ending
                    // evaluation.
                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data) == false)
                    {
                        bValidData1 = 0;
                    }
                }
                catch{}
            }
            else
            {
                if (Utils.coerce_to_double(parameters[0], ref data) == false)
                {
                    bValidData1 = 0;
                }
            }

            //simulation
            if (parameters.Count > 1)
            {
                // An exception here keeps the defaults, so the all-simulations flag stays set.
                try 
                { 
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[1], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    // Truncating cast after the integer check; values below 1 are rejected next.
                    idSimul = (int)asimul;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            // Only the reference string is used; it tells the native side which cell holds the
            // formula.
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }
            
            //now call the function
            double rc;
            byte bSuccess;
            // On success the native result becomes the cell value; otherwise the buffer's message
            // is returned as text.
            bSuccess = LantarioSimKurtosis_LIBCore(out rc, ActiveReference, strVarRef, bValidData1, data,idSimul,AllSimuls,error_buffer,200);
            if (bSuccess == 1)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }

    /// <summary>
    /// Spreadsheet function over a single value or cell with an optional simulation ID, forwarded
    /// to LantarioSimMax_LIBCore with the same argument handling as the kurtosis function.
    /// </summary>
    public class LantarioSimMax : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimMax_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data,
                                                        int idSimul, int AllSimuls,byte[] error_buffer = null,int  error_len = 0);

        string functionName = "LantarioSimMax";
        /// <summary>
        /// Per-class static buffer that receives a message when the native call fails.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int BaseParametersCount = 2;

        public LantarioSimMax()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
                {  ConvertEmptyValueToZero = false}  //range1
                ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}  //simulation
            };
        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        /// <summary>
        /// Volatile, so the result is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);


            if (output_cells_count != 1) return "Error: LantarioSimMax cannot be used as an array function";

            string strVarRef = "";
            double data = Double.NaN;
            

            int bValidData1 = 1;
            // Defaults mean all simulations unless a valid ID of at least 1 is supplied.
            int idSimul = 1;
            int AllSimuls = 1;

            //first input variable
            if (parameters[0].IsRange) //range input
            {
                try
                {
                    // The range's A1 reference goes to the native call as strVarRef alongside its
                    // value.
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();

                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data) == false)
                    {
                        bValidData1 = 0;
                    }
                }
                catch { }
            }
            else
            {
                // A non-range argument leaves strVarRef empty, and an uncoercible value only
                // clears the validity flag.
                if (Utils.coerce_to_double(parameters[0], ref data) == false)
                {
                    bValidData1 = 0;
                }
            }

            //simulation
            if (parameters.Count > 1)
            {
                try
                {
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[1], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    // Only a helper result of 1, with tolerance 1e-10, lets the ID through.
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    idSimul = (int)asimul;
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    // Clearing AllSimuls makes the native call use only the simulation in idSimul.
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }

            //now call the function
            double rc;
            byte bSuccess;
            // The literal 200 is the length passed with the buffer.
            bSuccess = LantarioSimMax_LIBCore(out rc, ActiveReference, strVarRef, bValidData1, data, idSimul, AllSimuls,error_buffer,200);
            if (bSuccess == 1)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }


    /// <summary>
    /// Spreadsheet function over a single value or cell with an optional simulation ID, forwarded
    /// to LantarioSimMean_LIBCore.
    /// </summary>
    public class LantarioSimMean : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimMean_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data, 
                                                    int idSimul, int AllSimuls, byte[] error_buffer = null, int error_len = 0);
                          
        string functionName = "LantarioSimMean";
        /// <summary>
        /// Static, shared by all instances and evaluations of this class; filled by the native call
        /// on failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int BaseParametersCount = 2;

        public LantarioSimMean()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
                {  ConvertEmptyValueToZero = false},  //range1
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}  //simulation
            };

        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        /// <summary>
        /// Volatile, so the engine does not cache the result between recalculations.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);


            if (output_cells_count != 1) return "Error: LantarioSimMean cannot be used as an array function";

            string strVarRef = "";
            double data = Double.NaN;
            
            int bValidData1 = 1;
            // With AllSimuls = 1 the default idSimul of 1 does not pick a single simulation; only
            // a valid ID argument clears the flag.
            int idSimul = 1;
            int AllSimuls = 1;

            //first input variable
            if (parameters[0].IsRange) //range input
            {
                // Exceptions while reading the range are swallowed, keeping any reference already
                // read.
                try
                {
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();

                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data) == false)
                    {
                        bValidData1 = 0;
                    }
                }
                catch
                {
                }
            }
            else
            {
                // Non-range input: no reference is sent, and bad data is flagged rather than
                // rejected.
                if (Utils.coerce_to_double(parameters[0], ref data) == false)
                {
                    bValidData1 = 0;
                }
            }

            //simulation
            if (parameters.Count > 1)
            {
                // A thrown exception leaves the all-simulations defaults in place.
                try 
                { 
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[1], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    idSimul = (int)asimul;
                    // The truncated ID must be at least 1; for example 0 passes the integer check
                    // but fails here.
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            // Fails only when the calling cell cannot be resolved, which ends evaluation with an
            // error string.
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }
            
            //now call the function
            double rc;
            byte bSuccess;
            // The native result is returned only when the success byte is 1.
            bSuccess = LantarioSimMean_LIBCore(out rc, ActiveReference, strVarRef, bValidData1, data,idSimul,AllSimuls,error_buffer,200);
            if (bSuccess == 1)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }

    /// <summary>
    /// Spreadsheet function over a single value or cell with an optional simulation ID, forwarded
    /// to LantarioSimMeanDeviation_LIBCore using the same checks as the mean function.
    /// </summary>
    public class LantarioSimMeanDeviation : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern byte LantarioSimMeanDeviation_LIBCore(out double rc, string strFncRef, string strVarRef, int bValidData, double data,
                                                        int idSimul, int AllSimuls, byte[] error_buffer = null,int  error_len = 0);

        string functionName = "LantarioSimMeanDeviation";
        /// <summary>
        /// One static buffer per class, written by the native call and turned into text by
        /// Utils.ReturnErrorStr.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public static int BaseParametersCount = 2;

        public LantarioSimMeanDeviation()
        {
            // Data argument first, optional simulation ID second; empty values are not converted
            // to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Variant, ParameterAttributes.None)
                {  ConvertEmptyValueToZero = false}  //range1
                ,new ParameterInfo(ParameterType.Variant, ParameterAttributes.Optional)
                {  ConvertEmptyValueToZero = false}  //simulation
            };

        }

        public string Name => functionName;
        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Variant;
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int output_cells_count = Utils.GetOutputCellsCount(ref context);


            if (output_cells_count != 1) return "Error: LantarioSimMeanDeviation cannot be used as an array function";

            string strVarRef = "";
            double data = Double.NaN;

            int bValidData1 = 1;
            // Defaults select all simulations; idSimul only matters once AllSimuls is cleared.
            int idSimul = 1;
            int AllSimuls = 1;

            //first input variable
            if (parameters[0].IsRange) //range input
            {
                try
                {
                    // Reference and value of the range are both sent so the native side sees the
                    // source cell.
                    strVarRef = parameters[0].RangeValue.GetReferenceA1();

                    if (Utils.coerce_to_double(parameters[0].RangeValue.Value, ref data) == false)
                    {
                        bValidData1 = 0;
                    }
                }
                catch
                {
                }
            }
            else
            {
                if (Utils.coerce_to_double(parameters[0], ref data) == false)
                {
                    bValidData1 = 0;
                }
            }

            //simulation
            if (parameters.Count > 1)
            {
                // A thrown exception here is swallowed and keeps the defaults.
                try 
                { 
                    double asimul = -1;
                    if (Utils.coerce_to_double(parameters[1], ref asimul) == false) return "Error: Simulation ID must be a valid integer >0";
                    if (Utils.round_if_its_integer_core(ref asimul, 1e-10) != 1) return "Error: Simulation ID must be a valid integer >0";

                    idSimul = (int)asimul;
                    // IDs below 1 after truncation are rejected, so 0 or negative numbers never
                    // reach the native call.
                    if (idSimul < 1) return "Error: Simulation ID must be a valid integer >0";
                    AllSimuls = 0;
                }
                catch
                {
                }
            }

            //save the result in the active cell
            string ActiveReference;
            int ActivesheetIndex;
            int ActiveCellIndex;
            // The calling cell's reference becomes strFncRef for the native routine.
            if (Utils.GetTopLeftOutputCell(out ActiveReference, out ActivesheetIndex, out ActiveCellIndex, ref context) == false)
            {
                return "Error: invalid reference";
            }

            //now call the function
            double rc;
            byte bSuccess;
            // Failure returns the message from error_buffer; success returns rc as the cell value.
            bSuccess = LantarioSimMeanDeviation_LIBCore(out rc, ActiveReference, strVarRef, bValidData1, data, idSimul, AllSimuls,error_buffer,200);
            if (bSuccess == 1)
                return rc;
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

    }
}
