/*
 * Rewrites chart parts inside an .xlsx package, which is a zip archive. A read-only pass collects,
 * for each chart XML part whose title contains a replacement's marker, the XML that replacement
 * builds. A second pass reopens the file for update, then deletes and recreates each collected
 * entry with the new XML. Nothing is written unless at least one part matched, and any exception
 * is logged and reported as false.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;

namespace CyvaTra
{
    public static class ESAReportPostProcessor
    {
        /// <summary>
        /// Returns true only when at least one chart part was rewritten; a missing file, empty
        /// replacement list, no title match or any exception gives false.
        /// </summary>
        public static bool Apply(string xlsxPath, List<ChartReplacement> replacements) {
            if (string.IsNullOrEmpty(xlsxPath) || !File.Exists(xlsxPath) || replacements == null || replacements.Count == 0)
                return false;

            try {
                // Maps entry paths to replacement XML; the keys are compared case-insensitively.
                Dictionary<string, string> toUpdate = new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

                using (ZipArchive read = ZipFile.Open(xlsxPath, ZipArchiveMode.Read)) {
                    foreach (ZipArchiveEntry ent in read.Entries) {
                        if (!IsChartPart(ent.FullName)) continue;
                        string xml;
                        using (StreamReader r = new StreamReader(ent.Open(), Encoding.UTF8))
                            xml = r.ReadToEnd();
                        foreach (ChartReplacement cr in replacements) {
                            // Once a part has a replacement, no later marker is tried for it, so
                            // the first matching replacement in list order wins.
                            if (toUpdate.ContainsKey(ent.FullName)) break;
                            if (string.IsNullOrEmpty(cr.TitleMarker)) continue;
                            if (TitleContains(xml, cr.TitleMarker)) {
                                // BuildXml runs during the read pass, so if it throws, the catch
                                // is reached before the update pass and the file is left
                                // untouched.
                                toUpdate[ent.FullName] = cr.BuildXml();
                                break;
                            }
                        }
                    }
                }

                if (toUpdate.Count == 0) return false;

                // The read archive is already disposed here, so the file is not still held open by
                // it when reopened for update.
                using (ZipArchive update = ZipFile.Open(xlsxPath, ZipArchiveMode.Update)) {
                    foreach (KeyValuePair<string, string> kv in toUpdate) {
                        ZipArchiveEntry old = update.GetEntry(kv.Key);
                        // The old entry is deleted before the new one is created, so the archive
                        // does not end up with two entries under the same name.
                        if (old != null) old.Delete();
                        ZipArchiveEntry ne = update.CreateEntry(kv.Key, CompressionLevel.Optimal);
                        // UTF8Encoding(false) writes the XML without a byte order mark.
                        using (StreamWriter w = new StreamWriter(ne.Open(), new UTF8Encoding(false)))
                            w.Write(kv.Value);
                    }
                }
                return true;
            }
            catch (Exception ex) {
                ImpactAnalysis.LogErr("ESAReportPostProcessor.Apply", ex);
                return false;
            }
        }

        /// <summary>
        /// Accepts chart XML parts such as "xl/charts/chart1.xml" and rejects
        /// "xl/charts/_rels/chart1.xml.rels" or "xl/charts/chartstyle1.xml".
        /// </summary>
        static bool IsChartPart(string name) {
            if (string.IsNullOrEmpty(name)) return false;
            // Backslashes are normalised so that paths written with either separator match the
            // "/charts/chart" test.
            name = name.Replace('\\', '/');
            if (name.IndexOf("/charts/chart", StringComparison.OrdinalIgnoreCase) < 0) return false;
            if (name.EndsWith(".rels", StringComparison.OrdinalIgnoreCase)) return false;
            string file = name.Substring(name.LastIndexOf('/') + 1);
            return file.StartsWith("chart", StringComparison.OrdinalIgnoreCase)
                && file.EndsWith(".xml", StringComparison.OrdinalIgnoreCase)
                && !file.StartsWith("chartcolors", StringComparison.OrdinalIgnoreCase)
                && !file.StartsWith("chartstyle", StringComparison.OrdinalIgnoreCase)
                && !file.StartsWith("colors", StringComparison.OrdinalIgnoreCase)
                && !file.StartsWith("style", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Reads only the first c:title element, joins the text of all its a:t runs, decodes four
        /// XML entities and does a case-insensitive substring test; runs "Sales " and "&amp;amp;
        /// Cost" give "Sales &amp; Cost".
        /// </summary>
        static bool TitleContains(string chartXml, string marker) {
            if (string.IsNullOrEmpty(chartXml)) return false;

            int titleOpen = chartXml.IndexOf("<c:title", StringComparison.OrdinalIgnoreCase);
            if (titleOpen < 0) return false;
            int titleClose = chartXml.IndexOf("</c:title>", titleOpen, StringComparison.OrdinalIgnoreCase);
            // If there is no closing title tag, the rest of the document from the opening tag is
            // searched.
            string titleBlock = titleClose > titleOpen ? chartXml.Substring(titleOpen, titleClose - titleOpen) : chartXml.Substring(titleOpen);

            StringBuilder sb = new StringBuilder();
            int search = 0;
            while (true) {
                int open = titleBlock.IndexOf("<a:t>", search, StringComparison.OrdinalIgnoreCase);
                if (open < 0) break;
                int close = titleBlock.IndexOf("</a:t>", open, StringComparison.OrdinalIgnoreCase);
                if (close < 0) break;
                // The offsets 5 and 6 are the lengths of "<a:t>" and "</a:t>"; only run tags
                // without attributes are matched.
                sb.Append(titleBlock.Substring(open + 5, close - (open + 5)));
                search = close + 6;
            }
            string text = sb.ToString()
                .Replace("&amp;", "&").Replace("&lt;", "<").Replace("&gt;", ">").Replace("&quot;", "\"");
            return text.IndexOf(marker, StringComparison.OrdinalIgnoreCase) >= 0;
        }

        /// <summary>
        /// Pairs a title marker with a callback that produces the full replacement chart XML when
        /// invoked.
        /// </summary>
        public class ChartReplacement {
            public string TitleMarker;
            public Func<string> BuildXml;
        }
    }
}
