namespace CyvaTra
{
  public partial class FormMain : DevExpress.XtraBars.Ribbon.RibbonForm
  {
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
      components = new System.ComponentModel.Container();
      System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FormMain));
      this.spreadsheetControl1 = new DevExpress.XtraSpreadsheet.SpreadsheetControl();
      this.label_Simulation_Status = new System.Windows.Forms.Label();
      this.dpiAwareImageCollectionLarge = new DevExpress.Utils.DPIAwareImageCollection(this.components);
      this.dpiAwareImageCollectionSmall = new DevExpress.Utils.DPIAwareImageCollection(this.components);
      this.spreadsheetFormulaBar1 = new DevExpress.XtraSpreadsheet.SpreadsheetFormulaBar();
      this.notifyIcon = new System.Windows.Forms.NotifyIcon(this.components);
      ((System.ComponentModel.ISupportInitialize)(this.dpiAwareImageCollectionLarge)).BeginInit();
      ((System.ComponentModel.ISupportInitialize)(this.dpiAwareImageCollectionSmall)).BeginInit();
      this.SuspendLayout();
      // 
      // spreadsheetControl1
      // 
      this.spreadsheetControl1.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
      this.spreadsheetControl1.Location = new System.Drawing.Point(8, 823);
      this.spreadsheetControl1.Margin = new System.Windows.Forms.Padding(8, 5, 8, 5);
      this.spreadsheetControl1.Name = "spreadsheetControl1";
      this.spreadsheetControl1.Options.Culture = new System.Globalization.CultureInfo("en-US");
      this.spreadsheetControl1.Size = new System.Drawing.Size(5016, 1056);
      this.spreadsheetControl1.TabIndex = 0;
      this.spreadsheetControl1.Text = "spreadsheetControl1";
      this.spreadsheetControl1.SelectionChanged += new System.EventHandler(this.spreadsheetControl1_SelectionChanged);
      this.spreadsheetControl1.CellEndEdit += new DevExpress.XtraSpreadsheet.CellEndEditEventHandler(this.spreadsheetControl1_CellEndEdit);
      this.spreadsheetControl1.DocumentClosing += new System.ComponentModel.CancelEventHandler(this.spreadsheetControl1_DocumentClosing);
      // 
      // label_Simulation_Status
      // 
      this.label_Simulation_Status.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Left)));
      this.label_Simulation_Status.AutoSize = true;
      this.label_Simulation_Status.Location = new System.Drawing.Point(14, 1888);
      this.label_Simulation_Status.Margin = new System.Windows.Forms.Padding(8, 0, 8, 0);
      this.label_Simulation_Status.Name = "label_Simulation_Status";
      this.label_Simulation_Status.Size = new System.Drawing.Size(13, 20);
      this.label_Simulation_Status.TabIndex = 14;
      this.label_Simulation_Status.Text = ".";
      // 
      // dpiAwareImageCollectionLarge
      // 
      this.dpiAwareImageCollectionLarge.Images.AddRange(new DevExpress.Utils.DefaultImage[] {
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("SelDistr64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("SelDistr80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_copula64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_copula80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_agg64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_agg80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_ts64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_ts80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_fit64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_fit80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_addoutput64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_addoutput80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_start64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_start80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_results64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_results80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_help64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_help80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_library64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_library80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_support64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_support80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_RelatedSoftLantario64x64.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_RelatedSoftRiskStartegy64x64.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Vf64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Vf80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Archer_IRM64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Archer_IRM80x80.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Tools64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Tools32x32.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Tools80x80.png"), 144)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Model64x64.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Model32x32.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Model80x80.png"), 144)})});
      this.dpiAwareImageCollectionLarge.ImageSize = new System.Drawing.Size(64, 64);
      this.dpiAwareImageCollectionLarge.Stream = ((DevExpress.Utils.DPIAwareImageCollectionStreamer)(resources.GetObject("dpiAwareImageCollectionLarge.Stream")));
      // 
      // dpiAwareImageCollectionSmall
      // 
      this.dpiAwareImageCollectionSmall.Images.AddRange(new DevExpress.Utils.DefaultImage[] {
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_prob32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_prob64x64.png"), 192),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_prob48x48.png"), 144)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_extremevals32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_extremevals48x48.png"), 144),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_extremevals64x64.png"), 192)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_expert32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_expert48x48.png"), 144),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_expert64x64.png"), 192)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_vdo32x32.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_dataviewer32x32.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_moretools32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_moretools40x40.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_randomize32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_randomize48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_precision32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_precision48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_simul_options32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_simul_options48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_start32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_start48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_step32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_step48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_results32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_results48x48.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_results64x64.png"), 144)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_SaveResults32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_SaveResults48x48.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_SaveResults64x64.png"), 144)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_LoadResults32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_LoadResults48x48.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_LoadResults64x64.png"), 144)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_help32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_help64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_check_for_updates32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_check_for_updates64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_languages32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_languages64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_about32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_about64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_videos32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_videos48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_models32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_models48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_papers32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_papers48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_search32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_search48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_ELearning32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_ELearning48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_conversion32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_conversion48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Tamara32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Tamara64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Pelican32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Pelican64x64.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("SelDistr32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("SelDistr48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_splice32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_splice48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_combined32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_combined48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_RiskEvent32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_RiskEvent48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Deduct32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Deduct48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_ogive32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_ogive48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_multicopula32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_multicopula48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_bicopula32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_bicopula48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_agg32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_agg48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("ts32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("ts48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("multits32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("multits48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("tsse32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("tsse48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("interpolate32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("interpolate48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("distrfit32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("distrfit48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("multicopulaFit32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("multicopulaFit48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("bicopulaFit32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("bicopulaFit48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Empirical32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Empirical48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("TsFit32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("TsFit48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("MultiTsFit32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("MultiTsFit48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("fx32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("fx48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("fxcumul32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("fxcumul48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("fu32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("fu48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("diffeq32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("diffeq48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("portfolio32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("portfolio48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("ruin32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("ruin48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("depletion32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("depletion48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("corrmat32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("corrmat48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Integrate32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Integrate48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("pkpd_group32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("pkpd_group48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("find32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("find48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("PKPDLibrary32x32.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("PKPDCreate32x32.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("PKPDConvert32x32.png"), null),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("AddOutput32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("AddOutput48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("RemoveOutput32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("RemoveOutput48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("AddEmbeddedReport32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("AddEmbeddedReport48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("RemoveEmbeddedReport32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("RemoveEmbeddedReport48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Tamara_RUS32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Tamara_RUS48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("icon_Pelican_RUS32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("icon_Pelican_RUS48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("ReportBug32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("ReportBug48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("GetLicense32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("GetLicense48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("NeedConsultancy32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("NeedConsultancy48x48.png"), 120)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("ArcherForProjects32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("ArcherForProjects48x48.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("ArcherForProjects64x64.png"), 192)}),
            new DevExpress.Utils.DefaultImage(new DevExpress.Utils.LocalImageLocator("Archer_IRM32x32.png"), new DevExpress.Utils.DPIAwareImage[] {
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Archer_IRM48x48.png"), 120),
                            new DevExpress.Utils.DPIAwareImage(new DevExpress.Utils.LocalImageLocator("Archer_IRM64x64.png"), 144)})});
      this.dpiAwareImageCollectionSmall.ImageSize = new System.Drawing.Size(32, 32);
      this.dpiAwareImageCollectionSmall.Stream = ((DevExpress.Utils.DPIAwareImageCollectionStreamer)(resources.GetObject("dpiAwareImageCollectionSmall.Stream")));
      // 
      // spreadsheetFormulaBar1
      // 
      this.spreadsheetFormulaBar1.Location = new System.Drawing.Point(8, 749);
      this.spreadsheetFormulaBar1.Margin = new System.Windows.Forms.Padding(8);
      this.spreadsheetFormulaBar1.MinimumSize = new System.Drawing.Size(0, 61);
      this.spreadsheetFormulaBar1.Name = "spreadsheetFormulaBar1";
      this.spreadsheetFormulaBar1.Size = new System.Drawing.Size(5016, 61);
      this.spreadsheetFormulaBar1.SpreadsheetControl = this.spreadsheetControl1;
      this.spreadsheetFormulaBar1.TabIndex = 15;
      // 
      // notifyIcon
      // 
      this.notifyIcon.Text = "notifyIcon";
      this.notifyIcon.Visible = true;
      this.notifyIcon.Click += new System.EventHandler(this.notifyIcon_Click);
      // 
      // FormMain
      // 
      this.Appearance.Options.UseFont = true;
      this.AutoScaleDimensions = new System.Drawing.SizeF(9F, 20F);
      this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
      this.ClientSize = new System.Drawing.Size(2584, 1625);
      this.Controls.Add(this.spreadsheetFormulaBar1);
      this.Controls.Add(this.label_Simulation_Status);
      this.Controls.Add(this.spreadsheetControl1);
      this.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.1F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
      this.IconOptions.Icon = ((System.Drawing.Icon)(resources.GetObject("FormMain.IconOptions.Icon")));
      this.Margin = new System.Windows.Forms.Padding(8, 5, 8, 5);
      this.Name = "FormMain";
      this.Text = "ModelRisk";
      this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.FormMain_FormClosing);
      this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.FormMain_FormClosed);
      this.Load += new System.EventHandler(this.Form1_Load);
      this.SizeChanged += new System.EventHandler(this.FormMain_SizeChanged);
      this.VisibleChanged += new System.EventHandler(this.FormMain_VisibleChanged);
      ((System.ComponentModel.ISupportInitialize)(this.dpiAwareImageCollectionLarge)).EndInit();
      ((System.ComponentModel.ISupportInitialize)(this.dpiAwareImageCollectionSmall)).EndInit();
      this.ResumeLayout(false);
      this.PerformLayout();

    }

    #endregion
  }
}
