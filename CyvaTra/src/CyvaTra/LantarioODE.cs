/*
 * Exposes a spreadsheet array function that solves a set of equations in a native engine and lays
 * the results out as a table in the caller's output range. Evaluate reads the begin and step
 * values, sizes a buffer from the end-argument input, creates an engine handle and passes it to
 * LantarioODE_LIBCore together with the raw arguments. That call fills the argument points and the
 * equation count. The engine is then queried per equation and per point through the
 * LantarioODE_Get_ResItem_* calls, so it stays alive until the table is built and is destroyed on
 * both the failure and the success path.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections;
using System.Globalization;
using Excel = DevExpress.Spreadsheet;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Microsoft.Win32;
using DevExpress.Data;
using System.Runtime.InteropServices;
using System.Runtime.CompilerServices;

///
/// <summary>
/// LantarioLib function definition
/// </summary>
namespace CyvaTra
{ 
    public class LantarioODE : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Each handle from CreateEngine is passed to DestroyEngine once its results have been
        /// read. The Get_ResItem calls take that handle plus an equation or point index.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr LantarioODE_CreateEngine_LIBCore();
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void LantarioODE_DestroyEngine_LIBCore(IntPtr engine);
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr LantarioODE_Get_ResItem_ArgStr(IntPtr engine, Int32 i);
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern IntPtr LantarioODE_Get_ResItem_FnStr(IntPtr engine, Int32 i);
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern double LantarioODE_Get_ResItem_GetResult(IntPtr engine, Int32 ind, double dbval);
        /// <summary>
        /// Fills four values for one equation, which Evaluate writes under Min, Max, Time(Min) and
        /// Time(Max) in that order.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern void LantarioODE_Get_ResItem_Extremums(IntPtr engine, Int32 ind, [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), Out()] double[] stats);
        /// <summary>
        /// Runs the solve on the given engine. ArResult receives the argument values the table
        /// reports, ArResultSize how many were written, and nCountEq the number of equations.
        /// OutRows and OutCols pass the size of the output range. A return of 0 means failure, with
        /// the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
		public static extern byte LantarioODE_LIBCore(IntPtr engine,
                                            [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 2), Out()] double[] ArResult,
                                            out Int32 ArResultSize,
                                            out Int32 nCountEq,
                                            [MarshalAs(UnmanagedType.Struct)] ParameterValue ArrayEq,
                                            double nBeginArg,
                                            double nStepArg,
                                            [MarshalAs(UnmanagedType.Struct)] ParameterValue ArrayEndArg ,
                                            [MarshalAs(UnmanagedType.Struct)]ParameterValue ArrayVarN,
                                            [MarshalAs(UnmanagedType.Struct)]ParameterValue ArrayVarV,
                                            [MarshalAs(UnmanagedType.Struct)]ParameterValue ArrayPertN,
                                            [MarshalAs(UnmanagedType.Struct)]ParameterValue ArrayPertV,
                                            [MarshalAs(UnmanagedType.Struct)]ParameterValue ArrayPertM,
                                            byte ShowExtremum,
                                            Int32 OutRows,
                                            Int32 OutCols,
                                             [MarshalAs(UnmanagedType.LPArray), Out()] byte[] error_buffer);
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioODE";
         /// <summary>Constructor</summary>
        public LantarioODE() 
        {
            // Eleven arguments: index 1 is the equation array, 2 and 3 the begin and step values,
            // 4 the end-argument array, 5 to 9 arrays passed straight to the native call, and 10
            // the optional ShowExtremum flag.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, (ParameterAttributes.Optional)){ ConvertEmptyValueToZero = false}
            };
        }
        /// <summary>Name of the function</summary>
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
                return ParameterType.Value;
            }
        }
        bool IFunction.Volatile
        {
            get
            {
                // Not volatile, so the function is recalculated only when an input changes.
                return false;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            double l_nBeginArg = Double.NaN;
            if (Utils.coerce_to_double(parameters[2], ref l_nBeginArg) == false)
                return "Error: The parameter BeginArg is incorrectly set";
            double l_nStepArg = Double.NaN;
            if (Utils.coerce_to_double(parameters[3], ref l_nStepArg) == false)
                return "Error: The parameter StepArg is incorrectly set";
            double[] ArResult = null;
            Int32 ArResultSize;
            int l_nCountArg;
            // ArResult holds as many values as the end-argument input has cells. For example, a
            // 2x3 array gives 6 and a single value gives 1.
            if (parameters[4].IsArray)
            {
                l_nCountArg = parameters[4].ArrayValue.GetLength(0) * parameters[4].ArrayValue.GetLength(1);
            }
            else if (parameters[4].IsRange)
            {
                l_nCountArg = parameters[4].RangeValue.RowCount * parameters[4].RangeValue.ColumnCount;
            }
            else
            {
                l_nCountArg = 1;
            }
            ArResult = new double[l_nCountArg];
            bool l_bShowExtremum = false;
            // Without an eleventh argument, l_bShowExtremum stays false and no extremum rows or
            // columns are produced.
            if (parameters.Count > 10)
            {
                // This returns the error when the helper reports true, which is the opposite test
                // from the one LantarioBinomialP uses on the same helper.
                if (Utils.GetDefaultArgBool(parameters[10], ref l_bShowExtremum))
                    return "Error: ShowExtremum must be TRUE or FALSE (1 or 0)";
            }
            int rows, cols;
            // The size of the caller's output range is passed to the engine and fixes the bounds
            // of cellArray, so every write below must stay inside rows by cols.
            int numOutputCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            CellValue[,] cellArray = new CellValue[rows, cols];
            // From here on, every exit passes this handle to LantarioODE_DestroyEngine_LIBCore,
            // and both return paths do so.
            IntPtr engine = LantarioODE_CreateEngine_LIBCore();
            Int32 l_nCountEq;
            // Arguments 4 to 9 are forwarded as they are, or as null when the caller gave fewer.
            // ShowExtremum travels as 1 or 0.
            byte rslt = LantarioODE_LIBCore(engine, ArResult, out ArResultSize,out l_nCountEq, parameters[1], l_nBeginArg, l_nStepArg,
                  parameters.Count > 4 ? parameters[4] : null, parameters.Count > 5 ? parameters[5] : null,
                parameters.Count > 6 ? parameters[6] : null, parameters.Count > 7 ? parameters[7] : null, parameters.Count > 8 ? parameters[8] : null, parameters.Count > 9 ? parameters[9] : null,
                (byte)(l_bShowExtremum ? 1 : 0), rows, cols, error_buffer);
            if (rslt == 0)
            {
                LantarioODE_DestroyEngine_LIBCore(engine);
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            // Length of the table along the point axis: one header slot, one slot per point, and
            // four more for the extremum labels when they are shown. For example, ArResultSize 3
            // with extremums gives 1 + 3 + 4 = 8.
            int nCountRowsCols = 1 + ArResultSize + (l_bShowExtremum ? 1 : 0) * 4;
            int l_nMultRow = 0;
            int l_nMultCol = 0;
            // The orientation depends on which side of the output range equals that length, and
            // columns are checked first. With cols == 8, l_nMultRow is 1 and l_nMultCol is 0:
            // point labels fill row 0 from column 1, and each equation gets its own row from row 1
            // with its name in column 0. With rows == 8 the table is transposed. When neither side
            // matches, both multipliers stay 0.
            if (cols == nCountRowsCols)
                l_nMultRow = 1;
            else if (rows == nCountRowsCols)
                l_nMultCol = 1;
            // The corner cell, where the equation-name line meets the point-label line, holds a
            // single space.
            cellArray[0, 0] = " ";
            double l_snaValue;
            double[] stats;
            for (int j = 0; j < ArResultSize; ++j)
            {
                // Each header reads as the engine's argument label, then "=", then the point value
                // formatted by Utils.ClStrFromDouble with 15. A null label pointer gives null from
                // PtrToStringUni, which the ?? turns into an empty string.
                string pointText = Utils.ClStrFromDouble(ArResult[j], 15);
                string argLabel = Marshal.PtrToStringUni(LantarioODE_Get_ResItem_ArgStr(engine, j)) ?? "";
                cellArray[(j + 1) * l_nMultCol, (j + 1) * l_nMultRow] = argLabel + "=" + pointText;

            }
            if (l_bShowExtremum)
            {
                // The four extremum labels follow the last point header, at offsets ArResultSize +
                // 1 to ArResultSize + 4.
                cellArray[(ArResultSize + 1) * l_nMultCol, (ArResultSize + 1) * l_nMultRow] = "Min";
                cellArray[(ArResultSize + 2) * l_nMultCol, (ArResultSize + 2) * l_nMultRow] = "Max";
                cellArray[(ArResultSize + 3) * l_nMultCol, (ArResultSize + 3) * l_nMultRow] = "Time(Min)";
                cellArray[(ArResultSize + 4) * l_nMultCol, (ArResultSize + 4) * l_nMultRow] = "Time(Max)";
            }
            // One four-slot buffer serves every equation, since each Extremums call overwrites it.
            stats = new double[4];
            for (int i = 0; i < l_nCountEq; ++i)
            {
                string strFn = Marshal.PtrToStringUni(LantarioODE_Get_ResItem_FnStr(engine, i));
                // Equation names run along the axis opposite to the point headers, at offset i +
                // 1.
                cellArray[(i + 1) * l_nMultRow, (i + 1) * l_nMultCol] = strFn;
                for (int j = 0; j < ArResultSize; ++j)
                {

                    // Each cell holds equation i evaluated by the engine at point ArResult[j]. The
                    // index expression puts it at (i + 1, j + 1) when l_nMultRow is 1 and at (j +
                    // 1, i + 1) when l_nMultCol is 1.
                    l_snaValue = LantarioODE_Get_ResItem_GetResult(engine, i, ArResult[j]);
                    cellArray[(i + 1) * l_nMultRow + l_nMultCol * (1 + j), l_nMultRow * (1 + j) + (i + 1) * l_nMultCol] = l_snaValue;

                }
                if (l_bShowExtremum)
                {
                    LantarioODE_Get_ResItem_Extremums(engine, i, stats);
                    // stats[0] to stats[3] land in the same slots as the Min, Max, Time(Min) and
                    // Time(Max) labels on the header line.
                    cellArray[(i + 1) * l_nMultRow + l_nMultCol * (ArResultSize + 1), (ArResultSize + 1) * l_nMultRow + l_nMultCol * (i + 1)] = stats[0];
                    cellArray[(i + 1) * l_nMultRow + l_nMultCol * (ArResultSize + 2), (ArResultSize + 2) * l_nMultRow + l_nMultCol * (i + 1)] = stats[1];
                    cellArray[(i + 1) * l_nMultRow + l_nMultCol * (ArResultSize + 3), (ArResultSize + 3) * l_nMultRow + l_nMultCol * (i + 1)] = stats[2];
                    cellArray[(i + 1) * l_nMultRow + l_nMultCol * (ArResultSize + 4), (ArResultSize + 4) * l_nMultRow + l_nMultCol * (i + 1)] = stats[3];
                }
            }
            // The engine is destroyed only after the last Get_ResItem call that uses it.
            LantarioODE_DestroyEngine_LIBCore(engine);
            return cellArray;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
