using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Options of a simulation results report, sent by the results window with WM_COPYDATA (command
    /// 250) and read with Marshal.PtrToStructure. Sequential Unicode layout like
    /// simres_report_header_info; the flags are ints where 0 is off.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct simres_report_options
    {
        public int m_bOptions_WorkBookNew;      // report in a new workbook (saved to m_strReportPath), else in this one
        public int m_bOptions_SimulCurrent;     // report the current simulation only
        public int m_idSimul;                   // current simulation, 1-based

        public int m_bReportAll;                // one page per chart type for all outputs
        public int m_bReportAll_Histogram;
        public int m_bReportAll_CumulA;
        public int m_bReportAll_CumulD;
        public int m_bReportAll_Pareto;
        public int m_bReportAll_Boxplot;
        public int m_bReportAll_Stats;
        public int m_bReportAll_Trend;
        public int m_bReportAll_Corrmat;
        public int m_bReportAll_SampledValues;

        public int m_bUnderlyingChartData;      // tables of the charts' data under the pictures
        public int m_nCreatedInFreeVersion;     // no sampled values pages
        public int m_nSampledVals_PagesNumber;  // pages the sampled values take
        public int m_nSamples;
        public int m_nTotalSimulations;
        public int m_nSimResAppType;            // 3: the report is saved as PDF

        [MarshalAs(UnmanagedType.ByValTStr, SizeConst = 4096)]
        public string m_strReportPath;

        public void SetDefaultValues()
        {
            m_bOptions_WorkBookNew = 0;
            m_bOptions_SimulCurrent = 1;
            m_idSimul = 1;

            m_bReportAll = 0;
            m_bReportAll_Histogram = 0;
            m_bReportAll_CumulA = 0;
            m_bReportAll_CumulD = 0;
            m_bReportAll_Pareto = 0;
            m_bReportAll_Boxplot = 0;
            m_bReportAll_Stats = 0;
            m_bReportAll_Trend = 0;
            m_bReportAll_Corrmat = 0;
            m_bReportAll_SampledValues = 0;

            m_bUnderlyingChartData = 1;
            m_nCreatedInFreeVersion = 0;
            m_nSampledVals_PagesNumber = 1;
            m_nSamples = 0;
            m_nTotalSimulations = 1;
            m_nSimResAppType = 0;

            m_strReportPath = "";
        }
    }
}
