namespace CyvaTra
{
    /// <summary>
    /// Triangle vary distribution.
    /// </summary>
    public class IAVaryDistr_Triangle : IAVaryDistr
    {
        /// <summary>
        /// Calculates X on steps.
        /// </summary>
        /// <param name="x">Output X value.</param>
        /// <param name="step">Step index from 0.</param>
        /// <returns>True for success.</returns>
        public override bool CalculateStepX(out double x, int step)
        {
            if (Steps <= 1) { x = LeftX; return true; }

            double mid = (LeftX + RightX) / 2.0;
            // Example with LeftX 0, RightX 10 and Steps 5: halfSteps is 2 and mid is 5. Steps 0
            // and 1 give 0 and 2.5, and steps 2, 3 and 4 give 5, 7.5 and 10, so RightX is
            // reached.
            int halfSteps = (int)(Steps / 2.0);
            if (step < halfSteps)
            {
                double p = (RightX - LeftX) / (Steps - 1);
                x = LeftX + p * step;
            }
            else
            {
                double p = (RightX - LeftX) / (Steps - 1);
                x = LeftX + p * step;
            }
            return true;
        }
    }
}
