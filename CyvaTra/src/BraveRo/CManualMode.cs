/*
 * Saves the shared workbook's calculation mode in a static field and forces manual calculation,
 * then puts the saved mode back. SwitchToManual must run before SwitchToAutomatic, and restoring
 * does nothing when the saved mode was already manual.
 */
using DevExpress.Spreadsheet;
using CyvaTra;

namespace BraveRo
{
    public static class CManualMode
    {
        static DevExpress.Spreadsheet.CalculationMode m_OldMode;

        public static void SwitchToManual()
        {
            m_OldMode = CyvaTra.SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode;
            if (m_OldMode != DevExpress.Spreadsheet.CalculationMode.Manual)
            {
                CyvaTra.SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Manual;
            }
        }

        public static void SwitchToAutomatic()
        {
            if (m_OldMode != DevExpress.Spreadsheet.CalculationMode.Manual)
            {
                CyvaTra.SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = m_OldMode;
            }
        }
    }
}
