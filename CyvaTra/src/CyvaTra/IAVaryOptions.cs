namespace CyvaTra
{
    /// <summary>
    /// Limits options.
    /// </summary>
    public class IAVaryOptions
    {
        /// <summary>
        /// Apply new options.
        /// </summary>
        /// <param name="left">Left limit.</param>
        /// <param name="right">Right limit.</param>
        /// <param name="limitType">Limit type.</param>
        /// <param name="varyType">Vary type.</param>
        /// <param name="steps">Steps count.</param>
        /// <returns>True for success.</returns>
        public bool SetOptions(double left, double right, IAVaryLimitsType limitType, IAVaryType varyType, int steps)
        {
            // No validation happens here; bad limits or steps are caught only later, in
            // IAVaryDistr.ApplyOptions.
            Steps = steps;
            Left = left;
            Right = right;
            LimitType = limitType;
            VaryType = varyType;
            return true;
        }

        /// <summary>
        /// Clone object.
        /// </summary>
        /// <returns>New object as a copy of this one.</returns>
        public IAVaryOptions Clone()
        {
            // A shallow copy is enough, because every field is a value type.
            return new IAVaryOptions()
            {
                Steps = this.Steps,
                Left = this.Left,
                Right = this.Right,
                LimitType = this.LimitType,
                VaryType = this.VaryType
            };
        }

        /// <summary>
        /// Number of impact steps.
        /// </summary>
        public int Steps = 5;

        /// <summary>
        /// Left limit (PDelta %, XDelta units, or Abs value).
        /// </summary>
        public double Left = -10.0;

        /// <summary>
        /// Right limit (PDelta %, XDelta units, or Abs value).
        /// </summary>
        public double Right = 10.0;

        /// <summary>
        /// How limits are interpreted.
        /// </summary>
        public IAVaryLimitsType LimitType = IAVaryLimitsType.PDelta;

        /// <summary>
        /// Type of impact distribution.
        /// </summary>
        public IAVaryType VaryType = IAVaryType.Uniform;
    }
}
