using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Turns a worksheet argument of a number, a range or an array into a flat double array; the
    /// twin of CStrArray for numbers.
    /// </summary>
    internal class CDigitsArray
    {
        /// <summary>
        /// A single value or a range or array of one row or one column. A block of several rows and
        /// columns, or a cell that isn't a number, returns false. With MarkMissingCells empty cells
        /// become NaN, else 0.
        /// </summary>
        public static bool InitSingleDimArray(ParameterValue xlArg, out double[] csArray, out int count, bool MarkMissingCells = false)
        {
            int rows, cols;
            if (!InitArray(xlArg, out csArray, out count, out rows, out cols, MarkMissingCells))
                return false;
            return rows == 1 || cols == 1;
        }

        /// <summary>
        /// Any shape, flattened; with MarkMissingCells empty cells become NaN, else 0.
        /// </summary>
        public static bool InitArray(ParameterValue xlArg, out double[] csArray, out int count, bool MarkMissingCells = false)
        {
            return InitArray(xlArg, out csArray, out count, out _, out _, MarkMissingCells);
        }

        /// <summary>
        /// Also gives the rows and columns of the argument (1 and 1 for a single value). Values are
        /// read in the order of the range's own linear indexing, arrays row by row.
        /// </summary>
        public static bool InitArray(ParameterValue xlArg, out double[] csArray, out int count, out int rows, out int cols, bool MarkMissingCells)
        {
            csArray = null;
            count = 0;
            rows = cols = 1;
            if (xlArg.IsRange)
            {
                rows = xlArg.RangeValue.RowCount;
                cols = xlArg.RangeValue.ColumnCount;
            }
            else if (xlArg.IsArray)
            {
                rows = xlArg.ArrayValue.GetLength(0);
                cols = xlArg.ArrayValue.GetLength(1);
            }
            if (!Utils.coerce_to_array(xlArg, ref csArray, ref count, MarkMissingCells) || csArray == null)
            {
                csArray = null;
                count = 0;
                return false;
            }
            return true;
        }

        public static bool InitArray(ArrayValue xlArg, out double[] csArray, out int count, bool MarkMissingCells = false)
        {
            csArray = null;
            count = 0;
            if (xlArg == null || xlArg.Values == null)
                return false;
            return InitArray(new ParameterValue(xlArg.Values), out csArray, out count, MarkMissingCells);
        }

        /// <summary>
        /// Field names exist only for SQL-type data objects, which the native engine reads; it
        /// gives them for the data object that the range argument refers to.
        /// </summary>
        public static bool ReadDataObjectFieldNames(out string[] FieldNames, ParameterValue xlArg)
        {
            FieldNames = null;
            string strRef;
            if (!xlArg.IsRange || !Utils.cell_to_str(out strRef, xlArg.RangeValue))
                return false;
            IntPtr pNames;
            int count = LantarioDataObject_GetFieldNames_LIBCore(strRef, out pNames);
            if (count <= 0)
                return false;
            FieldNames = CMRString.IntPtrToString(pNames).Split('\n');
            return true;
        }

        /// <summary>
        /// Returns the number of fields and their names as one text, one name a line.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        static extern int LantarioDataObject_GetFieldNames_LIBCore(string DataRef, out IntPtr pNames);
    }
}
