using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace XLReaderLib
{
    public static class UriFixer
    {
        static readonly XNamespace RelNs = "http://schemas.openxmlformats.org/package/2006/relationships";

        /// <summary>
        /// Rewrites, in place, every external relationship target in the package that is not a
        /// valid URI, so the package opens again. A target that becomes valid once escaped (for
        /// example one with spaces) is kept escaped; any other is replaced by a placeholder link.
        /// Internal relationships are left alone.
        /// </summary>
        public static void FixSpreadsheetsMalformedURI(string path)
        {
            using (FileStream fs = new FileStream(path, FileMode.Open, FileAccess.ReadWrite))
            using (ZipArchive za = new ZipArchive(fs, ZipArchiveMode.Update))
            {
                foreach (ZipArchiveEntry entry in za.Entries.ToList())
                {
                    if (!entry.Name.EndsWith(".rels", StringComparison.OrdinalIgnoreCase))
                        continue;

                    XDocument relsDoc;
                    try
                    {
                        using (Stream entryStream = entry.Open())
                        {
                            relsDoc = XDocument.Load(entryStream);
                        }
                    }
                    catch (XmlException)
                    {
                        continue;
                    }

                    bool changed = false;
                    foreach (XElement rel in relsDoc.Descendants(RelNs + "Relationship"))
                    {
                        if ((string)rel.Attribute("TargetMode") != "External")
                            continue;
                        XAttribute target = rel.Attribute("Target");
                        if (target == null || Uri.TryCreate(target.Value, UriKind.RelativeOrAbsolute, out _))
                            continue;

                        string escaped = Uri.EscapeUriString(target.Value);
                        target.Value = Uri.TryCreate(escaped, UriKind.RelativeOrAbsolute, out _) ? escaped : "http://broken-link/";
                        changed = true;
                    }

                    if (changed)
                    {
                        string fullName = entry.FullName;
                        entry.Delete();
                        using (Stream newStream = za.CreateEntry(fullName).Open())
                        {
                            relsDoc.Save(newStream);
                        }
                    }
                }
            }
        }
    }
}
