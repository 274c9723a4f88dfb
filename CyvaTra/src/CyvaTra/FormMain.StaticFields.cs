namespace CyvaTra
{
    using System.Windows.Forms;

    using DevExpress.XtraBars.Ribbon;
    using DevExpress.Spreadsheet;

    public partial class FormMain : RibbonForm
    {
        // WM_USER (0x0400): first message identifier available for private window messages.
        static public int WM_USER = 1024;

        /// <summary>
        /// Defaults to true; the flag is kept static so every FormMain instance shares one setting.
        /// </summary>
        private static bool m_bShowProgressWindow=true;
           private static bool SimulationIsFinishState = false;
    }
}
