/*
 * Exposes a spreadsheet array function that builds a model in the same native engine as
 * LantarioODE, solves it through LantarioPKPDModel_LIBCore and returns one column per equation.
 * Evaluate sizes a time-stamp buffer from the stamps argument and, when limits are given, a second
 * buffer with one slot per limits value. It passes both buffers to the native call along with the
 * raw arguments and the output range size. After a successful call, the engine is queried for each
 * equation's name, its values at each stamp and its extremums. The handle is destroyed on both the
 * failure and the success path.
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
using System.Numerics;

///
/// <summary>
/// LantarioLib function definition
/// </summary>
namespace CyvaTra
{
    public class LantarioPKPDModel : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// These are the same engine entry points LantarioODE binds. Each handle from CreateEngine
        /// must reach DestroyEngine once reading is done.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr LantarioODE_CreateEngine_LIBCore();
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void LantarioODE_DestroyEngine_LIBCore(IntPtr engine);
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern double LantarioODE_Get_ResItem_GetResult(IntPtr engine, Int32 ind, double dbval);
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void LantarioODE_Get_ResItem_Extremums(IntPtr engine, Int32 ind, [MarshalAs(UnmanagedType.LPArray, SizeConst = 4), Out()] double[] stats);
        /// <summary>
        /// Evaluate uses a 0 result from this call to step through the limits buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern byte LantarioODE_Get_ResItem_bIsDiffEq(IntPtr engine, Int32 ind);
        /// <summary>
        /// Returns a native wide string, which Evaluate copies and then releases with
        /// CMRString.MRFreeDLL_CPP_String_ByPSTR_W.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern IntPtr LantarioODE_Get_ResItem_GetVariableAsIs(IntPtr engine, Int32 ind);

        /// <summary>
        /// Besides filling the stamps and limits buffers, the call returns the equation count and a
        /// time factor. A return of 0 means failure, with the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern byte LantarioPKPDModel_LIBCore(IntPtr engine,
                                              [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 4), Out()] double[] dbStampsArray,
                                              [MarshalAs(UnmanagedType.LPArray,SizeConst = 2), Out()] double[] OutputLimitsToRC,
                                              out Int32 l_nQuantityEq,
                                              out double l_nFactorTime,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arODE,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arOutputEq,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arLimits,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue TimeStep,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue TimeStamps,
                                              [MarshalAs(UnmanagedType.LPStr)] string OutputTimeUnit,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arInitialCondition,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arModelParameters,
                                              [MarshalAs(UnmanagedType.Struct)] ParameterValue arPerturbation,
                                              Int32 l_nOutRows,
                                              Int32 l_nOutCols,
                                               [MarshalAs(UnmanagedType.LPArray), Out()] byte[] error_buffer);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        string functionName = "LantarioPKPDModel";
         /// <summary>Constructor</summary>
        public LantarioPKPDModel() 
        {
            // Ten arguments: indexes 1 to 5 are arrays forwarded to the native call (equations,
            // output equations, limits, time step and time stamps), 6 is the output time unit
            // text, and 7 to 9 are optional arrays.
            this.functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false}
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
                return false;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            string l_strOutputTimeUnit = "";
            // The time unit is the only argument converted here. The other arguments are only
            // counted or passed through.
            if(Utils.coerce_to_string(parameters[6], ref l_strOutputTimeUnit) == false)
                return "Error: The parameter OutputTimeUnit is incorrectly set";
            // There is one slot per value in the time-stamps argument. The native call fills these
            // slots, and results are later read at these points.
            int l_nCountStamps = Utils.GetParamValuesCount(parameters[5]);
            double[] l_dbCountArray = new double[l_nCountStamps];
            int l_nCountPrtb = 0;
            double[] l_pArrPertRC = null;
            // Limits are optional. When they are absent or empty, l_pArrPertRC stays null and the
            // last row of every column keeps its blank.
            if(parameters.Count > 3)
            {
                if(!Utils.param_is_missing(parameters[3]))
                {
                    l_nCountPrtb = Utils.GetParamValuesCount(parameters[3]);
                    l_pArrPertRC = new double[l_nCountPrtb];
                }
            }
            int l_nOutRows, l_nOutCols;
            // cellArray takes the size of the output range, so the layout below fits only when
            // that range has at least l_nCountStamps + 4 rows and l_nQuantityEq columns.
            int numOutputCells = Utils.GetOutputCellsCount(out l_nOutRows, out l_nOutCols, ref context);
            CellValue[,] cellArray = new CellValue [l_nOutRows,l_nOutCols];
            IntPtr engine = LantarioODE_CreateEngine_LIBCore();
            Int32 l_nQuantityEq;
            double l_nFactorTime;
            byte rslt = LantarioPKPDModel_LIBCore(engine, l_dbCountArray, l_pArrPertRC, out l_nQuantityEq, out l_nFactorTime, parameters.Count > 1 ? parameters[1] : null, parameters.Count > 2 ? parameters[2] : null,
                parameters.Count > 3 ? parameters[3] : null, parameters.Count > 4 ? parameters[4] : null, parameters.Count > 5 ? parameters[5] : null, l_strOutputTimeUnit,
                parameters.Count > 7 ? parameters[7] : null, parameters.Count > 8 ? parameters[8] : null, parameters.Count > 9 ? parameters[9] : null, l_nOutRows, l_nOutCols, error_buffer);
            if (rslt == 0)
            {
                LantarioODE_DestroyEngine_LIBCore(engine);
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            int l_nIndTimeOut = -1;
            double l_snaValue;
            double[] stats = new double[4];
            // Each equation q fills column q: row 0 holds its name, rows 1 to l_nCountStamps its
            // values, then stats[1], then stats[3] divided by l_nFactorTime, then a last row that
            // is blank or holds a limits value. For example, 3 stamps use rows 0 to 6.
            for (int q = 0; q < l_nQuantityEq; ++q)
            {
                nint p = LantarioODE_Get_ResItem_GetVariableAsIs(engine, q);
                cellArray[0, q] = Marshal.PtrToStringUni(p);
                // PtrToStringUni copies the native string before it is released here. In the
                // reverse order, the copy would read freed memory.
                CMRString.MRFreeDLL_CPP_String_ByPSTR_W(p);
                for (int j = 0; j < l_nCountStamps; ++j)
                {

                    l_snaValue = LantarioODE_Get_ResItem_GetResult(engine, q, l_dbCountArray[j]);
                    cellArray[j + 1, q] = l_snaValue;

                }
                LantarioODE_Get_ResItem_Extremums(engine, q, stats);
                // stats[1] and stats[3] are the slots that LantarioODE labels Max and Time(Max).
                // The time is divided by the factor returned from the native call.
                cellArray[l_nCountStamps + 1, q] = stats[1];
                cellArray[l_nCountStamps + 2, q] = stats[3] / l_nFactorTime;
                cellArray[l_nCountStamps + 2 + 1, q] = " ";
                // l_nIndTimeOut starts at -1 and grows only for equations whose bIsDiffEq result
                // is 0. So the first such equation reads l_pArrPertRC[0], the second reads [1],
                // and so on, while other equations keep the blank.
                if (LantarioODE_Get_ResItem_bIsDiffEq(engine, q) == 0)
                {
                    ++l_nIndTimeOut;
                    if (l_pArrPertRC != null)
                    {
                        // A NaN in the buffer leaves the blank in place instead of showing NaN.
                        if (!double.IsNaN(l_pArrPertRC[l_nIndTimeOut]))
                        {
                            cellArray[l_nCountStamps + 2 + 1, q] = l_pArrPertRC[l_nIndTimeOut];
                        }
                    }
                }
            }
             // The engine is destroyed only after every Get_ResItem call that uses it.
             LantarioODE_DestroyEngine_LIBCore(engine);
             return cellArray;;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
