/*
 * Flattens one spreadsheet function argument into a string array plus its length. Text gives one
 * element. A cell range gives each cell's formula, or each cell's value as text when bIsFormula is
 * false, in the range's index order. An inline array gives its values row by row, and any other
 * argument kind gives null and false.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    internal class CStrArray
    {
        public static bool InitArray(ParameterValue xlArg, out string[] csArray, out int str_count, bool bIsFormula)
        {
            str_count = 0;
            if (xlArg.IsText)
            {
                // A text argument whose TextValue is null is rejected with a null array.
                if (null == xlArg.TextValue)
                {
                    csArray = null;
                    return false;
                }
                csArray = new string[] { xlArg.TextValue };
                str_count = 1;
                return true;
            }
            else if (xlArg.IsRange)
            {
                int row_cnt = xlArg.RangeValue.RowCount;
                int col_cnt = xlArg.RangeValue.ColumnCount;
                // Example: a 2 by 3 range gives 6 elements.
                int i_cnt = row_cnt * col_cnt;
                csArray = new string[i_cnt];
                if (bIsFormula)
                {
                    for (int i = 0; i < i_cnt; i++)
                    {
                        try
                        {
                            // If a cell's formula can't be read, the method returns false, and the
                            // out array is left partly filled.
                            csArray[i] = ((CellRange)xlArg.RangeValue[i]).Formula;
                        }
                        catch
                        {
                            return false;
                        }
                    }
                }
                else
                {
                    for (int i = 0; i < i_cnt; i++)
                    {
                        // Text cells use TextValue directly; other values go through ToString, and
                        // an exception there returns false.
                        if (((CellRange)xlArg.RangeValue[i]).Value.IsText)
                        {
                            csArray[i] = ((CellRange)xlArg.RangeValue[i]).Value.TextValue;
                        }
                        else
                        {
                            try
                            {
                                csArray[i] = ((CellRange)xlArg.RangeValue[i]).Value.ToString();
                            }
                            catch
                            {
                                return false;
                            }
                        }
                    }
                }
                str_count = i_cnt;
                return true;
            }
            else if (xlArg.IsArray)
            {
                int row_cnt = xlArg.ArrayValue.GetLength(0);
                int col_cnt = xlArg.ArrayValue.GetLength(1);
                int i_cnt = row_cnt * col_cnt;
                csArray = new string[i_cnt];

                int index = 0;
                // Row-major order: for a 2 by 2 array the elements are [0,0], [0,1], [1,0], [1,1].
                for (int i = 0; i < row_cnt; i++)
                    for (int j = 0; j < col_cnt; j++)
                        if (xlArg.ArrayValue[i, j].IsText)
                        {
                            csArray[index++] = xlArg.ArrayValue[i, j].TextValue;
                        }
                        else
                        {
                            try
                            {
                                csArray[index++] = xlArg.ArrayValue[i, j].ToString();
                            }
                            catch
                            {
                                // Unlike the range branch, a failed conversion here also sets the
                                // array to null.
                                csArray = null;
                                return false;
                            }
                        }
            }
            else
            {
                csArray = null;
                return false;
            }
            // Only the array branch reaches this point, and str_count equals its element count.
            str_count = csArray.Length;
            return true;
        }
    }
}
