/*
 * Holds a cell's address and formula along with lists of precedent references, indices and
 * rectangular locations. It also provides helpers that turn column and row numbers into A1 text
 * and back. TRect stores a 0-based block on a sheet and formats it through ShortRefA1. The link
 * methods add sheet names from a dictionary the caller supplies. CellReferenceHelper parses and
 * builds A1 references with `$` markers and uses 1-based columns throughout.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

namespace XLReaderLib
{
    public class CellFunc
    {
        public class TRect
        {
            public int m_sheet_ind { get; set; }
            public int m_x1 { get; set; }
            public int m_y1 { get; set; }
            public int m_x2 { get; set; }
            public int m_y2 { get; set; }

            /// <summary>
            /// Width times height, which is only meaningful when x2 &gt;= x1 and y2 &gt;= y1; for
            /// example, x 0..2 and y 1..1 give 3 * 1 = 3.
            /// </summary>
            public int Count()
            {
                return (m_x2 - m_x1 + 1) * (m_y2 - m_y1 + 1);
            }

            public string ToShortRef()
            {
                // The x fields act as columns and the y fields as rows, so one cell prints as "A1"
                // and a larger block prints as "B2:D5".
                if (this.Count() == 1)
                {
                    return ShortRefA1(m_x1 + 1, m_y1 + 1); // convert 0-based indices to 1-based
                }
                else
                {
                    return ShortRefA1(m_x1 + 1, 1 + m_y1) + ":" + ShortRefA1(m_x2 + 1, m_y2 + 1);
                }
            }
        }

        /// <summary>
        /// Every coordinate and the sheet index start at zero.
        /// </summary>
        public TRect m_Location = new TRect();

        public CellFunc()
        {
            PrecedentRefs = new List<string>();
            PrecedentInds = new List<int>();
            PrecedentRefsLocations = new List<TRect>();
        }

        public static String ShortRefA1(int colIndex, int rowIndex)
        {
            // adapted to accept 1st column as index 1
            String s = "";
            // Converts the column in base 26 with no zero digit; for example, 28 becomes 27
            // (letter B, quotient 1), then 0 (letter A), giving "AB". A column of 0 or less
            // returns only the row number.
            while (colIndex > 0)
            {
                colIndex -= 1;
                s = ((char)('A' + colIndex % 26)) + s;
                colIndex = colIndex / 26;
            }
            return s + rowIndex;            
        }

        public string CellAddress { get; set; }
        public string Formula { get; set; }

        public List<string> PrecedentRefs { get; set; }
        public List<TRect> PrecedentRefsLocations { get; set; }
        public List<int> PrecedentInds { get; set; }


        public string LinkLocationToRef(int i, ref Dictionary<int, string> sheetIndexToName)
        {
            // The bounds are checked against PrecedentRefs, but the values are read from
            // PrecedentRefsLocations.
            if (i < 0 || i >= PrecedentRefs.Count)
            {
                return "";
            }

            string sheetName;

            // When the sheet index is missing from the dictionary, sheetName stays null and the
            // result starts with "!".
            sheetIndexToName.TryGetValue(PrecedentRefsLocations[i].m_sheet_ind, out sheetName); 

            return sheetName + "!" + PrecedentRefsLocations[i].ToShortRef(); 

        }

        public string PrepareUsedLinksForLog(ref Dictionary<int, string> sheetIndexToName)
        {
            StringBuilder sb = new StringBuilder();

            // This walks the locations list; a location past the end of the refs list gives an
            // empty link.
            for (int i = 0; i < PrecedentRefsLocations.Count; i++)
            {
                // The tags are joined with no separator, for example
                // "<link>S!A1</link><link>S!B2:C3</link>"; an empty locations list gives "".
                sb.Append("<link>" + LinkLocationToRef(i, ref sheetIndexToName) + "</link>");
            }

            return sb.ToString();
        }

    }

    public static class CellReferenceHelper
    {
        // Parses cell references like: A1, $B$2, C$3, $D4
        public static CellReferenceInfo Parse(string cellRef)
        {
            // The pattern is unanchored and case-sensitive, so it takes the first uppercase match
            // anywhere; "Sheet1!B$2" yields B$2, and "A1:B2" yields only A1.
            var match = Regex.Match(cellRef, @"(\$?)([A-Z]{1,3})(\$?)(\d+)");

            if (!match.Success)
                throw new ArgumentException("Invalid cell reference: " + cellRef);

            var colPart = match.Groups[2].Value;
            var rowPart = match.Groups[4].Value;

            // Column becomes 1-based, and a row with too many digits makes int.Parse throw.
            var info = new CellReferenceInfo
            {
                Column = ColumnNameToIndex(colPart),
                Row = int.Parse(rowPart),
                ColumnAbsolute = match.Groups[1].Value == "$",
                RowAbsolute = match.Groups[3].Value == "$"
            };

            return info;
        }

        // Creates a reference string like: $A$1 etc.
        public static string ToAddress(int col, int row, bool colAbs, bool rowAbs)
        {
            var colLetter = ColumnIndexToName(col);
            // For example, (3, 5, true, false) produces "$C5".
            return $"{(colAbs ? "$" : "")}{colLetter}{(rowAbs ? "$" : "")}{row}";
        }

        // Converts column name like "AA" to 1-based index (e.g. A=1, Z=26, AA=27)
        public static int ColumnNameToIndex(string columnName)
        {
            int sum = 0;
            foreach (char c in columnName)
            {
                // Builds the value in base 26, Horner style: "AA" goes 0*26+1 = 1, then 1*26+1 =
                // 27. Characters that are not letters are not rejected.
                sum *= 26;
                sum += (char.ToUpper(c) - 'A' + 1);
            }
            return sum;
        }

        // Converts index like 27 back to "AA"
        public static string ColumnIndexToName(int index)
        {
            var columnName = "";
            while (index > 0)
            {
                // Subtracting 1 before each step means there is no zero letter; 27 gives 26 % 26 =
                // 0 (A), then index 1 gives A, so the result is "AA". An index of 0 or less
                // returns "".
                int modulo = (index - 1) % 26;
                columnName = Convert.ToChar('A' + modulo) + columnName;
                index = (index - 1) / 26;
            }
            return columnName;
        }
    }

    public class CellReferenceInfo
    {
        /// <summary>
        /// This is the 1-based value from ColumnNameToIndex, so A is 1.
        /// </summary>
        public int Column;
        public int Row;
        public bool ColumnAbsolute;
        public bool RowAbsolute;
    }
}
