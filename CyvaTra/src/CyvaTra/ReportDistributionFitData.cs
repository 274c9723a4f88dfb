/*
 * Loads a distribution-fit report file into DistrCount and the Content list. ParseIncomingData
 * reads the file as UTF-8, parses it as XML and matches element names in any letter case through
 * ReportChartXml. Both properties are reset only once the XML has parsed, so an early false leaves
 * the previous values in place.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;
using static CyvaTra.ReportChartXml;

namespace CyvaTra
{
    /// <summary>
    /// Reads the distribution-fit report file (UTF-8 XML): DISTR_COUNT, the number of fitted
    /// distributions (one column each), and RANGE_CONTENT elements (RANGE, CONTENT, IS_FORMULA)
    /// giving the value or formula of each cell or range of the report sheet.
    /// </summary>
    public class ReportDistributionFitData
    {
        public class RangeContent
        {
            public string Range { get; set; } = string.Empty;
            public string Content { get; set; } = string.Empty;
            public bool IsFormula { get; set; } = false;
        }

        public int DistrCount { get; private set; } = 0;
        public List<RangeContent> Content { get; private set; } = new List<RangeContent>();

        public bool ParseIncomingData(string strFileName)
        {
            if (string.IsNullOrWhiteSpace(strFileName))
                return false;

            string strData;
            if (!MRReport.ReadUTF8File(strFileName, out strData) || string.IsNullOrWhiteSpace(strData))
                return false;

            try
            {
                // The ROOT wrapper lets a payload with several top-level elements parse as one
                // document; malformed XML throws, and the catch turns that into false.
                XElement root = XDocument.Parse("<ROOT>\n" + strData + "\n</ROOT>").Root;

                DistrCount = 0;
                // Only the first DISTR_COUNT, at any depth, is read; a negative value becomes 0,
                // and one that is not an integer leaves 0.
                XElement countEl = root.Descendants().FirstOrDefault(x => Is(x, "DISTR_COUNT"));
                int n;
                if (countEl != null && int.TryParse(countEl.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out n))
                    DistrCount = Math.Max(0, n);

                Content.Clear();
                foreach (XElement el in root.Descendants().Where(x => Is(x, "RANGE_CONTENT")))
                {
                    // A missing IS_FORMULA counts as "0"; only "1" or "true", in any case, marks a
                    // formula.
                    string isFormula = Text(el, "IS_FORMULA") ?? "0";
                    // RANGE is trimmed but CONTENT keeps its surrounding spaces, so a value or
                    // formula reaches the sheet exactly as written.
                    Content.Add(new RangeContent
                    {
                        Range = Text(el, "RANGE") ?? string.Empty,
                        Content = el.Elements().FirstOrDefault(x => Is(x, "CONTENT"))?.Value ?? string.Empty,
                        IsFormula = isFormula == "1" || string.Equals(isFormula, "true", StringComparison.OrdinalIgnoreCase)
                    });
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
