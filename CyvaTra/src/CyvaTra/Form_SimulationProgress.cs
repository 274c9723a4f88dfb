/*
 * Shows a non-modal progress window with two bars for a simulation run. The constructor sizes the
 * bars from the run's simulation and sample counts and sets localized captions. Start fills the
 * bars from the session's current simulation and shows the window. Stop refreshes the bars once
 * more and then closes and disposes the window. The counters are read only in Start and Stop, so
 * the bars do not advance between those two calls, and Stop ends the instance's life.
 */
namespace CyvaTra
{
    using System;
    using System.Drawing;
    using System.Windows.Forms;
    using ModelRisk_StandAlone;

    /// <summary>
    /// Window shown while the simulation runs (FormMain.RunSimulationProgress / CloseSimulationProgress):
    /// the number of simulations and samples of the run and the counters of the session's
    /// simulation, read when the window starts and stops.
    /// </summary>
    public class Form_SimulationProgress : System.Windows.Forms.Form
    {
        private int m_nSimulations;
        private int m_nSamples;

        private System.Windows.Forms.Label labelStatus;
        private System.Windows.Forms.ProgressBar progressSimulations;
        private System.Windows.Forms.ProgressBar progressSamples;

        private System.ComponentModel.IContainer components = null;

        public Form_SimulationProgress(int Simulations, int Samples)
        {
            // Both counts are clamped to at least 1 so that each bar's Maximum is never below 1;
            // for example, Samples = 0 gives a maximum of 1.
            m_nSimulations = Math.Max(1, Simulations);
            m_nSamples = Math.Max(1, Samples);
            InitializeComponent();

            // The bars exist only after InitializeComponent, so their maxima are set here rather
            // than earlier.
            progressSimulations.Maximum = m_nSimulations;
            progressSamples.Maximum = m_nSamples;

            // The Localization properties are read while the user's UI culture is active, and the
            // thread is switched back to English once both captions are set.
            LangUI_Handler.SwitchToLocale();
            labelStatus.Text = Localization.PreparingTheSimulationThisMayTakeSomeTimeIfTheModelIsLarge;
            Text = Localization.CreateRibbon_StartSimulation;
            LangUI_Handler.SwitchToEnglish();
        }

        /// <summary>
        /// Shows the window over the main window and paints it before the run blocks the UI thread.
        /// </summary>
        public void Start()
        {
            UpdateCounters();
            Show(Program.m_MainWnd);
            Update();
        }

        /// <summary>
        /// Closes the window at the end of the run.
        /// </summary>
        public void Stop()
        {
            UpdateCounters();
            // Close hides the window and Dispose releases it, so the instance cannot be shown
            // again after Stop.
            Close();
            Dispose();
        }

        private void UpdateCounters()
        {
            // With no session simulation, the bars keep whatever values they already hold.
            Simulation sim = SessionOptions.m_simulation;
            if (sim == null)
                return;
            // The current counters are clamped into 0..Maximum because a ProgressBar rejects a
            // Value outside Minimum..Maximum; for example, CurrentSimulation 12 with a maximum of
            // 10 shows 10.
            progressSimulations.Value = Math.Max(0, Math.Min(m_nSimulations, sim.CurrentSimulation));
            progressSamples.Value = Math.Max(0, Math.Min(m_nSamples, sim.CurrentSample));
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
        private void InitializeComponent()
        {
            labelStatus = new Label();
            progressSimulations = new ProgressBar();
            progressSamples = new ProgressBar();
            SuspendLayout();

            labelStatus.Location = new Point(12, 12);
            labelStatus.Name = "labelStatus";
            labelStatus.Size = new Size(416, 36);

            progressSimulations.Location = new Point(12, 56);
            progressSimulations.Name = "progressSimulations";
            progressSimulations.Size = new Size(416, 20);

            progressSamples.Location = new Point(12, 84);
            progressSamples.Name = "progressSamples";
            progressSamples.Size = new Size(416, 20);

            ClientSize = new Size(440, 118);
            Controls.Add(labelStatus);
            Controls.Add(progressSimulations);
            Controls.Add(progressSamples);
            ControlBox = false;
            FormBorderStyle = FormBorderStyle.FixedDialog;
            Name = "Form_SimulationProgress";
            ShowInTaskbar = false;
            StartPosition = FormStartPosition.CenterParent;
            Text = "Simulation";
            ResumeLayout(false);
        }
        #endregion Windows Form Designer generated code
    }
}
