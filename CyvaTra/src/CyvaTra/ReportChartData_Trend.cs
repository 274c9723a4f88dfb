using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static CyvaTra.ReportChartXml;

namespace CyvaTra
{
    /// <summary>
    /// Parses the trend chart XML payload: IMAGE_PATH, PERCENTILES (the percentile of each column,
    /// NaN for the mean column) and one VAR element per output (NAME, REF, TYPE and VAR_VALUES, one
    /// value per percentile column).
    /// </summary>
    public class ReportChartData_Trend
    {
        public class TrendVar
        {
            public string Name { get; set; } = string.Empty;
            public string Ref { get; set; } = string.Empty;
            public string Type { get; set; } = string.Empty;
            public List<double> YValues { get; set; } = new List<double>();
        }

        public string ImagePath { get; private set; }
        public List<double> Percentiles { get; private set; } = new List<double>();
        public List<TrendVar> Variables { get; private set; } = new List<TrendVar>();

        /// <summary>Parses the raw chart data string. A payload with no VAR element is a failure.</summary>
        public bool ParseIncomingData(string strChartData)
        {
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            try
            {
                XElement root = XDocument.Parse("<ROOT>\n" + strChartData + "\n</ROOT>").Root;

                ImagePath = Text(root, "IMAGE_PATH");
                Percentiles = Numbers(Text(root, "PERCENTILES"));

                Variables.Clear();
                int itemIndex = 0;
                foreach (XElement varEl in root.Elements().Where(x => Is(x, "VAR")))
                {
                    Variables.Add(new TrendVar
                    {
                        Name = Text(varEl, "NAME") ?? $"Var {itemIndex + 1}",
                        Ref = Text(varEl, "REF") ?? string.Empty,
                        Type = Text(varEl, "TYPE") ?? string.Empty,
                        YValues = Numbers(Text(varEl, "VAR_VALUES"))
                    });
                    itemIndex++;
                }
                return Variables.Count > 0;
            }
            catch (Exception)
            {
                return false;
            }
        }
    }
}
