/*
 * Reads a correlation-matrix export from a UTF-8 file and turns its tag-delimited text into
 * variable descriptions and matrix cells. ParseIncomingData clears the previous result, then uses
 * Between for single values and Blocks for repeated blocks. Both helpers find tags by plain
 * case-insensitive text search rather than an XML parser, so the input need not be well-formed
 * XML.
 */
using System;
using System.Collections.Generic;

namespace CyvaTra
{
    public class ReportChartData_CorrMatrix
    {
        public class CorrmatVar
        {
            public string Name { get; set; }
            public string Ref { get; set; }
            public string Type { get; set; }
            public string Range { get; set; }
        }

        public class Point
        {
            public int Row { get; set; }
            public int Col { get; set; }
            public double Val { get; set; }
        }

        /// <summary>
        /// Taken from VAR_COUNT when it parses as an integer, otherwise from the number of VAR
        /// blocks; it is not compared with Variables.Count.
        /// </summary>
        public int VariablesCount { get; private set; }
        public List<CorrmatVar> Variables { get; private set; } = new List<CorrmatVar>();
        /// <summary>
        /// One entry per POINT block, in file order; Row and Col are stored as given, with no range
        /// check.
        /// </summary>
        public List<Point> Points { get; private set; } = new List<Point>();

        public bool ParseIncomingData(string strFileName)
        {
            // A failed read or a blank file returns false before anything is cleared, so the
            // previous results stay in place.
            if (!MRReport.ReadUTF8File(strFileName, out string strChartData))
                return false;
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            string src = strChartData;
            Variables.Clear();
            Points.Clear();
            VariablesCount = 0;

            // variables count
            string vc = Between(src, "VAR_COUNT");
            if (!string.IsNullOrEmpty(vc) && int.TryParse(vc, out int parsedVarCount))
            {
                VariablesCount = parsedVarCount;
            }

            // parse variables from repeated <VAR> blocks
            foreach (var varblock in Blocks(src, "VAR"))
            {
                var v = new CorrmatVar
                {
                    Name = Between(varblock, "NAME"),
                    Ref = Between(varblock, "REF"),
                    Type = Between(varblock, "TYPE"),
                    Range = Between(varblock, "RANGE")
                };
                v.Name = v.Name ?? string.Empty;
                v.Ref = v.Ref ?? string.Empty;
                v.Type = v.Type ?? string.Empty;
                v.Range = v.Range ?? string.Empty;
                Variables.Add(v);
            }

            // parse points from repeated <POINT> blocks
            foreach (var pblock in Blocks(src, "POINT"))
            {
                string rowRaw = Between(pblock, "ROW");
                string colRaw = Between(pblock, "COL");
                string valRaw = Between(pblock, "VAL");

                // TryParse sets its out value to zero when it fails, so a missing or malformed
                // ROW, COL or VAL gives 0 instead of dropping the point; with AllowThousands,
                // "1,234.5" parses as 1234.5.
                int r = 0, c = 0; double val = 0.0;
                int.TryParse(rowRaw, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out r);
                int.TryParse(colRaw, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out c);
                double.TryParse(valRaw, System.Globalization.NumberStyles.Float | System.Globalization.NumberStyles.AllowThousands, System.Globalization.CultureInfo.InvariantCulture, out val);

                Points.Add(new Point { Row = r, Col = c, Val = val });
            }

            // if VariablesCount still zero but we have variables, set it
            if (VariablesCount == 0 && Variables.Count > 0) VariablesCount = Variables.Count;

            return (Variables.Count > 0 || Points.Count > 0);
        }

        // helper: extract inner text between <tag> ... </tag> (case-insensitive)
        internal static string Between(string src, string tag)
        {
            string open = "<" + tag + ">";
            string close = "</" + tag + ">";
            // Only the first opening tag counts, and the closing tag is searched after it; "<NAME>
            // A </NAME>" gives "A", and a missing tag gives an empty string.
            int i = src.IndexOf(open, StringComparison.OrdinalIgnoreCase);
            if (i < 0) return string.Empty;
            i += open.Length;
            int j = src.IndexOf(close, i, StringComparison.OrdinalIgnoreCase);
            if (j < 0) return string.Empty;
            return src.Substring(i, j - i).Trim();
        }

        // helper: find occurrences of <blockTag>...</blockTag> and yield the inner text each time
        internal static IEnumerable<string> Blocks(string src, string blockTag)
        {
            string open = "<" + blockTag + ">";
            string close = "</" + blockTag + ">";
            int idx = 0;
            while (true)
            {
                // Each search resumes after the previous closing tag, so blocks come out in order
                // without overlap; inner text is not trimmed, and an opening tag with no close
                // ends the sequence.
                int i = src.IndexOf(open, idx, StringComparison.OrdinalIgnoreCase);
                if (i < 0) yield break;
                i += open.Length;
                int j = src.IndexOf(close, i, StringComparison.OrdinalIgnoreCase);
                if (j < 0) yield break;
                yield return src.Substring(i, j - i);
                idx = j + close.Length;
            }
        }
    }
}
