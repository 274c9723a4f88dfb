using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// An array argument (an array constant or the values of a range) read as a grid of cell
    /// values, as Utils.coerce_to_Array gives it to CDigitsArray.InitArray.
    /// </summary>
    public class ArrayValue
    {
        public CellValue[,] Values;

        public ArrayValue(CellValue[,] values)
        {
            Values = values;
        }
    }
}
