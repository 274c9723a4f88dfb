namespace CyvaTra
{
    /// <summary>
    /// LantarioBeta4.
    /// </summary>
    public class IAVaryDistr_Beta : IAVaryDistr
    {
        private double m_alpha = 3.0;
        private double m_beta = 3.0;
        private const double m_shape = 6.0;

        /// <summary>
        /// Apply Vary options.
        /// </summary>
        /// <param name="baseVal">Baseline value.</param>
        /// <param name="left">Left limit.</param>
        /// <param name="right">Right limit.</param>
        /// <param name="limitType">Limit type.</param>
        /// <param name="steps">Steps count.</param>
        /// <returns>True for success, false for fail.</returns>
        public override bool ApplyOptions(double baseVal, double left, double right, IAVaryLimitsType limitType, int steps)
        {
            // Example with LeftX 0, RightX 10 and Base 5: mode is 0.5, so alpha is 3 and beta is
            // 3. Base at LeftX gives 1 and 5, and at RightX gives 5 and 1.
            if (base.ApplyOptions(baseVal, left, right, limitType, steps))
            {
                // Shape = 6 - (alpha1+alpha2)
                // Mode = alpha = (Base-LeftX) / (RightX-LeftX)
                // alpha1 = 1 + Mode * 4
                // alpha2 = Shape - alpha1

                double mode = (Base - LeftX) / (RightX - LeftX);
                m_alpha = 1.0 + mode * 4.0;
                m_beta = IAVaryDistr_Beta.m_shape - m_alpha;

                return true;
            }
            else
                return false;
        }

        private bool CalculateX(out double x, double p)
        {
            x = double.NaN;
            // A return value of 1 means success; any other value gives false, and x then holds
            // whatever the native call wrote.
            byte retVal = LantarioBeta4_Core(out x, m_alpha, m_beta, LeftX, RightX, ref p,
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

            // Middle steps map to evenly spaced probabilities; with Steps 5, step 1 uses 0.25 and
            // step 3 uses 0.75. The ends and odd midpoint are handled above.
            double p = (double)step / (Steps - 1);
            return CalculateX(out x, p);
        }
    }
}
