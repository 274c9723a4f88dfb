namespace CyvaTra
{
    /// <summary>
    /// Uniform vary distribution.
    /// </summary>
    public class IAVaryDistr_Uniform : IAVaryDistr
    {
        /// <summary>
        /// Calculates X on steps.
        /// </summary>
        /// <param name="x">Output X value.</param>
        /// <param name="step">Step index from 0.</param>
        /// <returns>True for success.</returns>
        public override bool CalculateStepX(out double x, int step)
        {
            // Example with LeftX 180, RightX 220 and Steps 5: the step size is 10, so the points
            // are 180, 190, 200, 210 and 220.
            if (Steps <= 1) { x = LeftX; return true; }

            double p = (RightX - LeftX) / (Steps - 1);
            x = LeftX + p * step;
            return true;
        }
    }
}
