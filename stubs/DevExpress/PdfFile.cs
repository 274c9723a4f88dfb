// Stand-in for the DevExpress PDF export, which no registry serves: the cell texts as lines of a plain PDF
// (Helvetica, 60 lines a page), enough for a report saved as PDF to open in a reader.
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;

namespace DevExpress.Spreadsheet
{
    internal static class PdfFile
    {
        /// <summary>
        /// Pages break after a fixed count of lines and are always A4 (595 by 842 points), while
        /// the DevExpress export follows each sheet's page setup and row heights.
        /// </summary>
        private const int LinesPerPage = 60;

        public static void Write(string fileName, IList<string> lines)
        {
            List<List<string>> pages = new List<List<string>>();
            for (int i = 0; i < lines.Count || pages.Count == 0; i += LinesPerPage)
                pages.Add(lines.Skip(i).Take(LinesPerPage).ToList());

            // Objects: 1 catalog, 2 page tree, 3 font, then a page and its content stream for each page.
            Encoding ansi = Encoding.GetEncoding(1252);
            List<string> objects = new List<string>();
            objects.Add("<< /Type /Catalog /Pages 2 0 R >>");
            objects.Add("<< /Type /Pages /Kids [" + string.Join(" ", pages.Select((p, i) => (4 + 2 * i) + " 0 R")) + "] /Count " + pages.Count + " >>");
            objects.Add("<< /Type /Font /Subtype /Type1 /BaseFont /Helvetica /Encoding /WinAnsiEncoding >>");
            for (int i = 0; i < pages.Count; i++)
            {
                StringBuilder content = new StringBuilder("BT /F1 9 Tf 40 800 Td 12 TL\n");
                foreach (string line in pages[i]) content.Append('(').Append(Escape(line)).Append(") '\n");
                content.Append("ET");
                objects.Add("<< /Type /Page /Parent 2 0 R /MediaBox [0 0 595 842] /Resources << /Font << /F1 3 0 R >> >> /Contents " + (5 + 2 * i) + " 0 R >>");
                objects.Add("<< /Length " + ansi.GetByteCount(content.ToString()) + " >>\nstream\n" + content + "\nendstream");
            }

            using (MemoryStream pdf = new MemoryStream())
            {
                List<long> offsets = new List<long>();
                WriteText(pdf, ansi, "%PDF-1.4\n");
                for (int i = 0; i < objects.Count; i++)
                {
                    offsets.Add(pdf.Length);
                    WriteText(pdf, ansi, (i + 1) + " 0 obj\n" + objects[i] + "\nendobj\n");
                }
                long xref = pdf.Length;
                StringBuilder table = new StringBuilder("xref\n0 " + (objects.Count + 1) + "\n0000000000 65535 f \n");
                foreach (long offset in offsets) table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(" 00000 n \n");
                table.Append("trailer\n<< /Size " + (objects.Count + 1) + " /Root 1 0 R >>\nstartxref\n" + xref + "\n%%EOF\n");
                WriteText(pdf, ansi, table.ToString());
                File.WriteAllBytes(fileName, pdf.ToArray());
            }
        }

        private static string Escape(string text)
        {
            return text.Replace("\\", "\\\\").Replace("(", "\\(").Replace(")", "\\)").Replace("\r", " ").Replace("\n", " ");
        }

        private static void WriteText(Stream stream, Encoding encoding, string text)
        {
            byte[] bytes = encoding.GetBytes(text);
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
