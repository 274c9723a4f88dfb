/*
 * Turns chart payload XML text into in-memory data for drawing, with one parser class for scatter
 * charts and one for spider charts. The scatter parser matches element names without regard to
 * case and at any depth, builds one ScatterPair per SCATTER block, and keeps each pair's X and Y
 * value lists aligned by position, padding with NaN up to a point count. The spider parser wraps
 * the text in a root element and reads its direct children by exact name, building SpiderVar
 * entries either from VAR elements or from the rows of a top-level VAR_VALUES block. Both parsers
 * return false instead of throwing on blank or unloadable input, and callers read the public
 * properties only after a true result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Linq;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Parses the scatter chart XML payload and stores
    /// the parsed ScatterPair entries ready for drawing.
    /// </summary>
    public class ReportChartData_Scatter
    {
        /// <summary>
        /// Text of the first IMAGE_PATH element found at any depth, or null when there is none.
        /// </summary>
        public string ImagePath { get; private set; }
        
        /// <summary>
        /// Holds 0 unless IS_PERCENTILE parses as an integer, taken as is, or as a boolean, which
        /// maps to 1 or 0.
        /// </summary>
        public int m_IsPercentile { get; private set; }

        /// <summary>
        /// The number of points to draw, taken from the first
        /// <see cref="ScatterPair"/> that declares a valid POINTS_TO_DRAW value.
        /// </summary>
        public int m_nPointsNumber_ToDraw { get; private set; }

        /// <summary>Parses the raw chart data string.</summary>
        public bool ParseIncomingData(string strChartData)
        {
            // Blank input returns false before any property is touched, so results from an earlier
            // call stay in place.
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            try
            {
                XDocument xdoc;
                // The first attempt accepts a complete document; the fallback wraps the text in a
                // ROOT element so that a run of sibling elements with no single root can load too.
                // If the wrapped text also fails to load, the outer catch returns false.
                try
                {
                    xdoc = XDocument.Parse(strChartData);
                }
                catch
                {
                    string sXml = "<ROOT>\n" + strChartData + "\n</ROOT>";
                    xdoc = XDocument.Parse(sXml);
                }

                XElement root = xdoc.Root;
                if (root == null)
                    return false;

                Func<XElement, string, XElement> Node =
                    (el, name) => el?.Elements().FirstOrDefault(x =>
                        string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase));

                Func<XElement, string, IEnumerable<XElement>> NodesByName =
                    (el, name) => el?.Elements().Where(x =>
                        string.Equals(x.Name.LocalName, name, StringComparison.OrdinalIgnoreCase))
                    ?? Enumerable.Empty<XElement>();

                // Descendants() searches the whole tree, so IMAGE_PATH is found whether it sits
                // under the root, under a CHART element, or deeper.
                XElement imgEl = root.Descendants().FirstOrDefault(x =>
                    string.Equals(x.Name.LocalName, "IMAGE_PATH", StringComparison.OrdinalIgnoreCase));
                ImagePath = imgEl?.Value;

                m_IsPercentile = 0;
                
                // Reset to 0 first so a payload without IS_PERCENTILE does not keep the value from
                // a previous call; text that is neither an integer nor true or false also leaves
                // it at 0.
                XElement IsPercentileEl = root.Descendants().FirstOrDefault(x =>
                    string.Equals(x.Name.LocalName, "IS_PERCENTILE", StringComparison.OrdinalIgnoreCase));

                if (IsPercentileEl != null)
                {
                    string s = IsPercentileEl.Value.Trim();
                    // Invariant culture keeps the parse independent of the machine's regional
                    // settings.
                    if (Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out var r))
                        m_IsPercentile = r;
                    else if (bool.TryParse(s, out var b))
                        m_IsPercentile = b ? 1 : 0;
                }


                // The point count and the scatter list are reset here, after ImagePath has been
                // set, so every call rebuilds the list from scratch.
                m_nPointsNumber_ToDraw = 0;
                m_scatters.Clear();


                // <ROOT><CHART>...<SCATTER>... or root directly contains SCATTER's
                var scatterEls = root.Descendants().Where(x =>
                    string.Equals(x.Name.LocalName, "SCATTER", StringComparison.OrdinalIgnoreCase));

                // A payload without SCATTER elements is still a success, leaving m_scatters empty
                // and the point count at 0.
                if (!scatterEls.Any())
                    return true;

                foreach (var scEl in scatterEls)
                {
                    var pair = new ScatterPair();

                    // IDSIMUL must be a direct child of the SCATTER block; a missing element or
                    // non-integer text both yield -1.
                    XElement simulEl = scEl.Elements().FirstOrDefault(x =>
                        string.Equals(x.Name.LocalName, "IDSIMUL", StringComparison.OrdinalIgnoreCase));
                    if (simulEl != null)
                    {
                        if (!int.TryParse(simulEl.Value.Trim(), NumberStyles.Integer,
                                          CultureInfo.InvariantCulture, out int iv))
                            iv = -1;
                        pair.m_idSimul = iv;
                    }
                    else
                    {
                        pair.m_idSimul = -1;
                    }

                    // A negative POINTS_TO_DRAW is clamped to 0, and 0 means no truncation or
                    // padding for this block. Text that does not parse leaves nPts at 0 and the
                    // pair's own count at its default of 0.
                    XElement ptdEl = scEl.Elements().FirstOrDefault(x =>
                        string.Equals(x.Name.LocalName, "POINTS_TO_DRAW", StringComparison.OrdinalIgnoreCase));
                    int nPts = 0;
                    if (ptdEl != null)
                    {
                        if (int.TryParse(ptdEl.Value.Trim(), NumberStyles.Integer,
                                         CultureInfo.InvariantCulture, out int iv))
                        {
                            nPts = Math.Max(0, iv);
                            pair.m_nPointsNumber_ToDraw = nPts;
                            // Only the first positive count is kept at class level: blocks
                            // declaring 0, 5 and 8 give m_nPointsNumber_ToDraw = 5, because a 0
                            // does not lock the value.
                            if (m_nPointsNumber_ToDraw == 0)
                                m_nPointsNumber_ToDraw = nPts;
                        }
                    }

                    // Only direct VAR children count; the first becomes the X variable and the
                    // second the Y variable, and any further VAR elements are ignored.
                    var varEls = scEl.Elements().Where(x =>
                        string.Equals(x.Name.LocalName, "VAR", StringComparison.OrdinalIgnoreCase)).ToList();

                    // NAME, REF and TYPE default to an empty string when absent, so these strings
                    // are never null once a VAR has been read.
                    if (varEls.Count >= 1)
                    {
                        var v0 = varEls[0];
                        pair.X.Index = 0;
                        pair.X.Name = v0.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "NAME", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;
                        pair.X.Ref = v0.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "REF", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;
                        pair.X.Type = v0.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "TYPE", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;

                        XElement yEl0 = v0.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "Y", StringComparison.OrdinalIgnoreCase));
                        if (yEl0 != null)
                        {
                            string sY = yEl0.Value;
                            if (!string.IsNullOrEmpty(sY))
                            {
                                // RemoveEmptyEntries drops empty tokens, so "1,,2" yields two
                                // values rather than three. A token that is not a number still
                                // takes a slot as NaN, so later values keep their positions.
                                string[] parts = sY.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                // With nPts = 3 and Y text "4,5,6,7", only 4, 5 and 6 are read;
                                // with nPts = 0 all four are kept.
                                int limit = nPts > 0 ? Math.Min(parts.Length, nPts) : parts.Length;
                                for (int i = 0; i < limit; i++)
                                {
                                    if (double.TryParse(parts[i].Trim(), NumberStyles.Any,
                                                        CultureInfo.InvariantCulture, out double d))
                                        pair.X.YValues.Add(d);
                                    else
                                        pair.X.YValues.Add(double.NaN);
                                }
                                // Short lists are padded with NaN up to nPts: with nPts = 5 and
                                // "1,x,3" the list becomes [1, NaN, 3, NaN, NaN]. Padding happens
                                // only when a non-empty Y element exists; a VAR without Y text
                                // keeps an empty list.
                                if (nPts > 0 && pair.X.YValues.Count < nPts)
                                {
                                    while (pair.X.YValues.Count < nPts) pair.X.YValues.Add(double.NaN);
                                }
                            }
                        }
                    }

                    // The Y variable is read by the same rules as X, so both lists share the same
                    // truncation and padding for this block.
                    if (varEls.Count >= 2)
                    {
                        var v1 = varEls[1];
                        pair.Y.Index = 1;
                        pair.Y.Name = v1.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "NAME", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;
                        pair.Y.Ref = v1.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "REF", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;
                        pair.Y.Type = v1.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "TYPE", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty;

                        XElement yEl1 = v1.Elements().FirstOrDefault(e =>
                            string.Equals(e.Name.LocalName, "Y", StringComparison.OrdinalIgnoreCase));
                        if (yEl1 != null)
                        {
                            string sY = yEl1.Value;
                            if (!string.IsNullOrEmpty(sY))
                            {
                                string[] parts = sY.Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
                                int limit = nPts > 0 ? Math.Min(parts.Length, nPts) : parts.Length;
                                for (int i = 0; i < limit; i++)
                                {
                                    if (double.TryParse(parts[i].Trim(), NumberStyles.Any,
                                                        CultureInfo.InvariantCulture, out double d))
                                        pair.Y.YValues.Add(d);
                                    else
                                        pair.Y.YValues.Add(double.NaN);
                                }
                                if (nPts > 0 && pair.Y.YValues.Count < nPts)
                                {
                                    while (pair.Y.YValues.Count < nPts) pair.Y.YValues.Add(double.NaN);
                                }
                            }
                        }
                    }

                    // POINTS is read only when the block has no VAR children at all; a block with
                    // even one VAR skips this path.
                    if (!varEls.Any())
                    {
                        var pointsEl = scEl.Elements().FirstOrDefault(x =>
                            string.Equals(x.Name.LocalName, "POINTS", StringComparison.OrdinalIgnoreCase));
                        if (pointsEl != null)
                        {
                            var xs = new List<double>();
                            var ys = new List<double>();
                            foreach (var pt in pointsEl.Elements().Where(x =>
                                         string.Equals(x.Name.LocalName, "Point", StringComparison.OrdinalIgnoreCase)))
                            {
                                // Lowercase attribute names are tried first, then uppercase. A
                                // missing attribute gives null, which TryParse rejects, so that
                                // coordinate becomes NaN.
                                var sxVal = pt.Attribute("x")?.Value ?? pt.Attribute("X")?.Value;
                                var syVal = pt.Attribute("y")?.Value ?? pt.Attribute("Y")?.Value;
                                // x and y are added together for each Point, so the two lists
                                // always have equal length and index i is one point.
                                if (!double.TryParse(sxVal, NumberStyles.Any, CultureInfo.InvariantCulture, out double px))
                                    px = double.NaN;
                                if (!double.TryParse(syVal, NumberStyles.Any, CultureInfo.InvariantCulture, out double py))
                                    py = double.NaN;
                                xs.Add(px);
                                ys.Add(py);
                            }
                            // These assignments replace the default lists on the pair's X and Y
                            // variables instead of appending to them.
                            pair.X.YValues = xs;
                            pair.Y.YValues = ys;
                            // In this path the lists are padded up to nPts but never truncated, so
                            // more Point elements than POINTS_TO_DRAW are all kept.
                            if (nPts > 0)
                            {
                                while (pair.X.YValues.Count < nPts) pair.X.YValues.Add(double.NaN);
                                while (pair.Y.YValues.Count < nPts) pair.Y.YValues.Add(double.NaN);
                            }
                        }
                    }

                    // Every SCATTER block adds a pair, even when it has no VAR or POINTS data;
                    // such a pair has empty lists and IDSIMUL -1 unless given.
                    m_scatters.Add(pair);
                }

                return true;
            }
            catch
            {
                // An exception thrown partway through returns false but leaves the pairs already
                // added in m_scatters and the properties already set.
                return false;
            }

         }

        // ── Parsed scatter-pair data ──────────────────────────────────────────

        /// <summary>
        /// Represents one <c>&lt;VAR&gt;</c> inside a <c>&lt;SCATTER&gt;</c>.
        /// </summary>
        public class ScatterVar
        {
            /// <summary>
            /// Set to 0 for the first VAR and 1 for the second.
            /// </summary>
            public int Index { get; set; }
            public string Name { get; set; }
            public string Ref { get; set; }
            public string Type { get; set; }
            /// <summary>
            /// Values of this variable, one per point, for the X variable as well as the Y
            /// variable; NaN marks a value that was missing or did not parse.
            /// </summary>
            public List<double> YValues { get; set; } = new List<double>();
        }

        /// <summary>
        /// Represents one <c>&lt;SCATTER&gt;</c> block: one pair of variables plus simulation index.
        /// </summary>
        public class ScatterPair
        {
            /// <summary>X-axis variable (first VAR in the block).</summary>
            private ScatterVar m_x = new ScatterVar();
            /// <summary>Y-axis variable (second VAR in the block).</summary>
            private ScatterVar m_y = new ScatterVar();

            /// <summary>Simulation index, -1 when missing or invalid.</summary>
            public int m_idSimul { get; set; }
            /// <summary>
            /// Clamped POINTS_TO_DRAW of this block alone, 0 when absent or invalid.
            /// </summary>
            public int m_nPointsNumber_ToDraw { get; set; } = 0;


            /// <summary>X-axis variable.</summary>
            public ScatterVar X => m_x;
            /// <summary>Y-axis variable.</summary>
            public ScatterVar Y => m_y;
        }

        /// <summary>
        /// Cleared and refilled by ParseIncomingData in SCATTER document order.
        /// </summary>
        public List<ScatterPair> m_scatters { get; set; } = new List<ScatterPair>();

    }


    /// <summary>Holds one spider-plot variable and its values.</summary>
    public class SpiderVar
    {
        /// <summary>
        /// Zero-based position of the variable, taken from INDEX minus one or from its order in the
        /// payload.
        /// </summary>
        public int Index { get; set; }
        public string Name { get; set; }
        public string Ref { get; set; }
        public string Type { get; set; }
        /// <summary>
        /// Values of the variable; unlike the scatter parser, text that does not parse is skipped
        /// rather than stored as NaN.
        /// </summary>
        public List<double> YValues { get; set; } = new List<double>();
    }

    /// <summary>
    /// Parses the spider chart XML data.
    /// </summary>
    public class ReportChartData_Spider
    {
        /// <summary>
        /// Each text property holds the InnerText of the matching direct child of the wrapped root,
        /// or null when that child is absent.
        /// </summary>
        public string ImagePath { get; private set; }
        public string PageType { get; private set; }
        public string OutputName { get; private set; }
        public string OutputRef { get; private set; }
        /// <summary>
        /// VarCount and PlotType are only stored; parsing does not use them to limit or shape
        /// Variables.
        /// </summary>
        public int VarCount { get; private set; }
        public int PlotType { get; private set; }
        /// <summary>
        /// Filled by ParseIncomingData, either one entry per VAR element or one per non-empty row
        /// of a top-level VAR_VALUES.
        /// </summary>
        public List<SpiderVar> Variables { get; private set; } = new List<SpiderVar>();

        /// <summary>Parses the raw chart data string.</summary>
        public bool ParseIncomingData(string strChartData)
        {
            // Blank input returns false without changing any property.
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            try
            {
                // The text is always wrapped in a root element, so it must be content that is
                // legal inside an element, such as a run of sibling elements. Element names are
                // then matched exactly, with case.
                string sXml = "<root>\n" + strChartData + "\n</root>";
                XmlDocument xmlDoc = new XmlDocument();
                xmlDoc.LoadXml(sXml);
                XmlElement root = xmlDoc.DocumentElement;

                // These XPath queries are relative, so only direct children of the wrapper are
                // found, not elements nested deeper.
                ImagePath = root.SelectSingleNode("IMAGE_PATH")?.InnerText;
                PageType = root.SelectSingleNode("PAGE_TYPE")?.InnerText;
                OutputName = root.SelectSingleNode("OUTPUT_NAME")?.InnerText;
                OutputRef = root.SelectSingleNode("OUTPUT_REF")?.InnerText;
                // A missing VAR_COUNT or PLOT_TYPE gives 0, but text that is not an integer makes
                // int.Parse throw, and the catch below turns that into false.
                VarCount = int.Parse(root.SelectSingleNode("VAR_COUNT")?.InnerText ?? "0");
                PlotType = int.Parse(root.SelectSingleNode("PLOT_TYPE")?.InnerText ?? "0");

                string[] varNames = Array.Empty<string>();
                string[] varRefs = Array.Empty<string>();
                XmlNode nameNode = root.SelectSingleNode("VAR_NAMES");
                // StringSplitOptions.None keeps empty entries so names stay aligned with variable
                // positions: "a;;c" gives the second variable the name "", not "c".
                if (nameNode != null) varNames = nameNode.InnerText.Split(new[] { ';' }, StringSplitOptions.None);
                XmlNode refNode = root.SelectSingleNode("VAR_REFS");
                if (refNode != null) varRefs = refNode.InnerText.Split(new[] { ';' }, StringSplitOptions.None);

                // When any VAR element exists, only that path is used and a top-level VAR_VALUES
                // is ignored.
                XmlNodeList varNodes = root.SelectNodes("VAR");
                if (varNodes != null && varNodes.Count > 0)
                {
                    int itemIndex = 0;
                    foreach (XmlNode varNode in varNodes)
                    {
                        SpiderVar v = new SpiderVar();

                        // INDEX is 1-based in the payload: "3" gives Index 2. Text that does not
                        // parse leaves idx at 0, which gives Index -1.
                        if (varNode.SelectSingleNode("INDEX") != null)
                        {
                            int.TryParse(varNode.SelectSingleNode("INDEX").InnerText, out int idx);
                            v.Index = idx - 1; // 1-based → 0-based
                        }
                        else
                        {
                            v.Index = itemIndex;
                        }

                        XmlNode nNode = varNode.SelectSingleNode("NAME");
                        // The name falls back from NAME, to the VAR_NAMES entry at the same
                        // position, to "Var n" with a 1-based n, so the third unnamed VAR becomes
                        // "Var 3".
                        v.Name = nNode != null ? nNode.InnerText : (itemIndex < varNames.Length ? varNames[itemIndex] : $"Var {itemIndex + 1}");

                        XmlNode rNode = varNode.SelectSingleNode("REF");
                        // REF falls back to the VAR_REFS entry at the same position, then to an
                        // empty string.
                        v.Ref = rNode != null ? rNode.InnerText : (itemIndex < varRefs.Length ? varRefs[itemIndex] : "");

                        XmlNode tNode = varNode.SelectSingleNode("TYPE");
                        v.Type = tNode != null ? tNode.InnerText : "";

                        XmlNode valuesNode = varNode.SelectSingleNode("VAR_VALUES");
                        if (valuesNode != null)
                        {
                            // VAR_VALUES holds whitespace-separated floats.
                            string[] nums = System.Text.RegularExpressions.Regex.Split(valuesNode.InnerText.Trim(), @"\s+");
                            // The text is trimmed before splitting so leading whitespace does not
                            // produce an empty first token; tokens that do not parse are skipped,
                            // so a bad token shifts the later values down by one.
                            foreach (string ns in nums)
                            {
                                if (double.TryParse(ns, System.Globalization.NumberStyles.Float,
                                                    System.Globalization.CultureInfo.InvariantCulture, out double val))
                                    v.YValues.Add(val);
                            }
                        }
                        else
                        {
                            // Y takes precedence: when Y is present, Y_MIN and Y_MAX are not read
                            // even if they exist.
                            XmlNode yNode = varNode.SelectSingleNode("Y");
                            XmlNode yMin = varNode.SelectSingleNode("Y_MIN");
                            XmlNode yMax = varNode.SelectSingleNode("Y_MAX");
                            if (yNode != null)
                            {
                                if (double.TryParse(yNode.InnerText, System.Globalization.NumberStyles.Float,
                                                    System.Globalization.CultureInfo.InvariantCulture, out double val))
                                    v.YValues.Add(val);
                            }
                            else if (yMin != null || yMax != null)
                            {
                                // Y_MIN is added before Y_MAX, so a variable with both holds [min,
                                // max]; one that fails to parse is skipped, leaving a single
                                // value.
                                if (yMin != null && double.TryParse(yMin.InnerText, System.Globalization.NumberStyles.Float,
                                                                    System.Globalization.CultureInfo.InvariantCulture, out double minVal))
                                    v.YValues.Add(minVal);
                                if (yMax != null && double.TryParse(yMax.InnerText, System.Globalization.NumberStyles.Float,
                                                                    System.Globalization.CultureInfo.InvariantCulture, out double maxVal))
                                    v.YValues.Add(maxVal);
                            }
                        }

                        Variables.Add(v);
                        itemIndex++;
                    }

                    // Each VAR adds one entry, so this path returns true whenever it runs.
                    return Variables.Count > 0;
                }

                // Row form: each line of a top-level VAR_VALUES becomes one variable, so "1 2\n3
                // 4" gives two variables with values [1, 2] and [3, 4].
                XmlNode pairsNode = root.SelectSingleNode("VAR_VALUES");
                if (pairsNode != null)
                {
                    // RemoveEmptyEntries drops blank lines, including those left by CRLF endings,
                    // so they do not take up a name or index slot.
                    string[] rows = pairsNode.InnerText.Split(
                        new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

                    int idx = 0;
                    foreach (string row in rows)
                    {
                        // Values within a row are split on spaces and tabs only; tokens that do
                        // not parse are skipped.
                        string[] tok = row.Split(new[] { ' ', '\t' }, StringSplitOptions.RemoveEmptyEntries);
                        List<double> ys = new List<double>();
                        foreach (string t in tok)
                        {
                            if (double.TryParse(t, System.Globalization.NumberStyles.Float,
                                                System.Globalization.CultureInfo.InvariantCulture, out double val))
                                ys.Add(val);
                        }

                        // Index is the row's position among non-empty rows, and the name and
                        // reference come from VAR_NAMES and VAR_REFS at that position, with "Var
                        // n" as the fallback name.
                        SpiderVar v = new SpiderVar
                        {
                            Index = idx,
                            Name = idx < varNames.Length ? varNames[idx] : $"Var {idx + 1}",
                            Ref = idx < varRefs.Length ? varRefs[idx] : "",
                            Type = "",
                            YValues = ys
                        };
                        Variables.Add(v);
                        idx++;
                    }

                    return Variables.Count > 0;
                }

                // A payload with neither VAR elements nor a top-level VAR_VALUES yields false even
                // when the header fields were read.
                return false;
            }
            catch (Exception)
            {
                // Load errors and int.Parse failures both end here; header properties set before
                // the failure keep their new values.
                return false;
            }
        }
    }
} // namespace CyvaTra
