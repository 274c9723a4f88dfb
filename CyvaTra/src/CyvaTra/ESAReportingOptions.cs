/*
 * Holds the title, chart background and theme colours for reports, plus whether to use a new
 * workbook; Clone copies all four fields, so a copy can be changed without affecting the original.
 */
using System.Drawing;

namespace CyvaTra
{
	public class ESAReportingOptions
	{
		public Color TitleColor = Color.FromArgb(0, 0, 0);
		public Color ChartBkColor = Color.FromArgb(255, 255, 255);
		public Color ThemeColor = Color.FromArgb(77, 129, 183);
		public bool NewWorkbook = true;

		public ESAReportingOptions Clone() {
			ESAReportingOptions ro = new ESAReportingOptions();
			ro.TitleColor = this.TitleColor;
			ro.ChartBkColor = this.ChartBkColor;
			ro.ThemeColor = this.ThemeColor;
			ro.NewWorkbook = this.NewWorkbook;
			return ro;
		}
	}
}
