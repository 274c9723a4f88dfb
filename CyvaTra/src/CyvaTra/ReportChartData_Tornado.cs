using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using static CyvaTra.ReportChartXml;

namespace CyvaTra
{
    /// <summary>Holds one tornado-chart input: its rank and its effect on the output.</summary>
    public class TornadoVar
    {
        public int Index { get; set; }
        public string Name { get; set; } = string.Empty;
        public string Ref { get; set; } = string.Empty;
        /// <summary>Single value of the bar (plot types up to 3).</summary>
        public double Y { get; set; }
        /// <summary>Low and high ends of the bar (plot types above 3).</summary>
        public double YMin { get; set; }
        public double YMax { get; set; }
    }

    /// <summary>
    /// Parses the tornado chart XML payload: IMAGE_PATH, OUTPUT_REF, PLOT_TYPE and one VAR element
    /// per input (INDEX, NAME, REF, Y or Y_MIN/Y_MAX), like the spider chart's payload.
    /// </summary>
    public class ReportChartData_Tornado
    {
        public string ImagePath { get; private set; }
        public string OutputName { get; private set; }
        public string OutputRef { get; private set; }
        public int PlotType { get; private set; }
        public List<TornadoVar> Variables { get; private set; } = new List<TornadoVar>();

        /// <summary>Parses the raw chart data string. A payload with no VAR element is a failure.</summary>
        public bool ParseIncomingData(string strChartData)
        {
            if (string.IsNullOrWhiteSpace(strChartData))
                return false;

            try
            {
                // The payload may hold several top-level elements, so it is wrapped in one root.
                XElement root = XDocument.Parse("<ROOT>\n" + strChartData + "\n</ROOT>").Root;

                ImagePath = Text(root, "IMAGE_PATH");
                OutputName = Text(root, "OUTPUT_NAME");
                OutputRef = Text(root, "OUTPUT_REF");
                PlotType = (int)Number(Text(root, "PLOT_TYPE"), 0);

                Variables.Clear();
                int itemIndex = 0;
                foreach (XElement varEl in root.Elements().Where(x => Is(x, "VAR")))
                {
                    string idx = Text(varEl, "INDEX");
                    TornadoVar v = new TornadoVar
                    {
                        // INDEX is 1-based in the data; without it the position counts from 1.
                        Index = idx != null ? (int)Number(idx, itemIndex + 1) : itemIndex + 1,
                        Name = Text(varEl, "NAME") ?? $"Var {itemIndex + 1}",
                        Ref = Text(varEl, "REF") ?? string.Empty,
                        Y = Number(Text(varEl, "Y"), double.NaN),
                        YMin = Number(Text(varEl, "Y_MIN"), double.NaN),
                        YMax = Number(Text(varEl, "Y_MAX"), double.NaN)
                    };
                    Variables.Add(v);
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
