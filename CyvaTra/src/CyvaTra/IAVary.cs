using System.Collections.Generic;

namespace CyvaTra
{
    /// <summary>
    /// Input vary distribution.
    /// </summary>
    public class IAVary
    {
        /// <summary>
        /// Vary options and parameters.
        /// </summary>
        public IAVaryOptions Options = new IAVaryOptions();

        /// <summary>
        /// Vary distribution, can be null.
        /// </summary>
        public IAVaryDistr Distr;

        /// <summary>
        /// Baseline value.
        /// </summary>
        public double Base = 0.0;

        /// <summary>
        /// Constructor.
        /// </summary>
        public IAVary()
        {
            // Distr is null at this point, so the early return in SetVary cannot skip creation.
            SetVary(Options.VaryType);
        }

        /// <summary>
        /// Determine whether the specified IAVaryType value is acceptable.
        /// </summary>
        /// <param name="varyType">Vary type.</param>
        public void SetVary(IAVaryType varyType)
        {
            // The distribution is rebuilt only when the type changes, so existing table values or
            // applied limits survive a repeat call with the same type.
            if (Distr != null && Options.VaryType == varyType)
                return;

            switch (varyType)
            {
                case IAVaryType.Uniform:
                    Distr = new IAVaryDistr_Uniform();
                    break;
                case IAVaryType.Triangle:
                    Distr = new IAVaryDistr_Triangle();
                    break;
                case IAVaryType.Beta:
                    Distr = new IAVaryDistr_Beta();
                    break;
                case IAVaryType.PERT:
                    Distr = new IAVaryDistr_PERT();
                    break;
                case IAVaryType.ModPERT:
                    Distr = new IAVaryDistr_ModPERT();
                    break;
                case IAVaryType.Table:
                    Distr = new IAVaryTable();
                    break;
                // Unknown types fall back to Uniform, and the stored type is changed to match, so
                // Options and Distr never disagree.
                default:
                    Distr = new IAVaryDistr_Uniform();
                    varyType = IAVaryType.Uniform;
                    break;
            }

            Options.VaryType = varyType;
        }

        /// <summary>
        /// For all except Table vary type.
        /// </summary>
        /// <param name="baseVal">Baseline value.</param>
        /// <param name="left">Left limit.</param>
        /// <param name="right">Right limit.</param>
        /// <param name="limitType">Limit type.</param>
        /// <param name="varyType">Vary type: All except Table.</param>
        /// <param name="steps">Steps count.</param>
        /// <returns>True for success.</returns>
        public bool SetOptions(double baseVal, double left, double right, IAVaryLimitsType limitType, IAVaryType varyType, int steps)
        {
            if (varyType == IAVaryType.Table)
                return false; // this function for all vary types except Table!

            Base = baseVal;
            if (Distr == null || Options.VaryType != varyType)
                SetVary(varyType);

            // This stores the limits only; ApplyOptions must be called before CalculateStepX sees
            // them.
            return Options.SetOptions(left, right, limitType, varyType, steps);
        }

        /// <summary>
        /// For Table vary type.
        /// </summary>
        /// <param name="baseVal">Baseline value.</param>
        /// <param name="values">Values collection - user defined array (must be sorted).</param>
        /// <returns>True for success.</returns>
        public bool SetTable(double baseVal, IEnumerable<double> values)
        {
            Base = baseVal;
            // The values are copied and sorted by IAVaryTable, so later changes to the caller's
            // collection do not affect it.
            Distr = new IAVaryTable(baseVal, values);
            Options.VaryType = IAVaryType.Table;
            return true;
        }

        /// <summary>
        /// Apply vary options as prepeparation for CalculateStepX().
        /// </summary>
        /// <returns>True for success, false for fail.</returns>
        public bool ApplyOptions()
        {
            if (Distr == null)
                SetVary(Options.VaryType);

            if (Options.VaryType == IAVaryType.Table)
                return true;

            // Reversed limits are swapped in place, so Options is changed as well. Equal limits
            // still go on to fail in the distribution's check.
            if (Options.Left >= Options.Right)
            {
                double dTemp = Options.Left;
                Options.Left = Options.Right;
                Options.Right = dTemp;
            }

            return this.Distr.ApplyOptions(Base, Options.Left, Options.Right, Options.LimitType, Options.Steps);
        }

        /// <summary>
        /// Returns the steps count.
        /// </summary>
        public int GetSteps()
        {
            // For a Table this returns the number of values; for other types it returns the Steps
            // last applied, which is 0 before ApplyOptions succeeds.
            return Distr != null ? Distr.GetSteps() : 0;
        }

        /// <summary>
        /// Returns the table list values if possible, false if not.
        /// </summary>
        /// <param name="values">Values output.</param>
        /// <returns>True for success.</returns>
        public bool GetTable(out List<double> values)
        {
            values = null;
            IAVaryTable distr = this.Distr as IAVaryTable;
            if (Options.VaryType != IAVaryType.Table || distr == null)
                return false;

            // A copy is returned, so callers cannot change the stored table.
            values = new List<double>(distr.Values);
            return true;
        }

        /// <summary>
        /// Returns vary type.
        /// </summary>
        public IAVaryType GetVaryType()
        {
            return Options.VaryType;
        }

        /// <summary>
        /// Range of impact min.
        /// </summary>
        public double GetMin()
        {
            // For PDelta and XDelta this is the raw limit (for example -10 meaning minus 10%), not
            // the resulting input value, which is held in Distr.LeftX.
            return Options.Left;
        }

        /// <summary>
        /// Range of impact max.
        /// </summary>
        public double GetMax()
        {
            return Options.Right;
        }
    }
}
