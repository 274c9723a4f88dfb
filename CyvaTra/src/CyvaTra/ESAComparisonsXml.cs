/*
 * Builds the XML text of one chart part for a clustered column chart. The part has a single series
 * whose categories and values are written inline as literals, so the chart holds its own data and
 * needs no worksheet cells. Build writes the parts in a fixed order: the title, the bar chart with
 * its series and labels, a category axis, a value axis, then the white fills. The two axes are
 * tied to the series by the shared AX_X and AX_Y ids. The helpers Esc, Hex and Num come from
 * ESABoxplotXml through the static using.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using static CyvaTra.ESABoxplotXml;

namespace CyvaTra
{
    /// <summary>
    /// Builds a native OOXML (DrawingML) chart part for one ESA Comparisons chart: one clustered
    /// column per scenario, in the theme color, with the scenario names as categories and the
    /// value written above each column.
    /// The part replaces the on-sheet chart tagged with the same title marker in post-process.
    /// Compiled against plain .NET types only - no DevExpress dependency.
    /// </summary>
    public static class ESAComparisonsXml
    {
        private const string C = "http://schemas.openxmlformats.org/drawingml/2006/chart";
        private const string A = "http://schemas.openxmlformats.org/drawingml/2006/main";
        private const string R = "http://schemas.openxmlformats.org/officeDocument/2006/relationships";

        /// <summary>
        /// Axis ids only link each axis to the chart's axId entries and to the other axis's
        /// crossAx, so the two must differ and keep the same values in every place they appear.
        /// </summary>
        private const int AX_X = 111111111;
        private const int AX_Y = 222222222;

        /// <summary>
        /// names and values are read together by index, so values must hold at least one value
        /// per name.
        /// </summary>
        public static string Build(string title, List<string> names, double[] values, System.Drawing.Color themeColor, System.Drawing.Color titleColor)
        {
            // The point count is the smaller of the two lengths, and a null names list gives 0.
            // For example, 3 names with 2 values give n = 2, and the third name is dropped.
            int n = (names == null) ? 0 : names.Count;
            if (values != null && values.Length < n) n = values.Length;

            var sb = new StringBuilder(8 * 1024);
            sb.Append("<?xml version=\"1.0\" encoding=\"UTF-8\" standalone=\"yes\"?>");
            // The c, a and r prefixes used by every element below are declared once, on the root.
            sb.Append("<c:chartSpace xmlns:c=\"" + C + "\" xmlns:a=\"" + A + "\" xmlns:r=\"" + R + "\">");
            sb.Append("<c:chart>");
            AppendTitle(sb, title, titleColor);
            // A value of 0 keeps the title written by AppendTitle visible instead of letting the
            // chart hide it.
            sb.Append("<c:autoTitleDeleted val=\"0\"/>");
            sb.Append("<c:plotArea><c:layout/>");

            // ---- clustered column chart, one series ----
            sb.Append("<c:barChart><c:barDir val=\"col\"/><c:grouping val=\"clustered\"/><c:varyColors val=\"0\"/>");
            sb.Append("<c:ser>");
            sb.Append("<c:idx val=\"0\"/><c:order val=\"0\"/>");
            // The series takes the chart title as its name.
            sb.Append("<c:tx><c:v>" + Esc(title) + "</c:v></c:tx>");
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"" + Hex(themeColor) + "\"/></a:solidFill></c:spPr>");
            // Negative changes keep the same fill instead of Excel's inverted (white) one.
            sb.Append("<c:invertIfNegative val=\"0\"/>");
            // The labels use their own number format instead of the source's, so a value of 1234.5
            // is shown as 1,234.50.
            sb.Append("<c:dLbls><c:numFmt formatCode=\"#,##0.00\" sourceLinked=\"0\"/>");
            sb.Append("<c:txPr><a:bodyPr/><a:lstStyle/><a:p><a:pPr><a:defRPr sz=\"800\"/></a:pPr><a:endParaRPr lang=\"en-US\"/></a:p></c:txPr>");
            // outEnd puts each value label just past the end of its column, which is below the
            // column when the value is negative.
            sb.Append("<c:dLblPos val=\"outEnd\"/>");
            sb.Append("<c:showLegendKey val=\"0\"/><c:showVal val=\"1\"/><c:showCatName val=\"0\"/>");
            sb.Append("<c:showSerName val=\"0\"/><c:showPercent val=\"0\"/><c:showBubbleSize val=\"0\"/>");
            sb.Append("</c:dLbls>");
            // StrLit and NumLit get the same n, so the category count and the value count always
            // match.
            sb.Append("<c:cat>" + StrLit(names, n) + "</c:cat>");
            sb.Append("<c:val>" + NumLit(values, n) + "</c:val>");
            sb.Append("</c:ser>");
            // The gap between clusters is 80 percent of one column's width.
            sb.Append("<c:gapWidth val=\"80\"/>");
            // These two ids must match the axId of the catAx and the valAx written below, or the
            // series has no axes.
            sb.Append("<c:axId val=\"" + AX_X + "\"/>");
            sb.Append("<c:axId val=\"" + AX_Y + "\"/>");
            sb.Append("</c:barChart>");

            // ---- axes ----
            sb.Append("<c:catAx>");
            sb.Append("<c:axId val=\"" + AX_X + "\"/>");
            sb.Append("<c:scaling><c:orientation val=\"minMax\"/></c:scaling>");
            sb.Append("<c:delete val=\"0\"/><c:axPos val=\"b\"/>");
            sb.Append("<c:numFmt formatCode=\"General\" sourceLinked=\"1\"/>");
            sb.Append("<c:majorTickMark val=\"none\"/><c:minorTickMark val=\"none\"/>");
            // Labels sit at the bottom of the plot even when some columns are negative.
            sb.Append("<c:tickLblPos val=\"low\"/>");
            sb.Append("<c:txPr><a:bodyPr/><a:lstStyle/><a:p><a:pPr><a:defRPr sz=\"800\"/></a:pPr><a:endParaRPr lang=\"en-US\"/></a:p></c:txPr>");
            sb.Append("<c:crossAx val=\"" + AX_Y + "\"/>");
            // The category axis crosses the value axis at zero, so the columns rise from zero or
            // hang below it.
            sb.Append("<c:crosses val=\"autoZero\"/><c:auto val=\"1\"/><c:lblAlgn val=\"ctr\"/><c:lblOffset val=\"100\"/>");
            sb.Append("</c:catAx>");

            sb.Append("<c:valAx>");
            sb.Append("<c:axId val=\"" + AX_Y + "\"/>");
            sb.Append("<c:scaling><c:orientation val=\"minMax\"/></c:scaling>");
            sb.Append("<c:delete val=\"0\"/><c:axPos val=\"l\"/>");
            sb.Append("<c:majorGridlines><c:spPr><a:ln w=\"9525\"><a:solidFill><a:srgbClr val=\"D9D9D9\"/></a:solidFill></a:ln></c:spPr></c:majorGridlines>");
            sb.Append("<c:numFmt formatCode=\"#,##0.00\" sourceLinked=\"0\"/>");
            sb.Append("<c:majorTickMark val=\"none\"/><c:minorTickMark val=\"none\"/>");
            sb.Append("<c:tickLblPos val=\"nextTo\"/>");
            sb.Append("<c:crossAx val=\"" + AX_X + "\"/>");
            sb.Append("<c:crosses val=\"autoZero\"/>");
            // With between, each column sits in the middle of its category slot instead of on a
            // tick mark.
            sb.Append("<c:crossBetween val=\"between\"/>");
            sb.Append("</c:valAx>");

            // This fill is for the plot area; the one after the chart element fills the whole
            // chart space.
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:plotArea>");
            sb.Append("<c:plotVisOnly val=\"1\"/><c:dispBlanksAs val=\"gap\"/>");
            sb.Append("</c:chart>");
            sb.Append("<c:spPr><a:solidFill><a:srgbClr val=\"FFFFFF\"/></a:solidFill></c:spPr>");
            sb.Append("</c:chartSpace>");
            return sb.ToString();
        }

        // ------------------------------------------------------------------
        private static void AppendTitle(StringBuilder sb, string title, System.Drawing.Color color)
        {
            // A size of 1200 is in hundredths of a point, so the title is 12 pt and not bold, in
            // the given color.
            sb.Append("<c:title><c:tx><c:rich><a:bodyPr/><a:p><a:pPr><a:defRPr sz=\"1200\" b=\"0\">");
            sb.Append("<a:solidFill><a:srgbClr val=\"" + Hex(color) + "\"/></a:solidFill></a:defRPr></a:pPr>");
            sb.Append("<a:r><a:rPr lang=\"en-US\" sz=\"1200\" b=\"0\"/><a:t>" + Esc(title) + "</a:t></a:r>");
            sb.Append("</a:p></c:rich></c:tx><c:overlay val=\"0\"/></c:title>");
        }

        private static string StrLit(List<string> vals, int n)
        {
            var sb = new StringBuilder();
            // ptCount must equal the number of pt elements that follow, whose indexes run 0 to
            // n-1.
            sb.Append("<c:strLit><c:ptCount val=\"" + n + "\"/>");
            for (int i = 0; i < n; i++)
                sb.Append("<c:pt idx=\"" + i + "\"><c:v>" + Esc(vals[i]) + "</c:v></c:pt>");
            sb.Append("</c:strLit>");
            return sb.ToString();
        }

        private static string NumLit(double[] vals, int n)
        {
            var sb = new StringBuilder();
            // General is only the format of the literal values; the labels and the value axis set
            // their own #,##0.00 format.
            sb.Append("<c:numLit><c:formatCode>General</c:formatCode><c:ptCount val=\"" + n + "\"/>");
            for (int i = 0; i < n; i++)
                sb.Append("<c:pt idx=\"" + i + "\"><c:v>" + Num(vals[i]) + "</c:v></c:pt>");
            sb.Append("</c:numLit>");
            return sb.ToString();
        }
    }
}
