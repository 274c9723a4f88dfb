/*
 * Turns the statistics payload, a run of XML elements with no single root, into StatVar records
 * using the Text, Number, Numbers and Is helpers from ReportChartXml. ParseIncomingData reads the
 * percentile count and levels from the top level, then rebuilds Variables from each VAR child.
 * Statistics stay as text, while IdSimul, Errors and Filtered are cast to int with 0 passed as the
 * default. Blank input or any exception makes it return false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static CyvaTra.ReportChartXml;

namespace CyvaTra
{
    /// <summary>
    /// Parses the statistics XML payload: PERCENTILES_COUNT, PERCENTILES (the percentile levels,
    /// e.g. 0.05) and one VAR element per output with its statistics as text (MEAN, MIN, MAX, STDEV,
    /// VARIANCE, RISK_RATIO, COFV, SKEWNESS, KURTOSIS), the counts ERRORS and FILTERED, and one
    /// PERCENTILE element per level.
    /// </summary>
    public class ReportChartData_Statistics
    {
        /// <summary>
        /// One output's row of statistics. String fields start empty and the parser falls back to
        /// string.Empty, so a missing element never leaves a null.
        /// </summary>
        public class StatVar
        {
            public string Name { get; set; } = string.Empty;
            public string Ref { get; set; } = string.Empty;
            public string Type { get; set; } = string.Empty;
            public int IdSimul { get; set; } = 0;
            public string MeanText { get; set; } = string.Empty;
            public string MinText { get; set; } = string.Empty;
            public string MaxText { get; set; } = string.Empty;
            public int Errors { get; set; } = 0;
            public int Filtered { get; set; } = 0;
            public string StDevText { get; set; } = string.Empty;
            public string VarianceText { get; set; } = string.Empty;
            public string RiskRatioText { get; set; } = string.Empty;
            public string CofVText { get; set; } = string.Empty;
            public string SkewnessText { get; set; } = string.Empty;
            public string KurtosisText { get; set; } = string.Empty;
            /// <summary>
            /// One trimmed entry per PERCENTILE child, in document order. Its length is not
            /// compared with PercentilesCount.
            /// </summary>
            public List<string> PercentilesText { get; set; } = new List<string>();
        }

        /// <summary>
        /// Private setters, so only ParseIncomingData assigns these three properties.
        /// </summary>
        public int PercentilesCount { get; private set; }
        public List<double> PercentilesDefinition { get; private set; } = new List<double>();
        public List<StatVar> Variables { get; private set; } = new List<StatVar>();

        /// <summary>Parses the raw data string. No VAR element is still a success (an empty table).</summary>
        public bool ParseIncomingData(string strChartData)
        {
            // Null, empty or whitespace-only input returns false before anything is touched, so
            // results from an earlier parse remain as they were.
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            try
            {
                // XDocument.Parse needs exactly one root element. For example,
                // "<PERCENTILES_COUNT>3</PERCENTILES_COUNT><VAR>…</VAR>" only parses once it is
                // wrapped in ROOT.
                XElement root = XDocument.Parse("<ROOT>\n" + strChartData + "\n</ROOT>").Root;

                // The number read is cast to int; 0 is passed as the default for a missing count.
                PercentilesCount = (int)Number(Text(root, "PERCENTILES_COUNT"), 0);
                // The percentile levels (e.g. 0.05) replace the previous list on each parse.
                PercentilesDefinition = Numbers(Text(root, "PERCENTILES"));

                // Variables is cleared here, after the top-level fields are set. An exception
                // inside the loop therefore returns false with Variables holding only the VAR
                // elements read so far.
                Variables.Clear();
                // Only direct children of ROOT that match VAR are read, through Is; deeper
                // elements are not visited.
                foreach (XElement varEl in root.Elements().Where(x => Is(x, "VAR")))
                {
                    Variables.Add(new StatVar
                    {
                        Name = Text(varEl, "NAME") ?? string.Empty,
                        Ref = Text(varEl, "REF") ?? string.Empty,
                        Type = Text(varEl, "TYPE") ?? string.Empty,
                        IdSimul = (int)Number(Text(varEl, "IDSIMUL"), 0),
                        MeanText = Text(varEl, "MEAN") ?? string.Empty,
                        MinText = Text(varEl, "MIN") ?? string.Empty,
                        MaxText = Text(varEl, "MAX") ?? string.Empty,
                        Errors = (int)Number(Text(varEl, "ERRORS"), 0),
                        Filtered = (int)Number(Text(varEl, "FILTERED"), 0),
                        StDevText = Text(varEl, "STDEV") ?? string.Empty,
                        VarianceText = Text(varEl, "VARIANCE") ?? string.Empty,
                        RiskRatioText = Text(varEl, "RISK_RATIO") ?? string.Empty,
                        CofVText = Text(varEl, "COFV") ?? string.Empty,
                        SkewnessText = Text(varEl, "SKEWNESS") ?? string.Empty,
                        KurtosisText = Text(varEl, "KURTOSIS") ?? string.Empty,
                        PercentilesText = varEl.Elements().Where(x => Is(x, "PERCENTILE")).Select(x => x.Value.Trim()).ToList()
                    });
                }
                return true;
            }
            catch (Exception)
            {
                // Malformed XML, or any throw from the helpers, ends here as false.
                return false;
            }
        }
    }
}
