using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using System.Xml.Linq;

namespace CyvaTra
{
    /// <summary>
    /// Reads the elements of the report XML payloads (tornado, trend, statistics, distribution fit)
    /// by name, whatever their letter case, and their numbers in the invariant culture.
    /// </summary>
    internal static class ReportChartXml
    {
        internal static bool Is(XElement el, string name)
        {
            return string.Equals(el.Name.LocalName, name, StringComparison.OrdinalIgnoreCase);
        }

        internal static string Text(XElement el, string name)
        {
            return el.Elements().FirstOrDefault(x => Is(x, name))?.Value.Trim();
        }

        internal static double Number(string s, double defaultValue)
        {
            double val;
            return s != null && double.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out val) ? val : defaultValue;
        }

        /// <summary>
        /// Values separated by white space or ';'. "NaN" (the mean column of a trend) is kept, other
        /// text is skipped.
        /// </summary>
        internal static List<double> Numbers(string s)
        {
            List<double> vals = new List<double>();
            if (string.IsNullOrWhiteSpace(s))
                return vals;
            foreach (string tok in Regex.Split(s.Trim(), @"[\s;]+"))
            {
                double val;
                if (double.TryParse(tok, NumberStyles.Float, CultureInfo.InvariantCulture, out val))
                    vals.Add(val);
            }
            return vals;
        }
    }
}
