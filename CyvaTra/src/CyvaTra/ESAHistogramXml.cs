using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static CyvaTra.ESABoxplotXml;

namespace CyvaTra
{
    /// <summary>
    /// Builds a native OOXML (DrawingML) chart part for one ESA Histogram chart on a scatter
    /// chart: bars filled in the theme color (dense vertical error bars down to zero), a black
    /// step outline, dashed delimiters at the low/high percentiles with their values, and the
    /// share of samples below, between and above them.
    /// The part replaces the on-sheet chart tagged with the same title marker in post-process.
    /// Compiled against plain .NET types only - no DevExpress dependency.
    /// </summary>
    public static class ESAHistogramXml
    {
        private const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        private const int AX_X = 111111111;
        private const int AX_Y = 222222222;

        public static string Build(ESAHistogramData d, string title, System.Drawing.Color themeColor, System.Drawing.Color titleColor)
        {
            var sb = new StringBuilder(32 * 1024);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            sb.Append("<c:chartSpace xmlns:c=\"" + C + "\" xmlns:a=\"" + A + "\" xmlns:r=\"" + R + "\">");
            sb.Append("<c:chart>");
            AppendTitle(sb, title, titleColor);
            sb.Append("<c:autoTitleDeleted val=\"0\"/>");
            sb.Append("<c:plotArea><c:layout/>");

            sb.Append("<c:scatterChart><c:scatterStyle val=\"lineMarker\"/><c:varyColors val=\"0\"/>");
            int idx = 0;

            // Fill: 17 points per bin, each with a minus bar down to zero, so the bars read as
            // solid columns (70% opacity).
            AppendSeries(sb, ref idx, "Fill", d.fillX, d.fillY, null, "y", "minus", d.fillY, Hex(themeColor), 2.0, true, false, null);

            // Outline: the step line around the bars.
            AppendSeries(sb, ref idx, "Outline", d.outlineX, d.outlineY, "000000", null, null, null, null, 0, false, false, null);

            // Delimiters: dashed vertical lines at the low/high percentiles, labelled with their
            // values.
            AppendSeries(sb, ref idx, "Delimiters", d.delimiterX, d.delimiterY, null, "y", "minus", d.delimiterY, "000000", 1.0, false, true,
                new[] { d.delimiterLabel1, d.delimiterLabel2 });

            // Percent labels: invisible points carrying the shares between/below/above the
            // delimiters.
            AppendSeries(sb, ref idx, "Percent", d.percentLabelX, d.percentLabelY, null, null, null, null, null, 0, false, false,
                new[] { d.percentLabel1, d.percentLabel2, d.percentLabel3 });

            sb.Append("<c:axId val=\"" + AX_X + "\"/>");
            sb.Append("<c:axId val=\"" + AX_Y + "\"/>");
            sb.Append("</c:scatterChart>");

            AppendValAx(sb, AX_X, AX_Y, "b", d.XMin, d.XMax, d.XMajor, string.IsNullOrEmpty(d.numberFormat) ? "General" : d.numberFormat, false);
            AppendValAx(sb, AX_Y, AX_X, "l", 0, d.YMax, d.YMajor, "0%", true);

            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:plotArea>");
            sb.Append("<c:plotVisOnly val=\"1\"/><c:dispBlanksAs val=\"gap\"/>");
            sb.Append("</c:chart>");
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:chartSpace>");
            return sb.ToString();
        }

        // ------------------------------------------------------------------
        // A scatter series: lineHex null hides the series line; barDir null adds no error bars;
        // labels null adds no data labels.
        private static void AppendSeries(StringBuilder sb, ref int idx, string name,
            List<double> xs, List<double> ys, string lineHex,
            string barDir, string barType, List<double> minus, string barHex, double barWeightPt, bool barFill, bool barDash,
            string[] labels)
        {
            sb.Append("<c:ser>");
            sb.Append("<c:idx val=\"" + idx + "\"/><c:order val=\"" + idx + "\"/>");
            sb.Append("<c:tx><c:v>" + Esc(name) + "</c:v></c:tx>");
            if (lineHex == null)
                sb.Append("<c:spPr><a:ln w=\"12700\"><a:noFill/></a:ln></c:spPr>");
            else
                sb.Append("<c:spPr><a:ln w=\"12700\"><a:solidFill><a:srgbClr val=\"" + lineHex + "\"/></a:solidFill></a:ln></c:spPr>");
            sb.Append("<c:marker><c:symbol val=\"none\"/></c:marker>");
            if (labels != null) AppendDataLabels(sb, labels);
            if (barDir != null)
            {
                sb.Append("<c:errBars>");
                sb.Append("<c:errDir val=\"" + barDir + "\"/>");
                sb.Append("<c:errBarType val=\"" + barType + "\"/>");
                sb.Append("<c:errValType val=\"cust\"/>");
                sb.Append("<c:noEndCap val=\"1\"/>");
                sb.Append("<c:minus>" + NumLit(minus) + "</c:minus>");
                // DrawingML widths are in EMU, at 12700 per point.
                int w = (int)Math.Round(barWeightPt * 12700.0);
                sb.Append("<c:spPr><a:ln w=\"" + w + "\" cap=\"flat\" cmpd=\"sng\" algn=\"ctr\">");
                sb.Append("<a:solidFill><a:srgbClr val=\"" + barHex + "\">");
                if (barFill) sb.Append("<a:alpha val=\"70000\"/>");
                sb.Append("</a:srgbClr></a:solidFill><a:prstDash val=\"" + (barDash ? "dash" : "solid") + "\"/>");
                sb.Append("</a:ln></c:spPr>");
                sb.Append("</c:errBars>");
            }
            sb.Append("<c:xVal>" + NumLit(xs) + "</c:xVal>");
            sb.Append("<c:yVal>" + NumLit(ys) + "</c:yVal>");
            sb.Append("<c:smooth val=\"0\"/>");
            sb.Append("</c:ser>");
            idx++;
        }

        // One label per point, above it.
        private static void AppendDataLabels(StringBuilder sb, string[] labels)
        {
            sb.Append("<c:dLbls>");
            for (int i = 0; i < labels.Length; i++)
            {
                sb.Append("<c:dLbl><c:idx val=\"" + i + "\"/>");
                sb.Append("<c:tx><c:rich><a:bodyPr/><a:lstStyle/>");
                sb.Append("<a:p><a:r><a:rPr lang=\"en-US\" sz=\"800\"/><a:t>" + Esc(labels[i]) + "</a:t></a:r></a:p>");
                sb.Append("</c:rich></c:tx>");
                sb.Append("<c:dLblPos val=\"t\"/>");
                sb.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"0\"/><c:showCatName val=\"0\"/>");
                sb.Append("<c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"0\"/>");
                sb.Append("</c:dLbl>");
            }
            sb.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"0\"/><c:showCatName val=\"0\"/>");
            sb.Append("<c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"0\"/>");
            sb.Append("</c:dLbls>");
        }

        private static void AppendValAx(StringBuilder sb, int axId, int crossAx, string pos,
            double min, double max, double major, string numFmt, bool gridlines)
        {
            sb.Append("<c:valAx>");
            sb.Append("<c:axId val=\"" + axId + "\"/>");
            sb.Append("<c:scaling><c:orientation val=\"minMax\"/>");
            sb.Append("<c:max val=\"" + Num(max) + "\"/>");
            sb.Append("<c:min val=\"" + Num(min) + "\"/>");
            sb.Append("</c:scaling>");
            sb.Append("<c:delete val=\"0\"/>");
            sb.Append("<c:axPos val=\"" + pos + "\"/>");
            if (gridlines)
                sb.Append("<c:majorGridlines><c:spPr><a:ln w=\"9525\"><a:solidFill><a:srgbClr val=\"D9D9D9\"/></a:solidFill></a:ln></c:spPr></c:majorGridlines>");
            sb.Append("<c:numFmt formatCode=\"" + Esc(numFmt) + "\" sourceLinked=\"0\"/>");
            sb.Append("<c:majorTickMark val=\"out\"/><c:minorTickMark val=\"none\"/>");
            sb.Append("<c:tickLblPos val=\"nextTo\"/>");
            sb.Append("<c:crossAx val=\"" + crossAx + "\"/>");
            // The y axis crosses at the left edge of the data, not at x = 0.
            sb.Append("<c:crosses val=\"min\"/>");
            sb.Append("<c:crossBetween val=\"midCat\"/>");
            if (major > 0)
                sb.Append("<c:majorUnit val=\"" + Num(major) + "\"/>");
            sb.Append("</c:valAx>");
        }
    }
}
