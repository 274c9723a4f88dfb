namespace CyvaTra
{
    /// <summary>
    /// Point X / Y pairs.
    /// </summary>
    public class IAInputResults
    {
        /// <summary>
        /// X values.
        /// </summary>
        public double[] X;
        /// <summary>
        /// Y values.
        /// </summary>
        public double[] Y;
    }
}
