namespace CyvaTra
{
    /// <summary>
    /// Code for LantarioModPERT.
    /// </summary>
    public class IAVaryDistr_ModPERT : IAVaryDistr
    {
        /// <summary>
        /// This shape value is fixed and is passed as gamma on every call.
        /// </summary>
        private double m_shape = 10.0;

        private bool CalculateX(out double x, double p)
        {
            x = double.NaN;
            // Same mode rule as PERT, so Base must lie between LeftX and RightX.
            byte retVal = LantarioModPERT_Core(out x, LeftX, Base, RightX, m_shape, ref p,
                System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, System.IntPtr.Zero, -1, null);
            return (retVal == 1);
        }

        /// <summary>
        /// Calculates X on steps.
        /// </summary>
        /// <param name="x">Output X value.</param>
        /// <param name="step">Step index from 0.</param>
        /// <returns>True for success.</returns>
        public override bool CalculateStepX(out double x, int step)
        {
            if (ShortcutCalcX(out double X, step))
            {
                x = X; return true;
            }

            double p = (double)step / (Steps - 1);
            return CalculateX(out x, p);
        }
    }
}
