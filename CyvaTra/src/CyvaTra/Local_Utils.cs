/*
 * Connects the DevExpress spreadsheet engine with a native core library for custom worksheet
 * functions. Arguments arrive as ParameterValue or CellValue and are coerced into doubles,
 * strings, string arrays or natively allocated value arrays. Results go back either as CellValue
 * grids or into native result structures through the CYVATRA_SetXloper* entry points. Cell and
 * range references are written as quoted, sheet-qualified A1 strings, and gain a folder and
 * bracketed file name when SessionOptions enables external workbooks and the sheet belongs to
 * another workbook. String references resolve against SessionOptions.m_Workbook, so that workbook
 * must be set first. Fit objects travel as text with a trailing [[reference]] suffix that leads
 * back to the source cell, and their statistics come from a native cache.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.Win32;
using System.IO;
using System.Text;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Security.Principal;
using System.Security.AccessControl;

using DevExpress.Data;
using DevExpress.Utils;
using DevExpress.XtraEditors;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet;
using DevExpress.XtraBars;
using DevExpress.Skins;
using DevExpress.LookAndFeel;
using DevExpress.Spreadsheet.Charts;
using DevExpress.Office.NumberConverters;

namespace CyvaTra
{
    static partial class Utils
    {
        #region Declarations
        #region Constants
        /// <summary>
        /// Shared text markers. return_distrib_value returns the three infinity strings for
        /// Double.MaxValue, Double.MinValue and other non-finite results. These are static fields
        /// rather than constants, so any code holding the class can reassign them at run time.
        /// </summary>
        public static string NO_SIMRESULTS = "No simulation results";
        public static string INFINITE_POSITIVE = "+Infinity";
        public static string INFINITE_NEGATIVE = "-Infinity";
        public static string INFINITE_ALL = "Infinity";
        public static string szero = "Zero probability";
        /// <summary>
        /// This sentinel equals Double.MinValue. is_infinity therefore reports it as non-finite,
        /// is_infinityEx returns -1 for it and return_distrib_value turns it into
        /// INFINITE_NEGATIVE. Code that must tell zero probability apart from negative infinity has
        /// to test for this value before any infinity check.
        /// </summary>
        public static double EVALUATE_RET_ZERO_PROB = Double.MinValue; // Special value that indicates zero probability in evaluator

        /// <summary>
        /// Read from CultureInfo.CurrentCulture once, when the class is first used; a later culture
        /// change is not picked up. It is independent of array_col_separator, which is fixed to a
        /// comma regardless of culture.
        /// </summary>
        public static string list_delimiter = System.Globalization.CultureInfo.CurrentCulture.TextInfo.ListSeparator;
        #endregion Constants
        #region Definitions
        public const double FITPARAM_INFINITY = 1e+100;
        /// <summary>
        /// Placed in the second row of the six-row fit-object column built by
        /// ReturnDistributionFitObject and ReturnFitObject, between the object text and the four
        /// statistics.
        /// </summary>
        public const string LANTARIO_STATS_KEY = "LANTARIO_STATS:";
        /// <summary>
        /// The separators and brackets below make up the array literal that arg_to_str_array,
        /// array_to_str and make_string_from_range build: columns are joined by commas, rows by
        /// semicolons, and the whole is wrapped in braces. A 2x2 grid 1,2 / 3,4 becomes {1,2;3,4},
        /// which string_to_values reads back as the flat list 1,2,3,4.
        /// </summary>
        public const string array_col_separator = ",";
        public const string array_row_separator = ";";

        /// <summary>
        /// The opening and closing brackets are written once per literal, even for a single
        /// element, so a 1x1 range holding 7 gives {7}.
        /// </summary>
        public const string array_bracket_in = "{";
        public const string array_bracket_out = "}";

        /// <summary>
        /// Bytes per UTF-16 character. The number-to-text imports use CharSet.Unicode and fill a
        /// byte buffer that is later decoded with Encoding.Unicode, so each character takes this
        /// many bytes.
        /// </summary>
        static int SizeOfChar = 2; // wchar is 2 bytes for unicode
        static int NumberStrLen = 32; // defined in Globals.h, the buffer to contain the number string: (s) to return the string
        /// <summary>
        /// Byte size of the text buffer for the native number formatters: one extra character for
        /// the terminator, times bytes per character. With 32 characters at 2 bytes each that is
        /// (32 + 1) * 2 = 66 bytes. The native calls receive the capacity in characters
        /// (NumberStrLen), not this byte count.
        /// </summary>
        static int NumberStrBytes = (Local_Utils.NumberStrLen + 1) * Local_Utils.SizeOfChar;
        /// <summary>
        /// Significant digits that arg_to_str_array and array_to_str pass to
        /// dbl_to_str_no_lastzeros when they write numbers into array literals.
        /// </summary>
        public static int PARAM_VIEW_PRECISION = 15;
        /// <summary>
        /// One buffer shared by GetCoreError and GetFitCoreError. Each call overwrites the previous
        /// text, so the returned string has to be taken before the next call. The literal 1024
        /// passed as the capacity in those calls must stay equal to this length.
        /// </summary>
        private static byte[] error_buffer = new byte[1024];
        #endregion Definitions
        #region Borders
        /// <summary>
        /// One border entry, collected by add_border and add_diagonal_border and then unpacked by
        /// ScanBorders into four parallel arrays. type, style and weight hold the integer values of
        /// the ExcelBorderType, ExcelLineStyle and ExcelLineWeight enums. color holds Color.ToArgb
        /// cast to UInt32, not a value passed through RGB.
        /// </summary>
        public class Tborder_options
        {
            public int type;
            public int style;
            public int weight;
            public UInt32 color;
            public Tborder_options(int t, int s, int w, UInt32 clr)
            {
                type = t;
                style = s;
                weight = w;
                color = clr;
            }
        }
        #endregion Borders
        #region Enums
        public enum LantarioValuesType
        {
            VSTYPE_DOUBLE,
            VSTYPE_DBLARRAY,
            VSTYPE_STRING
        }

        public enum RefStyle
        {
            REF_A1 = 1,
            REF_R1C1 = -4150
        }

        public enum CopulaTypes : int
        {
            Clayton,
            Frank,
            Gumbel,
            Normal,
            T
        }

        /// <summary>
        /// Target codes produced by DXLineStyle_to_ExcelLineStyle. xlLineStyleNone is the value
        /// add_border and add_diagonal_border test to decide that a border should be skipped.
        /// </summary>
        public enum ExcelLineStyle
        {
            xlLineStyleNone = -4142,
            xlContinuous = 1,
            xlDash = -4115,
            xlDashDot = 4,
            xlDashDotDot = 5,
            xlDot = -4118,
            xlDouble = -4119,
            xlSlantDashDot = 13,
            xlAutomatic = -4105,
            xlGray25 = -4124,
            xlGray50 = -4125,
            xlGray75 = -4126
        }

        /// <summary>
        /// Weights returned alongside a line style. Dashed and dotted styles get xlHairline unless
        /// they are one of the Medium variants.
        /// </summary>
        public enum ExcelLineWeight
        {
            xlHairline = 1,
            xlMedium = -4138,
            xlThick = 4,
            xlThin = 2
        }

        /// <summary>
        /// Private, so callers receive the codes only as plain ints from
        /// ConvertToExcelUnderlineType.
        /// </summary>
        private enum ExcelUnderlineType
        {
            xlUnderlineStyleNone = -4142,
            xlUnderlineStyleSingle = 2,
            xlUnderlineStyleSingleAccounting = 4,
            xlUnderlineStyleDoubleAccounting = 5,
            xlUnderlineStyleDouble = -4119
        }

        /// <summary>
        /// xlCenter, xlDistributed and xlJustify have the same numbers as their vertical
        /// counterparts below. Once ConvertToExcelAlignment casts them to int, the two enums cannot
        /// be told apart by value.
        /// </summary>
        public enum ExcelHAlignType
        {
            xlLeft = -4131,
            xlRight = -4152,
            xlCenter = -4108,
            xlDistributed = -4117,
            xlJustify = -4130
        }

        public enum ExcelVAlignType
        {
            xlTop = -4160,
            xlBottom = -4107,
            xlCenter = -4108,
            xlDistributed = -4117,
            xlJustify = -4130
        }

        /// <summary>
        /// Values stored in Tborder_options.type. ScanBorders emits the four edges in the order
        /// left, top, right, bottom, followed by at most one diagonal.
        /// </summary>
        public enum ExcelBorderType
        {
            xlDiagonalDown =    5,
            xlDiagonalUp =      6,
            xlEdgeBottom =      9,
            xlEdgeLeft =        7,
            xlEdgeRight =       10,
            xlEdgeTop =         8,
            xlInsideHorizontal = 12,
            xlInsideVertical =  11,
        }

        /// <summary>
        /// Type tags in the COM VARTYPE numbering. VT_ARRAY and VT_BYREF are flag bits meant to be
        /// OR-ed with a base type rather than used alone.
        /// </summary>
        public enum VARENUM
        {
            VT_EMPTY = 0x0,
            VT_NULL = 0x1,
            VT_I2 = 0x2,
            VT_I4 = 0x3,
            VT_R4 = 0x4,
            VT_R8 = 0x5,
            VT_CY = 0x6,
            VT_DATE = 0x7,
            VT_BSTR = 0x8,
            VT_DISPATCH = 0x9,
            VT_ERROR = 0xa,
            VT_BOOL = 0xb,
            VT_VARIANT = 0xc,
            VT_UNKNOWN = 0xd,
            VT_DECIMAL = 0xe,
            VT_I1 = 0x10,
            VT_UI1 = 0x11,
            VT_UI2 = 0x12,
            VT_UI4 = 0x13,
            VT_I8 = 0x14,
            VT_UI8 = 0x15,
            VT_INT = 0x16,
            VT_UINT = 0x17,
            VT_VOID = 0x18,
            VT_HRESULT = 0x19,
            VT_PTR = 0x1a,
            VT_SAFEARRAY = 0x1b,
            VT_CARRAY = 0x1c,
            VT_USERDEFINED = 0x1d,
            VT_LPSTR = 0x1e,
            VT_LPWSTR = 0x1f,
            VT_RECORD = 0x24,
            VT_INT_PTR = 0x25,
            VT_UINT_PTR = 0x26,
            VT_ARRAY = 0x2000,
            VT_BYREF = 0x4000
        }

        /// <summary>
        /// The three object kinds are distinct bits, and TAllObject is their bitwise OR (1 | 2 | 4
        /// = 7), so values can be combined and tested as flags.
        /// </summary>
        public enum FitObjectTypes
        {
            TObject = 1,
            TTimeObject = 2,
            TCopulaObject = 4,
            TAllObject = 7     
        }
        #endregion Enums
        #endregion Declarations
        #region Local Dlls
        /// <summary>
        /// Entry points into the native core library. CharSet.Unicode marshals every string
        /// parameter as UTF-16. Imports that return IntPtr hand back native memory that the helpers
        /// below convert with Marshal.PtrToStringUni or CMRString.IntPtrToString.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_GetSimulationFolder")]
        public static extern System.IntPtr CYVATRA_GetSimulationFolder();

        /// <summary>
        /// Callers read the result as a sign: 0 means an ordinary string, and any other result is
        /// multiplied by Double.MaxValue. convert_to_double checks specifically for 1 and -1.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "is_infinite_string_LIBCore")]
        public static extern int is_infinite_string_LIBCore(String str);

        /// <summary>
        /// Takes x by reference so the native side can change it in place. coerce_to_int calls it
        /// with the default tolerance, ignores the returned byte and then truncates the possibly
        /// adjusted value to int.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "round_if_its_integer_core")]
        public static extern byte round_if_its_integer_core(ref double x, double eps = 1e-10);

        /// <summary>
        /// Returns 1 when the text parsed as a number. Every wrapper compares the byte with 1 or 0
        /// and uses dbval only on success.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "str_is_number_LIBCore")]
        public static extern byte str_is_number_LIBCore(string str, out double dbval);

        /// <summary>
        /// Writes UTF-16 text into StringBytes. s_len is the capacity in characters, and
        /// StringLenInBytes comes back as a byte count, which is why dbl_to_str_no_lastzeros
        /// decodes exactly that many bytes with Encoding.Unicode. A return value of 1 means
        /// success.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "dbl_to_string_bytes_no_lastzeros_core_W")]
        public static extern byte dbl_to_string_bytes_no_lastzeros_core_W(byte[] StringBytes, int s_len, double dbval, int precision, out int StringLenInBytes);

        /// <summary>
        /// Comes from a different native module and gives no CallingConvention, so the platform
        /// default applies instead of the Cdecl used by most imports here. ClStrFromDouble ignores
        /// any failure and decodes whatever length comes back.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern void ClStrFromDouble_LIBCore(byte[] s, int max_result_len, double dbval, int Prec, out int StrLen);

        //-----------------

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValueArray_Create")]
        public static extern System.IntPtr LantarioValueArray_Create(int count);

        /// <summary>
        /// These functions work on a native value-array handle. parameter_to_LantarioValuesArray
        /// creates one with LantarioValueArray_Create and destroys it itself only on failure.
        /// parameter_to_LantarioValuesArray_Safe instead resizes a handle the caller owns with this
        /// call and never destroys it.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValueArray_SetSize")]
        public static extern void LantarioValueArray_SetSize(System.IntPtr arr, int count);

        /// <summary>
        /// Releases a handle from LantarioValueArray_Create. After this call the IntPtr must not be
        /// used again.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_Destroy")]
        public static extern void LantarioValuesArray_Destroy(System.IntPtr arr);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_SetElementString")]
        public static extern void LantarioValuesArray_SetElementString(System.IntPtr arr, int i, string s);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_SetElementDouble")]
        public static extern void LantarioValuesArray_SetElementDouble(System.IntPtr arr, int i, double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_SetElementBool")]
        public static extern void LantarioValuesArray_SetElementBool(System.IntPtr arr, int i, byte bval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_SetElementEmpty")]
        public static extern void LantarioValuesArray_SetElementEmpty(System.IntPtr arr, int i);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValuesArray_GetElementPtr")]
        public static extern System.IntPtr LantarioValuesArray_GetElementPtr(System.IntPtr arr, int i);


        /// <summary>
        /// Single-value handles. parameter_to_LantarioValue returns one of these or IntPtr.Zero,
        /// and LantarioValue_Destroy below is the matching release call.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_CreateDouble")]
        public static extern System.IntPtr LantarioValue_CreateDouble(double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_CreateString")]
        public static extern System.IntPtr LantarioValue_CreateString(string str);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_CreateBool")]
        public static extern System.IntPtr LantarioValue_CreateBool(byte bval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_CreateEmpty")]
        public static extern System.IntPtr LantarioValue_CreateEmpty();

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_GetType")]
        public static extern int LantarioValue_GetType(System.IntPtr ptrVar);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_GetString")]
        public static extern System.IntPtr LantarioValue_GetString(System.IntPtr ptrVar);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_GetDouble")]
        public static extern double LantarioValue_GetDouble(System.IntPtr ptrVar);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_IsEmpty")]
        public static extern byte LantarioValue_IsEmpty(System.IntPtr ptrVar);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "LantarioValue_Destroy")]
        public static extern void LantarioValue_Destroy(System.IntPtr pValue);


        /// <summary>
        /// The native side writes error text as bytes into the caller's buffer, up to err_len.
        /// CPPStrToString decodes the result as a NUL-terminated narrow string. No
        /// CallingConvention is given, so the platform default applies.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void CYVATRA_GetCoreError(byte[] error,
            int err_len);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void CYVATRA_GetFitCoreError(byte[] error,
            int err_len);

        /// <summary>
        /// The SetXloper functions store one value into the native result structure that pResult
        /// points to. ValueToXloper picks which one to call from the type of the managed value.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperText")]
        public static extern void CYVATRA_SetXloperText(System.IntPtr pResult, string text);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperNumber")]
        public static extern void CYVATRA_SetXloperNumber(System.IntPtr pResult, double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperBool")]
        public static extern void CYVATRA_SetXloperBool(System.IntPtr pResult, byte bVal);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperInt")]
        public static extern void CYVATRA_SetXloperInt(System.IntPtr pResult, int nVal);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperMissing")]
        public static extern void CYVATRA_SetXloperMissing(System.IntPtr pResult);

        /// <summary>
        /// data holds rows * cols doubles in the same flat order as the coercion helpers produce
        /// them. The native side receives the dimensions separately and cannot check them against
        /// the array length.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperArrayOfDouble")]
        public static extern void CYVATRA_SetXloperArrayOfDouble(System.IntPtr pResult, double[] data, int rows, int cols);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperArrayOfStrings")]
        public static extern void CYVATRA_SetXloperArrayOfStrings(System.IntPtr pResult, string[] data, int rows, int cols);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperArraySize")]
        public static extern void CYVATRA_SetXloperArraySize(System.IntPtr pResult, int rows, int cols);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperArrayElement_Double")]
        public static extern void CYVATRA_SetXloperArrayElement_Double(System.IntPtr pResult, int pos, double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetXloperArrayElement_String")]
        public static extern void CYVATRA_SetXloperArrayElement_String(System.IntPtr pResult, int pos, string str);

        /// <summary>
        /// The CPP variants fill a result element by element: the size must be set first, then each
        /// flat position from 0 to rows * cols - 1. get_range_cell_values_to_Xloper follows that
        /// order.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetCPPXloperArraySize")]
        public static extern void CYVATRA_SetCPPXloperArraySize(System.IntPtr pResult, int rows, int cols);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetCPPXloperArrayElement_Double")]
        public static extern void CYVATRA_SetCPPXloperArrayElement_Double(System.IntPtr pResult, int pos, double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CYVATRA_SetCPPXloperArrayElement_String")]
        public static extern void CYVATRA_SetCPPXloperArrayElement_String(System.IntPtr pResult, int pos, string str);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CheckTruncData")]
        public static extern void CheckTruncData(out double cMin, out double cMax);

        //----------------------------------------------------------------------------------
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "FitStatsCache_AddDistribution_LIBCore")]
        public static extern void FitStatsCache_AddDistribution_LIBCore(string strCellRef, double[] stats, out System.IntPtr pObject, string FncName, double[] rc, double[] rc_uncertainty, int rc_len, double[] data, int data_len);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "FitStatsCache_AddCommon_LIBCore")]
        public static extern void FitStatsCache_AddCommon_LIBCore(string strCell, double[] stats, string strFitObject, string strFitObjectFull = null);

        /// <summary>
        /// Returns 1 on a cache hit and gives the entry's position in ind, which GetStatsFactors
        /// passes to FitStatsCacheRemoveAt_LIBCore. These cache imports declare StdCall while most
        /// others declare Cdecl, and each declaration has to match how the native function is
        /// exported.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "FitStatsCacheGet_LIBCore")]
        public static extern byte FitStatsCacheGet_LIBCore(string strRef, string strObject, double[] stats, out int ind);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "FitStatsCacheRemoveAt_LIBCore")]
        public static extern void FitStatsCacheRemoveAt_LIBCore(int ind);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "CalcCRC16_LIBCore")]
        public static extern UInt32 CalcCRC16_LIBCore(double[] data, int data_length);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "rotate_array_itself")]
        public static extern void rotate_array_itself(double[] a, int rows, int cols);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "replace_in_array")]
        public static extern void replace_in_array(double[] arr, double Value, double newValue, int size);

        /// <summary>
        /// Works in place on arr: new_size reports how many leading elements remain valid. The
        /// managed array keeps its original length.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "remove_from_array")]
        public static extern void remove_from_array(double[] arr, double value, int size, out int new_size);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "remove_from_2array")]
        public static extern void remove_from_2array(double[] arr, double[] arr2, double value, int size, ref int new_size);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "in_array_CYVATRA")]
        public static extern int in_array_CYVATRA(double[] arr, double Value, int size);

        /// <summary>
        /// Returns IntPtr.Zero on failure, and every caller checks for that before converting with
        /// CMRString.IntPtrToString. The coordinates are the two corners in the order row, column,
        /// row, column. A bAbsolute of 1 is what all callers in this class pass.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, EntryPoint = "makeStringReference_LIBCore")]
        public static extern System.IntPtr makeStringReference_LIBCore(int r1, int c1, int r2, int c2, byte bAbsolute, string strSheetName);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall, EntryPoint = "SetFixedTwister")]
        public static extern int SetFixedTwister(int FixTwister);

        /// <summary>
        /// rows and cols are passed by reference so the native routine can report the reduced shape
        /// after dropping entries.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "remove_empty_pairs")]
        public static extern int remove_empty_pairs(double[] data, ref int rows, ref int cols, int bDataInRows);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern byte make_symmetic_LIBCore(double[] Matrix, int size);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void LantarioSort_DLL(double[] Arr, int n);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern double RoundUp_LIBCore(double dbval);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern double Twister(int idTwister);

        /// <summary>
        /// The CArray functions take a pointer to a native container: the size is set first, then
        /// the data is copied in.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CArray_SetSize_LIBCore")]
        public static extern void CArray_SetSize_LIBCore(IntPtr CArrayPtr, int sz);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CArray_GetSize_LIBCore")]
        public static extern int CArray_GetSize_LIBCore(IntPtr CArrayPtr);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CArray_CopyData_LIBCore")]
        public static extern void CArray_CopyData_LIBCore(IntPtr CArrayPtr, double[] data, int data_length);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl, EntryPoint = "CStringArray_CopyData_LIBCore")]
        public static extern void CStringArray_CopyData_LIBCore(IntPtr CStringArrayPtr, string[] data, int data_length);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, EntryPoint = "RefToStringA1_Ansi_LIBCore")]
        public static extern System.IntPtr RefToStringA1_Ansi_LIBCore(int r, int c, byte bAbsolute, string SheetName);

        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode)]
        public static extern void GetPixelsPerInch(out int PixelsPerInchX, out int PixelsPerInchY);
        #endregion Core defs
        #region Utility functions
        /// <summary>
        /// Marshal.PtrToStringUni reads UTF-16 up to the first NUL and returns null for
        /// IntPtr.Zero. The native buffer is not released here.
        /// </summary>
        public static string GetSimulationFolder()
        {
            System.IntPtr pStringVal = Local_Utils.CYVATRA_GetSimulationFolder();
            return Marshal.PtrToStringUni(pStringVal);
        }

        /// <summary>
        /// Counts as non-finite: the two exact bit patterns tested first; anything at or above
        /// Double.MaxValue, which includes positive infinity and MaxValue itself; anything at or
        /// below Double.MinValue, which includes the zero-probability sentinel; and NaN. Finite
        /// ±Double.MaxValue therefore counts as infinite, which matches how the coercion helpers
        /// store infinity strings as ±Double.MaxValue.
        /// </summary>
        public static bool is_infinity(double dbval)
        {
            // BitConverter uses machine byte order. The split assumes little-endian layout, where
            // i0 is the low 32 bits and i1 the high 32 bits that carry the sign and exponent.
            byte[] bytes = BitConverter.GetBytes(dbval);
            UInt32 i0 = BitConverter.ToUInt32(bytes, 0);
            UInt32 i1 = BitConverter.ToUInt32(bytes, 4);
            if (i0 == 0x0 && i1 == 0xfff80000)
                return true;
            else if (i0 == 0x0 && i1 == 0xfff00000)
                return true;
            else if (dbval >= Double.MaxValue)
                return true;
            else if (dbval <= Double.MinValue)
                return true;
            else if (Double.IsNaN(dbval))
                return true;
            else
                return false;
        }
        /// <summary>
        /// Same tests as is_infinity but reports which one fired: 2 and 3 for the two bit patterns,
        /// 1 for at or above Double.MaxValue, -1 for at or below Double.MinValue, 4 for any other
        /// NaN, and 0 for finite values. Order matters: a value matching a bit pattern gets 2 or 3
        /// even if a later test would also hold. Double.MaxValue gives 1, and -1e308 gives 0.
        /// </summary>
        public static int is_infinityEx(double dbval)
        {
            byte[] bytes = BitConverter.GetBytes(dbval);
            UInt32 i0 = BitConverter.ToUInt32(bytes, 0);
            UInt32 i1 = BitConverter.ToUInt32(bytes, 4);
            if (i0 == 0x0 && i1 == 0xfff80000)
                return 2;
            else if (i0 == 0x0 && i1 == 0xfff00000)
                return 3;
            else if (dbval >= Double.MaxValue)
                return 1;
            else if (dbval <= Double.MinValue)
                return -1;
            else if (Double.IsNaN(dbval))
                return 4;
            else
                return 0;
        }
        /// <summary>
        /// String overload with an int result. It returns the native sign code directly, so callers
        /// can multiply it by Double.MaxValue.
        /// </summary>
        public static int is_infinity(string str)
        {
            return is_infinite_string_LIBCore(str);
        }
        /// <summary>
        /// Finds how many cells the calling formula spans. For an array formula entered over B2:D5
        /// this gives Rows 4, Cols 3 and returns 12. For an ordinary formula GetArrayFormulaRange
        /// returns null, the 1x1 defaults stay, and the result is 1.
        /// </summary>
        public static int GetOutputCellsCount(out int Rows, out int Cols, ref EvaluationContext context)
        {
            Cols = Rows = 1;
            try
            {
                // this is being called by a formula that is array - area returned should be equal the input array         
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    Rows = r.RowCount;
                    Cols = r.ColumnCount;
                }
            }
            catch
            {
                // Any failure in the lookup resets to a single cell, so callers never see zero or
                // negative dimensions from this method.
                Cols = Rows = 1;
            }
            return Rows * Cols;
        }
        /// <summary>
        /// Like the overload above, but also reports the area as a reference string. For an array
        /// formula strRef covers the whole array range, for example 'Sheet1'!B2:D5; otherwise it is
        /// the single calling cell. If the lookup throws, strRef may still be empty while the
        /// counts are 1.
        /// </summary>
        public static int GetOutputCellsCount(out string strRef, out int Rows, out int Cols, ref EvaluationContext context)
        {
            strRef = "";
            Cols = Rows = 1;
            try
            {
                // this is being called by a formula that is array - area returned should be equal the input array         
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    Rows = r.RowCount;
                    Cols = r.ColumnCount;
                    cell_to_str(out strRef, ref r);
                }
                else
                    cell_to_str(out strRef, ref cell);
            }
            catch
            {
                Cols = Rows = 1;
            }
            return Rows * Cols;
        }
        /// <summary>
        /// Unlisted underline types keep the initial xlUnderlineStyleNone, so the result is always
        /// one of the five ExcelUnderlineType codes.
        /// </summary>
        public static int ConvertToExcelUnderlineType(DevExpress.Spreadsheet.UnderlineType type)
        {
            int Type = (int)ExcelUnderlineType.xlUnderlineStyleNone;
            switch (type)
            {
                case UnderlineType.None:
                    Type = (int)ExcelUnderlineType.xlUnderlineStyleNone;
                    break;
                case UnderlineType.Single:
                    Type = (int)ExcelUnderlineType.xlUnderlineStyleSingle;
                    break;
                case UnderlineType.Double:
                    Type = (int)ExcelUnderlineType.xlUnderlineStyleDouble;
                    break;
                case UnderlineType.SingleAccounting:
                    Type = (int)ExcelUnderlineType.xlUnderlineStyleSingleAccounting;
                    break;
                case UnderlineType.DoubleAccounting:
                    Type = (int)ExcelUnderlineType.xlUnderlineStyleDoubleAccounting;
                    break;
            }
            return Type;
        }
        /// <summary>
        /// Any horizontal alignment without a case here keeps the initial xlLeft, and any vertical
        /// alignment without a case keeps xlBottom. Both results are returned as plain ints.
        /// </summary>
        public static void ConvertToExcelAlignment(DevExpress.Spreadsheet.Alignment align, out int hAlignType, out int vAlignType)
        {
            Local_Utils.ExcelHAlignType PHAlign = Local_Utils.ExcelHAlignType.xlLeft;
            switch (align.Horizontal)
            {
                case DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Left:
                    PHAlign = Local_Utils.ExcelHAlignType.xlLeft;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Right:
                    PHAlign = Local_Utils.ExcelHAlignType.xlRight;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Center:
                    PHAlign = Local_Utils.ExcelHAlignType.xlCenter;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Distributed:
                    PHAlign = Local_Utils.ExcelHAlignType.xlDistributed;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetHorizontalAlignment.Justify:
                    PHAlign = Local_Utils.ExcelHAlignType.xlJustify;
                    break;
            }

            Local_Utils.ExcelVAlignType PVAlign = Local_Utils.ExcelVAlignType.xlBottom;
            switch (align.Vertical)
            {
                case DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Top:
                    PVAlign = Local_Utils.ExcelVAlignType.xlTop;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Bottom:
                    PVAlign = Local_Utils.ExcelVAlignType.xlBottom;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Center:
                    PVAlign = Local_Utils.ExcelVAlignType.xlCenter;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Distributed:
                    PVAlign = Local_Utils.ExcelVAlignType.xlDistributed;
                    break;
                case DevExpress.Spreadsheet.SpreadsheetVerticalAlignment.Justify:
                    PVAlign = Local_Utils.ExcelVAlignType.xlJustify;
                    break;
            }
            hAlignType = (int) PHAlign;
            vAlignType = (int) PVAlign;
        }
        /// <summary>
        /// Reports the calling area after moving its top-left corner by (deltacol1, deltarow1) and
        /// its bottom-right corner by (deltacol2, deltarow2). Example: an array over C3:D4 with
        /// only deltarow2 = 1 moves the bottom row from D4 to D5, so strRef becomes 'Sheet1'!C3:D5,
        /// Rows becomes 2 + 1 = 3, Cols stays 2, and the method returns 6.
        /// </summary>
        public static int GetOutputCellsCount(out string strRef, out int Rows, out int Cols, ref EvaluationContext context,
            int deltacol1, int deltarow1, int deltacol2, int deltarow2)
        {
            strRef = "";
            Cols = Rows = 1;
            try
            {
                // this is being called by a formula that is array - area returned should be equal the input array         
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    Rows = r.RowCount;
                    Cols = r.ColumnCount;
                    cell_to_str(out strRef, ref r);
                }
                else
                    cell_to_str(out strRef, ref cell);

                // With all deltas zero the result is the same as the three-output overload.
                if (deltacol1 == 0 && deltacol2 == 0 && deltarow1 == 0 && deltarow2 == 0)
                    return Rows * Cols;

                // offseting strRef:
                Cell topleftCell = r.First();
                // DevExpress row and column indices are zero-based, so C3 is row index 2 and
                // column index 2, and the deltas are added directly to those indices.
                int col_left = topleftCell.ColumnIndex + deltacol1;
                int row_left = topleftCell.RowIndex + deltarow1;
                Cell bottomrightCell = r.Last();
                int col_right = bottomrightCell.ColumnIndex + deltacol2;
                int row_right = bottomrightCell.RowIndex + deltarow2;
                // If the shifted corners cross over, the shift is dropped. The unshifted reference
                // and counts from above are returned.
                if (col_right - col_left < 0 || row_right - row_left < 0)
                    return Rows * Cols;

                Cell c1 = context.Sheet[row_left, col_left];
                Cell c2 = context.Sheet[row_right, col_right];

                // When both corners land on one cell, the reference is that single cell and the
                // counts become 1x1, whatever the array size was.
                if (col_right == col_left && row_right == row_left)
                {
                    Cols = Rows = 1;
                    if (!cell_to_str(out strRef, ref c1))
                        return Rows * Cols;
                    return 1;
                }

                string str1;
                if (!cell_to_str(out str1, ref c1))
                    return Rows * Cols;
                // Only the first corner carries the sheet or workbook prefix; the second is a bare
                // A1 address joined after the colon.
                string str2 = c2.GetReferenceA1();
                strRef = str1 + ":" + str2;

                Rows += (deltarow1 + deltarow2);
                Cols += (deltacol1 + deltacol2);
            }
            catch
            {
                Cols = Rows = 1;
            }
            return Rows * Cols;
        }
        /// <summary>
        /// Count-only form: rows times columns of the array formula area, or 1 when the calling
        /// cell is not part of an array formula or the lookup fails.
        /// </summary>
        public static int GetOutputCellsCount(ref EvaluationContext context)
        {
            try
            {
                // this is being called by a formula that is array - area returned should be equal the input array         
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    return r.RowCount * r.ColumnCount;
                }
            }
            catch { }
            return 1;
        }
        /// <summary>
        /// Reports the calling cell itself (context.Row and context.Column), not the top-left of
        /// its array range. In external-workbook mode with a foreign workbook, a path
        /// C:\Models\book.xlsx and sheet Sheet1 give 'C:\Models\[book.xlsx]Sheet1'!B2. Otherwise
        /// the result is 'Sheet1'!B2.
        /// </summary>
        public static bool GetTopLeftOutputCell(out string strRef, out int Row, out int Col, ref EvaluationContext context)
        {
            strRef = "";
            Row = Col = 0;
            try
            {
                Row = context.Row;
                Col = context.Column;
                Cell c = context.Sheet[Row, Col];

                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (context.Sheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + context.Sheet.Name + "'!" + c.GetReferenceA1();
                    }
                    else
                    {
                        // If the workbook is not an ExternalWorkbook, the as-cast yields null and
                        // reading Path throws. The catch turns that into a false return with
                        // strRef left empty.
                        string Path = (context.Sheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + context.Sheet.Name + "'!" + c.GetReferenceA1();
                    }
                }
                else
                    strRef = "'" + context.Sheet.Name + "'!" + c.GetReferenceA1();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same reference format as GetTopLeftOutputCell, but for any cell. A false return leaves
        /// strRef empty.
        /// </summary>
        public static bool cell_to_str(out string strRef, ref Cell cell)
        {
            strRef = "";
            try
            {
                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (cell.Worksheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
                    }
                    else
                    {
                        string Path = (cell.Worksheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
                    }
                }
                else
                    strRef = "'" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Non-ref convenience form, so callers can pass an expression such as r[i] or a property
        /// value that cannot be passed by reference.
        /// </summary>
        public static bool cell_to_str(out string strRef, CellRange cell)
        {
            return cell_to_str(out strRef, ref cell);
        }
        public static bool cell_to_str(out string strRef, ref CellRange cell)
        {
            strRef = "";
            try
            {
                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (cell.Worksheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
                    }
                    else
                    {
                        string Path = (cell.Worksheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
                    }
                }
                else
                    strRef = "'" + cell.Worksheet.Name + "'!" + cell.GetReferenceA1();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Prepends the sheet, or folder, file and sheet, to a bare A1 string. Unlike the Cell
        /// overload below it does not check for '!' first, so callers pass an unqualified address
        /// such as the one from GetReferenceA1.
        /// </summary>
        public static void AddSheetName(ref string strRef, ref CellRange r)
        {
            if (SessionOptions.m_bUseExternalWorkbooks)
            {
                if (r.Worksheet.Workbook == SessionOptions.m_Workbook)
                {
                    strRef = "'" + r.Worksheet.Name + "'!" + strRef;
                }
                else
                {
                    string Path = (r.Worksheet.Workbook as ExternalWorkbook).Path;
                    string strFile = System.IO.Path.GetFileName(Path);
                    string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                    strRef = "'" + strFolder + "[" + strFile + "]" + r.Worksheet.Name + "'!" + strRef;
                }
            }
            else
                strRef = "'" + r.Worksheet.Name + "'!" + strRef;
        }
        public static void AddSheetName(ref string strRef, ref Cell r)
        {
            // The prefix is only added when strRef has no '!', so an already qualified reference
            // passes through unchanged.
            if (strRef.IndexOf('!') < 0)
            {
                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (r.Worksheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + r.Worksheet.Name + "'!" + strRef;
                    }
                    else
                    {
                        string Path = (r.Worksheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + r.Worksheet.Name + "'!" + strRef;
                    }
                }
                else
                    strRef = "'" + r.Worksheet.Name + "'!" + strRef;
            }
        }
        /// <summary>
        /// Widens a reference to the whole array formula it belongs to. Example: r is B2 and B2 is
        /// part of an array formula over B2:C4, so the result is 'Sheet1'!B2:C4. A range without an
        /// array formula keeps its own address, qualified with r's sheet.
        /// </summary>
        public static bool Resize_to_Array(out string strRefResized, CellRange r, ref EvaluationContext context)
        {
            strRefResized = "";
            try
            {
                strRefResized = r.GetReferenceA1();
                if (r.HasArrayFormula)
                {
                    // The address text is resolved on context.Sheet, the calling formula's sheet.
                    CellRange resized = context.Sheet.Cells[strRefResized].GetArrayFormulaRange();
                    if (resized != null)
                        strRefResized = resized.GetReferenceA1();
                }
                AddSheetName(ref strRefResized, ref r);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// String form. strRefResized starts as the input, so after a failed lookup it still holds
        /// the original text while the method returns false.
        /// </summary>
        public static bool Resize_to_Array(out string strRefResized, string strRef, ref EvaluationContext context)
        {
            strRefResized = strRef;
            try
            {
                Cell cell = context.Sheet.Cells[strRef];
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    strRefResized = r.GetReferenceA1();
                }
                AddSheetName(ref strRefResized, ref cell);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Gives the whole array range when the calling cell is part of an array formula, and only
        /// the calling cell otherwise. The prefix rules are the same as in cell_to_str.
        /// </summary>
        public static bool GetCallingRef(out string strRef, ref EvaluationContext context)
        {
            strRef = "";
            try
            {
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    if (SessionOptions.m_bUseExternalWorkbooks)
                    {
                        if (r.Worksheet.Workbook == SessionOptions.m_Workbook)
                        {
                            strRef = "'" + r.Worksheet.Name + "'!" + r.GetReferenceA1();
                        }
                        else
                        {
                            string Path = (r.Worksheet.Workbook as ExternalWorkbook).Path;
                            string strFile = System.IO.Path.GetFileName(Path);
                            string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                            strRef = "'" + strFolder + "[" + strFile + "]" + r.Worksheet.Name + "'!" + r.GetReferenceA1();
                        }
                    }
                    else
                        strRef = "'" + r.Worksheet.Name + "'!" + r.GetReferenceA1();
                }
                else
                    return cell_to_str(out strRef, ref cell);
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Always the single calling cell, even inside an array formula; use GetCallingRef for the
        /// full array area.
        /// </summary>
        public static bool GetFullReferenceForCurrentCell(out string strRef, ref EvaluationContext context)
        {
            strRef = "";
            try
            {
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (context.Sheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + context.Sheet.Name + "'!" + cell.GetReferenceA1();
                    }
                    else
                    {
                        string Path = (context.Sheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + context.Sheet.Name + "'!" + cell.GetReferenceA1();
                    }
                }
                else
                    strRef = "'" + context.Sheet.Name + "'!" + cell.GetReferenceA1();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Only range arguments produce a reference; values and arrays return false with an empty
        /// string.
        /// </summary>
        public static bool makeStringReference(out string strRef, ParameterValue arg)
        {
            strRef = "";
            if (!arg.IsRange)
                return false;

            strRef = "";
            try
            {
                if (SessionOptions.m_bUseExternalWorkbooks)
                {
                    if (arg.RangeValue.Worksheet.Workbook == SessionOptions.m_Workbook)
                    {
                        strRef = "'" + arg.RangeValue.Worksheet.Name + "'!" + arg.RangeValue.GetReferenceA1();
                    }
                    else
                    {
                        string Path = (arg.RangeValue.Worksheet.Workbook as ExternalWorkbook).Path;
                        string strFile = System.IO.Path.GetFileName(Path);
                        string strFolder = System.IO.Path.GetDirectoryName(Path) + "\\";
                        strRef = "'" + strFolder + "[" + strFile + "]" + arg.RangeValue.Worksheet.Name + "'!" + arg.RangeValue.GetReferenceA1();
                    }
                }
                else
                    strRef = "'" + arg.RangeValue.Worksheet.Name + "'!" + arg.RangeValue.GetReferenceA1();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Renders an argument as text. Ranges and literal arrays become a brace literal, for
        /// example {1,"a";2.5,}: numbers are formatted with PARAM_VIEW_PRECISION digits, text is
        /// wrapped in double quotes without escaping embedded quotes, and any other cell leaves an
        /// empty slot. A single number or text value is returned bare, without braces or quotes.
        /// Anything else returns false.
        /// </summary>
        public static bool arg_to_str_array(out string csArr, ParameterValue xlArg)
        {
            csArr = "";
            string cstr;
            if (xlArg.IsRange)
            {
                CellRange r = xlArg.RangeValue;
                int rows = r.RowCount;
                int cols = r.ColumnCount;
                int ind = 0;
                csArr = Local_Utils.array_bracket_in;

                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        cstr = "";
                        // r[ind] indexes the range as a flat list. ind advances once per cell, in
                        // step with the i/j loops that only decide where separators go.
                        if (r[ind].Value.IsNumeric)
                        {
                            dbl_to_str_no_lastzeros(ref cstr, r[ind].Value.NumericValue, Local_Utils.PARAM_VIEW_PRECISION);
                        }
                        else if (r[ind].Value.IsText)
                        {
                            cstr = "\"" + r[ind].Value.TextValue + "\"";
                        }
                        csArr += cstr;
                        if (j != cols - 1)
                            csArr += Local_Utils.array_col_separator;
                        ind++;
                    }
                    if (i < rows - 1)
                        csArr += Local_Utils.array_row_separator;
                }
                csArr += Local_Utils.array_bracket_out;
                return true;
            }
            else if (xlArg.IsArray)
            {
                // ArrayValue is [row, column], so GetLength(0) is the row count and GetLength(1)
                // the column count.
                int rows = xlArg.ArrayValue.GetLength(0);
                int cols = xlArg.ArrayValue.GetLength(1);

                csArr = Local_Utils.array_bracket_in;

                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        cstr = "";
                        if (xlArg.ArrayValue[i, j].IsNumeric)
                        {
                            dbl_to_str_no_lastzeros(ref cstr, xlArg.ArrayValue[i, j].NumericValue, Local_Utils.PARAM_VIEW_PRECISION);
                        }
                        else if (xlArg.ArrayValue[i, j].IsText)
                        {
                            cstr = "\"" + xlArg.ArrayValue[i, j].TextValue + "\"";
                        }
                        csArr += cstr;
                        if (j != cols - 1)
                            csArr += Local_Utils.array_col_separator;
                    }
                    if (i < rows - 1)
                        csArr += Local_Utils.array_row_separator;
                }
                csArr += Local_Utils.array_bracket_out;
                return true;
            }
            else if (xlArg.IsNumeric)
            {
                dbl_to_str_no_lastzeros(ref csArr, xlArg.NumericValue, Local_Utils.PARAM_VIEW_PRECISION);
                return true;
            }

            else if (xlArg.IsText)
            {
                // Bare text is returned as it is; only elements inside a literal get quotes.
                csArr = xlArg.TextValue;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Formats rows * cols doubles, read in order from data, as a brace literal. Data 1,2,3,4
        /// with rows 2 and cols 2 gives {1,2;3,4}. data must hold at least rows * cols values, and
        /// a null array returns false with an empty string.
        /// </summary>
        public static bool array_to_str(out string csArr, double[] data, int rows, int cols)
        {
            csArr = "";
            if (data == null)
                return false;
            csArr = "";

            string cstr;
            int len = rows * cols;

            csArr = Local_Utils.array_bracket_in;
            int ind = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    cstr = "";
                    dbl_to_str_no_lastzeros(ref cstr, data[ind++], Local_Utils.PARAM_VIEW_PRECISION);
                    csArr += cstr;
                    if (j != cols - 1)
                        csArr += Local_Utils.array_col_separator;
                }
                if (i < rows - 1)
                    csArr += Local_Utils.array_row_separator;
            }
            csArr += array_bracket_out;
            return true;
        }
        #endregion Utility functions
        #region Arguments utility
        /// <summary>
        /// Decodes the whole buffer with Encoding.Default, whose code page depends on the runtime
        /// and system settings, and then cuts at the first NUL. If there is no NUL, IndexOf returns
        /// -1, Math.Max turns that into 0, and the result is an empty string rather than the full
        /// buffer.
        /// </summary>
        public static String CPPStrToString(ref byte[] error_buffer)
        {
            System.Text.Encoding DefaultEncoding = System.Text.Encoding.Default;
            string msg = DefaultEncoding.GetString(error_buffer);
            msg = msg.Substring(0, Math.Max(0, msg.IndexOf('\0')));
            return msg;
        }
        /// <summary>
        /// During loading mode, any error string that passes through here also raises
        /// SessionOptions.m_bHaveErrors; the flag is only ever set, never cleared here.
        /// </summary>
        public static string ReturnErrorStr(ref byte[] error_buffer)
        {
            if (SessionOptions.m_bLoadingMode)
                if(!SessionOptions.m_bHaveErrors)
                    SessionOptions.m_bHaveErrors = true;
          
            return CPPStrToString(ref error_buffer);

        }
        public static string ReturnErrorStr(string error_string)
        {
            if (SessionOptions.m_bLoadingMode)
                if (!SessionOptions.m_bHaveErrors)
                    SessionOptions.m_bHaveErrors = true;

            return error_string;
        }
        /// <summary>
        /// Coerces through coerce_to_double, gives the native routine a chance to adjust a
        /// near-integer, then casts. The cast truncates toward zero: a value the routine leaves
        /// alone, such as 2.7, becomes 2, and -2.7 becomes -2. val changes only when coercion
        /// succeeds.
        /// </summary>
        public static bool coerce_to_int(ParameterValue xlValue, ref int val)
        {
            double dbval = Double.NaN; ;
            if (!coerce_to_double(xlValue, ref dbval)) {
                return false;
            }
            else {
                round_if_its_integer_core(ref dbval);
                val = (int)dbval;
                return true;
            }
        }
        /// <summary>
        /// Accepts booleans and exactly 1.0 or 0.0. Any other number, such as 2, and every text or
        /// range argument return false and leave val untouched.
        /// </summary>
        public static bool coerce_to_bool(ParameterValue xlValue, ref bool val)
        {
            if (xlValue.IsNumeric)
            {
                if (xlValue.NumericValue == 1.0)
                {
                    val = true;
                    return true;
                }
                else if (xlValue.NumericValue == 0.0)
                {
                    val = false;
                    return true;
                }
                return false;
            }
            else if (xlValue.IsBoolean)
            {
                val = xlValue.BooleanValue;
                return true;
            }
            
            return false;
        }

        /// <summary>
        /// Numbers pass through. Text is parsed by the native routine. An array uses only its
        /// top-left element and fails unless that is numeric. A range uses its Value through the
        /// CellValue overload below. Everything else fails.
        /// </summary>
        public static bool coerce_to_double(ParameterValue xlValue, ref double val)
        {
            if (xlValue.IsNumeric)
            {
                val = xlValue.NumericValue;
                return true;
            }
            else if (xlValue.IsText) // in that case make sure the strings are in enUS format
            {
                if (xlValue.TextValue == null)
                    return false;

                return (1 == Utils.str_is_number_LIBCore(xlValue.TextValue, out val));
            }
            else if (xlValue.IsArray)
            {
                // Only element [0, 0] is read; the rest of the array is ignored.
                if (xlValue.ArrayValue[0, 0].IsNumeric)
                {
                    val = xlValue.ArrayValue[0, 0].NumericValue;
                    return true;
                }
                else
                    return false;
            }
            else if (xlValue.IsRange)
            {
                if (xlValue.RangeValue.Value == null)
                    return false;
                if (!Utils.coerce_to_double(xlValue.RangeValue.Value, ref val))
                {
                    return false;
                }

                return true;
            }
            else
                return false;
        }
        /// <summary>
        /// A numeric value flagged as a date-time is rejected, and so is a boolean, because neither
        /// reaches a branch that sets val. Text goes through the native parser, which writes into
        /// val through its out parameter even when it reports failure.
        /// </summary>
        public static bool coerce_to_double(CellValue xlValue, ref double val)
        {
            if (xlValue.IsNumeric && !xlValue.IsDateTime)
            {
                val = xlValue.NumericValue;
            }
            else if (xlValue.IsText) // in that case make sure the strings are in enUS format
            {
                if (xlValue.TextValue == null)
                    return false;

                return (1 == Utils.str_is_number_LIBCore(xlValue.TextValue, out val));
            }
            else
                return false;
            return true;
        }
        /// <summary>
        /// Text passes through. A one-element array or a range yields text only if that value is
        /// text. For other argument kinds the result is whatever ParameterValue.ToString produces.
        /// Arrays with more than one element, non-text ranges and null text all return false.
        /// </summary>
        public static bool coerce_to_string(ParameterValue xlValue, ref string val)
        {
            if (xlValue.IsText)
            {
                if (xlValue.TextValue == null)
                    return false;
                else
                {
                    val = xlValue.TextValue;
                    return true;
                }
            }
            else if (xlValue.IsArray)
            {
                if (xlValue.ArrayValue.Length == 1)
                {
                    if (xlValue.ArrayValue[0, 0].IsText)
                    {
                        val = xlValue.ArrayValue[0, 0].TextValue;
                        return true;
                    }
                }
            }
            else if (xlValue.IsRange)
            {
                if (xlValue.RangeValue.Value == null)
                    return false;
                else
                {
                    if (xlValue.RangeValue.Value.IsText)
                    {
                        if (xlValue.RangeValue.Value.TextValue == null)
                            return false;
                        else
                        {
                            val = xlValue.RangeValue.Value.TextValue;
                            return true;
                        }
                    }
                }
            }
            else
            {
                // Reached for numbers, booleans, empties and errors, so each of these is accepted
                // and rendered by ToString.
                try
                {
                    val = xlValue.ToString();
                    return true;
                }
                catch
                {
                    return false;
                }
            }
            return false;
        }

        public static bool coerce_to_string_array(ParameterValue xlArg, out String[] csArray)
        {
            int rows, cols;
            return coerce_to_string_array(xlArg, out csArray, out rows, out cols);
        }
        /// <summary>
        /// Text gives a one-element array. A literal array must be text in every element, and a
        /// single number anywhere rejects the whole argument with csArray null. Ranges are
        /// delegated to get_range_strings, which accepts any cell and uses "" for cells it cannot
        /// render.
        /// </summary>
        public static bool coerce_to_string_array(ParameterValue xlArg, out String[] csArray, out int rows, out int cols)
        {
            rows = cols = 1;
            if (xlArg.IsText)
            {
                if (xlArg.TextValue == null)
                {
                    csArray = null;
                    return false;
                }
                else
                {
                    csArray = new string[] { xlArg.TextValue };
                    return true;
                }
            }

            else if (xlArg.IsRange)
            {
                return get_range_strings(xlArg.RangeValue, out csArray);
            }
            else if (xlArg.IsArray)
            {
                // Only this branch sets rows and cols from the data; the text case keeps the 1x1
                // defaults.
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int size = rows * cols;
                csArray = new string[size];
                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        if (xlArg.ArrayValue[i, j].IsText)
                            csArray[ind++] = xlArg.ArrayValue[i, j].TextValue;
                        else
                        {
                            csArray = null;
                            return false;
                        }
                    }
                }
            }
            else
            {
                csArray = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Coerces to strings and strips a trailing [[reference]] from each element. Elements
        /// without that suffix are left as they are.
        /// </summary>
        public static bool GetDistributionsArrayOnly(ParameterValue xlArg, out String[] csArray)
        {
            int rows, cols;
            if (!coerce_to_string_array(xlArg, out csArray, out rows, out cols))
                return false;
            for (int j = 0; j < csArray.Count(); j++)
            {
                RemoveFitRef_fromObject(ref csArray[j]);
            }
            return true;
        }
        /// <summary>
        /// Splits each text element into the object expression and the reference in its [[...]]
        /// suffix. Example: Norm(0,1)[['Sheet1'!B2]] gives Norm(0,1) and 'Sheet1'!B2. An element
        /// without a valid suffix keeps its text and gets an empty reference, because the return
        /// value of ClearObject_and_getFitRef is ignored.
        /// </summary>
        public static bool GetFitDistributionsArray(ParameterValue xlArg, out String[] csArray, out String[] csRefs)
        {
            csArray = null;
            csRefs = null;
            int rows = 1;
            int cols = 1;
            if (xlArg.IsText)
            {
                if (xlArg.TextValue == null)
                {
                    csArray = null;
                    return false;
                }
                else
                {
                    csArray = new string[] { xlArg.TextValue };
                    csRefs = new string[1];
                    ClearObject_and_getFitRef(ref csArray[0], out csRefs[0]);
                    return true;
                }
            }
            else if (xlArg.IsRange)
            {
                return GetFitDistributionsArray(xlArg.RangeValue, out csArray, out csRefs);
            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int size = rows * cols;
                csArray = new string[size];
                csRefs = new string[size];
                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        if (xlArg.ArrayValue[i, j].IsText)
                        {
                            csArray[ind] = xlArg.ArrayValue[i, j].TextValue;
                            ClearObject_and_getFitRef(ref csArray[ind], out csRefs[ind]);
                        }
                        else
                        {
                            csArray = null;
                            csRefs = null;
                            return false;
                        }
                        ind++;
                    }
                }
            }
            else
            {
                csArray = null;
                csRefs = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same as the overload above, but it also fetches the formula of each referenced cell with
        /// GetCellFormula. A reference that does not resolve, including the empty one left by a
        /// missing suffix, makes the whole call return false.
        /// </summary>
        public static bool GetFitDistributionsArray(ParameterValue xlArg, out String[] csArray, out String[] csRefs, out string[] csFormulas)
        {
            csArray = null;
            csRefs = null;
            csFormulas = null;
            int rows = 1;
            int cols = 1;
            if (xlArg.IsText)
            {
                if (xlArg.TextValue == null)
                {
                    csArray = null;
                    return false;
                }
                else
                {
                    csArray = new string[] { xlArg.TextValue };
                    csRefs = new string[1];
                    csFormulas = new string[1];
                    ClearObject_and_getFitRef(ref csArray[0], out csRefs[0]);
                    return GetCellFormula(csRefs[0], out csFormulas[0]);
                }
            }
            else if (xlArg.IsRange)
            {
                return GetFitDistributionsArray(xlArg.RangeValue, out csArray, out csRefs, out csFormulas);
            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int size = rows * cols;
                csArray = new string[size];
                csRefs = new string[size];
                csFormulas = new string[size];

                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        if (xlArg.ArrayValue[i, j].IsText)
                        {
                            csArray[ind] = xlArg.ArrayValue[i, j].TextValue;
                            ClearObject_and_getFitRef(ref csArray[ind], out csRefs[ind]);
                            if (!GetCellFormula(csRefs[ind], out csFormulas[ind]))
                                return false;
                        }
                        else
                        {
                            csArray = null;
                            csRefs = null;
                            return false;
                        }
                        ind++;
                    }
                }
            }
            else
            {
                csArray = null;
                csRefs = null;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Range form. The cells are read as a flat list in range order, and every cell must hold
        /// text or the call fails with both arrays null.
        /// </summary>
        public static bool GetFitDistributionsArray(CellRange r, out String[] csArray, out String[] csRefs)
        {
            csArray = null;
            csRefs = null;

            if (r == null)
                return false;
            int rows = r.RowCount;
            int cols = r.ColumnCount;

            int size = rows * cols;
            csArray = new string[size];
            csRefs = new string[size];

            for (int i = 0; i < size; i++)
            {
                if (r[i].Value.IsText)
                {
                    csArray[i] = r[i].Value.TextValue;
                    ClearObject_and_getFitRef(ref csArray[i], out csRefs[i]);
                }
                else
                {
                    csArray = null;
                    csRefs = null;
                    return false;
                }
            }
            return true;
        }
        public static bool GetFitDistributionsArray(CellRange r, out String[] csArray, out String[] csRefs, out string[] csFormulas)
        {
            csArray = null;
            csRefs = null;
            csFormulas = null;

            if (r == null)
                return false;
            int rows = r.RowCount;
            int cols = r.ColumnCount;

            int size = rows * cols;
            csArray = new string[size];
            csRefs = new string[size];
            csFormulas = new string[size];

            for (int i = 0; i < size; i++)
            {
                if (r[i].Value.IsText)
                {
                    csArray[i] = r[i].Value.TextValue;
                    ClearObject_and_getFitRef(ref csArray[i], out csRefs[i]);
                    if (!GetCellFormula(csRefs[i], out csFormulas[i]))
                        return false;
                }
                else
                {
                    csArray = null;
                    csRefs = null;
                    return false;
                }
            }
            return true;
        }
        public static bool param_is_missing(ParameterValue xlValue)
        {
            return (xlValue.IsEmpty);
        }
        /// <summary>
        /// Optional boolean argument. A missing argument returns true and leaves bVal at whatever
        /// default the caller put there. Booleans and the numbers 1 and 0 set it, and a range uses
        /// its Value the same way. Other numbers, text, arrays and unreadable ranges return false.
        /// </summary>
        public static bool GetDefaultArgBool(ParameterValue xlArg, ref bool bVal)
        {
            if (!param_is_missing(xlArg))
            {
                if (xlArg.IsBoolean)
                {
                    bVal = xlArg.BooleanValue;
                    return true;
                }
                else if (xlArg.IsNumeric)
                {
                    if (xlArg.NumericValue == 1 || xlArg.NumericValue == 0)
                        bVal = (xlArg.NumericValue == 1);
                    else
                        return false;
                    return true;
                }
                else if (xlArg.IsRange)
                {
                    if (xlArg.RangeValue.Value == null)
                        return false;
                    try
                    {
                        CellValue cv = xlArg.RangeValue.Value;
                        if (cv.IsBoolean)
                        {
                            bVal = cv.BooleanValue;
                            return true;
                        }
                        if (cv.IsNumeric)
                        {
                            if (cv.NumericValue == 1 || cv.NumericValue == 0)
                            {
                                bVal = (cv.NumericValue == 1);
                                return true;
                            }
                            return false;
                        }
                    }
                    catch
                    {
                        return false;
                    }
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Same pattern for doubles: a missing argument keeps the caller's default and returns
        /// true, and anything else must pass coerce_to_double.
        /// </summary>
        public static bool GetDefaultArgDouble(ParameterValue xlArg, ref double dbVal)
        {
            if (!param_is_missing(xlArg))
            {
                return coerce_to_double (xlArg, ref dbVal);
            }
            return true;
        }
        /// <summary>
        /// Never fails because of cell contents: any element coerce_to_double rejects, including
        /// date-times and booleans, becomes NaN. Only range and array arguments are accepted. On
        /// false, rows and cols stay 0 and data is not reassigned.
        /// </summary>
        public static bool coerce_to_array_simple(ParameterValue xlArg, ref double[] data, ref int rows, ref int cols)
        {
            rows = cols = 0;
            if (xlArg.IsRange)
            {
                CellRange r = xlArg.RangeValue;
                rows = r.RowCount;
                cols = r.ColumnCount;

                int data_len = rows * cols;
                data = new double[data_len];

                for (int i = 0; i < data_len; i++)
                {
                    if (!Utils.coerce_to_double(r[i].Value, ref data[i]))
                    {
                        data[i] = Double.NaN;
                    }
                }

            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int data_len = rows * cols;
                data = new double[data_len];

                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        if (!Utils.coerce_to_double(xlArg.ArrayValue[i, j], ref data[ind]))
                        {
                            data[ind] = Double.NaN;
                        }
                        ind++;
                    }
                }

            }
            else
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Converts a range or literal array into rows * cols doubles. Empty and error elements
        /// become 0.0, or NaN when MarkMissingCells is set. Infinity strings become
        /// ±Double.MaxValue. Other text must parse as a number or the whole call fails. A scalar
        /// number gives a 1x1 result, and scalar text is accepted only as an infinity string, so
        /// the text "3" returns false.
        /// </summary>
        public static bool coerce_to_array(ParameterValue xlArg, ref double[] data, ref int rows, ref int cols, bool MarkMissingCells = false)
        {
            rows = cols = 0;
            if (xlArg.IsRange)
            {
                return coerce_to_array(xlArg.RangeValue, ref data, ref rows, ref cols, MarkMissingCells);
            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int data_len = rows * cols;
                data = new double[data_len];

                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        CellValue cv = xlArg.ArrayValue[i, j];
                        if (cv.IsEmpty || cv.IsError)
                            data[ind++] = MarkMissingCells ? Double.NaN : 0.0;
                        else
                        {
                            if (cv.IsText)
                            {
                                int inf = is_infinity(cv.TextValue);
                                if (inf != 0)
                                {
                                    // The native sign code scales Double.MaxValue, so a code of -1
                                    // stores -Double.MaxValue, which equals Double.MinValue.
                                    data[ind++] = inf * Double.MaxValue;
                                }
                                else
                                {
                                    if (str_is_number_LIBCore(cv.TextValue, out data[ind++]) == 0)
                                    {
                                        return false;
                                    }
                                }
                            }

                            else if (!Utils.coerce_to_double(cv, ref data[ind++]))
                            {
                                string val = "";
                                if (Utils.coerce_to_string(cv, ref val))
                                {
                                    int inf = is_infinity(val);
                                    if (inf != 0)
                                    {
                                        data[ind - 1] = inf * Double.MaxValue;
                                    }
                                    else
                                    {
                                        if (str_is_number_LIBCore(val, out data[ind - 1]) == 0)
                                        {
                                            continue;
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }
            else
            {
                if (xlArg.IsNumeric)
                {
                    rows = cols = 1;
                    data = new double[1];
                    data[0] = xlArg.NumericValue;
                    return true;
                }
                else if (xlArg.IsText)
                {
                    // Scalar text uses the native check directly and only an infinity string
                    // succeeds; a number stored as text is not parsed in this path.
                    int inf = is_infinite_string_LIBCore(xlArg.TextValue);
                    if (inf != 0)
                    {
                        rows = cols = 1;
                        data = new double[1];
                        data[0] = Double.MaxValue * inf;
                        return true;
                    }
                    return false;
                }
                return false;
            }
            return true;
        }
        /// <summary>
        /// Range form. Dimensions come from the range, and every cell is visited in flat order. The
        /// only content that makes it return false is a text cell that is neither an infinity
        /// string nor a number.
        /// </summary>
        public static bool coerce_to_array(CellRange r, ref double[] data, ref int rows, ref int cols, bool MarkMissingCells = false)
        {
            rows = r.RowCount;
            cols = r.ColumnCount;

            int data_len = rows * cols;
            data = new double[data_len];

            int ind = 0;
            while (ind < data_len)
            {
                CellValue cv = r[ind].Value;
                // Empty and error cells are treated alike: 0.0 by default, or NaN when missing
                // cells are to be marked.
                if (cv.IsEmpty || cv.IsError)
                    data[ind] = MarkMissingCells ? Double.NaN : 0.0;
                else
                {
                    if (cv.IsText)
                    {
                        // careful: if the string is infinity then convert to Doublemax:
                        int inf = is_infinity(cv.TextValue);
                        if (inf != 0)
                        {
                            data[ind] = inf * Double.MaxValue;
                        }
                        else
                        {
                            if (str_is_number_LIBCore(cv.TextValue, out data[ind]) == 0)
                            {
                                return false;
                            }
                        }
                    }

                    // Non-text cells, and text cells as well, pass through this call. When it
                    // fails, the string fallback below re-applies the infinity mapping and
                    // otherwise keeps whatever the native parse writes.
                    if (!Utils.coerce_to_double(cv, ref data[ind]))
                    {
                        string val = "";
                        if (Utils.coerce_to_string(cv, ref val))
                        {
                            int inf = is_infinity(val);
                            if (inf != 0)
                            {
                                data[ind] = inf * Double.MaxValue;
                            }
                            else
                            {
                                str_is_number_LIBCore(val, out data[ind]);
                            }
                        }
                    }
                }
                ind++;
            }
            return true;
        }

        /// <summary>
        /// Flat-length form. In contrast to the range path, which maps error cells to 0.0 or NaN,
        /// an error element in a literal array rejects the whole argument here. Empty text counts
        /// as a missing cell, and a non-text value that cannot become a double is accepted only if
        /// its string form is an infinity string.
        /// </summary>
        public static bool coerce_to_array(ParameterValue xlArg, ref double[] data, ref int data_len, bool MarkMissingCells)
        {
            int rows = 0;
            int cols = 0;
            if (xlArg.IsRange)
            {
                bool ret = coerce_to_array(xlArg.RangeValue, ref data, ref rows, ref cols, MarkMissingCells);
                data_len = rows * cols;
                return ret;
            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int size = rows * cols;
                data = new double[size];

                int ind = -1;

                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        ind++;
                        CellValue cv = xlArg.ArrayValue[i, j];
                        if (cv.IsError)
                            return false;
                        if (cv.IsEmpty)
                            data[ind] = MarkMissingCells ? Double.NaN : 0.0;
                        else
                        {
                            if (cv.IsText)
                            {
                                // A zero-length string is treated like an empty cell instead of
                                // being handed to the number parser.
                                if (cv.TextValue.Length == 0)
                                    data[ind] = MarkMissingCells ? Double.NaN : 0.0;
                                else
                                {
                                    // careful: if the string is infinity then convert to Doublemax:
                                    int inf = is_infinity(cv.TextValue);
                                    if (inf != 0)
                                    {
                                        data[ind] = inf * Double.MaxValue;
                                    }
                                    else
                                    {
                                        if (str_is_number_LIBCore(cv.TextValue, out data[ind]) == 0)
                                        {
                                            return false;
                                        }
                                    }
                                }
                            }

                            else if (!Utils.coerce_to_double(cv, ref data[ind]))
                            {
                                string val = "";
                                if (!Utils.coerce_to_string(cv, ref val))
                                {
                                    return false;
                                }
                                else
                                {
                                    int inf = is_infinity(val);
                                    if (inf == 0)
                                    {
                                        return false;
                                    }
                                    else
                                    {
                                        data[ind] = inf * Double.MaxValue;
                                    }
                                }
                            }
                        }
                    }
                }
                // ind starts at -1 and is incremented before each element, so after the loops it
                // equals rows * cols - 1 and data_len becomes the full element count, 0 for an
                // empty array.
                data_len = ind + 1;
            }
            else
            {
                if (xlArg.IsNumeric)
                {
                    data_len = 1;
                    data = new double[1];
                    data[0] = xlArg.NumericValue;
                    return true;
                }
                else if (xlArg.IsText)
                {
                    int inf = is_infinite_string_LIBCore(xlArg.TextValue);
                    if (inf != 0)
                    {
                        data_len = 1;
                        data = new double[1];
                        data[0] = Double.MaxValue * inf;
                        return true;
                    }
                    data_len = 0;
                    return false;
                }
                data_len = 0;  // dont set this function before the early returns
                return false;
            }
            return true;
        }
        /// <summary>
        /// Keeps only usable values and packs them at the front of data. Example: the array {1,
        /// empty, "abc", 4} gives data starting 1, 4 with data_len 2, while data itself keeps
        /// length 4. Empty cells and text that is neither a number nor an infinity string are
        /// skipped. An error element fails the call.
        /// </summary>
        public static bool coerce_to_array_valid_only(ParameterValue xlArg, ref double[] data, ref int data_len)
        {
            if (xlArg.IsRange)
            {
                return coerce_to_array_valid_only(xlArg.RangeValue, ref data, ref data_len);
            }
            else if (xlArg.IsArray)
            {
                int rows = xlArg.ArrayValue.GetLength(0);
                int cols = xlArg.ArrayValue.GetLength(1);

                int size = rows * cols;
                data = new double[size];

                int ind = 0;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        CellValue cv = xlArg.ArrayValue[i, j];
                        // Skipped elements do not advance ind, so the later values shift down into
                        // the freed slots.
                        if (cv.IsEmpty)
                            continue;
                        if (cv.IsError)
                            return false;

                        if (cv.IsText)
                        {
                            int inf = is_infinity(cv.TextValue);
                            if (inf != 0)
                            {
                                data[ind++] = inf * Double.MaxValue;
                                continue;
                            }
                            else
                            {
                                // ind advances only when the parse succeeds. A failed parse may
                                // have written into data[ind], but that slot is reused by the next
                                // kept value or falls outside data_len.
                                if (str_is_number_LIBCore(cv.TextValue, out data[ind]) != 0)
                                {
                                    ind++;
                                }
                                continue;
                            }
                        }

                        if (!Utils.coerce_to_double(cv, ref data[ind]))
                        {
                            string val = "";
                            if (Utils.coerce_to_string(cv, ref val))
                            {
                                int inf = is_infinity(val);
                                if (inf != 0)
                                {
                                    data[ind++] = inf * Double.MaxValue;
                                }
                                else
                                {
                                    if (str_is_number_LIBCore(val, out data[ind]) != 0)
                                    {
                                        ind++;
                                    }
                                }
                            }
                        }
                        else
                            ind++;
                    }
                }
                // data_len counts the kept values; the slots after it are leftovers and must not
                // be read.
                data_len = ind;
            }
            else
            {
                if (xlArg.IsNumeric)
                {
                    data_len = 1;
                    data = new double[1];
                    data[0] = xlArg.NumericValue;
                    return true;
                }
                else if (xlArg.IsText)
                {
                    int inf = is_infinite_string_LIBCore(xlArg.TextValue);
                    if (inf != 0)
                    {
                        data_len = 1;
                        data = new double[1];
                        data[0] = Double.MaxValue * inf;
                        return true;
                    }
                    data_len = 0;
                    return false;
                }
                data_len = 0;  // dont set this function before the early returns
                return false;
            }
            return true;
        }
        /// <summary>
        /// Range form with the same skipping and packing rules, reading the range as one flat list
        /// of RowCount * ColumnCount cells.
        /// </summary>
        public static bool coerce_to_array_valid_only(CellRange r, ref double[] data, ref int data_len)
        {
            {
                int rows = r.RowCount;
                int cols = r.ColumnCount;

                int size = rows * cols;
                data = new double[size];

                int ind = 0;
                for (int s = 0; s <  size; s++)
                    {
                        CellValue cv = r[s].Value;

                        if (cv.IsEmpty)
                            continue;
                        if (cv.IsError)
                            return false;

                        if (cv.IsText)
                        {
                            int inf = is_infinity(cv.TextValue);
                            if (inf != 0)
                            {
                                data[ind++] = inf * Double.MaxValue;
                                continue;
                            }
                            else
                            {
                                if (str_is_number_LIBCore(cv.TextValue, out data[ind]) != 0)
                                {
                                    ind++;
                                }
                                continue;
                            }
                        }

                        if (!Utils.coerce_to_double(cv, ref data[ind]))
                        {
                            string val = "";
                            if (Utils.coerce_to_string(cv, ref val))
                            {
                                int inf = is_infinity(val);
                                if (inf != 0)
                                {
                                    data[ind++] = inf * Double.MaxValue;
                                }
                                else
                                {
                                    if (str_is_number_LIBCore(val, out data[ind]) != 0)
                                    {
                                        ind++;
                                    }
                                }
                            }
                        }
                        else
                            ind++;
                    }
                data_len = ind;
            }
            return true;
        }
        /// <summary>
        /// Builds the same brace literal as arg_to_str_array from a range. Any error cell fails the
        /// whole call. Numbers and date-times go through the numeric coerce_to_string. Booleans and
        /// empty cells leave an empty slot, so a row TRUE, 5 gives {,5}.
        /// </summary>
        public static bool make_string_from_range(CellRange r, out string result)
        {
            result = "";
            if (r == null)
                return false;
            int rows = r.RowCount;
            int cols = r.ColumnCount;
            string s = "";
            result = Local_Utils.array_bracket_in;
            int ind = 0;
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < cols; j++)
                {
                    CellValue cv = r[ind].Value;
                    if (cv.IsError)
                        return false;
                    else
                    {
                        s = "";
                        if (cv.IsText)
                        {
                            s = "\"" + cv.TextValue + "\"";
                        }
                        else if (cv.IsNumeric)
                        {
                            Utils.coerce_to_string(cv.NumericValue, ref s);
                        }
                        else if (cv.IsDateTime)
                        {
                            Utils.coerce_to_string(cv.NumericValue, ref s);
                        }
                        result += s;
                        if (j != cols - 1)
                            result += Local_Utils.array_col_separator;
                        else
                        {
                            if (i < rows - 1)
                                result += Local_Utils.array_row_separator;
                        }
                    }
                    ind++;
                }
            }
            result += Local_Utils.array_bracket_out;
            return true;
        }
        /// <summary>
        /// Returns the cell count and the zero-based inclusive bounds of a reference resolved in
        /// SessionOptions.m_Workbook. Example: Sheet1!B2:D5 gives rows 1 to 4, columns 1 to 3 and
        /// returns 12. An unresolved reference returns 0 with every bound at 0.
        /// </summary>
        public static int get_range_size(string strRef, out int rowFirst, out int rowLast, out int colFirst, out int colLast)
        {
            rowLast = colLast = rowFirst = colFirst = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return 0;
            }
            int rows = InputRange.RowCount;
            int cols = InputRange.ColumnCount;

            rowFirst = InputRange.TopRowIndex;
            // Last index = first index + count - 1, so a one-row range has rowFirst equal to
            // rowLast.
            rowLast = rowFirst + rows - 1;
            colFirst = InputRange.LeftColumnIndex;
            colLast = colFirst + cols - 1;

            return rows * cols;
        }
        /// <summary>
        /// Resolves a DevExpress reference and asks the native library to rebuild it from the
        /// zero-based bounds and sheet name, always with the absolute flag. It fails if the
        /// reference does not resolve, if the sheet name cannot be read, or if the native call
        /// returns IntPtr.Zero.
        /// </summary>
        public static bool ConvertDXRef_to_ModelRiskRef(string strRef, out string strModelRiskRef)
        {
            strModelRiskRef = "";
            int rowFirst = 0;
            int rowLast = 0;
            int colFirst = 0;
            int colLast = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }
            int rows = InputRange.RowCount;
            int cols = InputRange.ColumnCount;

            rowFirst = InputRange.TopRowIndex;
            rowLast = rowFirst + rows - 1;
            colFirst = InputRange.LeftColumnIndex;
            colLast = colFirst + cols - 1;

            string csSheetName;
            try
            {
                csSheetName = InputRange.Worksheet.Name;
            }
            catch
            {
                return false;
            }

            IntPtr pStrRefs = makeStringReference_LIBCore(rowFirst, colFirst, rowLast, colLast, 1, csSheetName);
            if (pStrRefs == IntPtr.Zero)
                return false;
            strModelRiskRef = CMRString.IntPtrToString(pStrRefs);
            return true;                 
        }
        //--------------
        public static bool get_range_cell_values(string strRef, out double[] x, out int x_len, bool MarkMissingCells = false)
        {
            // Reads every cell of the referenced range as a double. Cells coerce_to_double
            // rejects, including text, booleans and date-times, become 0.0, or NaN with
            // MarkMissingCells. x_len therefore equals the cell count unless reading a cell
            // throws. Only an unresolved reference returns false.
            x = null;
            x_len = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }


            int len = InputRange.RowCount * InputRange.ColumnCount;
            x = new double[len];
            double val = 0.0;
            x_len = 0;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_double(InputRange[i].Value, ref val))
                    {
                        x[x_len++] = val;
                    }
                    else
                        x[x_len++] = MarkMissingCells ? Double.NaN : 0.0;
                }
                catch { }
            }
            return true;
        }
        /// <summary>
        /// Same as the overload above, and also reports the range's row and column counts.
        /// </summary>
        public static bool get_range_cell_values(string strRef, out double[] x, out int x_len, out int Rows, out int Cols, bool MarkMissingCells = false)
        {
            x = null;
            x_len = Cols = Rows = 0;
            int i;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }

            int len = InputRange.RowCount * InputRange.ColumnCount;
            Rows = InputRange.RowCount;
            Cols = InputRange.ColumnCount;
            x = new double[len];
            double val = 0.0;
            x_len = 0;

            for (i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_double(InputRange[i].Value, ref val))
                    {
                        x[x_len++] = val;
                    }
                    else
                        x[x_len++] = MarkMissingCells ? Double.NaN : 0.0;
                }
                catch { }
            }
            return true;
        }
        /// <summary>
        /// Range form. It has no failure path of its own, so it returns true for any range it is
        /// given.
        /// </summary>
        public static bool get_range_cell_values(CellRange r, out double[] x, out int x_len, out int Rows, out int Cols, bool MarkMissingCells = false)
        {
            x = null;
            x_len = Cols = Rows = 0;
            int i;

            int len = r.RowCount * r.ColumnCount;
            Rows = r.RowCount;
            Cols = r.ColumnCount;
            x = new double[len];
            double val = 0.0;
            x_len = 0;

            for (i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_double(r[i].Value, ref val))
                    {
                        x[x_len++] = val;
                    }
                    else
                        x[x_len++] = MarkMissingCells ? Double.NaN : 0.0;
                }
                catch { }
            }
            return true;
        }
        public static bool get_range_strings(ParameterValue v, out String[] strArray, out int Rows, out int Cols)
        {
            return coerce_to_string_array(v, out strArray, out Rows, out Cols);
        }
        /// <summary>
        /// Reads every cell as text through coerce_to_string. A cell that cannot be rendered
        /// becomes "". A cell whose read throws is skipped and shortens x_len, leaving null entries
        /// at the end of x.
        /// </summary>
        public static bool get_range_strings(CellRange r, out String[] x, out int x_len, out int Rows, out int Cols)
        {
            x = null;
            x_len = Cols = Rows = 0;
            int i;

            int len = r.RowCount * r.ColumnCount;
            Rows = r.RowCount;
            Cols = r.ColumnCount;
            x = new String[len];
            String val = "";
            x_len = 0;

            for (i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_string(r[i].Value, ref val))
                    {
                        x[x_len++] = val;
                    }
                    else
                        x[x_len++] = "";
                }
                catch { }
            }
            return true;
        }
        /// <summary>
        /// Flat form without dimensions. As above, a throwing cell is skipped before x_len
        /// advances, so later strings move up and the last entries stay null.
        /// </summary>
        public static bool get_range_strings(CellRange r, out String[] x)
        {
            x = null;
            int len = r.RowCount * r.ColumnCount;
            x = new String[len];
            String val = "";
            int i;
            int x_len = 0;

            for (i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_string(r[i].Value, ref val))
                    {
                        x[x_len] = val;
                    }
                    else
                        x[x_len] = "";
                    ++x_len;
                }
                catch { }
            }
            return true;
        }
        public static bool get_range_strings(string strRef, out String[] x)
        {
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                x = null;
                return false;
            }
            return get_range_strings(InputRange, out x);
        }
        /// <summary>
        /// The call passes the local Rows as the element-count output and rows and cols as the
        /// dimension outputs. The caller therefore gets the range's row and column counts, and the
        /// element count is dropped.
        /// </summary>
        public static bool get_range_strings(string strRef, out String[] x, out int rows, out int cols)
        {
           rows = cols = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                x = null;
                return false;
            }
            int Rows;
            return get_range_strings(InputRange, out x, out Rows, out rows, out cols);
        }
        /// <summary>
        /// Collects each cell's formula with every "_xll." prefix removed; for example
        /// =_xll.Foo(A1) becomes =Foo(A1). Cells without a formula give "". newLen advances even
        /// when reading a cell throws, so positions always line up with the range's flat order and
        /// a failed cell stays null.
        /// </summary>
        public static bool get_range_formulas(CellRange r, out string[] formulas)
        {
            formulas = null;
            int len = r.RowCount * r.ColumnCount;
            formulas = new string[len];
            int newLen = 0;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    if (r[i].HasFormula)
                    {
                        formulas[newLen] = r[i].Formula.Replace("_xll.", "");
                    }
                    else
                        formulas[newLen] = "";
                }
                catch { }
                newLen++;
            }
            return true;
        }
        public static bool get_range_formulas(string strRef, out string[] formulas)
        {
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                formulas = null;
                return false;
            }
            return get_range_formulas(InputRange, out formulas);
        }
        /// <summary>
        /// For a reference with several areas, such as A1:A2,C1, the addresses are gathered area by
        /// area and concatenated: A1, A2, then C1. A single-area range lists each cell in flat
        /// order. A cell whose reference cannot be built contributes "".
        /// </summary>
        public static bool get_range_cells_addresses(CellRange r, out string[] CellsAddresses)
        {
            CellsAddresses = null;
            int len = 0;
            if (r.Areas != null)
            {
                if (r.Areas.Count > 1)
                {
                    List<List<string>> strlist = new List<List<string>>();
                    int rangeCount = r.Areas.Count;
                    for (int j = 0; j < rangeCount; j++)
                    {
                        List<string> sublist;
                        if (!get_range_cells_addresses(r.Areas[j], out sublist))
                        {
                            return false;
                        }
                        len += sublist.Count;
                        strlist.Add(sublist);
                    }

                    // The total length is known only after every area has been listed, so the flat
                    // array is allocated and filled in a second pass.
                    CellsAddresses = new string[len];
                    int count = 0;
                    for (int j = 0; j < rangeCount; j++)
                    {
                        for (int i = 0; i < strlist[j].Count; i++, count++)
                        {
                            CellsAddresses[count] = strlist[j][i];
                        }
                    }
                    return true;
                }
            }

            {
                len = r.RowCount * r.ColumnCount;
                CellsAddresses = new string[len];
                String str = "";

                for (int i = 0; i < len; i++)
                {
                    if (!cell_to_str(out str, r[i]))
                    {
                        str = "";
                    }
                    CellsAddresses[i] = str;
                }
                return true;
            }
        }

        /// <summary>
        /// List form used per area by the array overload. It does not look at Areas itself, so it
        /// expects a single contiguous block.
        /// </summary>
        public static bool get_range_cells_addresses(CellRange r, out List<string> CellsAddresses)
        {
            CellsAddresses = null;

            {
                int len = r.RowCount * r.ColumnCount;
                CellsAddresses = new List<string>();
                String str = "";

                for (int i = 0; i < len; i++)
                {
                    if (!cell_to_str(out str, r[i]))
                    {
                        str = "";
                    }
                    CellsAddresses.Add(str);
                }
                return true;
            }
        }
        public static bool get_range_cells_addresses(string strRef, out string[] CellsAddresses)
        {
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                CellsAddresses = null;
                return false;
            }
            return get_range_cells_addresses(InputRange, out CellsAddresses);
        }
        /// <summary>
        /// Keeps only cells that coerce_to_double accepts, packed at the front, and x_len is the
        /// count kept. Empty cells, non-numeric text, booleans and date-times are dropped instead
        /// of being replaced.
        /// </summary>
        public static bool get_range_cell_values_valid_only(string strRef, out double[] x, out int x_len)
        {
            x = null;
            x_len = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }


            int len = InputRange.RowCount * InputRange.ColumnCount;
            x = new double[len];
            double val = 0.0;
            x_len = 0;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_double(InputRange[i].Value, ref val))
                    {
                        x[x_len++] = val;
                    }
                }
                catch
                {
                    continue;
                }
            }
            return true;
        }
        /// <summary>
        /// Same as get_range_cell_values_valid_only, but also drops any value is_infinity reports,
        /// which includes ±Double.MaxValue and NaN.
        /// </summary>
        public static bool get_range_cell_values_valid_only_forSingleDimArray(string strRef, out double[] x, out int x_len)
        {
            x = null;
            x_len = 0;
            CellRange InputRange;
            try
            {
                InputRange = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }


            int len = InputRange.RowCount * InputRange.ColumnCount;
            x = new double[len];
            double val = 0.0;
            x_len = 0;

            for (int i = 0; i < len; i++)
            {
                try
                {
                    if (Utils.coerce_to_double(InputRange[i].Value, ref val))
                    {
                        if (!Utils.is_infinity(val))
                        {
                            x[x_len++] = val;
                        }
                    }
                }
                catch
                {
                    continue;
                }
            }
            return true;
        }
        /// <summary>
        /// Takes a distribution expression as text and strips any [[reference]] suffix. For a
        /// literal array only a text element [0, 0] is used directly; otherwise, including when
        /// that element is not text, the argument goes through coerce_to_string. A missing argument
        /// returns false.
        /// </summary>
        public static bool GetDistributionExpressionOnly(ParameterValue xlValue, out string strDistribution)
        {
            strDistribution = "";
            if (Utils.param_is_missing(xlValue))
                return false;
            else if (xlValue.IsArray)
            {
                if (xlValue.ArrayValue.Length > 0)
                {
                    if (xlValue.ArrayValue[0, 0].IsText)
                    {
                        strDistribution = xlValue.ArrayValue[0, 0].TextValue;
                        RemoveFitRef_fromObject(ref strDistribution);
                        return true;
                    }
                }
            }
            if (!Utils.coerce_to_string(xlValue, ref strDistribution))
                return false;
            RemoveFitRef_fromObject(ref strDistribution);
            return true;
        }

        /// <summary>
        /// Returns either text in strDistribution or a number in dbValue, with bIsValue set. Arrays
        /// use element [0, 0] only. With bGetCellFormulas, a range returns its formula with "_xll."
        /// removed and without stripping the fit suffix. A range whose value is neither text nor a
        /// number drops to the end and returns true with an empty strDistribution.
        /// </summary>
        public static bool GetDistributionExpression(ParameterValue xlValue, out string strDistribution, out bool bIsValue, out Double dbValue, bool bGetCellFormulas = false)
        {
            bIsValue = false;
            dbValue = Double.NaN;
            strDistribution = "";
            if (Utils.param_is_missing(xlValue))
                return false;
            else if (xlValue.IsArray)
            {
                if (xlValue.ArrayValue.Length > 0)
                {
                    if (xlValue.ArrayValue[0, 0].IsText)
                    {
                        strDistribution = xlValue.ArrayValue[0, 0].TextValue;
                        RemoveFitRef_fromObject(ref strDistribution);
                        return true;
                    }
                    else if (xlValue.ArrayValue[0, 0].IsNumeric)
                    {
                        bIsValue = true;
                        dbValue = xlValue.ArrayValue[0, 0].NumericValue;
                        return true;
                    }
                }
                return false;
            }
            else if (xlValue.IsNumeric)
            {
                bIsValue = true;
                dbValue = xlValue.NumericValue;
                return true;
            }
            else if (xlValue.IsText)
            {
                strDistribution = xlValue.TextValue;
                RemoveFitRef_fromObject(ref strDistribution);
                return true;
            }
            else if (xlValue.IsRange)
            {
                if (xlValue.RangeValue.Value == null)
                    return false;
                else if (bGetCellFormulas)
                {
                    strDistribution = xlValue.RangeValue.Formula.Replace("_xll.", "");
                    return true;
                }
                {
                    // This block runs when bGetCellFormulas is false, giving the cell's text or
                    // number instead of its formula.
                    if (xlValue.RangeValue.Value.IsText)
                    {
                        strDistribution = xlValue.RangeValue.Value.TextValue;
                        RemoveFitRef_fromObject(ref strDistribution);
                        return true;
                    }
                    else if (xlValue.RangeValue.Value.IsNumeric)
                    {
                        dbValue = xlValue.RangeValue.Value.NumericValue;
                        bIsValue = true;
                        return true;
                    }
                }
            }
            else if (!Utils.coerce_to_string(xlValue, ref strDistribution))
                return false;
            // Reached only by the coerce_to_string fallback and by the range case above that found
            // neither text nor a number.
            RemoveFitRef_fromObject(ref strDistribution);
            return true;
        }

        /// <summary>
        /// Trims, then removes at most one double quote at the start and at most one at the end.
        /// Example: a value of "abc" with surrounding spaces becomes abc. A lone quote character is
        /// removed by the first step, and the second step then finds an empty string and does
        /// nothing.
        /// </summary>
        public static void RemoveQuotas(ref string cstr)
        {
            cstr = cstr.Trim();
            int len = cstr.Length;
            if (len > 0)
            {
                if (cstr[0] == '\"')
                {
                    cstr = cstr.Remove(0, 1); // remove first character
                }
            }
            len = cstr.Length;
            if (len > 0)
            {
                if (cstr[len - 1] == '\"')
                {
                    cstr = cstr.Remove(len - 1, 1); // remove last character
                }
            }
        }
        /// <summary>
        /// Trims and drops a single leading '='; a second '=' after it stays.
        /// </summary>
        public static void RemoveEqual(ref string s)
        {
            s = s.Trim();
            if (s.Length > 0)
            {
                if (s[0] == '=')
                {
                    s = s.Remove(0, 1);
                }
            }
        }

        //----------- STR to Double and back -----------
        public static bool str_is_number(string s, out double dbval)
        {
            // On false, dbval holds whatever the native parser wrote and must not be used.
            return (1 == str_is_number_LIBCore(s, out dbval));
        }
        /// <summary>
        /// Formats dbval into a fresh UTF-16 buffer through the native routine. On failure it
        /// returns false and leaves str unchanged, so callers that start from "" get an empty
        /// element.
        /// </summary>
        public static bool dbl_to_str_no_lastzeros(ref string str, double dbval, int precision = 15)
        {
            byte[] StringBytes = new byte[NumberStrBytes];
            int s_len;
            if (1 != dbl_to_string_bytes_no_lastzeros_core_W(StringBytes, NumberStrLen, dbval, precision, out s_len))
                return false;
            // s_len is a byte count, so exactly that many bytes are decoded; any terminator and
            // the unused tail of the buffer are left out.
            str = System.Text.Encoding.Unicode.GetString(StringBytes, 0, s_len);
            return true;
        }
        /// <summary>
        /// Same buffer scheme as dbl_to_str_no_lastzeros, but the native call reports no status, so
        /// the result is always returned, possibly empty.
        /// </summary>
        public static string ClStrFromDouble(double dbval, int precision = 15)
        {
            byte[] StringBytes = new byte[NumberStrBytes];
            int s_len;
            ClStrFromDouble_LIBCore(StringBytes, NumberStrLen, dbval, precision, out  s_len);
            return System.Text.Encoding.Unicode.GetString(StringBytes, 0, s_len);
        }
        //-----------------------------------------------
        public static bool ConvertDistribToObject(ref string strFormula)
        {
            RemoveFitRef_fromObject(ref strFormula);
            System.IntPtr ptrStrRet;
            if (CyvaTra.ConvertDistribToObject_LIBCore(strFormula, out ptrStrRet) == 0)
                return false;
            strFormula = CMRString.IntPtrToString(ptrStrRet);
            return true;
        }

        // MaxDouble and MinDouble are being passed on as is. There are defs in ParameterValue; we cap them with the unofficial Excel limit
        public static CellValue return_distrib_value(double rc)
        {
            // Exactly Double.MaxValue becomes INFINITE_POSITIVE and exactly Double.MinValue
            // becomes INFINITE_NEGATIVE. Any other non-finite value, including true positive
            // infinity, which is not equal to MaxValue, and NaN, becomes INFINITE_ALL. Finite
            // values such as 5 are returned as numbers.
            if (rc == Double.MaxValue)
                return Utils.INFINITE_POSITIVE;
            else if (rc == Double.MinValue)
                return Utils.INFINITE_NEGATIVE;
            else if (Local_Utils.is_infinity(rc))
                return Utils.INFINITE_ALL;
            else
                return rc;
        }

        /// <summary>
        /// The result starts at 60000.0 and is replaced only when the argument is present and
        /// coerce_to_double accepts it. The new value is not range-checked. A one-element array is
        /// returned instead of a plain double.
        /// </summary>
        public static void READ_AND_CORRECT_AGGTIMEOUT(ParameterValue p, out double[] pTimeout)
        {
            pTimeout = new double[1] { 60000.0 };
            if (!param_is_missing(p))
            {
                coerce_to_double(p, ref pTimeout[0]);
            }
        }

        /// <summary>
        /// Strips every brace and splits on both ',' and ';', so the row structure is lost: {1,2;3}
        /// gives the values 1, 2 and 3. Any piece the native parser rejects fails the whole call
        /// with vals null.
        /// </summary>
        public static bool string_to_values(String str, out double[] vals)
        {
            vals = null;

            if (str == null)
                return false;

            str = str.Replace("{", "");
            str = str.Replace("}", "");
            // Empty pieces from adjacent separators, as in 1,,2, are handed to the parser like any
            // other piece.
            String[] lst = str.Split(new char[] { ',', ';' });
            List<double> list_vals = new List<double>();

            double val = 0.0;
            foreach (string single in lst)
            {
                if (Utils.str_is_number_LIBCore(single, out val) == 0)
                    return false;
                list_vals.Add(val);
            }
            vals = list_vals.ToArray();
            return true;
        }

        /// <summary>
        /// Unsigned form. After braces are removed the text is trimmed. An empty result returns
        /// true with vals still null, so callers must check for null as well as the return value.
        /// Each parsed double is cast to uint, which truncates: {3.9;4} gives 3 and 4.
        /// </summary>
        public static bool string_to_values(String str, out uint[] vals)
        {
            vals = null;

            if (str == null)
                return false;

            str = str.Replace("{", "");
            str = str.Replace("}", "");
            str = str.Trim();
            if (str.Length > 0)
            {
                String[] lst = str.Split(new char[] { ',', ';' });
                List<UInt32> list_vals = new List<uint>();

                double val = 0.0;
                foreach (string single in lst)
                {
                    if (Utils.str_is_number_LIBCore(single, out val) == 0)
                        return false;
                    else
                        list_vals.Add((uint)val);
                }
                vals = list_vals.ToArray();
            }
            return true;
        }
        //--- file path has whitespace in it:
        public static void MakeQuotedPathIfNeeded(ref string PathToCheck)
        {
            // After trimming, the first character cannot be a space, so IndexOf(' ') > 0 is
            // exactly the test for an inner space.
            PathToCheck = PathToCheck.Trim();
            // Each side gets a quote only if it lacks one. For example, C:\My Files\a.txt becomes
            // "C:\My Files\a.txt", while a path without spaces is returned trimmed but unquoted.
            if (PathToCheck.IndexOf(' ') > 0)
            {
                if (PathToCheck[0] != '\"')
                    PathToCheck = "\"" + PathToCheck;
                if (PathToCheck[PathToCheck.Length - 1] != '\"')
                    PathToCheck += "\"";
            }
        }
        public static bool parameter_to_LantarioValuesArray(out IntPtr arr, ParameterValue xlArg)
        {
            int rows, cols;
            return parameter_to_LantarioValuesArray(out arr, xlArg, out rows, out cols);
        }
        /// <summary>
        /// Builds a native value array from an argument. Numbers, empties, text and booleans map to
        /// their element kinds. Other values are tried as a double, then as a string. On success
        /// the caller owns arr and must release it with LantarioValuesArray_Destroy. On any failure
        /// inside the range or array loops this method destroys it itself and sets rows and cols to
        /// 0.
        /// </summary>
        public static bool parameter_to_LantarioValuesArray(out IntPtr arr, ParameterValue xlArg, out int rows, out int cols)
        {
            arr = IntPtr.Zero;
            cols = rows = 1;
            if (xlArg.IsRange)
            {
                CellRange r = xlArg.RangeValue;
                rows = r.RowCount;
                cols = r.ColumnCount;

                int data_len = rows * cols;
                // The count is rows * cols, and element i of the native array is cell i of the
                // range in flat order.
                arr = LantarioValueArray_Create(data_len);
                if (arr == IntPtr.Zero)
                {
                    cols = rows = 0;
                    return false;
                }

                for (int i = 0; i < data_len; i++)
                {
                    if (r[i].Value.IsNumeric)
                    {
                        LantarioValuesArray_SetElementDouble(arr, i, r[i].Value.NumericValue);
                    }
                    else if (r[i].Value.IsEmpty)
                    {
                        LantarioValuesArray_SetElementEmpty(arr, i);
                    }
                    else if (r[i].Value.IsText)
                    {
                        LantarioValuesArray_SetElementString(arr, i, r[i].Value.TextValue);
                    }
                    else if (r[i].Value.IsBoolean)
                    {
                        LantarioValuesArray_SetElementBool(arr, i, r[i].Value.BooleanValue ? (byte)1 : (byte)0);
                    }

                    else if (r[i].Value.IsError)
                    {
                        // An error cell aborts the whole conversion. The half-filled native array
                        // is freed here so the caller never receives it.
                        LantarioValuesArray_Destroy(arr);
                        cols = rows = 0;
                        return false;
                    }
                    else
                    {
                        double val = 0;
                        if (Utils.coerce_to_double(r[i].Value, ref val))
                        {
                            LantarioValuesArray_SetElementDouble(arr, i, val);
                        }
                        else
                        {
                            string strval = "";
                            if (!Utils.coerce_to_string(r[i].Value, ref strval))
                            {
                                LantarioValuesArray_Destroy(arr);
                                cols = rows = 0;
                                return false;
                            }

                            LantarioValuesArray_SetElementString(arr, i, strval);
                        }
                    }
                }

            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int data_len = rows * cols;
                arr = LantarioValueArray_Create(data_len);
                if (arr == IntPtr.Zero)
                {
                    cols = rows = 0;
                    return false;
                }

                int ind = -1;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        CellValue cv = xlArg.ArrayValue[i, j];
                        ind++;
                        if (cv.IsNumeric)
                        {
                            LantarioValuesArray_SetElementDouble(arr, ind, cv.NumericValue);
                        }
                        else if (cv.IsEmpty)
                        {
                            LantarioValuesArray_SetElementEmpty(arr, ind);
                        }
                        else if (cv.IsText)
                        {
                            LantarioValuesArray_SetElementString(arr, ind, cv.TextValue);
                        }
                        else if (cv.IsBoolean)
                        {
                            LantarioValuesArray_SetElementBool(arr, ind, cv.BooleanValue ? (byte)1 : (byte)0);
                        }

                        else if (cv.IsError)
                        {
                            LantarioValuesArray_Destroy(arr);
                            cols = rows = 0;
                            return false;
                        }
                        else
                        {
                            double val = 0;
                            if (Utils.coerce_to_double(cv, ref val))
                            {
                                LantarioValuesArray_SetElementDouble(arr, ind, val);
                            }
                            else
                            {
                                string strval = "";
                                if (!Utils.coerce_to_string(cv, ref strval))
                                {
                                    LantarioValuesArray_Destroy(arr);
                                    cols = rows = 0;
                                    return false;
                                }

                                LantarioValuesArray_SetElementString(arr, ind, strval);
                            }
                        }
                    }
                }
            }
            else
            {

                // Scalar arguments give a one-element array while rows and cols keep their 1x1
                // defaults; the result of Create is not checked in these branches.
                if (xlArg.IsNumeric)
                {
                    arr = LantarioValueArray_Create(1);
                    LantarioValuesArray_SetElementDouble(arr, 0, xlArg.NumericValue);
                    return true;
                }
                else if (xlArg.IsBoolean)
                {
                    arr = LantarioValueArray_Create(1);
                    LantarioValuesArray_SetElementBool(arr, 0, xlArg.BooleanValue ? (byte)1 : (byte)0);
                    return true;
                }
                else if (xlArg.IsText)
                {
                    arr = LantarioValueArray_Create(1);
                    LantarioValuesArray_SetElementString(arr, 0, xlArg.TextValue);
                    return true;
                }
                else if (xlArg.IsRange)
                {
                    if (xlArg.RangeValue.Value != null)
                    {
                        if (xlArg.RangeValue.Value.IsNumeric)
                        {
                            arr = LantarioValueArray_Create(1);
                            LantarioValuesArray_SetElementDouble(arr, 0, xlArg.RangeValue.Value.NumericValue);
                            return true;
                        }
                        else if (xlArg.RangeValue.Value.IsText)
                        {
                            arr = LantarioValueArray_Create(1);
                            LantarioValuesArray_SetElementString(arr, 0, xlArg.RangeValue.Value.TextValue);
                            return true;
                        }
                    }
                    cols = rows = 0;
                    return false;
                }
                cols = rows = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Variant for a handle the caller already owns: the array is resized in place instead of
        /// created. On failure rows and cols become 0 but arr is never destroyed, so it may be left
        /// partly filled with the new size. The caller must free it in every case.
        /// </summary>
        public static bool parameter_to_LantarioValuesArray_Safe(IntPtr arr, ParameterValue xlArg, out int rows, out int cols)
        {
            cols = rows = 1;
            if (xlArg.IsRange)
            {
                CellRange r = xlArg.RangeValue;
                rows = r.RowCount;
                cols = r.ColumnCount;

                int data_len = rows * cols;
                // The size is set before the loop so that every index from 0 to data_len - 1
                // written below is valid.
                LantarioValueArray_SetSize(arr, data_len);
                if (arr == IntPtr.Zero)
                {
                    cols = rows = 0;
                    return false;
                }

                for (int i = 0; i < data_len; i++)
                {
                    if (r[i].Value.IsNumeric)
                    {
                        LantarioValuesArray_SetElementDouble(arr, i, r[i].Value.NumericValue);
                    }
                    else if (r[i].Value.IsEmpty)
                    {
                        LantarioValuesArray_SetElementEmpty(arr, i);
                    }
                    else if (r[i].Value.IsText)
                    {
                        LantarioValuesArray_SetElementString(arr, i, r[i].Value.TextValue);
                    }
                    else if (r[i].Value.IsBoolean)
                    {
                        LantarioValuesArray_SetElementBool(arr, i, r[i].Value.BooleanValue ? (byte)1 : (byte)0);
                    }

                    else if (r[i].Value.IsError)
                    {
                        cols = rows = 0;
                        return false;
                    }
                    else
                    {
                        double val = 0;
                        if (Utils.coerce_to_double(r[i].Value, ref val))
                        {
                            LantarioValuesArray_SetElementDouble(arr, i, val);
                        }
                        else
                        {
                            string strval = "";
                            if (!Utils.coerce_to_string(r[i].Value, ref strval))
                            {
                                cols = rows = 0;
                                return false;
                            }

                            LantarioValuesArray_SetElementString(arr, i, strval);
                        }
                    }
                }

            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);

                int data_len = rows * cols;
                LantarioValueArray_SetSize(arr, data_len);
                if (arr == IntPtr.Zero)
                {
                    cols = rows = 0;
                    return false;
                }

                int ind = -1;
                for (int i = 0; i < rows; i++)
                {
                    for (int j = 0; j < cols; j++)
                    {
                        CellValue cv = xlArg.ArrayValue[i, j];
                        ind++;
                        if (cv.IsNumeric)
                        {
                            LantarioValuesArray_SetElementDouble(arr, ind, cv.NumericValue);
                        }
                        else if (cv.IsEmpty)
                        {
                            LantarioValuesArray_SetElementEmpty(arr, ind);
                        }
                        else if (cv.IsText)
                        {
                            LantarioValuesArray_SetElementString(arr, ind, cv.TextValue);
                        }
                        else if (cv.IsBoolean)
                        {
                            LantarioValuesArray_SetElementBool(arr, ind, cv.BooleanValue ? (byte)1 : (byte)0);
                        }

                        else if (cv.IsError)
                        {
                            cols = rows = 0;
                            return false;
                        }
                        else
                        {
                            double val = 0;
                            if (Utils.coerce_to_double(cv, ref val))
                            {
                                LantarioValuesArray_SetElementDouble(arr, ind, val);
                            }
                            else
                            {
                                string strval = "";
                                if (!Utils.coerce_to_string(cv, ref strval))
                                {
                                    cols = rows = 0;
                                    return false;
                                }

                                LantarioValuesArray_SetElementString(arr, ind, strval);
                            }
                        }
                    }
                }
            }
            else
            {

                if (xlArg.IsNumeric)
                {
                    LantarioValueArray_SetSize(arr, 1);
                    LantarioValuesArray_SetElementDouble(arr, 0, xlArg.NumericValue);
                    return true;
                }
                else if (xlArg.IsBoolean)
                {
                    LantarioValueArray_SetSize(arr, 1);
                    LantarioValuesArray_SetElementBool(arr, 0, xlArg.BooleanValue ? (byte)1 : (byte)0);
                    return true;
                }
                else if (xlArg.IsText)
                {
                    LantarioValueArray_SetSize(arr, 1);
                    LantarioValuesArray_SetElementString(arr, 0, xlArg.TextValue);
                    return true;
                }
                else if (xlArg.IsRange)
                {
                    if (xlArg.RangeValue.Value != null)
                    {
                        if (xlArg.RangeValue.Value.IsNumeric)
                        {
                            LantarioValueArray_SetSize(arr, 1);
                            LantarioValuesArray_SetElementDouble(arr, 0, xlArg.RangeValue.Value.NumericValue);
                            return true;
                        }
                        else if (xlArg.RangeValue.Value.IsText)
                        {
                            LantarioValueArray_SetSize(arr, 1);
                            LantarioValuesArray_SetElementString(arr, 0, xlArg.RangeValue.Value.TextValue);
                            return true;
                        }
                    }
                    cols = rows = 0;
                    return false;
                }
                cols = rows = 0;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns a single native value for a number, text, boolean, or a range whose Value is one
        /// of those. Every other case, such as literal arrays, empty arguments, errors or an empty
        /// cell, returns IntPtr.Zero. A non-zero result belongs to the caller and is released with
        /// LantarioValue_Destroy.
        /// </summary>
        public static IntPtr parameter_to_LantarioValue(ParameterValue xlArg)
        {
            IntPtr pvalue = IntPtr.Zero;
            if (xlArg.IsNumeric)
            {
                pvalue = LantarioValue_CreateDouble(xlArg.NumericValue);
            }
            else if (xlArg.IsText)
            {
                pvalue = LantarioValue_CreateString(xlArg.TextValue);
            }
            else if (xlArg.IsBoolean)
            {
                pvalue = LantarioValue_CreateBool(xlArg.BooleanValue ? (byte)1 : (byte)0);
            }
            else if (xlArg.IsRange)
            {
                if (xlArg.RangeValue.Value != null)
                {
                    if (xlArg.RangeValue.Value.IsNumeric)
                    {
                        pvalue = LantarioValue_CreateDouble(xlArg.RangeValue.Value.NumericValue);
                    }
                    else if (xlArg.RangeValue.Value.IsText)
                    {
                        pvalue = LantarioValue_CreateString(xlArg.RangeValue.Value.TextValue);
                    }
                    else if (xlArg.RangeValue.Value.IsBoolean)
                    {
                        pvalue = LantarioValue_CreateBool(xlArg.RangeValue.Value.BooleanValue ? (byte)1 : (byte)0);
                    }
                }
            }
            return pvalue;
        }


        /// <summary>
        /// Builds an OutRows by OutCols grid filled with #N/A and puts the error text in the
        /// top-left cell. A 2x3 request gives the message followed by five #N/A cells. Both
        /// dimensions must be at least 1, or writing element [0, 0] throws.
        /// </summary>
        public static ParameterValue Ts_error(int OutRows, int OutCols, string error)
        {
            CellValue[,] result = new CellValue[OutRows, OutCols];
            for (int i = 0; i < OutRows; i++)
                for (int j = 0; j < OutCols; j++)
                    result[i, j] = CellValue.ErrorValueNotAvailable;
            result[0, 0] = error;
            return result;
        }
        /// <summary>
        /// Ranges become a quoted, sheet-qualified reference, and everything else becomes the
        /// literal from arg_to_str_array. The result of makeStringReference is not checked, so an
        /// unresolvable range gives an empty string with true.
        /// </summary>
        public static bool obj_array_arg(ParameterValue xlArg, out string cstr)
        {
            cstr = "";
            if (xlArg.IsRange)
            {
                makeStringReference(out cstr, xlArg);
            }
            else
            {
                if (!arg_to_str_array(out cstr, xlArg))
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Reads the latest native error into the shared error_buffer. ReturnErrorStr then decodes
        /// it and flags loading-mode errors.
        /// </summary>
        public static string GetCoreError()
        {
            CYVATRA_GetCoreError(error_buffer, 1024);
            return Utils.ReturnErrorStr(ref error_buffer);
        }
        public static string GetFitCoreError()
        {
            CYVATRA_GetFitCoreError(error_buffer, 1024);
            return Utils.ReturnErrorStr(ref error_buffer);
        }
        #endregion Arguments utility
        #region Return values
        /// <summary>
        /// Writes one argument into the native result. Text that resolves as a reference in
        /// SessionOptions.m_Workbook is replaced by the value of that range, so the text Sheet1!A1
        /// passes on the content of A1 and plain words stay text. Errors return false. Literal
        /// arrays are sent as doubles when coerce_to_array accepts them, otherwise as strings.
        /// </summary>
        public static bool ValueToXloper(System.IntPtr pResult, ParameterValue Val)
        {
            if (Val.IsError)
                return false;
            else if (Val.IsText)
            {
                // is_range and get_range look up the same text, so the range found here is the one
                // read below.
                if (is_range(Val.TextValue)) // treat strings with references to existing ranges as ranges
                {
                    CellRange r = get_range(Val.TextValue);
                    return ValueToXloper(pResult, r.Value);
                }
                else
                {
                    Local_Utils.CYVATRA_SetXloperText(pResult, Val.TextValue);
                    return true;
                }
            }
            else if (Val.IsNumeric)
            {
                Local_Utils.CYVATRA_SetXloperNumber(pResult, Val.NumericValue);
                return true;
            }
            else if (Val.IsBoolean)
            {
                Local_Utils.CYVATRA_SetXloperBool(pResult, (byte)(Val.BooleanValue ? 1 : 0));
                return true;
            }
            else if (Val.IsEmpty)
            {
                Local_Utils.CYVATRA_SetXloperMissing(pResult);
                return true;
            }
            else if (Val.IsRange)
            {
                try
                {
                    return ValueToXloper(pResult, Val.RangeValue.Value);
                }
                catch
                {
                    return false;
                }
            }
            else if (Val.IsArray)
            {
                double[] data = null;
                int rows = 0;
                int cols = 0;
                // coerce_to_array rejects text that is neither a number nor an infinity string, so
                // an array holding words falls through to the string attempt.
                if (coerce_to_array(Val, ref data, ref rows, ref cols))
                {
                    Local_Utils.CYVATRA_SetXloperArrayOfDouble(pResult, data, rows, cols);
                    return true;
                }
                string[] csData = null;
                if (get_range_strings(Val, out csData, out rows, out cols))
                {
                    Local_Utils.CYVATRA_SetXloperArrayOfStrings(pResult, csData, rows, cols);
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// A single cell goes through ValueToXloper. Larger ranges are written element by element:
        /// a cell whose text is blank or only spaces becomes "", a cell convert_to_double accepts
        /// becomes a number, numeric-looking text such as " 12 " is parsed to 12, and anything else
        /// is written as trimmed text. An empty cell therefore becomes "", not 0.
        /// </summary>
        public static bool get_range_cell_values_to_Xloper(System.IntPtr pResult, CellRange r)
        {
            int Rows = r.RowCount;
            int Cols = r.ColumnCount;
            int size = Rows * Cols;

            if (size == 1)
            {
                if (r.Value == null)
                    return false;
                return ValueToXloper(pResult, r.Value);
            }
            else
            {
                int len = r.RowCount * r.ColumnCount;
                Local_Utils.CYVATRA_SetCPPXloperArraySize(pResult, r.RowCount, r.ColumnCount);

                double val = 0.0;
                string str;
                bool bConverted = false;
                for (int i = 0; i < len; i++)
                {
                    str = "";
                    try
                    {
                        // If reading the cell throws, str stays empty and the element is written
                        // as "", so a bConverted value left over from the previous cell is never
                        // used.
                        bConverted = convert_to_double(r[i].Value, out val);
                        str = r[i].Value.ToString();
                        str = str.Trim();
                    }
                    catch
                    {
                    }
                    // The emptiness test comes first, so the 0.0 that convert_to_double gives for
                    // an empty cell is not written as a number.
                    if (str.Length == 0)
                        Local_Utils.CYVATRA_SetCPPXloperArrayElement_String(pResult, i, "");
                    else
                    {
                        if (bConverted)
                            Local_Utils.CYVATRA_SetCPPXloperArrayElement_Double(pResult, i, val);
                        else if (Local_Utils.str_is_number(str, out val))
                        {
                            Local_Utils.CYVATRA_SetCPPXloperArrayElement_Double(pResult, i, val);
                        }
                        else
                            Local_Utils.CYVATRA_SetCPPXloperArrayElement_String(pResult, i, str);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// A single cell is written through the CellValue overload. Larger ranges are sent as one
        /// double grid with their row and column counts.
        /// </summary>
        public static bool ValueToXloper(System.IntPtr pResult, CellRange r)
        {
            int Rows = r.RowCount;
            int Cols = r.ColumnCount;
            int size = Rows * Cols;

            if (size == 1)
            {
                if (r.Value == null)
                    return false;
                return ValueToXloper(pResult, r.Value);
            }
            else
            {
                // strings are formatted as strings, numbers as numbers and date times as … numbers.
                int len = 0;
                double[] data;
                if (get_range_cell_values(r, out data, out len, out Rows, out Cols))
                {
                    Local_Utils.CYVATRA_SetXloperArrayOfDouble(pResult, data, Rows, Cols);
                    return true;
                }
                else
                {
                    string[] strings = null;
                    if (get_range_strings(r, out strings, out len, out Rows, out Cols))
                    {
                        // It is ok to pass strings of length 0, EvalForm deals with this 
                        Local_Utils.CYVATRA_SetXloperArrayOfStrings(pResult, strings, Rows, Cols);
                        return true;
                    }
                    else
                        return false;
                }
            }
        }
        /// <summary>
        /// Null and error values return false and write nothing. Any value kind not listed also
        /// returns false.
        /// </summary>
        public static bool ValueToXloper(System.IntPtr pResult, CellValue Val)
        {
            if (Val == null)
                return false;
            if (Val.IsError)
                return false;
            else if (Val.IsText)
            {
                Local_Utils.CYVATRA_SetXloperText(pResult, Val.TextValue);
                return true;
            }
            else if (Val.IsNumeric)
            {
                Local_Utils.CYVATRA_SetXloperNumber(pResult, Val.NumericValue);
                return true;
            }
            else if (Val.IsBoolean)
            {
                Local_Utils.CYVATRA_SetXloperBool(pResult, (byte)(Val.BooleanValue ? 1 : 0));
                return true;
            }
            else if (Val.IsEmpty)
            {
                Local_Utils.CYVATRA_SetXloperMissing(pResult);
                return true;
            }
            return false;
        }
        /// <summary>
        /// Registers a fitted distribution in the native stats cache. It returns a 6x1 column: the
        /// object text with the source reference appended as [[ref]], the stats key, and the four
        /// statistics the native call fills in. For an object X and reference 'Sheet1'!B2 the first
        /// cell reads X[['Sheet1'!B2]], which ClearObject_and_getFitRef later splits back apart.
        /// </summary>
        public static ParameterValue ReturnDistributionFitObject(string strCellRef, string FncName, double[] rc, double[] rc_uncertainty, int rc_len, double[] data, int data_len)
        {
            double[] stats = new double[4];
            System.IntPtr pObject;
            FitStatsCache_AddDistribution_LIBCore(strCellRef, stats, out pObject, FncName, rc, rc_uncertainty, rc_len, data, data_len);
            string csObject = CMRString.IntPtrToString(pObject);
            CellValue[,] cvObject = new CellValue[6, 1];

            // The [[...]] suffix must end the string, because both suffix parsers reject a "]]"
            // that is not at the very end.
            cvObject[0, 0] = csObject + "[[" + strCellRef + "]]";
            cvObject[1, 0] = Local_Utils.LANTARIO_STATS_KEY;
            for (int i = 0; i < 4; i++)
                cvObject[i + 2, 0] = stats[i];
            return cvObject;
        }
        /// <summary>
        /// Same column layout from statistics the caller supplies; stats must hold at least four
        /// values.
        /// </summary>
        public static ParameterValue ReturnFitObject(string strCellRef, string strFitObject, double[] stats)
        {
            CellValue[,] cvObject = new CellValue[6, 1];

            cvObject[0, 0] = strFitObject + "[[" + strCellRef + "]]";
            cvObject[1, 0] = Local_Utils.LANTARIO_STATS_KEY;
            for (int i = 0; i < 4; i++)
                cvObject[i + 2, 0] = stats[i];
            return cvObject;

        }
        /// <summary>
        /// Finds the four statistics for a fit object. The object and the reference of its source
        /// cell come from the suffix of an array element or text argument, or directly from a
        /// range. The native cache is checked first. On a miss, a source formula containing
        /// "fitobject" is evaluated so that the native side can fill the cache, and the cache is
        /// queried again.
        /// </summary>
        public static bool GetStatsFactors(ParameterValue xlFitObject, double[] stats, EvaluationContext context)
        {
            string strRef, strFormula;
            string strFitObject = "";

            if (xlFitObject.IsArray)
            {
                if (!xlFitObject.ArrayValue[0, 0].IsText)
                    return false;
                strFitObject = xlFitObject.ArrayValue[0, 0].TextValue;
                if (!ClearObject_and_getFitRef(ref strFitObject, out strRef))
                    return false;
                if (!GetCellFormula(strRef, out strFormula))
                    return false;
            }
            else if (xlFitObject.IsRange)
            {
                if (!Utils.cell_to_str(out strRef, xlFitObject.RangeValue))
                    return false;
                if (xlFitObject.RangeValue.Value == null)
                    return false;
                if (!coerce_to_string(xlFitObject.RangeValue.Value, ref strFitObject))
                    return false;
                RemoveFitRef_fromObject(ref strFitObject);
                strFormula = xlFitObject.RangeValue.Formula;
            }
            else  // we don't throw an error for number fit objects, too high temporal cost
            {
                if (!xlFitObject.IsText)
                    return false;
                strFitObject = xlFitObject.TextValue;
                if (!ClearObject_and_getFitRef(ref strFitObject, out strRef))
                    return false;
                if (!GetCellFormula(strRef, out strFormula))
                    return false;
            }
            // Lower-cased so the keyword tests below match regardless of letter case. The
            // lower-cased text is also what gets evaluated.
            String strFormulaLow = strFormula.ToLower();
            int ind;
            // On a hit, an entry whose source formula contains "object" stays cached; any other
            // entry is read once and then removed. Any formula containing "fitobject" also
            // contains "object", so those entries stay.
            if (1 == FitStatsCacheGet_LIBCore(strRef, strFitObject, stats, out ind))
            {
                if (strFormulaLow.Contains("object"))
                {
                    ;
                }
                else
                {
                    // simulation cell that has ALREADY been calculated: Re-calc is not possible => Remove it from solver cache
                    FitStatsCacheRemoveAt_LIBCore(ind);
                }
                return true;
            }
            else
            {
                // now we need to check the formula -> in case its distribution fit then we simulate and grab the value -> CORE writes it into the cache
                if (strFormulaLow.Contains("fitobject"))
                {
                    // GCHandle lets the managed context pass through native code as an IntPtr. The
                    // handle has to be freed once evaluation returns, because the native side only
                    // borrows it.
                    GCHandle handle = GCHandle.Alloc(context);
                    IntPtr intPtrForContext = (IntPtr)handle;
                    string str = ExpressionEvaluator.EvaluatorString_Safe(strFormulaLow, intPtrForContext);
                    handle.Free();
                }
                // The second lookup passes null for the object, so any cached entry for the
                // reference can match.
                return (1 == FitStatsCacheGet_LIBCore(strRef, null, stats, out ind));
            }
        }
        /// <summary>
        /// Splits a trailing [[reference]] off an object string. Example: AB[[C1]] has length 8,
        /// end = 6 and start = 2; start moves to 4, strRef becomes Substring(4, 2) = C1, and
        /// Remove(2, 6 - 4 + 4 = 6) leaves AB. On any failure strRef stays empty and strObject is
        /// unchanged.
        /// </summary>
        public static bool ClearObject_and_getFitRef(ref string strObject, out string strRef)
        {
            strRef = "";
            // The last "]]" has to be the final two characters; X[[A1]]y returns false.
            int end = strObject.LastIndexOf("]]");
            if (end == -1)
                return false;
            if (strObject.Length != end+2)
                return false; 

            int start = strObject.LastIndexOf("[[");
            if (start == -1)
                return false;
            start += 2;
            strRef = strObject.Substring(start, end - start);

            // end - start + 4 covers the reference plus the four bracket characters around it,
            // counted from the first '['.
            strObject = strObject.Remove(start-2, end-start+4);
            return true;
        }
        /// <summary>
        /// Same suffix rules as ClearObject_and_getFitRef, but it only removes the suffix. A string
        /// without a valid trailing [[...]] is left unchanged.
        /// </summary>
        public static void RemoveFitRef_fromObject(ref string strObject)
        {
            int end = strObject.LastIndexOf("]]");
            if (end == -1)
                return;
            if (strObject.Length != end + 2)
                return;

            int start = strObject.LastIndexOf("[[");
            if (start == -1)
                return;
            start += 2;
            strObject = strObject.Remove(start - 2, end - start + 4);
            return;
        }
        /// <summary>
        /// Stacks up to six arrays into result, row after row, with OutCols values per row. Each
        /// array gives floor(length / OutCols) rows, and leftover elements are dropped: with
        /// OutCols 2, an array of five values fills two rows and loses the fifth. The first null
        /// array stops the process, so arrays after a gap are never used. result must have enough
        /// rows.
        /// </summary>
        public static void FillResultFromArrays(ref CellValue[,] result, int OutRows, int OutCols, double[] a1, double[] a2 = null, double[] a3 = null, double[] a4 = null, double[] a5 = null, double[] a6 = null)
        {
            int j = 0;
            Object[] a = new Object[6] { a1, a2, a3, a4, a5, a6 };
            int[] counts = new int[6];

            for (int i = 0; i < 6; i++)
            {
                if (a[i] == null)
                    return;
                double[] pda = (double[])a[i];
                // The integer cast truncates, so only complete rows are copied.
                int count = (int)(pda.Count() / (double)OutCols);
                int ind = 0;
                for (int k = 0; k < count; k++)
                {
                    for (int l = 0; l < OutCols; l++)
                        result[j, l] = pda[ind++];
                    ++j;
                }
            }
        }
        /// <summary>
        /// Applies any number format string to a reference resolved in SessionOptions.m_Workbook; a
        /// reference that does not resolve returns false.
        /// </summary>
        public static bool SetCellFormatPercentage(String NumberFormat, string strRef, ref EvaluationContext context)
        {
            try
            {
                CellRange r = SessionOptions.m_Workbook.Range[strRef];
                r.NumberFormat = NumberFormat;
            }
            catch
            {
                return false;
            }
            return true;
        }
        #endregion Return values
        #region Range functions
        /// <summary>
        /// True when the text resolves as a reference in SessionOptions.m_Workbook. Any exception,
        /// whatever its cause, counts as not a range.
        /// </summary>
        public static bool is_range(string strRef)
        {
            try
            {
                CellRange r = SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return false;
            }
            return true;
        }
        public static CellRange get_range(string strRef)
        {
            try
            {
                return SessionOptions.m_Workbook.Range[strRef];
            }
            catch
            {
                return null;
            }
        }
        /// <summary>
        /// Plain sum of the first x_len values. A NaN anywhere makes the sum NaN, and infinities
        /// are not filtered.
        /// </summary>
        public static double get_sum(double[] x, int x_len)
        {
            double sum = 0;
            for (int i = 0; i < x_len; i++)
                sum += x[i];
            return sum;
        }
        /// <summary>
        /// Broad conversion: numbers and date-times give their numeric value, booleans give 1.0 or
        /// 0.0, and empty text or empty cells give 0.0, or NaN with MarkMissingCells. Text is
        /// accepted only when the native check reports +1 or -1, giving ±Double.MaxValue; other
        /// text gives NaN and false. Error values give 0.0 and return true.
        /// </summary>
        public static bool convert_to_double(CellValue v, out double dbval, bool MarkMissingCells = false)
        {
            if (v.IsNumeric)
            {
                dbval = v.NumericValue;
            }
            else if (v.IsDateTime)
            {
                dbval = v.NumericValue;
            }
            else if (v.IsBoolean)
            {
                dbval = v.BooleanValue ? 1.0 : 0.0;
            }
            else if (v.IsText)
            {
                if (v.TextValue.Length == 0)
                    dbval = MarkMissingCells ? Double.NaN : 0.0;
                else
                {
                    int str_is_inf = is_infinity(v.TextValue);
                    // Only the exact codes 1 and -1 are honoured here; any other non-zero code
                    // falls through to failure.
                    if (str_is_inf == 1)
                    {
                        dbval = Double.MaxValue;
                        return true;
                    }
                    if (str_is_inf == -1)
                    {
                        dbval = Double.MinValue;
                        return true;
                    }
                    dbval = Double.NaN;
                    return false;
                }
            }
            else if (v.IsEmpty)
            {
                    dbval = MarkMissingCells ? Double.NaN : 0.0;
            }
            else
            {
                if (v.IsError)
                {
                    dbval = 0.0;
                    return true;
                }
                dbval = Double.NaN;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Text passes through, and numbers and date-times are formatted by
        /// dbl_to_str_no_lastzeros, so a date becomes its serial number. Booleans become TRUE or
        /// FALSE and empty cells give "". Errors give "" with true unless AllowError is false.
        /// </summary>
        public static bool convert_to_string(CellValue v, out string s, bool AllowError = true)
        {
            s = "";
            if (v.IsText)
            {
                s = v.TextValue;
                return true;
            }
            else if (v.IsNumeric)
            {
                return dbl_to_str_no_lastzeros(ref s, v.NumericValue);
            }
            else if (v.IsBoolean)
            {
                s = v.BooleanValue ? "TRUE" : "FALSE";
                return true;
            }
            else if (v.IsEmpty)
                return true;
            else if (v.IsError)
            {
                if (AllowError)
                {
                    s = "";
                    return true;
                }
                else
                    return false;
            }
            else if (v.IsDateTime)
            {
                return dbl_to_str_no_lastzeros(ref s, v.NumericValue);
            }
            return false;
        }
        /// <summary>
        /// ParameterValue form. Literal arrays are rendered as brace literals. Range arguments have
        /// no branch here and return false.
        /// </summary>
        public static bool convert_to_string(ref ParameterValue v, out string s, bool AllowError = true)
        {
            s = "";
            if (v.IsText)
            {
                s = v.TextValue;
                return true;
            }
            else if (v.IsNumeric)
            {
                return dbl_to_str_no_lastzeros(ref s, v.NumericValue);
            }
            else if (v.IsBoolean)
            {
                s = (v.BooleanValue) ? "TRUE" : "FALSE";
                return true;
            }
            else if (v.IsArray)
            {
                return arg_to_str_array(out s, v);
            }
            else if (v.IsEmpty)
                return true;
            else if (v.IsError)
            {
                if (AllowError)
                {
                    s = "";
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }
        /// <summary>
        /// Element count of an argument: rows times columns for arrays and ranges, and 1 for any
        /// scalar, including a missing argument.
        /// </summary>
        public static int GetParamValuesCount(ParameterValue p)
        {
            int val;
            if (p.IsArray)
            {
                val = p.ArrayValue.GetLength(0) * p.ArrayValue.GetLength(1);
            }
            else if (p.IsRange)
            {
                val = p.RangeValue.RowCount * p.RangeValue.ColumnCount;
            }
            else
            {
                val = 1;
            }
            return val;
        }
        public static bool IsStaticArrayRange(ParameterValue Param, out int rows, out int cols)
        {
            rows = cols = 0;
            if (!Param.IsRange)
                return false;
            return IsStaticArrayRange(Param.RangeValue, out rows, out cols);
        }

        /// <summary>
        /// True only if no cell in the range has a formula. rows and cols are set from the range
        /// even when the result is false.
        /// </summary>
        public static bool IsStaticArrayRange(CellRange r, out int rows, out int cols)
        {
            rows = r.RowCount;
            cols = r.ColumnCount;
            int len = rows * cols;
            for (int i = 0; i < len; i++)
            {
                if (r[i].Formula.Length > 0)
                    return false;
            }
            return true;
        }
        /// <summary>
        /// Gets the Formula of a reference in SessionOptions.m_Workbook. Failure, or a null
        /// formula, returns false with an empty string.
        /// </summary>
        public static bool GetCellFormula(string strRef, out string strFormula)
        {
            strFormula = "";
            try
            {
                CellRange r = SessionOptions.m_Workbook.Range[strRef];
                strFormula = r.Formula;
                if (strFormula == null)
                    return false;
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// With bFormulaLocal true, FormulaInvariant is read; with false, Formula is read. A cell
        /// with no formula falls back to the text of its value. With bSelectFormulaArray and a
        /// multi-cell reference whose first cell has an array formula, the whole array range is
        /// selected as a side effect.
        /// </summary>
        public static bool GetCellFormulaEx(string strRef, out string strFormula, bool bFormulaLocal, bool bSelectFormulaArray)
        {
            strFormula = "";
            try
            {
                CellRange r = SessionOptions.m_Workbook.Range[strRef];

                strFormula = bFormulaLocal ? r.FormulaInvariant : r.Formula;
                if (strFormula == null)
                    return false;
                if (strFormula.Length == 0)
                {
                    string val = "";
                    if (Utils.coerce_to_string(r.Value, ref val))
                    {
                        strFormula = val;
                    }
                }

                if (bSelectFormulaArray)
                {
                    if (r.RowCount > 1 || r.ColumnCount > 1)
                    {
                        Cell c = r.First();
                        if (c.HasArrayFormula)
                        {
                            CellRange rArrayRefs = c.GetArrayFormulaRange();
                            rArrayRefs.Select();
                        }
                    }
                }
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Builds the calling area through the native reference maker, with the sheet written as
        /// [file]Sheet, absolute coordinates, and the array size added to the calling cell's
        /// position. A cell at row 4, column 1 in a 3x2 array gives the corners (4, 1) and (6, 2).
        /// The path is read outside the try, so a workbook that is not an ExternalWorkbook raises
        /// an exception to the caller.
        /// </summary>
        public static string GetCallingRef(ref EvaluationContext context)
        {
            string strRef = "";
            int rows = 1, cols = 1;
            try
            {
                Cell cell = context.Sheet[context.Row, context.Column]; // cell that is calling the LANTARIO formula
                CellRange r = cell.GetArrayFormulaRange();
                if (r != null)
                {
                    rows = r.RowCount;
                    cols = r.ColumnCount;
                }
            }
            catch
            {
                rows = cols = 1;
            }
            int row = context.Row;
            int col = context.Column;
            string strPath = (context.Sheet.Workbook as ExternalWorkbook).Path;
            string strFile = System.IO.Path.GetFileName(strPath);
            string strSheet = string.Format("[{0}]{1}", strFile, context.Sheet.Name);
            IntPtr pStrRef = makeStringReference_LIBCore(row, col, row + rows - 1, col + cols - 1, 1, strSheet);
            if (pStrRef == IntPtr.Zero)
                return "";
            strRef = CMRString.IntPtrToString(pStrRef);
            return strRef;
        }
        /// <summary>
        /// Grows the cell's own bounds to cover every merged range returned for it and asks the
        /// native library for an absolute reference to that box. It returns false if the native
        /// call returns IntPtr.Zero.
        /// </summary>
        public static bool GetMergedAreaRef(ref Cell cell, string SheetName, out string csMergeAreaRef)
        {
            csMergeAreaRef = "";
            int top = cell.TopRowIndex;
            int left = cell.LeftColumnIndex; ;
            int bottom = cell.BottomRowIndex;
            int right = cell.RightColumnIndex;
            CellRangeCollection mergedRanges = cell.GetMergedRanges();
            foreach (CellRange r in mergedRanges)
            {
                top = Math.Min(r.TopRowIndex, top);
                left = Math.Min(r.LeftColumnIndex, left);
                bottom = Math.Max(r.BottomRowIndex, bottom);
                right = Math.Max(r.RightColumnIndex, right);
            }
            IntPtr pString = makeStringReference_LIBCore(top, left, bottom, right, 1, SheetName);
            if (pString == IntPtr.Zero)
                return false;
            csMergeAreaRef = CMRString.IntPtrToString(pString);
            return true;
        }

        /// <summary>
        /// For strings of at least two characters, removes one leading and one trailing single
        /// quote. The trailing check runs on the already shortened string, so '' becomes empty.
        /// Shorter strings are left alone.
        /// </summary>
        public static void RemoveSingleQuotas(ref string s)
        {

            if (s.Length >= 2)
            {
                if (s[0] == '\'')
                    s = s.Remove(0, 1);
                int last = s.Length - 1;
                if (s[last] == '\'')
                    s = s.Remove(last, 1);
            }
        }
        /// <summary>
        /// Returns the part before the last '!' without surrounding single quotes. For
        /// '[book.xlsx]Sheet1'!A1 this gives [book.xlsx]Sheet1. Without a '!' the result is "".
        /// </summary>
        public static string GetLinkAddress(ref string csRef)
        {
            int i = csRef.LastIndexOf('!');
            if (i > -1)
            {
                string strSheet = csRef.Substring(0, i);
                Utils.RemoveSingleQuotas(ref strSheet);
                return strSheet;
            }
            return "";
        }
        //--------------------
        public static UInt32 RGB(Byte r, Byte g, Byte b)
        {
            return r | ((uint)g) << 8 | ((uint)b) << 16;
        }
        /// <summary>
        /// A colour whose ToArgb is 0, such as Color.Empty, becomes white (0x00FFFFFF). For other
        /// colours alpha is ignored and the channels are packed as in the byte overload.
        /// </summary>
        public static UInt32 RGB(System.Drawing.Color clr)
        {
            if (clr.ToArgb() == 0)
                return 0x00FFFFFF;
            return clr.R | ((UInt32)clr.G) << 8 | ((UInt32)clr.B) << 16;
        }
        /// <summary>
        /// Collects the visible borders in the order left, top, right, bottom, then one diagonal,
        /// and returns them as parallel arrays plus a count. Borders with no line style are left
        /// out. With no visible border, or null borders, the count is 0 and all four arrays stay
        /// null.
        /// </summary>
        public static int ScanBorders(Borders borders, out int[] border_types, out int[] border_styles, out int[] border_weights, out UInt32[] border_colors)
        {
            border_types = null;
            border_styles = null;
            border_weights = null;
            border_colors = null;
            if (borders == null)
                return 0;

            List<Local_Utils.Tborder_options> options = new List<Local_Utils.Tborder_options>();

            // Colours are stored from Color.ToArgb, so the arrays carry ARGB values and not the
            // COLORREF layout produced by RGB.
            add_border(borders.LeftBorder, Local_Utils.ExcelBorderType.xlEdgeLeft, ref options);
            add_border(borders.TopBorder, Local_Utils.ExcelBorderType.xlEdgeTop, ref options);
            add_border(borders.RightBorder, Local_Utils.ExcelBorderType.xlEdgeRight, ref options);
            add_border(borders.BottomBorder, Local_Utils.ExcelBorderType.xlEdgeBottom, ref options);
            add_diagonal_border(ref borders, ref options);

            int count = options.Count;
            if (count > 0)
            {
                border_types = new int[count];
                border_styles = new int[count];
                border_weights = new int[count];
                border_colors = new UInt32[count];
                int ind = 0;
                foreach (Local_Utils.Tborder_options option in options)
                {
                    border_types[ind] = option.type;
                    border_styles[ind] = option.style;
                    border_weights[ind] = option.weight;
                    border_colors[ind] = option.color;
                    ind++;
                }
            }
            return count;
        }
        /// <summary>
        /// Adds one edge unless it is null, has no line style, or maps to xlLineStyleNone.
        /// </summary>
        public static void add_border(Border b, Local_Utils.ExcelBorderType ExcelType, ref List<Local_Utils.Tborder_options> border_options)
        {
            if (b == null)
                return;
            if (b.LineStyle == BorderLineStyle.None)
                return;

            Local_Utils.ExcelLineWeight weight;
            Local_Utils.ExcelLineStyle style = DXLineStyle_to_ExcelLineStyle(b.LineStyle, out weight);
            if (style == Local_Utils.ExcelLineStyle.xlLineStyleNone)
                return;

            border_options.Add(new Local_Utils.Tborder_options((int) ExcelType, (int)style, (int)weight, (UInt32) b.Color.ToArgb()));
        }
        /// <summary>
        /// Only Down and Up diagonals are recorded; any other diagonal type returns without adding
        /// an entry. The diagonal uses its own line style and colour from the Borders object.
        /// </summary>
        public static void add_diagonal_border(ref Borders borders, ref List<Local_Utils.Tborder_options> border_options)
        {
            if (borders.DiagonalBorderLineStyle == BorderLineStyle.None)
                return;

            Local_Utils.ExcelBorderType ExcelType;
            switch (borders.DiagonalBorderType)
            {
                case DiagonalBorderType.Down:
                    ExcelType = Local_Utils.ExcelBorderType.xlDiagonalDown;
                    break;
                case DiagonalBorderType.Up:
                    ExcelType = Local_Utils.ExcelBorderType.xlDiagonalUp;
                    break;
                default:
                    return;
            }
            Local_Utils.ExcelLineWeight weight;
            Local_Utils.ExcelLineStyle style = DXLineStyle_to_ExcelLineStyle(borders.DiagonalBorderLineStyle, out weight);
            if (style == Local_Utils.ExcelLineStyle.xlLineStyleNone)
                return;

            border_options.Add(new Local_Utils.Tborder_options((int)ExcelType, (int)style, (int)weight, (UInt32)borders.DiagonalBorderColor.ToArgb()));
        }

        /// <summary>
        /// Maps a DevExpress line style to a style and weight. Thin, Medium and Thick become
        /// continuous lines with matching weights. The Medium dashed variants keep their dash
        /// pattern at medium weight. The remaining patterns use hairline weight. Any style without
        /// a case returns xlLineStyleNone, which the border helpers treat as no border.
        /// </summary>
        public static Local_Utils.ExcelLineStyle DXLineStyle_to_ExcelLineStyle(BorderLineStyle DevExpressLineStyle, out Local_Utils.ExcelLineWeight weight)
        {
            weight = Local_Utils.ExcelLineWeight.xlHairline;
            Local_Utils.ExcelLineStyle style = Local_Utils.ExcelLineStyle.xlLineStyleNone;
            switch (DevExpressLineStyle)
            {
                case BorderLineStyle.None:
                    return style;

                case BorderLineStyle.Thin:
                    style = Local_Utils.ExcelLineStyle.xlContinuous;
                    weight = Local_Utils.ExcelLineWeight.xlThin;
                    break;
                case BorderLineStyle.Thick:
                    style = Local_Utils.ExcelLineStyle.xlContinuous;
                    weight = Local_Utils.ExcelLineWeight.xlThick;
                    break;
                case BorderLineStyle.Medium:
                    style = Local_Utils.ExcelLineStyle.xlContinuous;
                    weight = Local_Utils.ExcelLineWeight.xlMedium;
                    break;
                case BorderLineStyle.Hair:
                    style = Local_Utils.ExcelLineStyle.xlContinuous;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.Dotted:
                    style = Local_Utils.ExcelLineStyle.xlDot;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.Double:
                    style = Local_Utils.ExcelLineStyle.xlDouble;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.Dashed:
                    style = Local_Utils.ExcelLineStyle.xlDash;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.DashDot:
                    style = Local_Utils.ExcelLineStyle.xlDashDot;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.DashDotDot:
                    style = Local_Utils.ExcelLineStyle.xlDashDotDot;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.SlantDashDot:
                    style = Local_Utils.ExcelLineStyle.xlSlantDashDot;
                    weight = Local_Utils.ExcelLineWeight.xlHairline;
                    break;
                case BorderLineStyle.MediumDashed:
                    style = Local_Utils.ExcelLineStyle.xlDash;
                    weight = Local_Utils.ExcelLineWeight.xlMedium;
                    break;
                case BorderLineStyle.MediumDashDot:
                    style = Local_Utils.ExcelLineStyle.xlDashDot;
                    weight = Local_Utils.ExcelLineWeight.xlMedium;
                    break;
                case BorderLineStyle.MediumDashDotDot:
                    style = Local_Utils.ExcelLineStyle.xlDashDotDot;
                    weight = Local_Utils.ExcelLineWeight.xlMedium;
                    break;
            }
            return style;
        }
        //---------------------
        public static bool AddSpecialEmbeddedReportsRange(string strRef, string Name = "")
        {
            string ModelRiskRef;
            if (!ConvertDXRef_to_ModelRiskRef(strRef, out ModelRiskRef))
            {
                return false;
            }
            Utils.RV_AddSpecialEmbeddedReportsRange(ModelRiskRef, Name);
            return true;
        }
        /// <summary>
        /// Evaluates an expression with the workbook's formula engine in the context of the first
        /// worksheet. Any exception returns null, so callers must check for null before using the
        /// result.
        /// </summary>
        public static ParameterValue Evaluate(string Expression)
        {
            try
            {
                FormulaEngine engine = SessionOptions.m_Workbook.FormulaEngine;

                // A formula being evaluated must refer to a worksheet. 
                Worksheet sheet = (Worksheet)SessionOptions.m_Workbook.Sheets[0];
                // The context position passed below is RightColumnIndex + 2 and 1, derived from
                // the first sheet's used range.
                int nColumn = sheet.GetUsedRange().RightColumnIndex + 1;
                DevExpress.Spreadsheet.Formulas.ExpressionContext context = new DevExpress.Spreadsheet.Formulas.ExpressionContext(nColumn + 1, 1, sheet);
                return engine.Evaluate(Expression, context);
            }
            catch
            {
                return null;
            }
        }

        /// <summary>
        /// ToArgb packs colours as 0xAARRGGBB, so the variable called R actually holds the blue
        /// byte and B the red one; the shifts then swap them. Example: a colour with red 0x12,
        /// green 0x34 and blue 0x56 has ARGB 0xFF123456 and comes out as 0x563412, the same as
        /// RGB(0x12, 0x34, 0x56). A zero ARGB value maps to white, as in RGB(Color).
        /// </summary>
        public static UInt32 ARGB_to_COLORREF(System.Drawing.Color Color)
        {
            int ci = Color.ToArgb();
            if (ci == 0)
                return (UInt32)16777215;
            int R = ci & 0xFF;
            int G = (ci >> 8) & 0xFF;
            int B = (ci >> 16) & 0xFF;
            return (UInt32)((R << 16) | (G << 8) | B);
        }

        /// <summary>
        /// Reverse of ARGB_to_COLORREF: the low byte is red, then green, then blue, and the result
        /// is fully opaque. 0x563412 gives red 0x12, green 0x34 and blue 0x56. Bits above the third
        /// byte are ignored.
        /// </summary>
        public static System.Drawing.Color COLORREF_to_ARGB(UInt32 Color)
        {
            int R = (int) Color & 0xFF;
            int G = (int)((Color >> 8) & 0xFF);
            int B = (int)((Color >> 16) & 0xFF);
            return System.Drawing.Color.FromArgb(R, G, B);
        }

        /// <summary>
        /// Shifts a reference in SessionOptions.m_Workbook by cy rows and cx columns and writes the
        /// result in cell_to_str format. An offset that leaves the sheet, or a reference that does
        /// not resolve, returns false with NewRef empty.
        /// </summary>
        public static bool GetOffsetFromRef(string strRef, out string NewRef, int cy, int cx)
        {
            NewRef = "";
            try
            {
                CellRange r = SessionOptions.m_Workbook.Range[strRef];
                CellRange offsetRange = r.Offset(cy, cx);
                return cell_to_str(out NewRef, offsetRange);
            }
            catch
            {
                return false;
            }
        }
        #endregion Range functions
    }
}
