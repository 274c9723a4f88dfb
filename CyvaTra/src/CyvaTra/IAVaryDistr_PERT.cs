namespace CyvaTra
{
    /// <summary>
    /// Code for LantarioPERT.
    /// </summary>
    public class IAVaryDistr_PERT : IAVaryDistr
    {
        private bool CalculateX(out double x, double p)
        {
            x = double.NaN;
            // Base is passed as the mode, so it must lie between LeftX and RightX for the native
            // call to succeed.
            byte retVal = LantarioPERT_Core(out x, LeftX, Base, RightX, ref p,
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
