using System.Drawing;

namespace CyvaTra
{

    /// <summary>
    /// Workbook analysis reporting options.
    /// </summary>
    public class IAReportingOptions
    {
        /// <summary>
        /// Title color.
        /// </summary>
        public Color TitleColor = Color.Black;

        /// <summary>
        /// Chart background color.
        /// </summary>
        public Color ChartBkColor = Color.White;

        /// <summary>
        /// Vary values color.
        /// </summary>
        public Color BarsColor = Color.FromArgb(77, 129, 183);

        /// <summary>
        /// Left limits color.
        /// </summary>
        public Color LeftBarsColor = Color.FromArgb(204, 102, 102);

        /// <summary>
        /// Steps count.
        /// </summary>
        public int BarsCount = 10;

        /// <summary>
        /// True for new workbook, false for same workbook.
        /// </summary>
        public bool NewWorkbook = false;

        /// <summary>
        /// Separate sheets.
        /// </summary>
        public bool SeparateSheets = false;

        /// <summary>
        /// True to include input details.
        /// </summary>
        public bool InputDetails = true;

        /// <summary>
        /// True to include input impact details.
        /// </summary>
        public bool InputImpactDetails = true;
    }
}
