/*
 * Holds shared error texts for precision, confidence and output-area checks, all public static
 * fields. It also holds the FncType enum, where T_UNDEFINED is -1 and the other four kinds run 0
 * to 3. The constructor does nothing.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class CPrecisionInfo
    {
        public static string PRECISION_ERROR = "Error: Precision must be > 0 ";
        public static string PRECISION_ERROR2 = "Error: Precision must be on (0, 0.5)";
        public static string CONFIDENCE_ERROR = "Error: Confidence must be on (0,1) ";
        public static string AREA_ERROR = "Error: Output area must be 1x2(2x1) or a single cell";

        public enum FncType
        {
            T_UNDEFINED = -1,
            T_MEAN = 0,
            T_STDEV = 1,
            T_PROB = 2,
            T_PERC = 3,
        };

        public CPrecisionInfo()
        {
        }
    }
}
