/*
 * Defines six spreadsheet functions that differ only in name and in the native routine they call;
 * each reads a data range plus optional arguments and returns a block of numbers. Every evaluation
 * follows the same order. It sizes the output from the calling cell range, flattens the data
 * range, takes the truncation bounds from Utils, reads the optional uncertainty flag and U, and
 * calls the native routine with a buffer of one slot per output cell. On success the buffer is
 * spread over the output range row by row; on failure the core's own error is returned instead.
 * Only locals carry values between these steps.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{       
   #region LantarioZTBinomialFit

    /// <summary>
    /// Spreadsheet function whose Evaluate passes its data to LantarioZTBinomialFit_Core and writes
    /// the returned values into the calling cell range.
    /// </summary>
    public class LantarioZTBinomialFit : ICustomFunction
    {
        #region IFunction

        /// <summary>
        /// Argument signature handed to the spreadsheet engine: one required cell range followed by
        /// four optional numbers. Evaluate reads only the first three positions.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// The one name used both by Name and by GetName, so the function is called by this text in
        /// a formula whatever the culture.
        /// </summary>
        string functionName = "LantarioZTBinomialFit";

        /// <summary>
        /// Native entry point. It fills rc with up to rc_len numbers and returns 1 on success.
        /// Evaluate treats any other byte as failure, and it always passes -1 as idTwister and
        /// leaves bCahingFunction at its default of 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTBinomialFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTBinomialFit()
        {
            // ConvertEmptyValueToZero is false on every slot, so blank cells or omitted arguments
            // reach Evaluate as empty values rather than as 0. The Utils and CDigitsArray readers
            // then decide how to treat them.
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        /// <summary>
        /// Returned to the engine as-is; the array is built once in the constructor and never
        /// changed afterwards.
        /// </summary>
        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        /// <summary>
        /// Marked volatile, so the spreadsheet recalculates this function on every recalculation,
        /// not only when the data range changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Returns a two-dimensional CellValue block on success, or an error string as soon as the
        /// data or an optional argument cannot be read. No call into the native code is made before
        /// all inputs have passed their checks.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // Gives the number of cells the result must fill, together with the rows and columns
            // of that block, taken from the evaluation context. The address comes back too but is
            // not read here.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            // Flattens the first argument into data and reports its length. If this fails, the
            // function returns an error string at once and no native call is made.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            // The truncation bounds are not read from this function's arguments; Utils supplies
            // both values, and they are passed straight through to the core.
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            // The uncertainty flag is read only when a second argument exists. With no second
            // argument the flag stays false, so the core is called with 0.
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            // U defaults to Utils.FITPARAM_INFINITY and is replaced only when a third argument is
            // given and can be read as a number.
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            // One slot per output cell. The same count is sent as rc_len, so the core knows how
            // many values it may write.
            double[] rc = new double[cellsCount];
            // The flag is wrapped in a one-element int array, 1 for true and 0 for false, because
            // the native signature takes an int pointer there.
            if (1 == LantarioZTBinomialFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                // Allocated at the full rows by columns size of the output range; cells not
                // reached by the loop keep their default CellValue.
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        // Fills the block row by row. For a 2 by 3 range with 6 cells, rc[0] to
                        // rc[2] go to row 0 and rc[3] to rc[5] go to row 1.
                        results[i, j] = rc[counter++];
                        // Stops once every slot of rc has been used, so rc is never read past
                        // cellsCount even if rows times columns is larger.
                        if (counter == cellsCount)
                            return results;
                   }
                }
               // Reached only when the loops finish before counter hits cellsCount, for example
               // when rows or columns is zero.
               return results;
            }
            // Any return value other than 1 from the core ends here, and Utils turns the core's
            // failure into the value shown in the cell.
            return Utils.GetFitCoreError();
        }      
        /// <summary>
        /// Ignores the culture and always returns the same name as the Name property.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion

   #region LantarioZTDelaporteFit

    /// <summary>
    /// Same flow as LantarioZTBinomialFit, except that the data goes to
    /// LantarioZTDelaporteFit_Core.
    /// </summary>
    public class LantarioZTDelaporteFit : ICustomFunction
    {
        #region IFunction

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTDelaporteFit";

        /// <summary>
        /// Same native contract as the other five functions: it returns 1 on success and writes at
        /// most rc_len doubles into rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTDelaporteFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTDelaporteFit()
        {
            // One required range and four optional numbers, none of them turned from empty into
            // zero.
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        /// <summary>
        /// Volatile, so it is recomputed on every sheet recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // Output size comes from the calling range; it fixes both the length of rc and the
            // shape of the result.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            // Bounds come from Utils rather than from the arguments.
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            double[] rc = new double[cellsCount];
            // The core is called only after the data, the flag and U have all been read
            // successfully.
            if (1 == LantarioZTDelaporteFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        results[i, j] = rc[counter++];
                        // The early return keeps rc from being indexed beyond cellsCount.
                        if (counter == cellsCount)
                            return results;
                   }
                }
               return results;
            }
            // A non-success byte from the core becomes the error from Utils.GetFitCoreError.
            return Utils.GetFitCoreError();
        }      
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion

   #region LantarioZTGeometricFit

    /// <summary>
    /// Same flow as LantarioZTBinomialFit, except that the data goes to
    /// LantarioZTGeometricFit_Core.
    /// </summary>
    public class LantarioZTGeometricFit : ICustomFunction
    {
        #region IFunction

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTGeometricFit";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTGeometricFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTGeometricFit()
        {
            // One required range and four optional numbers; only the first three are read by
            // Evaluate.
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // Gives the number of cells to fill and the rows and columns of the block.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            // An unreadable data range returns an error string before any further argument is
            // examined.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            // U stays at Utils.FITPARAM_INFINITY unless a readable third argument is present.
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            double[] rc = new double[cellsCount];
            // The flag goes in as a one-element int array holding 1 or 0.
            if (1 == LantarioZTGeometricFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        // Row-major fill: counter runs from 0 to cellsCount minus 1 across each
                        // row in turn.
                        results[i, j] = rc[counter++];
                        if (counter == cellsCount)
                            return results;
                   }
                }
               return results;
            }
            return Utils.GetFitCoreError();
        }      
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion

   #region LantarioZTNegBinFit

    /// <summary>
    /// Same flow as LantarioZTBinomialFit, except that the data goes to LantarioZTNegBinFit_Core.
    /// </summary>
    public class LantarioZTNegBinFit : ICustomFunction
    {
        #region IFunction

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTNegBinFit";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTNegBinFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTNegBinFit()
        {
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // The returned count sizes rc, and the rows and columns shape the result block.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            // Truncation bounds come from Utils, not from the formula.
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            double[] rc = new double[cellsCount];
            // The only native call in Evaluate; a result of 1 means rc holds the values to show.
            if (1 == LantarioZTNegBinFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        // Each output cell takes the next value of rc in row order.
                        results[i, j] = rc[counter++];
                        if (counter == cellsCount)
                            return results;
                   }
                }
               return results;
            }
            // A failure in the core turns into the Utils error value.
            return Utils.GetFitCoreError();
        }      
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion

   #region LantarioZTPoissonFit

    /// <summary>
    /// Same flow as LantarioZTBinomialFit, except that the data goes to LantarioZTPoissonFit_Core.
    /// </summary>
    public class LantarioZTPoissonFit : ICustomFunction
    {
        #region IFunction

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTPoissonFit";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTPoissonFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTPoissonFit()
        {
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // Output cell count and shape come from the context of the calling cell.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            // Without a second argument the uncertainty flag stays false.
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            double[] rc = new double[cellsCount];
            // rc_len is set to cellsCount so that it matches the length of rc.
            if (1 == LantarioZTPoissonFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        results[i, j] = rc[counter++];
                        // Returns as soon as all cellsCount values have been placed.
                        if (counter == cellsCount)
                            return results;
                   }
                }
               return results;
            }
            return Utils.GetFitCoreError();
        }      
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion

   #region LantarioZTPolyaFit

    /// <summary>
    /// Same flow as LantarioZTBinomialFit, except that the data goes to LantarioZTPolyaFit_Core.
    /// </summary>
    public class LantarioZTPolyaFit : ICustomFunction
    {
        #region IFunction

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTPolyaFit";

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioZTPolyaFit_Core(int idTwister, double[] rc, double[] data, int data_len, int[] uncertainty, double cMin = 1.0E+100, double cMax = 1.0E+100, double U = 1.0E+100, int rc_len = 1, Byte bCahingFunction = 0);
        
        public LantarioZTPolyaFit()
        {
            this.functionParameters =
            new ParameterInfo[]
            {
                 new ParameterInfo(ParameterType.CellRange) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                 new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }
        private static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string outputAddr;
            int outputRows = 0, outputCols = 0;
            // Output cell count and shape come from the calling range.
            int cellsCount = Utils.GetOutputCellsCount(out outputAddr, out outputRows, out outputCols, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            // check truncation parameters
            double cMin, cMax;
            // Bounds come from Utils rather than from the arguments.
            Utils.CheckTruncData(out cMin, out cMax);
            // default attributes
            bool bShowU = false;
            if (parameters.Count > 1) {	// check whether need to show uncertainy
                if (!Utils.GetDefaultArgBool(parameters[1], ref bShowU))
                    return "Error: Uncertainty must boolean";
            }
            double U = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2) {	// check whether dynamic uIncertya
                if (!Utils.GetDefaultArgDouble(parameters[2], ref U))
                    return "Error: U must be value in [0,1]";
             } 
            double[] rc = new double[cellsCount];
            // Called only after every input has been read without error.
            if (1 == LantarioZTPolyaFit_Core(-1, rc, data, data_len, new int[] {(bShowU) ? 1 : 0}, cMin, cMax, U, cellsCount))
            {
                CellValue[,] results = new CellValue[outputRows, outputCols];
                int counter = 0;
                for (int i = 0; i < outputRows; i++)
                {
                    for (int j = 0; j < outputCols; j++)
                    {
                        // Row-major fill that ends when counter reaches cellsCount.
                        results[i, j] = rc[counter++];
                        if (counter == cellsCount)
                            return results;
                   }
                }
               return results;
            }
            // A core failure becomes the error from Utils.GetFitCoreError.
            return Utils.GetFitCoreError();
        }      
        /// <summary>
        /// Ignores the culture and returns the fixed name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
        #endregion
    }
    #endregion
}
