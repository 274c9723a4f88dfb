/*
 * Reads a data-list export made of an optional DataListExport XML header followed by tab-separated
 * rows, and returns one DataVar per column with its values. The XML part, when it parses, supplies
 * names, refs, types and simulation ids. The text after it is scanned for the first row that
 * starts with digits and a tab, and that row fixes the column count. Variables are padded with
 * generated names up to that count, then each data row adds exactly one value to every variable,
 * so all Data lists end up the same length.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml.Linq;

namespace CyvaTra
{
    public class ReportChartData_DataList
    {
        public class DataVar
        {
            public int Index { get; set; }
            public string Name { get; set; }
            public string Ref { get; set; }
            public string Type { get; set; }
            public string Range { get; set; }
            public int IdSimul { get; set; } = 0;
            public List<double> Data { get; set; } = new List<double>();
        }

        public List<DataVar> Variables { get; private set; } = new List<DataVar>();

        public bool ParseIncomingData(string strFileName)
        {
            if (!MRReport.ReadUTF8File(strFileName, out string chartData))
                return false;
            if (string.IsNullOrWhiteSpace(chartData))
                return false;

            try
            {
                string xmlStart = "<DataListExport";
                string xmlEnd = "</DataListExport>";
                // The start pattern has no closing bracket, so the root tag may carry attributes;
                // the end tag is searched only after the start.
                int xmlStartIdx = chartData.IndexOf(xmlStart, StringComparison.OrdinalIgnoreCase);
                int xmlEndIdx = -1;
                if (xmlStartIdx >= 0)
                {
                    xmlEndIdx = chartData.IndexOf(xmlEnd, xmlStartIdx, StringComparison.OrdinalIgnoreCase);
                }

                XElement xmlRoot = null;
                if (xmlStartIdx >= 0 && xmlEndIdx > xmlStartIdx)
                {
                    int length = xmlEndIdx + xmlEnd.Length - xmlStartIdx;
                    string xmlBlock = chartData.Substring(xmlStartIdx, length);
                    try
                    {
                        xmlRoot = XElement.Parse(xmlBlock);
                    }
                    catch
                    {
                        // If the block does not parse by itself, it is retried inside a ROOT
                        // wrapper and its first child is used; if that also fails, no XML
                        // variables are read and the rows are still parsed.
                        try
                        {
                            string wrapped = "<ROOT>" + xmlBlock + "</ROOT>";
                            var doc = XDocument.Parse(wrapped);
                            xmlRoot = doc.Root.Elements().FirstOrDefault();
                        }
                        catch { xmlRoot = null; }
                    }
                }

                Variables.Clear();
                if (xmlRoot != null)
                {
                    // Only direct children of the root named VAR, in any letter case, become
                    // variables; their child tags are matched the same way.
                    var varNodes = xmlRoot.Elements().Where(x => string.Equals(x.Name.LocalName, "VAR", StringComparison.OrdinalIgnoreCase));
                    foreach (var varNode in varNodes)
                    {
                        var v = new DataVar();
                        v.Name = varNode.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "NAME", StringComparison.OrdinalIgnoreCase))?.Value ?? "";
                        v.Ref = varNode.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "REF", StringComparison.OrdinalIgnoreCase))?.Value ?? "";
                        v.Type = varNode.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "TYPE", StringComparison.OrdinalIgnoreCase))?.Value ?? "";
                        var idEl = varNode.Elements().FirstOrDefault(e => string.Equals(e.Name.LocalName, "IDSIMUL", StringComparison.OrdinalIgnoreCase));
                        if (idEl != null && int.TryParse(idEl.Value.Trim(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int idSimulVal))
                            v.IdSimul = idSimulVal;
                        Variables.Add(v);
                    }
                }

                //  slice from the end of xml block
                string tsvSection;
                // When no closing tag was found, including when there is no XML at all, the whole
                // file is scanned for rows.
                if (xmlEndIdx >= 0)
                {
                    tsvSection = chartData.Substring(xmlEndIdx + xmlEnd.Length);
                }
                else
                {
                    tsvSection = chartData;
                }

                // All three line-ending styles become "\n", and empty lines are dropped before the
                // search.
                var lines = tsvSection.Replace("\r\n", "\n").Replace("\r", "\n").Split(new[] { '\n' }, StringSplitOptions.RemoveEmptyEntries).ToList();

                int dataStart = -1;
                for (int i = 0; i < lines.Count; i++)
                {
                    var ln = lines[i].TrimStart();
                    int j = 0;
                    while (j < ln.Length && char.IsDigit(ln[j])) j++;
                    // A line is the first data row when, after leading spaces, it has digits
                    // followed directly by a tab: "12\t0.5\t1.2" matches with j = 2, while "Id\tA"
                    // or "12 0.5" does not.
                    if (j > 0 && j < ln.Length && ln[j] == '\t')
                    {
                        dataStart = i;
                        break;
                    }
                }

                if (dataStart < 0)
                {
                    // Without any data row, the result depends only on whether the XML header
                    // produced variables.
                    return Variables.Count > 0;
                }

                var headerCols = lines[dataStart].Split('\t');
                // The first column is the row label, so "12\t0.5\t1.2" gives 2 variable columns.
                int varColCount = Math.Max(0, headerCols.Length - 1);

                if (Variables.Count == 0)
                {
                    for (int i = 0; i < varColCount; i++)
                    {
                        Variables.Add(new DataVar { Index = i, Name = $"Var {i + 1}", Ref = "", Type = "", IdSimul = 0 });
                    }
                }
                else
                {
                    if (Variables.Count < varColCount)
                    {
                        int old = Variables.Count;
                        // XML variables are matched to columns by position; extra columns get "Var
                        // n" names, and XML variables beyond the column count are kept and receive
                        // only NaN.
                        for (int i = old; i < varColCount; i++)
                        {
                            Variables.Add(new DataVar { Index = i, Name = $"Var {i + 1}", Ref = "", Type = "", IdSimul = 0 });
                        }
                    }
                }

                foreach (var v in Variables) v.Data.Clear();

                // Every line from the first data row on is read as data, whatever its first column
                // holds, as long as it has at least one tab.
                for (int li = dataStart; li < lines.Count; li++)
                {
                    var line = lines[li];
                    if (string.IsNullOrWhiteSpace(line)) continue;
                    var cols = line.Split('\t');

                    if (cols.Length < 2) continue;

                    int colsToTake = Math.Min(Variables.Count, cols.Length - 1);

                    for (int vi = 0; vi < colsToTake; vi++)
                    {
                        // The index vi + 1 skips the label column. Empty cells, "Error" and "N/A"
                        // become NaN; other text is parsed with the invariant culture, then the
                        // current culture, and becomes NaN if both fail.
                        string raw = cols[vi + 1].Trim();
                        if (string.IsNullOrEmpty(raw) || string.Equals(raw, "Error", StringComparison.OrdinalIgnoreCase) || string.Equals(raw, "N/A", StringComparison.OrdinalIgnoreCase))
                        {
                            Variables[vi].Data.Add(double.NaN);
                        }
                        else
                        {
                            if (double.TryParse(raw, NumberStyles.Float, CultureInfo.InvariantCulture, out double d))
                                Variables[vi].Data.Add(d);
                            else
                            {
                                if (double.TryParse(raw, out d))
                                    Variables[vi].Data.Add(d);
                                else
                                    Variables[vi].Data.Add(double.NaN);
                            }
                        }
                    }
                    // Variables with no cell on this row get NaN, so every Data list stays aligned
                    // by row.
                    for (int vi = colsToTake; vi < Variables.Count; vi++)
                        Variables[vi].Data.Add(double.NaN);
                }

                // Indexes are renumbered from 1, replacing the 0-based ones given to generated
                // variables.
                for (int vi = 0; vi < Variables.Count; vi++) Variables[vi].Index = vi + 1;

                return Variables.Count > 0;
            }
            catch
            {
                return false;
            }
        }
    }
}
