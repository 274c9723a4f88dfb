namespace CyvaTra
{
    public partial class FormMain : DevExpress.XtraBars.Ribbon.RibbonForm
    {
        // Controls made in InitializeComponent (FormMain.InitializeComponent.cs)
        private System.Windows.Forms.Label label_Simulation_Status;
        private DevExpress.Utils.DPIAwareImageCollection dpiAwareImageCollectionLarge;
        private DevExpress.Utils.DPIAwareImageCollection dpiAwareImageCollectionSmall;
        private DevExpress.XtraSpreadsheet.SpreadsheetFormulaBar spreadsheetFormulaBar1;

        // Ribbon made in CreateRibbon (FormMainRibbon.cs)
        private DevExpress.XtraBars.Ribbon.RibbonControl m_Ribbon;
        private DevExpress.XtraBars.Ribbon.RibbonPage m_pageModelRisk;
        private DevExpress.XtraBars.BarCheckItem m_itemRandomize;
        private DevExpress.XtraBars.BarEditItem m_itemComboSamples;
        private DevExpress.XtraEditors.Repository.RepositoryItemComboBox m_comboRepositorySamples;
        private DevExpress.XtraBars.BarEditItem m_itemEditSearch;

        // Windows opened from the ribbon
        private Form_SelectRange m_frmSelectRange;
        public Form_AddReportRange m_frmAddReportRange;
        private Form_SimulationOptions m_frmSimOptions;
        private Form_SimulationProgress m_frmSimulationProgress;

        // Progress poller of the extreme-scenario and goal-seek runs (FormMain.DocumentAndSimulation.cs)
        private System.Threading.CancellationTokenSource m_esaProgressCts;
        private System.Threading.Tasks.Task m_esaProgressTask;
    }
}
