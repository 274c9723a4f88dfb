/*
 * Reads an embedded-report export, an XML document rooted at EMBEDDED_REPORT, into header
 * properties, cell values with formatting and borders, and merged areas. ParseIncomingData reads
 * the file, parses the whole text, fills the header, then clears and refills Values and
 * MergedAreas. GetInt, GetUInt and GetString turn missing or malformed child elements into 0 or an
 * empty string. The header casts are strict: a non-numeric header value throws, is caught, and
 * makes the method return false.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

namespace CyvaTra
{
    public class ReportChartData_EmbeddedReports
    {
        public string m_csName { get; private set; } = string.Empty;
        public string m_csRef { get; private set; } = string.Empty;
        public int m_idSimul { get; private set; } = 0;

        public int m_nTopRow { get; private set; } = 0;
        public int m_nLeftCol { get; private set; } = 0;
        public int m_nRowsCount { get; private set; } = 0;
        public int m_nColsCount { get; private set; } = 0;
        public int m_CountOfVals { get; private set; } = 0;
        public int m_CountOfMergedAreas { get; private set; } = 0;

        public List<RangeValue> Values { get; } = new List<RangeValue>();
        public List<MergedArea> MergedAreas { get; } = new List<MergedArea>();

        // Raw xml of the last successfully parsed report
        public string RawXml { get; private set; } = string.Empty;

        public bool ParseIncomingData(string strFileName)
        {
            // A blank path, a failed or throwing read, or an empty file returns false before any
            // property changes.
            if (string.IsNullOrWhiteSpace(strFileName)) return false;

            string strChartData;
            try
            {
                if (!MRReport.ReadUTF8File(strFileName, out strChartData)) return false;
            }
            catch
            {
                return false;
            }

            if (string.IsNullOrWhiteSpace(strChartData)) return false;

            try
            {
                XDocument doc = XDocument.Parse(strChartData);
                // doc.Element only matches the document root, so a root with another name or
                // letter case returns false.
                XElement root = doc.Element("EMBEDDED_REPORT");
                if (root == null) return false;

                // The explicit XElement casts give null for a missing element, which becomes "" or
                // 0 here; present but non-integer text makes the int? cast throw, which sends
                // control to the catch below.
                m_csName = (string)root.Element("RDATA_NAME") ?? "";
                m_csRef = (string)root.Element("RDATA_LOCATION") ?? "";
                m_idSimul = (int?)root.Element("RDATA_IDSIMUL") ?? 0;

                m_nTopRow = (int?)root.Element("TOPROW") ?? 0;
                m_nLeftCol = (int?)root.Element("LEFTCOL") ?? 0;
                m_nRowsCount = (int?)root.Element("ROWSCOUNT") ?? 0;
                m_nColsCount = (int?)root.Element("COLSCOUNT") ?? 0;
                // COUNTOFVALS and COUNTOFMERGEDAREAS are stored as given; the lists are filled
                // from the elements actually present, without comparing against these counts.
                m_CountOfVals = (int?)root.Element("COUNTOFVALS") ?? 0;
                m_CountOfMergedAreas = (int?)root.Element("COUNTOFMERGEDAREAS") ?? 0;

                // The lists are cleared only after the header is converted, so a malformed header
                // keeps the old Values and MergedAreas, though earlier header properties already
                // hold new values.
                Values.Clear();
                MergedAreas.Clear();

                // RVALS
                XElement valsEl = root.Element("RVALS");
                if (valsEl != null)
                {
                    // Element names here are matched exactly, including letter case; an RVAL
                    // missing a child still yields an entry with 0 or "" for that field.
                    foreach (var rvalEl in valsEl.Elements("RVAL"))
                    {
                        var rv = new RangeValue();
                        rv.m_ValType = GetInt(rvalEl.Element("RVALTYPE"));
                        rv.m_Value = GetString(rvalEl.Element("RVAL_VALUE"));
                        rv.m_offsetRow = GetInt(rvalEl.Element("OFFSETROW"));
                        rv.m_offsetCol = GetInt(rvalEl.Element("OFFSETCOL"));
                        rv.m_clrText = GetUInt(rvalEl.Element("CLRTEXT"));
                        rv.m_clrBk = GetUInt(rvalEl.Element("CLRBK"));
                        rv.m_FontSize = GetInt(rvalEl.Element("FONTSIZE"));
                        rv.m_FontName = GetString(rvalEl.Element("FONTNAME"));
                        rv.m_Italic = GetInt(rvalEl.Element("FONTITALIC"));
                        rv.m_UnderlineStyle = GetInt(rvalEl.Element("UNDERLINESTYLE"));
                        rv.m_HorizontalAlignment = GetInt(rvalEl.Element("HALIGNMENT"));
                        rv.m_VerticalAlignment = GetInt(rvalEl.Element("VALIGNMENT"));
                        rv.CellWidth = GetInt(rvalEl.Element("CELLWIDTH"));
                        rv.CountBorders = GetInt(rvalEl.Element("COUNTBORDERS"));

                        XElement bordersEl = rvalEl.Element("BORDERS");
                        if (bordersEl != null)
                        {
                            // Borders come from the BORDER elements present; CountBorders is read
                            // separately and not compared with m_Borders.
                            foreach (var bEl in bordersEl.Elements("BORDER"))
                            {
                                var bi = new BorderInfo()
                                {
                                    m_Index = GetInt(bEl.Element("BORDERINDEX")),
                                    m_LineStyle = GetInt(bEl.Element("BORDERLINESTYLE")),
                                    m_Weight = GetInt(bEl.Element("BORDERWEIGHT")),
                                    m_Color = GetUInt(bEl.Element("BORDERCOLOR"))
                                };
                                rv.m_Borders.Add(bi);
                            }
                        }

                        Values.Add(rv);
                    }
                }

                // MERGED AREAS
                XElement mergedEl = root.Element("MERGEDAREAS");
                if (mergedEl != null)
                {
                    foreach (var ma in mergedEl.Elements("MERGEDAREA"))
                    {
                        var M = new MergedArea()
                        {
                            m_nTopRow = GetInt(ma.Element("TOP")),
                            m_nLeftCol = GetInt(ma.Element("LEFT")),
                            m_nBottomRow = GetInt(ma.Element("BOTTOM")),
                            m_nRightCol = GetInt(ma.Element("RIGHT"))
                        };
                        MergedAreas.Add(M);
                    }
                }

                RawXml = strChartData;
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// NumberStyles.Integer allows surrounding whitespace and a leading sign, so " 12 " gives
        /// 12 and "-3" gives -3; a missing element, a fraction or an out-of-range number gives 0.
        /// </summary>
        private int GetInt(XElement el)
        {
            if (el == null) return 0;
            int v;
            if (int.TryParse(el.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
            return 0;
        }
        /// <summary>
        /// Like GetInt but unsigned: "-1" fails and gives 0, while values up to 4294967295 are
        /// kept.
        /// </summary>
        private uint GetUInt(XElement el)
        {
            if (el == null) return 0;
            uint v;
            if (uint.TryParse(el.Value, NumberStyles.Integer, CultureInfo.InvariantCulture, out v)) return v;
            return 0;
        }
        /// <summary>
        /// Returns the element's text, including that of nested elements; a missing element gives
        /// "" rather than null.
        /// </summary>
        private string GetString(XElement el)
        {
            if (el == null) return string.Empty;
            return el.Value;
        }

        /// <summary>
        /// One cell of the report range, built from one RVAL element, with its text, colours, font,
        /// alignment, width and border list.
        /// </summary>
        public class RangeValue
        {
            public List<BorderInfo> m_Borders { get; } = new List<BorderInfo>();

            public int m_ValType { get; set; }
            public string m_Value { get; set; }
            public int m_offsetRow { get; set; }
            public int m_offsetCol { get; set; }
            public uint m_clrText { get; set; }
            public uint m_clrBk { get; set; }
            public int m_FontSize { get; set; }
            public string m_FontName { get; set; }
            public int m_Italic { get; set; }
            public int m_UnderlineStyle { get; set; }
            public int m_HorizontalAlignment { get; set; }
            public int m_VerticalAlignment { get; set; }
            public int CellWidth { get; set; }
            public int CountBorders { get; set; }
        }

        public class BorderInfo
        {
            public int m_Index { get; set; }
            public int m_LineStyle { get; set; }
            public int m_Weight { get; set; }
            public uint m_Color { get; set; }
        }

        public class MergedArea
        {
            public int m_nTopRow { get; set; }
            public int m_nLeftCol { get; set; }
            public int m_nBottomRow { get; set; }
            public int m_nRightCol { get; set; }
        }
    }
}
