/*
 * Exposes six spreadsheet functions, each a class implementing the DevExpress ICustomFunction
 * interface. Each class sends a range of numbers to its own native `*_Core` routine in
 * ModelRisk_CoreForLIB.dll and spreads the returned values over the cells of the calling formula.
 * Every Evaluate takes the same path. Utils.GetOutputCellsCount sizes the output from the
 * evaluation context, and CDigitsArray.InitSingleDimArray flattens the first argument into a
 * double array. Utils.CheckTruncData then supplies cMin and cMax, and the optional uncertainty
 * flag and U value are read. The native routine fills a buffer with one double per output cell,
 * which is then copied row by row into a CellValue grid.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
//LantarioLaplaceFit 
    public class LantarioLaplaceFit : ICustomFunction
    {
        /// <summary>
        /// Parameter descriptors built once in the constructor and returned by reference through
        /// IFunction.Parameters on every request, so the spreadsheet always sees this same array.
        /// </summary>
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine behind this function. rc is a buffer of rc_len doubles that Evaluate
        /// reads back after the call, data holds data_len doubles, and uncertainty is a one-element
        /// int array holding 0 or 1. Evaluate treats a return of 1 as success and anything else as
        /// failure. The 1e+100 and other defaults are C# optional-parameter values that never apply
        /// here, because Evaluate passes every argument explicitly.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLaplaceFit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Single source of the function name, returned both by the public Name property and by
        /// IFunction.GetName.
        /// </summary>
        string functionName = "LantarioLaplaceFit";
        
        /// <summary>
        /// Declares one required array argument followed by optional single-value arguments.
        /// ConvertEmptyValueToZero is false on each, so an empty cell reaches Evaluate as an empty
        /// value and not as 0.
        /// </summary>
        public LantarioLaplaceFit()
        {
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        /// <summary>
        /// Public accessor returning the same string as IFunction.GetName.
        /// </summary>
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile makes the spreadsheet re-evaluate this function on every recalculation, not
        /// only when its inputs change, so the native fit runs again each time.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Runs one fit per evaluation. The output size is read first because it fixes the length
        /// of the buffer the native routine writes into. The arguments are then checked in order,
        /// and the first failure ends the call with an error string, so later arguments are never
        /// read. The grid is built only after the native routine reports success.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            // num_values, together with the rows and cols reported alongside it, comes from
            // Utils.GetOutputCellsCount. It sets both the result buffer length and the rc_len
            // passed to the native routine, so the fit is asked for one value per target cell.
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            // Converts the first argument into arr with arr_size elements. If the conversion
            // reports false, Evaluate stops before the native call and returns the text built by
            // Utils.ReturnErrorStr.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            // cMin and cMax do not come from the formula arguments. Utils.CheckTruncData fills
            // them, and they are passed unchanged to the native routine.
            Utils.CheckTruncData(out cMin, out cMax);
            // uncert defaults to false and is overwritten only when a second argument exists. If
            // Utils.GetDefaultArgBool rejects that argument, a plain error string is returned
            // directly, not through Utils.ReturnErrorStr.
            bool uncert = false;
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            // U starts at Utils.FITPARAM_INFINITY and keeps that value when fewer than three
            // arguments are passed. With a third argument, Utils.GetDefaultArgDouble decides the
            // value, and a false result ends Evaluate with an error string.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            // Result buffer with exactly one slot per output cell. It is handed to the native
            // routine together with num_values as rc_len, and its contents are read only after a
            // successful return.
            double[] rc = new double[num_values];
 
            // bCaching is fixed at false, so the last argument sent to the native routine is
            // always byte 0. The idTwister argument is always -1.
            bool bCaching = false; //no caching ?
            // The uncertainty flag crosses into native code as a new one-element int array: true
            // becomes {1} and false becomes {0}. Any return other than 1 abandons rc and returns
            // Utils.GetFitCoreError() in place of a grid.
            if (LantarioLaplaceFit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            // Grid returned to the spreadsheet, shaped rows by cols as reported by
            // Utils.GetOutputCellsCount.
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            // Copies rc in row-major order. With rows = 2, cols = 3 and num_values = 6, row 0 gets
            // rc[0], rc[1] and rc[2], and row 1 gets rc[3], rc[4] and rc[5]; the check after the
            // sixth write returns the grid. With num_values = 4, the return comes after rc[3]
            // lands at row 1, column 0, and the last two cells are left unassigned.
            int index = 0;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            // Reached when the loops finish before index equals num_values, for example when
            // num_values exceeds rows times cols or when rows is 0. Any rc values beyond the grid
            // are then not placed.
            return rslt;
        }
        
        /// <summary>
        /// The culture argument is ignored, so the same fixed name is reported in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}


//LantarioLevyFit 
namespace CyvaTra
{
    /// <summary>
    /// Same wrapper as LantarioLaplaceFit with the same arguments, error strings and result
    /// copying; it differs only in its name and in calling LantarioLevyFit_Core.
    /// </summary>
    public class LantarioLevyFit : ICustomFunction
    {
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine for this class, with the same signature and success rule as the Laplace
        /// one: it returns byte 1 on success and writes into rc, which must hold rc_len doubles.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLevyFit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Name reported by both Name and IFunction.GetName; it is the only text that tells this
        /// class apart from the others at the spreadsheet level.
        /// </summary>
        string functionName = "LantarioLevyFit";
        
        /// <summary>
        /// Same five descriptors as in LantarioLaplaceFit: a required array first, then optional
        /// values with empty cells kept as empty instead of 0.
        /// </summary>
        public LantarioLevyFit()
        {
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so every recalculation repeats the native call even when the data range is
        /// unchanged.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Same order of steps as the Laplace Evaluate: size the output, read the data, read cMin
        /// and cMax, read the optional arguments, call native code, then copy the results.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            // The output size is taken before any argument is validated, because rc and the rc_len
            // argument both depend on it.
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            // A first argument that cannot be turned into a one-dimensional double array ends the
            // call here, so the native routine never sees invalid data.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            // The truncation values again come from Utils.CheckTruncData and not from the formula
            // arguments.
            Utils.CheckTruncData(out cMin, out cMax);
            bool uncert = false;
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            double U = Utils.FITPARAM_INFINITY;
            // Without a third argument, U stays at Utils.FITPARAM_INFINITY when it reaches the
            // native routine.
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            double[] rc = new double[num_values];
 
            bool bCaching = false; //no caching ?
            // Succeeds only on a return of exactly 1. The flag array is {1} for a true uncertainty
            // argument and {0} otherwise, and the caching byte is 0 because bCaching is false.
            if (LantarioLevyFit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            int index = 0;
            // Row-major copy. For a 1 by 3 range with num_values = 3, the cells get rc[0], rc[1]
            // and rc[2], and the grid is returned right after the third write.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            // Reached only if the loops end before index equals num_values.
            return rslt;
        }
        
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}


//LantarioLifetime2Fit 
namespace CyvaTra
{


    /// <summary>
    /// Same wrapper pattern, bound to LantarioLifetime2Fit_Core; everything except the name and the
    /// native entry point matches LantarioLaplaceFit.
    /// </summary>
    public class LantarioLifetime2Fit : ICustomFunction
    {
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine for this class. Evaluate passes all ten arguments, so the declared
        /// defaults are never used, and it reads rc only when the byte result is 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetime2Fit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLifetime2Fit";
        
        /// <summary>
        /// Parameter list identical to the other classes here: one required array and then optional
        /// values, with empty cells not converted to zero.
        /// </summary>
        public LantarioLifetime2Fit()
        {
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Always volatile, so the fit is recomputed on each recalculation of the sheet.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Validation happens before the native call. A bad data range, a rejected uncertainty
        /// argument or a rejected U each return an error string without touching native code.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            // The data array and its element count are passed to native code as data and data_len.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            // cMin and cMax are outputs of Utils.CheckTruncData and are forwarded unchanged.
            Utils.CheckTruncData(out cMin, out cMax);
            bool uncert = false;
            // Only a second argument can change uncert; with one argument it remains false and the
            // native flag array is {0}.
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            double[] rc = new double[num_values];
 
            bool bCaching = false; //no caching ?
            // A result other than 1 returns the text from Utils.GetFitCoreError() instead of the
            // grid.
            if (LantarioLifetime2Fit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            int index = 0;
            // Fills the grid left to right, then top to bottom, stopping as soon as num_values
            // values have been placed.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            // Returned when the whole grid was walked without index reaching num_values.
            return rslt;
        }
        
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}


//LantarioLifetime3Fit 
namespace CyvaTra
{


    /// <summary>
    /// Same wrapper pattern again, this time around LantarioLifetime3Fit_Core; the argument checks
    /// and the copying into cells match the other classes.
    /// </summary>
    public class LantarioLifetime3Fit : ICustomFunction
    {
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine for this class. rc_len is always the output cell count, and data_len is
        /// the element count produced by CDigitsArray.InitSingleDimArray.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetime3Fit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Returned by Name and GetName alike.
        /// </summary>
        string functionName = "LantarioLifetime3Fit";
        
        public LantarioLifetime3Fit()
        {
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so the spreadsheet calls Evaluate on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// The flow matches the other classes: the output count fixes the buffer size, the
        /// arguments are checked in order, and a successful native call fills a rows by cols grid.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            // rows and cols set the grid shape, while num_values sets how many results are
            // requested and copied.
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            // Invalid data returns the Utils.ReturnErrorStr text before any other argument is
            // read.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool uncert = false;
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            double U = Utils.FITPARAM_INFINITY;
            // A third argument replaces the Utils.FITPARAM_INFINITY default only when
            // Utils.GetDefaultArgDouble accepts it; otherwise Evaluate returns an error string.
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            double[] rc = new double[num_values];
 
            bool bCaching = false; //no caching ?
            // The uncertainty flag goes in as {1} or {0}, idTwister is -1 and the caching byte is
            // 0. Success is a return of 1.
            if (LantarioLifetime3Fit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            int index = 0;
            // With rows = 3, cols = 1 and num_values = 3, rc[0], rc[1] and rc[2] fill the column
            // top to bottom, and the grid is returned after the third write.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            return rslt;
        }
        
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}


//LantarioLifetimeExpFit 
namespace CyvaTra
{


    /// <summary>
    /// Wrapper around LantarioLifetimeExpFit_Core with the same argument handling and result layout
    /// as the other classes here.
    /// </summary>
    public class LantarioLifetimeExpFit : ICustomFunction
    {
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine for this class. The byte result decides whether rc is copied (1) or
        /// Utils.GetFitCoreError() is returned (any other value).
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLifetimeExpFit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLifetimeExpFit";
        
        public LantarioLifetimeExpFit()
        {
            // Same descriptor list: the first entry is a required array and the following entries
            // are optional values that keep empty cells as empty.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so results are recomputed on every sheet recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Each failed check returns at once, so at most one error string is produced per
        /// evaluation.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            // The output count is read first, since it fixes the length of rc and the rc_len
            // passed to native code.
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            // uncert stays false unless a second argument is supplied and accepted by
            // Utils.GetDefaultArgBool.
            bool uncert = false;
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            double[] rc = new double[num_values];
 
            bool bCaching = false; //no caching ?
            // Native call with idTwister -1, the flag array {1} or {0}, and caching byte 0. Any
            // return other than 1 ends Evaluate with the core error text.
            if (LantarioLifetimeExpFit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            int index = 0;
            // Row-major copy that stops after num_values writes. For example, 2 rows by 2 columns
            // with num_values = 4 places rc[0] and rc[1] in row 0 and rc[2] and rc[3] in row 1.
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            // Reached only if the walk over the grid ends before num_values values are placed.
            return rslt;
        }
        
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}


//LantarioLogarithmicFit 
namespace CyvaTra
{


    /// <summary>
    /// Wrapper around LantarioLogarithmicFit_Core, built like the other classes in this file.
    /// </summary>
    public class LantarioLogarithmicFit : ICustomFunction
    {
        readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Native routine for this class, with the same buffer rules: rc holds rc_len doubles, data
        /// holds data_len doubles, and a return of 1 means success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogarithmicFit_Core(int idTwister,
                                 double[] rc,
                                 double[] data, int data_len,
                                 int[] uncertainty,
                                 double cMin = 1e+100, double cMax = 1e+100, double U = 1e+100,
                                 int rc_len = 1, byte bCahingFunction = 0);
        
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioLogarithmicFit";
        
        public LantarioLogarithmicFit()
        {
            // One required array, then optional single values, each keeping empty cells as empty
            // instead of 0.
            this.functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] {	
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Array, DevExpress.Spreadsheet.Functions.ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },

                 new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(DevExpress.Spreadsheet.Functions.ParameterType.Value, DevExpress.Spreadsheet.Functions.ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        
        #region IFunction Members
        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Value;
            }
        }

        /// <summary>
        /// Volatile, so every recalculation reruns the native fit.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        /// <summary>
        /// Sizes the output, validates the arguments in order, calls native code, and copies the
        /// results row by row, returning an error string at the first failed step.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {      
            string strRef;
            int rows = 0, cols = 0;
            // The same count sizes rc and is passed as rc_len, so the native routine is asked for
            // one value per cell.
            int num_values = Utils.GetOutputCellsCount(out strRef, out rows, out cols, ref context);
            
            //Digits array - NOT ianrr, NOT jconstant
            double[] arr;
            int arr_size;
            // A range that cannot be flattened into doubles ends the call with the
            // Utils.ReturnErrorStr message.
            if (CDigitsArray.InitSingleDimArray(parameters[0], out arr, out arr_size) != true)
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            bool uncert = false;
            if (parameters.Count > 1)
                if (Utils.GetDefaultArgBool(parameters[1], ref uncert) != true)
                    return "Error: Uncertainty must boolean";
            // With only one or two arguments, U reaches native code as Utils.FITPARAM_INFINITY.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
                if (Utils.GetDefaultArgDouble(parameters[2], ref U) != true)
                    return "Error: U must be value in [0,1]";
            
            // Holds num_values doubles; it is read only after the native call below returns 1.
            double[] rc = new double[num_values];
 
            // Because bCaching is false, the caching byte sent below is always 0. A result other
            // than 1 returns Utils.GetFitCoreError() instead of the grid.
            bool bCaching = false; //no caching ?
            // The argument order matches LantarioLogarithmicFit_Core. idTwister is -1 and the
            // caching byte is derived from bCaching.
            if (LantarioLogarithmicFit_Core(-1, rc, arr, arr_size, new int[] { uncert == true ? 1 : 0 }, cMin, cMax, U, num_values, bCaching == true ? (byte)1 : (byte)0) != 1)
                return Utils.GetFitCoreError();
            
            // Grid shaped rows by cols from Utils.GetOutputCellsCount.
            CellValue[,] rslt = new CellValue[rows, cols]; //we have to fill this array

            // Copies rc row by row and returns as soon as num_values cells are filled.
            int index = 0;
            for (int row = 0; row < rows; row++)
            {
                for (int col = 0; col < cols; col++)
                {
                   rslt[row, col] = (CellValue)(rc[index++]);
                   if (index == num_values) //filled
                       return rslt;
                }
            }

            // Reached when num_values exceeds rows times cols or the grid is empty; rc values
            // beyond the grid are not placed.
            return rslt;
        }
        
        /// <summary>
        /// Returns the same fixed name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        
        #endregion
    }

}
