/*
 * Fits bivariate copulas to paired data through a native library and exposes each fit as a
 * spreadsheet function. Each class checks the size of the selection its formula fills, reads the
 * data argument into a flat double array, and finds which dimension holds the two variables and
 * which holds the pairs. It then passes the array, the pair count and an uncertainty flag to a
 * native fit routine. That routine returns 1 on success; otherwise it writes a message into the
 * class's static error buffer, which becomes the cell's error text. The Clayton and Frank classes
 * feed the fitted values into a second native call before writing their two outputs.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    //--------------
    public class LantarioCopulaBiGumbelFitP : ICustomFunction
    {
        /// <summary>
        /// A static buffer, so every evaluation of this class reuses it. The native routines write
        /// their failure text here, and Utils.ReturnErrorStr reads it back straight after the
        /// failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Holds three arguments in order: the required data array, then two optional references
        /// read as booleans. The first boolean picks row-wise data and the second turns on
        /// uncertainty. Empty cells are not turned into zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fits the flat pair data and returns two outputs, rc and Direction. A return of 1 means
        /// success; any other value means error_buffer holds the message.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiGumbelFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaBiGumbelFitP";
        public LantarioCopulaBiGumbelFitP()
        {
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, } 
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType {
            get {
                return ParameterType.Reference;
            }
        }
        /// <summary>
        /// Volatile makes the spreadsheet recompute this function on every recalculation, not only
        /// when its arguments change.
        /// </summary>
        bool IFunction.Volatile {
            get {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Check selection
            string dummy;
            int rows = 0;
            int columns = 0;
            // Counts the cells the formula was entered into. rows and columns give the selection's
            // shape, which later decides where the second result goes.
            int n = Utils.GetOutputCellsCount(out dummy, out rows, out columns, ref context);
            // Exactly two cells are needed because the fit yields rc and direction.
            if (n != 2)
                return "Error: Please select 2 cells";

            double[] data;
            int rows_data, cols_data;
            int pairs_count;
            // Returns an error string when the argument can't be read as a numeric array.
            // rows_data and cols_data give the shape that the orientation check below relies on.
            if (!(CDigitsArray.InitArray(parameters[0], out data, out pairs_count, out rows_data, out cols_data, true)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool gDataInRows = false;
            // Optional arguments are read only when passed. If they are absent, both stay false,
            // so data is taken as two columns and no uncertainty is requested.
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref gDataInRows)) return "Error: Uncertainty must boolean"; }

            bool gUncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref gUncertainty)) return "Error: Uncertainty must boolean"; }

            // The dimension that must be 2 and the dimension that counts pairs swap with
            // orientation. For example, a 50x2 range with Data_In_Rows false gives rows_test=2 and
            // pc=50, and a 2x50 range with it true gives the same values.
            int rows_test = gDataInRows ? rows_data : cols_data;
            int pc = gDataInRows ? cols_data : rows_data;
            if (rows_test != 2)
            {
                if (gDataInRows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }

            // Rotate array if it Is in rows!
            if (gDataInRows) { Utils.rotate_array_itself(data, rows_data, cols_data); }

            double rc;
            int direction;
            // The uncertainty boolean is passed as 1 or 0, and idTwister is always -1 here. Only a
            // return of exactly 1 counts as success.
            if (1 != LantarioCopulaBiGumbelFitP_Core(out rc, out direction, data, pc, gUncertainty ? 1 : 0, idTwister: -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The result grid takes the selection's shape. A 2x1 selection (rows 2 > columns
                // 1) puts direction below rc at [1,0]; a 1x2 selection puts it to the right at
                // [0,1].
                CellValue[,] retVal = new CellValue[rows, columns];
                retVal[0, 0] = rc;
                if (rows > columns)
                    retVal[1, 0] = direction;
                else
                    retVal[0, 1] = direction;
                return retVal;
            }  // if (1 !=  LantarioCopulaBiGumbelFitP_Core

        }//ParameterValue IFunction.Evaluate

        /// <summary>
        /// Returns the same fixed name whatever culture is asked for.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }

    }//class 

    /// <summary>
    /// Uses the same input checks and orientation handling as the Gumbel function. The native fit
    /// returns a single value, so the formula occupies one cell.
    /// </summary>
    public class LantarioCopulaBiNormalFitP : ICustomFunction
    {
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Unlike the Gumbel and T fits, this routine has no second output; it returns only rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiNormalFitP_Core(out double rc, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaBiNormalFitP";
        public LantarioCopulaBiNormalFitP()
        {
            functionParameters = new[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType {
            get {
                return ParameterType.Reference;
            }
        }
        bool IFunction.Volatile {
            get {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Check selection
            string dummy;
            int rows = 0;
            int columns = 0;
            int n = Utils.GetOutputCellsCount(out dummy, out rows, out columns, ref context);
            // The selection must be exactly one cell because only rc is returned.
            if (n != 1)
                return "Error: Please select single cell";

            double[] data;
            int rows_data, cols_data;
            int pairs_count;
            if (!(CDigitsArray.InitArray(parameters[0], out data, out pairs_count, out rows_data, out cols_data, true)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool gDataInRows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref gDataInRows)) return "Error: Uncertainty must boolean"; }

            bool gUncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref gUncertainty)) return "Error: Uncertainty must boolean"; }

            int rows_test = gDataInRows ? rows_data : cols_data;
            // For a two-column range of 30 rows entered column-wise, rows_test is 2 and pc is 30
            // pairs.
            int pc = gDataInRows ? cols_data : rows_data;
            if (rows_test != 2)
            {
                if (gDataInRows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }

            // Rotate array if it Is in rows!
            if (gDataInRows) { Utils.rotate_array_itself(data, rows_data, cols_data); }

            double rc;
            // Failure is any return other than 1, and the message is then taken from this class's
            // own static buffer.
            if (1 != LantarioCopulaBiNormalFitP_Core(out rc, data, pc, gUncertainty ? 1 : 0, idTwister: -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                // The single double is returned directly rather than wrapped in a grid.
                return rc;
            }

        }//ParameterValue IFunction.Evaluate

        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }

    }//class LantarioCopulaBiNormalFitP

    //------
    public class LantarioCopulaBiTFitP : ICustomFunction
    {
        /// <summary>
        /// Kept separate from the other classes' buffers, so this class's messages are written only
        /// by its own native call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns two fitted values, Nu and Covariance, rather than a value and a direction.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiTFitP_Core(out double Nu, out double Covariance, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        private string functionName = "LantarioCopulaBiTFitP";
        public LantarioCopulaBiTFitP()
        {

            functionParameters = new[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, }
            };
        }

        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType {
            get {
                return ParameterType.Reference;
            }
        }
        bool IFunction.Volatile {
            get {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Check selection
            string dummy;
            int rows = 0;
            int columns = 0;
            int n = Utils.GetOutputCellsCount(out dummy, out rows, out columns, ref context);
            // Two cells are needed to hold Nu and Covariance.
            if (n != 2)
                return "Error: Please select 2 cells";

            double[] data;
            int rows_data, cols_data;
            int pairs_count;
            if (!(CDigitsArray.InitArray(parameters[0], out data, out pairs_count, out rows_data, out cols_data, true)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool gDataInRows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref gDataInRows)) return "Error: Uncertainty must boolean"; }

            bool gUncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref gUncertainty)) return "Error: Uncertainty must boolean"; }

            int rows_test = gDataInRows ? rows_data : cols_data;
            // pc is the length of the non-two dimension. With Data_In_Rows true and a 2x40 range,
            // pc is 40.
            int pc = gDataInRows ? cols_data : rows_data;
            if (rows_test != 2)
            {
                if (gDataInRows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }

            // Rotate array if it Is in rows!
            if (gDataInRows) { Utils.rotate_array_itself(data, rows_data, cols_data); }

            double Nu, Covariance;
            // Gets Nu and Covariance in one call; a return other than 1 leaves both unused.
            if (1 != LantarioCopulaBiTFitP_Core(out Nu, out Covariance, data, pc, gUncertainty ? 1 : 0, idTwister: -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                CellValue[,] retVal = new CellValue[rows, columns];
                // Nu always goes in the top-left cell. Covariance goes below it for a vertical
                // selection and to its right for a horizontal one.
                retVal[0, 0] = Nu;
                if (rows > columns)
                    retVal[1, 0] = Covariance;
                else
                    retVal[0, 1] = Covariance;
                return retVal;
            }


        }//ParameterValue IFunction.Evaluate

        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }

    }//class LantarioCopulaBiTFitP

    //--------
    public class LantarioCopulaBiClaytonFit : ICustomFunction
    {
        /// <summary>
        /// This buffer is shared by both native calls below, so a message from the second call
        /// replaces one from the first.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// First step: fits rc and Direction from the flat pair data. It reports success with 1,
        /// like the other fit routines.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiClaytonFitP_Core(
            out double rc,
            out int Direction,
            double[] data,
            int PairsCount,
            int uncertainty,
            int idTwister = -1,
            byte[] error_buffer = null);

        /// <summary>
        /// Second step: takes a parameter value and a direction and fills the caller's array of
        /// rc_len doubles. Its byte return is read as a length, and 0 means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiClayton_Core(
            double[] rc,
            int rc_len,
            double alpha,
            int Direction,
            int idTwister = -1,
            byte[] error_bufer = null);

        private string functionName = "LantarioCopulaBiClaytonFit";
        public LantarioCopulaBiClaytonFit()
        {

            functionParameters = new[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, }
            };
        }

        // Function Name In Excel::
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType {
            get {
                // Declared as an array result, while the Gumbel, Normal and T classes declare
                // Reference. All of them build their two-cell output as a CellValue grid.
                return ParameterType.Array;
            }
        }
        bool IFunction.Volatile {
            get {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Check selection
            string dummy;
            int rows = 0;
            int columns = 0;
            int n = Utils.GetOutputCellsCount(out dummy, out rows, out columns, ref context);
            // Two cells are needed because the second native call yields two values.
            if (n != 2)
                return "Error: Please select 2 cells";

            double[] data;
            int rows_data, cols_data;
            int pairs_count;
            if (!(CDigitsArray.InitArray(parameters[0], out data, out pairs_count, out rows_data, out cols_data, true)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool gDataInRows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref gDataInRows)) return "Error: Uncertainty must boolean"; }

            bool gUncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref gUncertainty)) return "Error: Uncertainty must boolean"; }

            int rows_test = gDataInRows ? rows_data : cols_data;
            int pc = gDataInRows ? cols_data : rows_data;
            if (rows_test != 2)
            {
                if (gDataInRows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }

            // Rotate array if it Is in rows!
            if (gDataInRows) { Utils.rotate_array_itself(data, rows_data, cols_data); }

            double rc;
            int direction;
            // Only a successful fit leads on to the second call; a failed fit returns its message
            // at once.
            if (1 != LantarioCopulaBiClaytonFitP_Core(out rc, out direction, data, pc, gUncertainty ? 1 : 0, idTwister: -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                int length;
                // Two slots, matching the rc_len of 2 passed below, so the native code writes at
                // most two values.
                double[] retVal = new double[2];

                // The fitted rc is passed as alpha together with the fitted direction. The cells
                // therefore show the second call's output rather than the raw fit.
                length = LantarioCopulaBiClayton_Core(retVal, 2, rc, direction, -1, error_buffer);
                // A zero length means the second call failed. Any non-zero value is taken as
                // success, and both slots are copied out.
                if (length == 0)
                { return Utils.ReturnErrorStr(ref error_buffer); }
                else
                {
                    // Uses the same placement as the other two-cell functions: [1,0] when the
                    // selection is taller than wide, otherwise [0,1].
                    CellValue[,] retVal_str = new CellValue[rows, columns];
                    retVal_str[0, 0] = retVal[0];
                    if (rows > columns)
                    {
                        retVal_str[1, 0] = retVal[1];
                    }
                    else
                    {
                        retVal_str[0, 1] = retVal[1];
                    }
                    return retVal_str;
                }// length == 0
            }
        }//ParameterValue IFunction.Evaluate

        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }

    }//class LantarioCopulaBiClaytonFit : ICustomFunction

    //--------

    public class LantarioCopulaBiFrankFit : ICustomFunction
    {
        /// <summary>
        /// Shared by this class's fit call and its second call, so only the latest failure's text
        /// is read.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Fit step for the Frank copula: returns rc and Direction from the flat pair data, with 1
        /// meaning success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiFrankFitP_Core(
            out double rc,
            out int Direction,
            double[] data,
            int PairsCount,
            int uncertainty,
            int idTwister = -1,
            byte[] error_buffer = null);

        /// <summary>
        /// Takes the fitted parameter and direction and fills an array of rc_len doubles. It
        /// returns a length, and zero signals failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiFrank_Core(
            double[] rc,
            int rc_len,
            double alpha,
            int Direction,
            int idTwister = -1,
            byte[] error_bufer = null);

        private string functionName = "LantarioCopulaBiFrankFit";
        public LantarioCopulaBiFrankFit()
        {

            functionParameters = new[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false, }
            };
        }

        // Function Name In Excel::
        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType {
            get {
                // Declares an array result like the Clayton class, while still writing a grid
                // sized to the selection.
                return ParameterType.Array;
            }
        }
        bool IFunction.Volatile {
            get {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {

            // Check selection
            string dummy;
            int rows = 0;
            int columns = 0;
            int n = Utils.GetOutputCellsCount(out dummy, out rows, out columns, ref context);
            // Exactly two cells are needed for the two values of the second call.
            if (n != 2)
                return "Error: Please select 2 cells";

            double[] data;
            int rows_data, cols_data;
            int pairs_count;
            if (!(CDigitsArray.InitArray(parameters[0], out data, out pairs_count, out rows_data, out cols_data, true)))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");

            bool gDataInRows = false;
            if (parameters.Count > 1)
            { if (!Utils.GetDefaultArgBool(parameters[1], ref gDataInRows)) return "Error: Uncertainty must boolean"; }

            bool gUncertainty = false;
            if (parameters.Count > 2)
            { if (!Utils.GetDefaultArgBool(parameters[2], ref gUncertainty)) return "Error: Uncertainty must boolean"; }

            int rows_test = gDataInRows ? rows_data : cols_data;
            // With Data_In_Rows false and a 100x2 range, rows_test is 2 and pc is 100 pairs.
            int pc = gDataInRows ? cols_data : rows_data;
            if (rows_test != 2)
            {
                if (gDataInRows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }

            // Rotate array if it Is in rows!
            if (gDataInRows) { Utils.rotate_array_itself(data, rows_data, cols_data); }

            double rc;
            int direction;
            // The call order matters: the fit must succeed before its rc and direction are usable
            // as input to the second call.
            if (1 != LantarioCopulaBiFrankFitP_Core(out rc, out direction, data, pc, gUncertainty ? 1 : 0, idTwister: -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                int length;
                // The buffer length must equal the rc_len argument of 2 so the native writes stay
                // inside it.
                double[] retVal = new double[2];

                // The fitted rc is passed as alpha, and -1 is passed for idTwister as in the fit
                // call.
                length = LantarioCopulaBiFrank_Core(retVal, 2, rc, direction, -1, error_buffer);
                // Zero from the second call returns its error text; any other length continues to
                // writing both values.
                if (length == 0)
                { return Utils.ReturnErrorStr(ref error_buffer); }
                else
                {
                    // A 2x1 selection gets the second value at [1,0], and a 1x2 selection gets it
                    // at [0,1].
                    CellValue[,] retVal_str = new CellValue[rows, columns];
                    retVal_str[0, 0] = retVal[0];
                    if (rows > columns)
                    {
                        retVal_str[1, 0] = retVal[1];
                    }
                    else
                    {
                        retVal_str[0, 1] = retVal[1];
                    }
                    return retVal_str;
                }// length == 0
            }

        }//ParameterValue IFunction.Evaluate

        /// <summary>
        /// Returns the fixed function name regardless of culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture) { return functionName; }
    }//class LantarioCopulaBiFrankFit : ICustomFunction
}
