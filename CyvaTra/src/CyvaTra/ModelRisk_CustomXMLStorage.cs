/*
 * Copies a file into a workbook's custom XML part as base64 text and writes it back out again. On
 * save, the file is encoded to base64 by a native call. The code then finds or creates the one
 * part whose root is mr:ModelRisk, makes sure that root exists, and inserts or overwrites a child
 * element keyed by strId. Load finds the same part, selects that child with the same XPath rules,
 * and hands its text to a native decoder. Both public methods report every failure, including
 * exceptions, as false instead of throwing.
 */
using System;
using System.Linq;
using System.Linq.Expressions;
using System.Runtime.CompilerServices;
using System.Xml;
using DevExpress.Spreadsheet;
using DevExpress.Utils;

namespace CyvaTra
{
    //==============================================================
    // Custom XML storage (MS XLSM): store/load file content as base64
    // Each entry is <mr:{strId}> ... </mr:{strId}> with 'mr' namespace.
    //==============================================================
    public static class ModelRisk_CustomXMLStorage
    {
        // Namespace and prefix used inside the ModelRisk custom XML part
        private const string NsUri = "ModelRisk";
        private const string Prefix = "mr";
        private const string RootLocalName = "ModelRisk";

        // Save file content as base64 under a named element in the custom XML part
        public static bool SaveFile_toCustomXML(IWorkbook workbook, string strId, string filePath)
        {
            // Null or blank arguments fail before any native or workbook work is done.
            if (workbook == null) return false;
            if (string.IsNullOrWhiteSpace(strId)) return false;
            if (string.IsNullOrWhiteSpace(filePath)) return false;

            // --- Convert file to base64 (unmanaged buffer) ---
            IntPtr p = CyvaTra.CYVATRA_EncodeBase64_From_File_W(filePath);
            // A zero pointer from the encoder means encoding failed, so nothing is stored.
            if (p == IntPtr.Zero) return false;

            // An empty result is also a failure, so an empty element is never written.
            string csBase64 = CMRString.IntPtrToString(p);
            if (string.IsNullOrEmpty(csBase64)) return false;

            // --- Get or create ModelRisk part ---
            try
            {
                // Reuses the first existing ModelRisk part, or adds a new one; the workbook is
                // changed only on this path.
                var part = GetOrCreateModelRiskPart(workbook);
                var doc = part.CustomXmlPartDocument;
                // The namespace manager is needed because every XPath here uses the mr prefix.
                EnsureRoot(doc, out var root, out var nsmgr);

                // --- Upsert <mr:{strId}> elements ---
                UpsertNode(doc, root, nsmgr, strId, csBase64);

                return true;
            }
            catch
            {
                // Any exception from the part lookup or the XML edits is turned into false.
                return false;
            }
        }

        // Load file content from custom XML by element name, decode base64 -> file
        public static bool LoadFile_fromCustomXML(IWorkbook workbook, string strId, string outputFilePath)
        {
            if (workbook == null) return false;
            if (string.IsNullOrWhiteSpace(strId)) return false;
            if (string.IsNullOrWhiteSpace(outputFilePath)) return false;

            try
            {
                // A workbook that has no ModelRisk part has nothing to load.
                var part = FindModelRiskPart(workbook);
                if (part == null) return false;

                var doc = part.CustomXmlPartDocument;
                if (doc?.DocumentElement == null) return false;

                // Lookup uses the same prefix mapping and XPath rules as the save path, so an id
                // finds exactly the node that save wrote.
                var nsmgr = CreateNsMgr(doc);
                string base64 = GetNodeText(doc, nsmgr, strId);
                if (string.IsNullOrEmpty(base64)) return false;

                // Only a return value of exactly 1 counts as success; any other value gives false.
                int result = CyvaTra.CYVATRA_DecodeBase64_To_File_W(base64, outputFilePath);
                if (result == 1) return true;
                return false;
            }
            catch
            {
                return false;
            }
        }

        // Overloads taking the Workbook type explicitly
        public static bool SaveFile_toCustomXML(Workbook workbook, string strId, string filePath)
            => SaveFile_toCustomXML((IWorkbook)workbook, strId, filePath);

        /// <summary>
        /// Forwards to the IWorkbook versions.
        /// </summary>
        public static bool LoadFile_fromCustomXML(Workbook workbook, string strId, string outputFilePath)
            => LoadFile_fromCustomXML((IWorkbook)workbook, strId, outputFilePath);

        // ------------- Internals -------------

        private static ICustomXmlPart FindModelRiskPart(IWorkbook wb)
        {
            var parts = wb.CustomXmlParts;
            if (parts == null) return null;

            // Parts with no root are skipped, and the first part whose root is ModelRisk in the
            // ModelRisk namespace is returned.
            foreach (var p in parts)
            {
                var doc = p.CustomXmlPartDocument;
                var root = doc?.DocumentElement;
                if (root == null) continue;

                if (root.LocalName == RootLocalName && root.NamespaceURI == NsUri)
                    return p;
            }
            return null;
        }

        private static ICustomXmlPart GetOrCreateModelRiskPart(IWorkbook wb)
        {
            var existing = FindModelRiskPart(wb);
            if (existing != null) return existing;

            // Create new XmlDocument part with our fixed namespace/prefix
            var newDoc = new XmlDocument();
            // Created with the prefix, so the root is mr:ModelRisk and later lookups in
            // FindModelRiskPart will match it.
            var root = newDoc.CreateElement(Prefix, RootLocalName, NsUri);
            newDoc.AppendChild(root);

            return wb.CustomXmlParts.Add(newDoc);
        }

        private static XmlNamespaceManager CreateNsMgr(XmlDocument doc)
        {
            // Built on the document's own NameTable, so the manager can resolve names against this
            // document.
            var nsmgr = new XmlNamespaceManager(doc.NameTable);
            nsmgr.AddNamespace(Prefix, NsUri);
            return nsmgr;
        }

        private static void EnsureRoot(XmlDocument doc, out XmlElement root, out XmlNamespaceManager nsmgr)
        {
            // If the root is missing or is not mr:ModelRisk, the whole document is cleared and a
            // new empty root is created, which drops any other content.
            if (doc.DocumentElement == null ||
                doc.DocumentElement.LocalName != RootLocalName ||
                doc.DocumentElement.NamespaceURI != NsUri)
            {
                // Reset to our canonical root
                doc.RemoveAll();
                root = doc.CreateElement(Prefix, RootLocalName, NsUri);
                doc.AppendChild(root);
            }
            else
            {
                root = doc.DocumentElement;
            }
            nsmgr = CreateNsMgr(doc);
        }

        // Valid XML NCName? Used to decide if we can use a simple path segment
        private static bool IsValidXmlLocalName(string name)
        {
            // Null or empty ids are not valid names; otherwise XmlConvert.VerifyNCName throws on
            // invalid names, and that throw is mapped to false.
            if (string.IsNullOrEmpty(name)) return false;
            try { System.Xml.XmlConvert.VerifyNCName(name); return true; }
            catch { return false; }
        }

        // Escape arbitrary text as an XPath 1.0 string literal
        private static string XPathLiteral(string value)
        {
            // Single quotes are used when the value has none.
            if (value.IndexOf('\'') < 0)
                return "'" + value + "'";
            // Double quotes are used when the value has a single quote but no double quote.
            if (value.IndexOf('"') < 0)
                return "\"" + value + "\"";
            // value contains both ' and " -> build concat() expression
            var parts = value.Split('\'');
            // Splitting on the single quote and joining with a quoted single quote rebuilds the
            // text; for a'b"c this gives concat('a', "'", 'b"c').
            var segs = string.Join(", \"'\", ", parts.Select(p => "'" + p + "'"));
            return "concat(" + segs + ")";
        }

        // Create an XPath for a child under /mr:ModelRisk
        // If strId is a valid XML name -> /mr:ModelRisk/mr:{strId}
        // Else -> /mr:ModelRisk/mr:entry[@id={strId literal}]
        private static string MakeXPathForId(string strId, bool validName)
        {
            // An NCName such as Model1 becomes the element name /mr:ModelRisk/mr:Model1; a name
            // such as "my file" or "1abc" falls back to mr:entry with an id attribute.
            if (validName)
            {
                return $"/{Prefix}:{RootLocalName}/{Prefix}:{strId}";
            }
            // fallback: generic entry with id attribute
            return $"/{Prefix}:{RootLocalName}/{Prefix}:entry[@id={XPathLiteral(strId)}]";
        }

        private static void UpsertNode(XmlDocument doc, XmlElement root, XmlNamespaceManager nsmgr, string strId, string base64)
        {
            bool validName = IsValidXmlLocalName(strId);

            string xpath = MakeXPathForId(strId, validName);
            // The search starts from the document root path, so only direct children of
            // mr:ModelRisk match.
            XmlNode node = doc.SelectSingleNode(xpath, nsmgr);

            // When the node is missing it is appended to root, so a new id adds one element and a
            // repeated id reuses the existing one.
            if (node == null)
            {
                if (validName)
                {
                    // /mr:ModelRisk/mr:{strId}
                    var el = doc.CreateElement(Prefix, strId, NsUri);
                    node = root.AppendChild(el);
                }
                else
                {
                    // /mr:ModelRisk/mr:entry[@id="{strId}"]
                    var el = doc.CreateElement(Prefix, "entry", NsUri);
                    // The raw id is stored in an attribute, so it does not need to be a valid XML
                    // name.
                    el.SetAttribute("id", strId);
                    node = root.AppendChild(el);
                }
            }

            // Mark the encoding
            if (node is XmlElement xe)
            {
                // The enc marker is set again on every save, including updates to existing nodes.
                xe.SetAttribute("enc", "base64");
            }

            // Setting InnerText replaces the node's previous content with the new base64 text.
            node.InnerText = base64;
        }

        private static string GetNodeText(XmlDocument doc, XmlNamespaceManager nsmgr, string strId)
        {
            bool validName = IsValidXmlLocalName(strId);
            string xpath = MakeXPathForId(strId, validName);
            var node = doc.SelectSingleNode(xpath, nsmgr);
            // Returns null when no node matches, and the caller treats that as failure.
            return node?.InnerText;
        }
    }
}
