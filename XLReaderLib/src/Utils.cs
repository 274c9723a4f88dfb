using XLReaderLib.Cluster_optimization;

namespace XLReaderLib
{
    public static class Utils
    {
        /// <summary>
        /// Size of a cell or range reference such as "B2", "$A$1:$C$3" or "Sheet1!A1:C3". A sheet
        /// name before '!' is ignored. A reference that cannot be parsed gives 0 rows and 0
        /// columns and returns false.
        /// </summary>
        public static bool calc_ref_size(string strRef, out int rows, out int cols)
        {
            rows = cols = 0;
            if (string.IsNullOrEmpty(strRef))
                return false;

            string addr = strRef.Substring(strRef.LastIndexOf('!') + 1);
            int row1, col1, row2, col2;
            if (!DependenciesOptimization.TryParseCellRange(addr, out row1, out col1, out row2, out col2))
                return false;

            rows = row2 - row1 + 1;
            cols = col2 - col1 + 1;
            return true;
        }
    }
}
