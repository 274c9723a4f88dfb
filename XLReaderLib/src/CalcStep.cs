/*
 * Holds one sheet index together with a list of integer function indices; the constructor sets the
 * index and starts the list empty.
 */
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;

namespace XLReaderLib
{
    public class CalcStep
    {
        public CalcStep(int sheetIndex)
        {
            SheetIndex = sheetIndex;
            FunctionIndices = new List<int>();
        }

        public int SheetIndex { get; set; }
        public List<int> FunctionIndices { get; set; }
    }
}
