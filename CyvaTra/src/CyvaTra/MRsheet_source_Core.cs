/*
 * Exposes spreadsheet functions to a DevExpress workbook. Each one reads a distribution expression
 * or cell data, passes it to native routines loaded through DllImport, and turns what comes back
 * into one cell value or a block of cells. Every class carries the name it is registered under, a
 * parameter list, a return kind and a volatility flag, and does its work in Evaluate. The moment
 * functions first fill four moments with LantarioMoments_LIBCore and then convert them with
 * Calc_Raw_Moments_LIBCore. The matrix functions size their output from the caller's output range
 * and check it against the input before calling the native code. Failures come back as text shown
 * in the cell, with native messages read from each class's static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function that returns the second raw moment of one distribution expression as a
    /// single value, or a text marker when the moment is infinite or cannot be given.
    /// </summary>
    public class LantarioRawMoment2 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native call that fills the four-element moments array for the distribution string. A
        /// return of 0 means failure, and the message is written into error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioMoments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, string Distr, Int32 idTwister, Byte[] error_buffer);
        /// <summary>
        /// Native call that converts the four moments into four raw moments in stats. Both arrays
        /// must already hold four elements, because the caller allocates them.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern void Calc_Raw_Moments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, [MarshalAs(UnmanagedType.LPArray)] Double[] stats);
        string functionName = "LantarioRawMoment2";
        /// <summary>
        /// Static, so one buffer is shared by every call of this class. The native code writes
        /// error text into it, and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioRawMoment2()
        {
            // A single argument, the distribution. ConvertEmptyValueToZero is false, so an empty
            // cell is not passed on as 0 and the distribution check sees it as it is.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Validates the distribution, asks the native core for moments, converts them to raw
        /// moments and picks index 1 of stats. Two sentinel checks come before the number is
        /// returned.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            string Distr = "";
            // Failed extraction stops the call before any native code runs, so the native routines
            // never get an invalid expression.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr)) return "Error: Distribution is not valid";

            double[] moments = new double[4];
            // The -1 passed as idTwister is a fixed argument that all three single-moment classes
            // pass. The shared error_buffer is filled only on this failure path.
            if (0 == LantarioMoments_LIBCore(moments, Distr, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                double[] stats = new double[4];
                // stats is indexed from zero, so stats[0] is the first raw moment and stats[1] the
                // second.
                Calc_Raw_Moments_LIBCore(moments, stats);
                double temp;
                temp = stats[1];

                // Double.MaxValue is checked before Utils.is_infinity. A value equal to
                // Double.MaxValue therefore shows "Infinity" and never reaches the "Undefined"
                // branch.
                if (temp == Double.MaxValue) //check for infinity
                {
                    return ("Infinity");
                }
                else if (Utils.is_infinity(temp)) //if moment value can't be calculated
                {
                    return "Undefined";
                }
                else
                {
                    return temp;
                }
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same flow as LantarioRawMoment2, except that it returns the third raw moment, stats[2].
    /// </summary>
    public class LantarioRawMoment3 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioMoments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, string Distr, Int32 idTwister, Byte[] error_buffer);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern void Calc_Raw_Moments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, [MarshalAs(UnmanagedType.LPArray)] Double[] stats);
        string functionName = "LantarioRawMoment3";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioRawMoment3()
        {
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr)) return "Error: Distribution is not valid";

            double[] moments = new double[4];
            if (0 == LantarioMoments_LIBCore(moments, Distr, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                double[] stats = new double[4];
                Calc_Raw_Moments_LIBCore(moments, stats);
                double temp;
                // Index 2 of the four raw moments, so the third.
                temp = stats[2];

                if (temp == Double.MaxValue) //check for infinity
                {
                    return ("Infinity");
                }
                else if (Utils.is_infinity(temp)) //if moment value can't be calculated
                {
                    return "Undefined";
                }
                else
                {
                    return temp;
                }
            }
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same flow as LantarioRawMoment2, except that it returns the fourth raw moment, stats[3].
    /// </summary>
    public class LantarioRawMoment4 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioMoments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, string Distr, Int32 idTwister, Byte[] error_buffer);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern void Calc_Raw_Moments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, [MarshalAs(UnmanagedType.LPArray)] Double[] stats);
        string functionName = "LantarioRawMoment4";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioRawMoment4()
        {
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr)) return "Error: Distribution is not valid";

            double[] moments = new double[4];
            if (0 == LantarioMoments_LIBCore(moments, Distr, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                double[] stats = new double[4];
                Calc_Raw_Moments_LIBCore(moments, stats);
                double temp;
                // Index 3, the last of the four raw moments.
                temp = stats[3];

                if (temp == Double.MaxValue) //check for infinity
                {
                    return ("Infinity");
                }
                else if (Utils.is_infinity(temp)) //if moment value can't be calculated
                {
                    return "Undefined";
                }
                else
                {
                    return temp;
                }
            }
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Array function that writes all four raw moments of a distribution into the caller's output
    /// range. When that range has two lines, labels are added beside the values.
    /// </summary>
    public class LantarioRawMoments : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioMoments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, string Distr, Int32 idTwister, Byte[] error_buffer);
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern void Calc_Raw_Moments_LIBCore([MarshalAs(UnmanagedType.LPArray)] Double[] moments, [MarshalAs(UnmanagedType.LPArray)] Double[] stats);
        string functionName = "LantarioRawMoments";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioRawMoments()
        {
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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
                // Array return, so the cell block filled by ret must match the range the formula
                // occupies.
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            int columnCount, rowCount;
            // The output range of the calling formula decides the layout. rowCount and columnCount
            // are its height and width.
            int totalElementCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            int COL_Num, ROW_Num; 
            // Normalises the orientation: COL_Num becomes the longer side and ROW_Num the shorter.
            // For example, 2 rows by 4 columns and 4 rows by 2 columns both give COL_Num=4 and
            // ROW_Num=2.
            if (rowCount > columnCount) { COL_Num = rowCount; ROW_Num = columnCount; } else { COL_Num = columnCount; ROW_Num = rowCount; }

            // Only a 4-long side with 1 or 2 lines is accepted. A 4x4 or 3x2 range is rejected
            // here, before the distribution is read.
            if ((COL_Num != 4 || ROW_Num != 2) && (COL_Num != 4 || ROW_Num != 1)) return ("Output area must be 2x4(4x2) or 1x4(4x1)");

            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr)) return "Error: Distribution is not valid";

            double[] moments = new double[4];
            if (0 == LantarioMoments_LIBCore(moments, Distr, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                double[] stats = new double[4];
                Calc_Raw_Moments_LIBCore(moments, stats);


                // The array is indexed as [rowCount, columnCount], so the first index runs along
                // the longer side in this branch and the second index picks the line.
                var ret = new CellValue[rowCount,columnCount];
                // A tall range puts the four moments down the rows. Otherwise they run across the
                // columns, and a single 1x4 range also takes this branch. Example: a 4x2 range
                // gives labels in column 0 and values in column 1, which is ROW_Num-1.
                if (rowCount > columnCount)
                {
                    // initialize row label cells
                    if (ROW_Num == 2)
                    {
                        // Labels go only into a two-line range. In a one-line range, ROW_Num-1 is
                        // 0, so the values take that line.
                        ret[0, 0] = "RawMoment1";
                        ret[1, 0] = "RawMoment2";
                        ret[2, 0] = "RawMoment3";
                        ret[3, 0] = "RawMoment4";
                    }
                    //initialize data
                    if (Utils.is_infinity(stats[0])) { ret[0, ROW_Num - 1] = "Undefined"; } else { ret[0, ROW_Num - 1] = stats[0]; }
                    // Unlike the single-value functions, only Utils.is_infinity is tested here. A
                    // Double.MaxValue result is written as a number, not as "Infinity".
                    if (Utils.is_infinity(stats[1])) { ret[1, ROW_Num - 1] = "Undefined"; } else { ret[1, ROW_Num - 1] = stats[1]; }
                    if (Utils.is_infinity(stats[2])) { ret[2, ROW_Num - 1] = "Undefined"; } else { ret[2, ROW_Num - 1] = stats[2]; }
                    if (Utils.is_infinity(stats[3])) { ret[3, ROW_Num - 1] = "Undefined"; } else { ret[3, ROW_Num - 1] = stats[3]; }
                }
                else
                {
                    //initialize column cells
                    if (ROW_Num == 2)
                    {
                        // Wide layout: labels fill row 0 across the four columns, and values go
                        // into row ROW_Num-1, which is row 1 for a 2x4 range and row 0 for a 1x4
                        // range.
                        ret[0, 0] = "RawMoment1";
                        ret[0, 1] = "RawMoment2";
                        ret[0, 2] = "RawMoment3";
                        ret[0, 3] = "RawMoment4";
                    }
                    //initialize data
                    if (Utils.is_infinity(stats[0])) { ret[ROW_Num - 1, 0] = "Undefined"; } else { ret[ROW_Num - 1, 0] = stats[0]; }
                    // Same per-moment rule as in the tall branch, with the moment index now
                    // picking the column.
                    if (Utils.is_infinity(stats[1])) { ret[ROW_Num - 1, 1] = "Undefined"; } else { ret[ROW_Num - 1, 1] = stats[1]; }
                    if (Utils.is_infinity(stats[2])) { ret[ROW_Num - 1, 2] = "Undefined"; } else { ret[ROW_Num - 1, 2] = stats[2]; }
                    if (Utils.is_infinity(stats[3])) { ret[ROW_Num - 1, 3] = "Undefined"; } else { ret[ROW_Num - 1, 3] = stats[3]; }
                }
                // The CellValue block has the same shape as the output range, so every cell of the
                // range gets a label or a value.
                return (ParameterValue)ret;
            }


        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Array function that builds a square correlation matrix from sample data. There is one
    /// variable per column, or per row when the optional flag is TRUE, and the matrix is written
    /// into an output range whose side equals the number of variables.
    /// </summary>
    public class LantarioCorrMatrix : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native routine that writes rc_len values into rc from the rows x cols data. Success is
        /// signalled by 1, unlike the moment routine, which signals failure by 0.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioCorrMatrix_Core([MarshalAs(UnmanagedType.LPArray)] Double[] rc, Int64 rc_len, [MarshalAs(UnmanagedType.LPArray)] double[] Data, Int32 rows, Int32 cols, Int32 Data_in_Rows, Byte[] error_bufer = null);
        string functionName = "LantarioCorrMatrix";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioCorrMatrix()
        {
            // The first argument is the data range or array. The second is an optional flag that
            // orients the data; it has no default in the list, so Evaluate sets it itself.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } //bool
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            int columnCount, rowCount;
            int totalElementCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            bool bDataInRows = false;
            // With only one argument the flag stays false, so variables are taken as columns.
            if(parameters.Count()>1) 
            {
                // Utils.GetDefaultArgBool sets bDataInRows by ref. When it fails, the function
                // stops with a message naming the expected TRUE/FALSE or 1/0.
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: Data_in_Rows must be TRUE or FALSE (1 or 0)";
            }
            //extract input data
            double[] data;
            int rows_in, cols_in, len;
            // Flattens the first argument into data and reports its shape in rows_in and cols_in.
            // These dimensions, not len, are what the later steps use.
            if (!CDigitsArray.InitArray(parameters[0], out data, out len, out rows_in, out cols_in, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            // Can shrink rows_in and cols_in in place, so the variable count below comes from the
            // trimmed shape. The orientation flag is passed as 1 or 0 to match the native
            // convention.
            Utils.remove_empty_pairs(data, ref rows_in, ref cols_in, bDataInRows ? 1 : 0);

            int VarNo,SampleNo;
            // Example: 100 rows by 3 columns with the flag false gives VarNo=3 and SampleNo=100.
            // With the flag true, the same range gives 100 variables.
            if (!bDataInRows) { VarNo = cols_in; SampleNo = rows_in; }
            else { VarNo = rows_in; SampleNo = cols_in; }
            
            // The output range must be square before its size is compared with the variable count.
            if (rowCount != columnCount) { return ("Error: Correlation matrix must be square."); }
            // Example: 3 variables need a 3x3 output range. A 4x4 range returns a message naming
            // both numbers instead of calling the native code.
            if (VarNo != rowCount)
            {
                return String.Format("Error: Corr. matrix size dimension is {0}, but data has {1} variables", rowCount, VarNo);
            }
           
            // rc is sized from the output range. After the checks above this is VarNo*VarNo, and 9
            // for three variables.
            double[] rc=new double[totalElementCount];
            // The trimmed rows_in and cols_in go to the native code with the data array, so the
            // dimensions match what Utils.remove_empty_pairs left.
            if (1!=LantarioCorrMatrix_Core(rc, totalElementCount, data, rows_in, cols_in, bDataInRows ? 1 : 0, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                //copy result data to output cells
                var ret = new CellValue[rowCount,columnCount];
                // rc is read in row-major order: rc[0..VarNo-1] fills row 0, the next VarNo values
                // fill row 1, and so on. For 3 variables, rc[4] lands in ret[1,1].
                int rc_ind = 0;
                for (int j = 0; j < VarNo; j++)
                {
                    for (int i = 0; i < VarNo; i++)
                       ret[j, i] = rc[rc_ind++];
                }
                return (ParameterValue)ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Same flow and checks as LantarioCorrMatrix, but it calls a different native routine that
    /// takes an extra idTwister argument, and it is registered as volatile.
    /// </summary>
    public class LantarioCorrMatrixU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioCorrMatrixU_Core([MarshalAs(UnmanagedType.LPArray)] Double[] rc, Int64 rc_len, [MarshalAs(UnmanagedType.LPArray)] double[] Data, Int32 rows, Int32 cols, Int32 Data_in_Rows, Int32 idTwister, Byte[] error_bufer = null);
        string functionName = "LantarioCorrMatrixU";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioCorrMatrixU()
        {
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } //bool
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Marked volatile because this variant's output is randomised, so the spreadsheet
                // recalculates it on every recalculation. The non-random LantarioCorrMatrix is not
                // volatile.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            int columnCount, rowCount;
            int totalElementCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            bool bDataInRows = false;
            if(parameters.Count()>1) 
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref bDataInRows)) return "Error: Data_in_Rows must be TRUE or FALSE (1 or 0)";
            }
            //extract input data
            double[] data;
            int rows_in, cols_in, len;
            if (!CDigitsArray.InitArray(parameters[0], out data, out len, out rows_in, out cols_in, true))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }
            Utils.remove_empty_pairs(data, ref rows_in, ref cols_in, bDataInRows ? 1 : 0);

            int VarNo,SampleNo;
            if (!bDataInRows) { VarNo = cols_in; SampleNo = rows_in; }
            else { VarNo = rows_in; SampleNo = cols_in; }
            
            if (rowCount != columnCount) { return ("Error: Correlation matrix must be square."); }
            if (VarNo != rowCount)
            {
                return String.Format("Error: Corr. matrix size dimension is {0}, but data has {1} variables", rowCount, VarNo);
            }
           
            double[] rc=new double[totalElementCount];
            // The only difference in the call is the idTwister argument, given here as -1. As in
            // LantarioCorrMatrix, 1 means success.
            if (1 != LantarioCorrMatrixU_Core(rc, totalElementCount, data, rows_in, cols_in, bDataInRows ? 1 : 0, -1, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                //copy result data to output cells
                var ret = new CellValue[rowCount,columnCount];
                int rc_ind = 0;
                for (int j = 0; j < VarNo; j++)
                {
                    for (int i = 0; i < VarNo; i++)
                       ret[j, i] = rc[rc_ind++];
                }
                return (ParameterValue)ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Array function that combines a square correlation matrix with an array of standard
    /// deviations through the native core. It writes the resulting matrix into an output range of
    /// the same size.
    /// </summary>
    public class LantarioCorrToCov : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Native routine that fills CovMatrix from the flattened correlation matrix and VarArray
        /// for a matrix_size by matrix_size matrix. It returns 1 on success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)] public static extern Byte LantarioCorrToCov_Core([MarshalAs(UnmanagedType.LPArray)] Double[] CovMatrix, Int32 rc_len, [MarshalAs(UnmanagedType.LPArray)] double[] CorrMatrix, [MarshalAs(UnmanagedType.LPArray)] double[] VarArray, Int32 matrix_size, Byte[] error_bufer = null);
        string functionName = "LantarioCorrToCov";
        static Byte[] error_buffer = new Byte[Utils.ERROR_BUFFERS_SIZE];
        public LantarioCorrToCov()
        {
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Reference | ParameterType.Array) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters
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
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
         
            int columnCount, rowCount;
            int totalElementCount = Utils.GetOutputCellsCount(out rowCount, out columnCount, ref context);

            //extract input data
            double[] corr_matr;
            int rows_corr, cols_corr, len_corr;
            // Both inputs are flattened by CDigitsArray.InitArray. A failure returns a fixed
            // message, not the native error buffer.
            if (!CDigitsArray.InitArray(parameters[0], out corr_matr, out len_corr, out rows_corr, out cols_corr, true))
            {
                return "Error: {corr_matrix} is not valid";
            }
            // Only square inputs are accepted. The side length rows_corr is later passed as
            // matrix_size.
            if (cols_corr != rows_corr) return ("Error: Input Matrix must be square");
            // The formula's output range must have exactly the input's dimensions. For a 3x3
            // correlation matrix the output must be 3x3.
            if ((rowCount != rows_corr) || (columnCount != cols_corr))
            {
                return "Error: Output and input matrices must be of same size";
            }

            double[] StDev_array;
            int rows_sd, cols_sd, len_sd;
            if (!CDigitsArray.InitArray(parameters[1], out StDev_array, out len_sd, out rows_sd, out cols_sd, true))
            {
                return "Error: {StDev_array} is not valid";
            }
            // Only a shorter array is rejected. For a 3x3 matrix, an array of 3 or more values
            // passes, and the whole array is handed to the native call.
            if (len_sd < rows_corr) return ("Error: {StDev_array} length must be equal to the {corr_matrix} size");

            double[] rc = new double[totalElementCount];
            // len_corr is passed as the result length. It equals totalElementCount here because
            // the output size was forced to match the input, for example 9 for a 3x3 matrix.
            if (1 != LantarioCorrToCov_Core(rc, len_corr, corr_matr, StDev_array, rows_corr, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else
            {
                //copy result data to output cells
                var ret = new CellValue[rowCount,columnCount];
                int rc_ind = 0;
                // Row-major copy over the input's dimensions, which match the output range:
                // rc[j*cols_corr+i] goes to ret[j,i].
                for (int j = 0; j < rows_corr; j++)
                {
                    for (int i = 0; i < cols_corr; i++)
                       ret[j, i] = rc[rc_ind++];
                }
                return (ParameterValue)ret;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
