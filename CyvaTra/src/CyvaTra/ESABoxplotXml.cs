/*
 * Serializes boxplot statistics into a DrawingML chartSpace document, returned as one XML string.
 * Build lays out a single scatter chart whose points show no markers or lines. Each box half,
 * whisker, median tick and cap is drawn as a custom error bar hanging off those points, and
 * outliers are added as marker series. The idx counter, passed by ref, gives every series a
 * distinct idx and order in the order it is emitted. Two value axes cross each other by ID: a
 * hidden horizontal one for scenario positions and a visible vertical one bounded by the data
 * range.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;

namespace CyvaTra
{
    /// <summary>
    /// Builds a native OOXML (DrawingML) chart part for the ESA Summary boxplot:
    /// outcome-colored boxes + black whiskers (XY error bars on a scatter chart),
    /// black median ticks with rotated scenario-name labels, open black outlier rings,
    /// thin caps, and an explicit value axis taken from the data range.
    /// The part lets the boxplot be a data-bound Excel chart rather than a flattened image.
    /// Compiled against plain .NET types only - no DevExpress dependency.
    /// </summary>
    public static class ESABoxplotXml
    {
        private const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Axis IDs tie the scatter chart's axId entries to the two valAx elements, and each axis
        /// names the other as its crossAx, so the two constants must stay distinct and matched.
        /// </summary>
        private const int AX_X = 111111111;
        private const int AX_Y = 222222222;
        /// <summary>
        /// This is the maximum number of characters per wrapped label line. Label rendering and
        /// MaxLabelLength share it, so both measure the same lines.
        /// </summary>
        private const int LABEL_WRAP = 60;

        /// <summary>
        /// The scenario count m is read from XMain. Series built with Zeros(m) or Const(m, ...) are
        /// paired with Medians, P05, P25, P75, P95 and the length lists, so those lists are
        /// expected to hold m entries in scenario order.
        /// </summary>
        public static string Build(ESABoxplotData d, string title, System.Drawing.Color titleColor)
        {
            var sb = new StringBuilder(16 * 1024);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sb.Append("<c:chartSpace xmlns:c=\"" + C + "\" xmlns:a=\"" + A + "\" xmlns:r=\"" + R + "\">");
            sb.Append("<c:chart>");
            AppendTitle(sb, title, titleColor);
            sb.Append("<c:autoTitleDeleted val=\"0\"/>");
            sb.Append("<c:plotArea><c:layout/>");

            // ---- scatter chart (one value axis in y, category axis hidden) ----
            sb.Append("<c:scatterChart><c:scatterStyle val=\"lineMarker\"/><c:varyColors val=\"0\"/>");

            int m = d.XMain.Count; // number of scenarios
            int idx = 0;
            string boxBelow  = Hex(d.LowerColor);  // box bottom -> median
            string boxAbove  = Hex(d.BaseVarColor); // base/var box median -> top

            // The first (base/variation) scenario's box is drawn in BaseVarColor for both halves;
            // the other scenarios use LowerColor below and UpperColor above the median.
            AppendErrBarSeries(sb, ref idx, "LowerBoxBase",
                Sub(d.XMain, 0, 0), Sub(d.Medians, 0, 0), "y", "minus",
                Zeros(1), Sub(d.LowerBoxLen, 0, 0), boxAbove, 17.0, flatCap: true);
            // With a single scenario, Sub(..., 1, 0) returns empty lists, so this guard keeps an
            // empty series out of the chart.
            if (m > 1)
                AppendErrBarSeries(sb, ref idx, "LowerBox",
                    Sub(d.XMain, 1, m - 1), Sub(d.Medians, 1, m - 1), "y", "minus",
                    Zeros(m - 1), Sub(d.LowerBoxLen, 1, m - 1), boxBelow, 17.0, flatCap: true);

            // A box half is an error bar from the median: minus bars of LowerBoxLen reach down,
            // plus bars of UpperBoxLen reach up, and the 17 pt line weight gives the box its
            // width.
            AppendErrBarSeries(sb, ref idx, "UpperBoxBase",
                Sub(d.XMain, 0, 0), Sub(d.Medians, 0, 0), "y", "plus",
                Sub(d.UpperBoxLen, 0, 0), Zeros(1), boxAbove, 17.0, flatCap: true);
            if (m > 1)
                AppendErrBarSeries(sb, ref idx, "UpperBox",
                    Sub(d.XMain, 1, m - 1), Sub(d.Medians, 1, m - 1), "y", "plus",
                    Sub(d.UpperBoxLen, 1, m - 1), Zeros(m - 1), Hex(d.UpperColor), 17.0, flatCap: true);

            // Black whiskers below/above the box.
            AppendErrBarSeries(sb, ref idx, "LowerWhisker",
                d.XMain, d.P25, "y", "minus", Zeros(m), d.LowerWhiskerLen, "000000", 1.5, false);
            // Whiskers start at the box edges, not at the median: the lower one runs down from P25
            // by LowerWhiskerLen, and the upper one runs up from P75 by UpperWhiskerLen.
            AppendErrBarSeries(sb, ref idx, "UpperWhisker",
                d.XMain, d.P75, "y", "plus", d.UpperWhiskerLen, Zeros(m), "000000", 1.5, false);

            // Tick caps: wide median carrying the scenario labels, thin caps at P05/P95.
            AppendErrBarSeries(sb, ref idx, "Median",
                d.XMain, d.Medians, "x", "both", Const(m, 0.18), Const(m, 0.18), "000000", 1.5, false, MakeLabels(d));
            // The horizontal ticks are x-direction bars with equal plus and minus lengths. The
            // median line above therefore spans 0.36 x units, and the P05/P95 caps span 0.18.
            AppendErrBarSeries(sb, ref idx, "LowerCap",
                d.XMain, d.P05, "x", "both", Const(m, 0.09), Const(m, 0.09), "000000", 1.5, false);
            AppendErrBarSeries(sb, ref idx, "UpperCap",
                d.XMain, d.P95, "x", "both", Const(m, 0.09), Const(m, 0.09), "000000", 1.5, false);

            // Outlier rings: one open black circle series per scenario.
            for (int s = 0; s < d.Outliers.Count; s++)
            {
                // Outliers is indexed by scenario, and every point reuses that scenario's XMain
                // value, so the rings stack over its box. Null or empty entries emit no series, so
                // the later series indices stay contiguous.
                var os = d.Outliers[s];
                if (os == null || os.Count == 0) continue;
                var xs = new List<double>(os.Count);
                for (int k = 0; k < os.Count; k++) xs.Add(d.XMain[s]);
                AppendMarkerSeries(sb, ref idx, "Outliers" + s, xs, os, "000000");
            }

            sb.Append("<c:axId val=\"" + AX_X + "\"/>");
            sb.Append("<c:axId val=\"" + AX_Y + "\"/>");
            sb.Append("</c:scatterChart>");

            // ---- value axes ----
            AppendValAx(sb, AX_X, AX_Y, "b", 0.5, m + 0.5, double.NaN, false, null);

            // Lower bound = min - 0.05*range*1.05, upper bound = max.
            double range = d.AxisMax - d.AxisMin;
            // A zero, negative or NaN range falls back to max(1, |AxisMax|), which keeps the
            // padding finite and positive. Example: AxisMin 10 and AxisMax 110 give range 100,
            // axMin = 10 - 100 × 0.0525 = 4.75, and axRange 105.25, so NiceStep receives about
            // 26.31.
            if (!(range > 0)) range = Math.Max(1.0, Math.Abs(d.AxisMax));
            double axMin = d.AxisMin - range * 0.05 * 1.05;
            double axMax = d.AxisMax;
            double axRange = axMax - axMin;
            double major = ESAReportStats.NiceStep(axRange / 4.0);
            // The negated test also catches a NaN from NiceStep and falls back to a step of 1.
            if (!(major > 0)) major = 1;
            // Only the vertical axis is visible, with gridlines, the #,##0.00 format and the
            // computed major unit. The horizontal axis above spans 0.5 to m + 0.5 and has no major
            // unit.
            AppendValAx(sb, AX_Y, AX_X, "l", axMin, axMax, major, true, "#,##0.00");

            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:plotArea>");
            sb.Append("<c:plotVisOnly val=\"1\"/><c:dispBlanksAs val=\"gap\"/>");
            sb.Append("</c:chart>");
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:chartSpace>");
            return sb.ToString();
        }

        // ------------------------------------------------------------------
        private static void AppendErrBarSeries(StringBuilder sb, ref int idx, string name,
            List<double> xs, List<double> ys, string dir, string barType,
            List<double> plus, List<double> minus, string lineHex, double weightPt, bool flatCap,
            string[] dataLabels = null)
        {
            // Emits one scatter series whose only visible part is its error bars, because the
            // series line has no fill and the marker is none. Only the plus list, the minus list
            // or both are written, according to barType; any list that barType does not use is
            // ignored.
            sb.Append("<c:ser>");
            sb.Append("<c:idx val=\"" + idx + "\"/><c:order val=\"" + idx + "\"/>");
            sb.Append("<c:tx><c:v>" + Esc(name) + "</c:v></c:tx>");
            sb.Append("<c:spPr><a:ln w=\"38100\"><a:noFill/></a:ln></c:spPr>");
            sb.Append("<c:marker><c:symbol val=\"none\"/></c:marker>");
            if (dataLabels != null) AppendDataLabels(sb, dataLabels);
            sb.Append("<c:errBars>");
            sb.Append("<c:errDir val=\"" + dir + "\"/>");
            sb.Append("<c:errBarType val=\"" + barType + "\"/>");
            sb.Append("<c:errValType val=\"cust\"/>");
            // Flat-capped series (the box halves) drop end caps and use a flat line end at 70%
            // opacity. The thin bars keep round ends at full opacity.
            sb.Append("<c:noEndCap val=\"" + (flatCap ? "1" : "0") + "\"/>");
            if (barType == "plus" || barType == "both")
                sb.Append("<c:plus>" + NumLit(plus) + "</c:plus>");
            if (barType == "minus" || barType == "both")
                sb.Append("<c:minus>" + NumLit(minus) + "</c:minus>");
            // Line width is in EMUs at 12700 per point, so 17 pt becomes 215900 and 1.5 pt becomes
            // 19050.
            int w = (int)Math.Round(weightPt * 12700.0);
            sb.Append("<c:spPr><a:ln w=\"" + w + "\" cap=\"" + (flatCap ? "flat" : "rnd") + "\" cmpd=\"sng\" algn=\"ctr\">");
            sb.Append("<a:solidFill><a:srgbClr val=\"" + lineHex + "\">");
            if (flatCap) sb.Append("<a:alpha val=\"70000\"/>");
            sb.Append("</a:srgbClr></a:solidFill><a:prstDash val=\"solid\"/><a:round/>");
            sb.Append("<a:headEnd type=\"none\" w=\"med\" len=\"med\"/><a:tailEnd type=\"none\" w=\"med\" len=\"med\"/>");
            sb.Append("</a:ln></c:spPr>");
            sb.Append("</c:errBars>");
            sb.Append("<c:xVal>" + NumLit(xs) + "</c:xVal>");
            sb.Append("<c:yVal>" + NumLit(ys) + "</c:yVal>");
            sb.Append("<c:smooth val=\"0\"/>");
            sb.Append("</c:ser>");
            idx++;
        }

        /// <summary>
        /// Draws points as size-3 circles filled and outlined in hex, with the connecting line
        /// hidden. Like AppendErrBarSeries, it consumes one series index.
        /// </summary>
        private static void AppendMarkerSeries(StringBuilder sb, ref int idx, string name,
            List<double> xs, List<double> ys, string hex)
        {
            sb.Append("<c:ser>");
            sb.Append("<c:idx val=\"" + idx + "\"/><c:order val=\"" + idx + "\"/>");
            sb.Append("<c:tx><c:v>" + Esc(name) + "</c:v></c:tx>");
            sb.Append("<c:spPr><a:ln><a:noFill/></a:ln></c:spPr>");
            sb.Append("<c:marker><c:symbol val=\"circle\"/><c:size val=\"3\"/>");
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"" + hex + "\"/></a:solidFill>");
            sb.Append("<a:ln><a:solidFill><a:srgbClr val=\"" + hex + "\"/></a:solidFill></a:ln></c:spPr>");
            sb.Append("</c:marker>");
            sb.Append("<c:xVal>" + NumLit(xs) + "</c:xVal>");
            sb.Append("<c:yVal>" + NumLit(ys) + "</c:yVal>");
            sb.Append("<c:smooth val=\"0\"/>");
            sb.Append("</c:ser>");
            idx++;
        }

        // Per-point aligned+rotated labels for one scatter series.
        private static void AppendDataLabels(StringBuilder sb, string[] labels)
        {
            // Each dLbl idx matches the point with the same index in the series, so labels[i] sits
            // beside scenario i's median tick.
            sb.Append("<c:dLbls>");
            for (int i = 0; i < labels.Length; i++)
            {
                var lines = WrapLabel(labels[i], LABEL_WRAP);
                sb.Append("<c:dLbl><c:idx val=\"" + i + "\"/>");
                // Per-label manual layout, text rotated by -90 degrees.
                sb.Append("<c:layout><c:manualLayout><c:x val=\"0.02\"/><c:y val=\"0\"/></c:manualLayout></c:layout>");
                // The rotation is given in 60000ths of a degree. The same value is repeated in
                // txPr below as the series default.
                sb.Append("<c:tx><c:rich><a:bodyPr rot=\"-5400000\" vert=\"horz\" wrap=\"none\"/><a:lstStyle/>");
                // Leading spacer row.
                sb.Append("<a:p><a:r><a:rPr lang=\"en-US\" sz=\"900\"/><a:t> </a:t></a:r></a:p>");
                for (int j = 0; j < lines.Count; j++)
                    sb.Append("<a:p><a:r><a:rPr lang=\"en-US\" sz=\"900\"/><a:t>" + Esc(lines[j]) + "</a:t></a:r></a:p>");
                sb.Append("</c:rich></c:tx>");
                sb.Append("<c:dLblPos val=\"r\"/>");
                sb.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"0\"/><c:showCatName val=\"0\"/>");
                sb.Append("<c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"0\"/>");
                sb.Append("</c:dLbl>");
            }
            sb.Append("<c:txPr><a:bodyPr rot=\"-5400000\" vert=\"horz\" wrap=\"none\"/><a:lstStyle/>");
            sb.Append("<a:p><a:pPr><a:defRPr sz=\"900\"/></a:pPr><a:endParaRPr lang=\"en-US\"/></a:p></c:txPr>");
            sb.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"0\"/><c:showCatName val=\"0\"/>");
            sb.Append("<c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"0\"/>");
            sb.Append("</c:dLbls>");
        }

        // Splits a name before a "/ Lantario" suffix into two groups, then wraps each group at the
        // last space before maxLen (or hard at maxLen when there is none). An empty name yields
        // a single empty line.
        private static List<string> WrapLabel(string s, int maxLen)
        {
            var raw = new List<string>();
            if (string.IsNullOrEmpty(s)) { raw.Add(""); return raw; }
            int sep = s.IndexOf("/ Lantario", StringComparison.OrdinalIgnoreCase);
            // The split only happens when the separator sits past index 0, and the second group
            // keeps the separator text itself. A name that starts with the separator stays a
            // single group.
            if (sep > 0) { raw.Add(s.Substring(0, sep).TrimEnd()); raw.Add(s.Substring(sep).Trim()); }
            else raw.Add(s);
            var lines = new List<string>();
            foreach (var chunk in raw)
            {
                string rest = chunk;
                // Example with maxLen 60: a 75-character chunk whose last space at or before index
                // 60 is at index 52 yields a first line of 52 characters. The remaining 22
                // characters, after the space is trimmed, then fit on one line.
                while (rest.Length > maxLen)
                {
                    int brk = rest.LastIndexOf(' ', Math.Min(maxLen, rest.Length - 1));
                    // A break at index 0 would emit an empty line, so a leading space is treated
                    // as if there were no space at all.
                    if (brk <= 0) brk = maxLen;
                    lines.Add(rest.Substring(0, brk).TrimEnd());
                    rest = rest.Substring(brk).TrimStart();
                }
                if (rest.Length > 0) lines.Add(rest);
            }
            return lines;
        }

        // Value axis; an invisible axis draws no line and no tick labels.
        private static void AppendValAx(StringBuilder sb, int axId, int crossAx, string pos,
            double min, double max, double major, bool visible, string numFmt)
        {
            sb.Append("<c:valAx>");
            sb.Append("<c:axId val=\"" + axId + "\"/>");
            sb.Append("<c:scaling><c:orientation val=\"minMax\"/>");
            sb.Append("<c:max val=\"" + Num(max) + "\"/>");
            sb.Append("<c:min val=\"" + Num(min) + "\"/>");
            sb.Append("</c:scaling>");
            sb.Append("<c:delete val=\"0\"/>");
            sb.Append("<c:axPos val=\"" + pos + "\"/>");
            if (visible)
                sb.Append("<c:majorGridlines><c:spPr><a:ln w=\"9525\"><a:solidFill><a:srgbClr val=\"D9D9D9\"/></a:solidFill></a:ln></c:spPr></c:majorGridlines>");
            if (visible && numFmt != null)
                sb.Append("<c:numFmt formatCode=\"" + Esc(numFmt) + "\" sourceLinked=\"0\"/>");
            else
                sb.Append("<c:numFmt formatCode=\"General\" sourceLinked=\"1\"/>");
            sb.Append("<c:majorTickMark val=\"none\"/><c:minorTickMark val=\"none\"/>");
            // A hidden axis suppresses its tick labels and draws its line with no fill. It still
            // sets the scaling but shows nothing.
            sb.Append("<c:tickLblPos val=\"" + (visible ? "nextTo" : "none") + "\"/>");
            if (!visible)
                sb.Append("<c:spPr><a:noFill/><a:ln w=\"12700\"><a:noFill/></a:ln></c:spPr>");
            sb.Append("<c:crossAx val=\"" + crossAx + "\"/>");
            sb.Append("<c:crosses val=\"autoZero\"/>");
            sb.Append("<c:crossBetween val=\"midCat\"/>");
            // The hidden axis receives NaN for major, so it gets no majorUnit and the application
            // chooses its spacing.
            if (visible && !double.IsNaN(major))
                sb.Append("<c:majorUnit val=\"" + Num(major) + "\"/>");
            sb.Append("</c:valAx>");
        }

        /// <summary>
        /// Font sizes are in hundredths of a point, so 1400 gives a 14 pt non-bold title in the
        /// given color. The title does not overlay the plot.
        /// </summary>
        internal static void AppendTitle(StringBuilder sb, string title, System.Drawing.Color color)
        {
            sb.Append("<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:pPr><a:defRPr sz=\"1400\" b=\"0\">");
            sb.Append("<a:solidFill><a:srgbClr val=\"" + Hex(color) + "\"/></a:solidFill></a:defRPr></a:pPr>");
            sb.Append("<a:r><a:rPr lang=\"en-US\" sz=\"1400\" b=\"0\"/><a:t>" + Esc(title) + "</a:t></a:r>");
            sb.Append("</a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>");
        }

        // ------------------------------------------------------------------
        internal static string NumLit(List<double> vals)
        {
            // Embeds the values as a literal number cache with ptCount points, indexed 0 to
            // Count-1 in list order, each formatted by Num.
            var sb = new StringBuilder();
            sb.Append("<c:numLit><c:formatCode>General</c:formatCode><c:ptCount val=\"" + vals.Count + "\"/>");
            for (int i = 0; i < vals.Count; i++)
                sb.Append("<c:pt idx=\"" + i + "\"><c:v>" + Num(vals[i]) + "</c:v></c:pt>");
            sb.Append("</c:numLit>");
            return sb.ToString();
        }

        /// <summary>
        /// Returns src[first..last] inclusive, clamping last to the end of the list. A null list, a
        /// negative first, or first greater than last yields an empty list. Example: Sub([a, b, c],
        /// 1, 5) returns [b, c].
        /// </summary>
        private static List<double> Sub(List<double> src, int first, int last)
        {
            var r = new List<double>();
            if (src == null) return r;
            if (last >= src.Count) last = src.Count - 1;
            for (int i = first; i <= last && i >= 0; i++) r.Add(src[i]);
            return r;
        }

        private static List<double> Zeros(int n) => Const(n, 0.0);

        private static List<double> Const(int n, double v)
        {
            var r = new List<double>(n);
            for (int i = 0; i < n; i++) r.Add(v);
            return r;
        }

        /// <summary>
        /// The label count comes from Labels, not XMain. Each entry is passed through
        /// ExtremeScenario.StripStressSuffix before AppendDataLabels wraps it.
        /// </summary>
        private static string[] MakeLabels(ESABoxplotData d)
        {
            var a = new string[d.Labels.Count];
            for (int i = 0; i < d.Labels.Count; i++)
                a[i] = ExtremeScenario.StripStressSuffix(d.Labels[i]);
            return a;
        }

        // Widest single wrapped line across all labels.
        public static int MaxLabelLength(ESABoxplotData d)
        {
            // Applies the same suffix stripping and wrapping as the drawn labels, so the result
            // matches the longest rendered line. No labels gives 0.
            int w = 0;
            for (int i = 0; i < d.Labels.Count; i++)
                foreach (var l in WrapLabel(ExtremeScenario.StripStressSuffix(d.Labels[i]), LABEL_WRAP))
                    if (l.Length > w) w = l.Length;
            return w;
        }

        internal static string Num(double v)
        {
            // Non-finite values are written as 0 so the XML always holds a number. Format R with
            // the invariant culture keeps full precision and a '.' decimal separator in every
            // locale.
            if (double.IsNaN(v) || double.IsInfinity(v)) return "0";
            return v.ToString("R", CultureInfo.InvariantCulture);
        }

        internal static string Hex(System.Drawing.Color c)
        {
            // Alpha is dropped; for example, Color.FromArgb(255, 0, 128) gives "FF0080".
            return c.R.ToString("X2") + c.G.ToString("X2") + c.B.ToString("X2");
        }

        internal static string Esc(string s)
        {
            if (string.IsNullOrEmpty(s)) return "";
            // & is replaced first so the entities added by the later replacements are not escaped
            // a second time. Null and empty input both give an empty string.
            return s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;").Replace("\"", "&quot;");
        }
    }
}   
