/*
 * Parses histogram chart data passed in as a text fragment of sibling elements, wrapped in a root
 * element so several top-level tags can be read as one XML tree. It fills the image path, one
 * Variable per VAR with its comma-separated Y values, the shared X list, the page and axis
 * settings, and the optional Pareto cumulative series. The lists are not cleared first, so a
 * second call appends to the results of the first. Any exception returns false, and whatever was
 * added before the failure is kept.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;

namespace CyvaTra
{
    public class ReportChartData_Histogram
    {
        public class Variable
        {
            public string Name { get; set; }
            public string Ref { get; set; }
            public string Type { get; set; }
            public int idSimul { get; set; }
            public List<double> Y { get; set; } = new List<double>();
        }

        public class ParetoData
        {
            public List<double> X { get; set; } = new List<double>();
            public List<double> Y { get; set; } = new List<double>();
        }

        public string ImagePath { get; set; }
        public List<Variable> Variables { get; set; } = new List<Variable>();
        public List<double> X { get; set; } = new List<double>();
        public int PageType { get; set; }
        public bool XAutoScale { get; set; }
        public double HistogramStep { get; set; }
        public bool ModTableRows { get; set; }
        public string XLabel { get; set; }
        public string YLabel { get; set; }

        public List<ParetoData> ParetoCumulative { get; set; } = new List<ParetoData>();

        public bool ParseIncomingData(string strChartData)
        {
            try
            {
                XElement root = XElement.Parse($"<root>{strChartData}</root>");
                ImagePath = root.Element("IMAGE_PATH")?.Value ?? "";

                var vars = root.Elements("VAR");
                foreach (var v in vars)
                {
                    // A missing NAME, REF or TYPE leaves the property null, unlike ImagePath and
                    // the labels, which fall back to "".
                    var variable = new Variable
                    {
                        Name = v.Element("NAME")?.Value,
                        Ref = v.Element("REF")?.Value,
                        Type = v.Element("TYPE")?.Value
                    };
                    // read idSimul if present
                    var idSimulEl = v.Element("IDSIMUL");
                    // idSimul is 0 when the element is absent, blank or not an integer.
                    if (idSimulEl != null && !string.IsNullOrWhiteSpace(idSimulEl.Value))
                    {
                        if (int.TryParse(idSimulEl.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int idVal))
                            variable.idSimul = idVal;
                        else
                            variable.idSimul = 0;
                    }
                    else
                    {
                        variable.idSimul = 0;
                    }

                    string yRaw = v.Element("Y")?.Value;
                    if (!string.IsNullOrEmpty(yRaw))
                    {
                        // Items that fail to parse are dropped without a placeholder, so
                        // "1.5,abc,2" gives [1.5, 2] and Y can end up shorter than X;
                        // NumberStyles.Float accepts spaces around each item.
                        foreach (var vYStr in yRaw.Split(','))
                            if (double.TryParse(vYStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double vYDouble))
                                variable.Y.Add(vYDouble);
                    }
                    Variables.Add(variable);
                }

                string xRaw = root.Element("X")?.Value;
                if (!string.IsNullOrEmpty(xRaw))
                {
                    foreach (var vStr in xRaw.Split(','))
                        if (double.TryParse(vStr, NumberStyles.Float, CultureInfo.InvariantCulture, out double vDouble))
                            X.Add(vDouble);
                }

                // These parses are strict, unlike the list parses: a non-integer PAGE_TYPE or a
                // non-numeric HISTOGRAM_STEP throws, and the method returns false; a missing
                // element gives 0. PAGE_TYPE uses the current culture, and HISTOGRAM_STEP uses the
                // invariant one.
                PageType = int.Parse(root.Element("PAGE_TYPE")?.Value ?? "0");
                // Only the exact text "1" counts as true; "true" or " 1" give false.
                XAutoScale = root.Element("X_AUTOSCALE")?.Value == "1";
                HistogramStep = double.Parse(root.Element("HISTOGRAM_STEP")?.Value ?? "0", CultureInfo.InvariantCulture);
                ModTableRows = root.Element("BMOD_TABLE_ROWS")?.Value == "1";
                XLabel = root.Element("X_LABEL")?.Value ?? "";
                YLabel = root.Element("Y_LABEL")?.Value ?? "";
                var paretoRoot = root.Element("PARETO_CUMULATIVE");
                if (paretoRoot != null)
                {
                    // Each VAR under PARETO_CUMULATIVE becomes one series, with X and Y parsed as
                    // above; bad items are dropped independently, so X and Y may differ in length.
                    foreach (var vVar in paretoRoot.Elements("VAR"))
                    {
                        var vPC = new ParetoData();
                        // X elements
                        var vStrX = vVar.Element("X")?.Value;
                        if (!string.IsNullOrEmpty(vStrX))
                        {
                            foreach (var vStrXEl in vStrX.Split(','))
                                if (double.TryParse(vStrXEl, NumberStyles.Float, CultureInfo.InvariantCulture, out double vXDouble))
                                    vPC.X.Add(vXDouble);
                        }
                        // Y elements
                        var vStrY = vVar.Element("Y")?.Value;
                        if (!string.IsNullOrEmpty(vStrY))
                        {
                            foreach (var vStrYEl in vStrY.Split(','))
                                if (double.TryParse(vStrYEl, NumberStyles.Float, CultureInfo.InvariantCulture, out double vYDouble))
                                    vPC.Y.Add(vYDouble);
                        }
                        ParetoCumulative.Add(vPC);
                    }
                }

                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
