/*
 * Dialog that edits the simulation settings held in SessionOptions. The constructor copies each
 * setting into its control, bringing out-of-range values into the control's limits. OK parses the
 * seed text first. On a parse failure it shows a message and changes nothing. Otherwise it writes
 * every field back, saves them to the workbook and closes with OK.
 */
namespace CyvaTra
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ModelRisk_StandAlone;

    /// <summary>
    /// Simulation settings of the session (SessionOptions): simulations, samples, fixed seed and
    /// seeds with their mode for several simulations, results shown at the end. OK stores them in
    /// SessionOptions and in the workbook.
    /// </summary>
    public class Form_SimulationOptions : System.Windows.Forms.Form
    {
        private System.Windows.Forms.Label labelSimulations;
        private System.Windows.Forms.NumericUpDown numSimulations;
        private System.Windows.Forms.Label labelSamples;
        private System.Windows.Forms.NumericUpDown numSamples;
        private System.Windows.Forms.CheckBox chkFixedSeed;
        private System.Windows.Forms.Label labelSeeds;
        private System.Windows.Forms.TextBox txtSeeds;
        private System.Windows.Forms.Label labelMode;
        private System.Windows.Forms.ComboBox comboSeedMode;
        private System.Windows.Forms.CheckBox chkShowResults;
        private System.Windows.Forms.Button btnOK;
        private System.Windows.Forms.Button btnCancel;

        private System.ComponentModel.IContainer components = null;

        public Form_SimulationOptions()
        {
            // InitializeComponent has to run first, because it creates the controls.
            // InitializeComponentAdvanced then fills the mode list, and that list must be filled
            // before SelectedIndex is set below.
            InitializeComponent();
            InitializeComponentAdvanced();

            // NumericUpDown rejects values outside Minimum and Maximum, so the stored value is
            // clamped first. For example, 0 becomes 1 and 250 becomes 100 under the designer's
            // limit of 100.
            numSimulations.Value = Math.Max(1, Math.Min((int)numSimulations.Maximum, SessionOptions.m_Simulations));
            numSamples.Value = Math.Max(1, Math.Min((int)numSamples.Maximum, SessionOptions.m_Samples));
            chkFixedSeed.Checked = SessionOptions.m_bUseFixedSeed;
            // The seeds are shown as a comma list, so {5, 7} appears as "5,7".
            txtSeeds.Text = SessionOptions.m_seeds == null ? "" : string.Join(",", SessionOptions.m_seeds);
            // The stored mode is clamped to the three entries, so 5 becomes 2 and -1 becomes 0.
            comboSeedMode.SelectedIndex = Math.Max(0, Math.Min(comboSeedMode.Items.Count - 1, SessionOptions.m_SeedMode));
            chkShowResults.Checked = SessionOptions.m_bOpenRV_after_Finish;
            // Setting Checked raises CheckedChanged only when the value changes. This call sets
            // the enabled state even when the box stays unchecked.
            EnableSeeds();
        }

        /// <summary>
        /// Localized texts.
        /// </summary>
        private void InitializeComponentAdvanced()
        {
            // The localized texts are read under the UI locale, and English is switched back on at
            // the end of the method.
            LangUI_Handler.SwitchToLocale();
            this.Text = Localization.InitializeComponentAdvanced_SimulationOptions;
            labelSimulations.Text = Localization.InitializeComponentAdvanced_Simulations;
            labelSamples.Text = Localization.CreateRibbon_Samples;
            chkFixedSeed.Text = Localization.InitializeComponentAdvanced_UseFixedSeed;
            labelSeeds.Text = Localization.InitializeComponentAdvanced_SeedS;
            labelMode.Text = Localization.InitializeComponentAdvanced_Mode;
            // SessionOptions.m_SeedMode is the index in this list
            comboSeedMode.Items.AddRange(new object[] {
                Localization.InitializeComponentAdvanced_MultipleSeedsAllSame,
                Localization.InitializeComponentAdvanced_MultipleSeedsDifferentAll,
                Localization.InitializeComponentAdvanced_MultipleSeedsDifferentFirstOnly });
            chkShowResults.Text = Localization.InitializeComponentAdvanced_ShowResultsAfterSimulation;
            btnCancel.Text = Localization.InitializeComponentAdvanced_Cancel;
            LangUI_Handler.SwitchToEnglish();
        }

        /// <summary>
        /// The seed text and the seed mode can only be edited while a fixed seed is used.
        /// </summary>
        private void EnableSeeds()
        {
            txtSeeds.Enabled = chkFixedSeed.Checked;
            comboSeedMode.Enabled = chkFixedSeed.Checked;
        }

        private void chkFixedSeed_CheckedChanged(object sender, EventArgs e)
        {
            EnableSeeds();
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            uint[] seeds;
            // If parsing fails, the method returns before any SessionOptions field is written, and
            // the dialog stays open.
            if (!Utils.string_to_values(txtSeeds.Text, out seeds))
            {
                MessageBox.Show("The Seeds are not valid!");
                return;
            }

            SessionOptions.m_Simulations = (int)numSimulations.Value;
            SessionOptions.m_Samples = (int)numSamples.Value;
            SessionOptions.m_bUseFixedSeed = chkFixedSeed.Checked;
            SessionOptions.m_seeds = seeds;
            SessionOptions.m_SeedMode = comboSeedMode.SelectedIndex;
            SessionOptions.m_bOpenRV_after_Finish = chkShowResults.Checked;
            // Saving happens only after every field is set, so the workbook receives the new
            // values.
            SessionOptions.SaveSimulationOptions_ToWorkbook();

            DialogResult = DialogResult.OK;
            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Windows Form Designer generated code
        /// <summary>
        /// The Minimum and Maximum values set here are the limits the constructor clamps the stored
        /// settings to.
        /// </summary>
        private void InitializeComponent()
        {
            labelSimulations = new Label();
            numSimulations = new NumericUpDown();
            labelSamples = new Label();
            numSamples = new NumericUpDown();
            chkFixedSeed = new CheckBox();
            labelSeeds = new Label();
            txtSeeds = new TextBox();
            labelMode = new Label();
            comboSeedMode = new ComboBox();
            chkShowResults = new CheckBox();
            btnOK = new Button();
            btnCancel = new Button();
            ((System.ComponentModel.ISupportInitialize)numSimulations).BeginInit();
            ((System.ComponentModel.ISupportInitialize)numSamples).BeginInit();
            SuspendLayout();

            labelSimulations.Location = new Point(12, 15);
            labelSimulations.Name = "labelSimulations";
            labelSimulations.Size = new Size(160, 20);
            labelSimulations.Text = "Simulations :";

            numSimulations.Location = new Point(180, 13);
            numSimulations.Minimum = 1;
            numSimulations.Maximum = 100;
            numSimulations.Name = "numSimulations";
            numSimulations.Size = new Size(120, 22);
            numSimulations.TabIndex = 0;

            labelSamples.Location = new Point(12, 45);
            labelSamples.Name = "labelSamples";
            labelSamples.Size = new Size(160, 20);
            labelSamples.Text = "Samples :";

            numSamples.Location = new Point(180, 43);
            numSamples.Minimum = 1;
            numSamples.Maximum = 100000000;
            numSamples.Name = "numSamples";
            numSamples.Size = new Size(120, 22);
            numSamples.TabIndex = 1;

            chkFixedSeed.Location = new Point(12, 78);
            chkFixedSeed.Name = "chkFixedSeed";
            chkFixedSeed.Size = new Size(290, 22);
            chkFixedSeed.TabIndex = 2;
            chkFixedSeed.Text = "Use fixed seed";
            chkFixedSeed.CheckedChanged += chkFixedSeed_CheckedChanged;

            labelSeeds.Location = new Point(12, 110);
            labelSeeds.Name = "labelSeeds";
            labelSeeds.Size = new Size(160, 20);
            labelSeeds.Text = "Seed(s) :";

            txtSeeds.Location = new Point(180, 108);
            txtSeeds.Name = "txtSeeds";
            txtSeeds.Size = new Size(200, 22);
            txtSeeds.TabIndex = 3;

            labelMode.Location = new Point(12, 140);
            labelMode.Name = "labelMode";
            labelMode.Size = new Size(160, 20);
            labelMode.Text = "Mode :";

            comboSeedMode.DropDownStyle = ComboBoxStyle.DropDownList;
            comboSeedMode.Location = new Point(180, 138);
            comboSeedMode.Name = "comboSeedMode";
            comboSeedMode.Size = new Size(200, 22);
            comboSeedMode.TabIndex = 4;

            chkShowResults.Location = new Point(12, 172);
            chkShowResults.Name = "chkShowResults";
            chkShowResults.Size = new Size(370, 22);
            chkShowResults.TabIndex = 5;
            chkShowResults.Text = "Show results after simulation";

            btnOK.Location = new Point(110, 210);
            btnOK.Name = "btnOK";
            btnOK.Size = new Size(90, 28);
            btnOK.TabIndex = 6;
            btnOK.Text = "OK";
            btnOK.UseVisualStyleBackColor = true;
            btnOK.Click += btnOK_Click;

            btnCancel.DialogResult = DialogResult.Cancel;
            btnCancel.Location = new Point(210, 210);
            btnCancel.Name = "btnCancel";
            btnCancel.Size = new Size(90, 28);
            btnCancel.TabIndex = 7;
            btnCancel.Text = "Cancel";
            btnCancel.UseVisualStyleBackColor = true;

            AcceptButton = btnOK;
            CancelButton = btnCancel;
            ClientSize = new Size(400, 252);
            Controls.Add(labelSimulations);
            Controls.Add(numSimulations);
            Controls.Add(labelSamples);
            Controls.Add(numSamples);
            Controls.Add(chkFixedSeed);
            Controls.Add(labelSeeds);
            Controls.Add(txtSeeds);
            Controls.Add(labelMode);
            Controls.Add(comboSeedMode);
            Controls.Add(chkShowResults);
            Controls.Add(btnOK);
            Controls.Add(btnCancel);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            MaximizeBox = false;
            MinimizeBox = false;
            Name = "Form_SimulationOptions";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Simulation Options";
            ((System.ComponentModel.ISupportInitialize)numSimulations).EndInit();
            ((System.ComponentModel.ISupportInitialize)numSamples).EndInit();
            ResumeLayout(false);
            PerformLayout();
        }
        #endregion Windows Form Designer generated code
    }
}
