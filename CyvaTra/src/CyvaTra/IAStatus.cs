/*
 * Declares option and result enums; none has explicit values, so each member's number follows its
 * position, from zero.
 */
namespace CyvaTra
{
    public enum ESAStressType
    {
        PBounds,
        XBounds,
        AltFormula
    };

    public enum GSMetric
    {
        Mean,
        StDev,
        Variance,
        Skewness,
        Kurtosis,
        Percentile,
        ProbAboveValue,
        ProbBelowEqualValue
    };

    public enum GSPrecisionType { Percent, Value } // precision type

    /// <summary>
    /// OK is zero, the type's default value.
    /// </summary>
    public enum IAStartError
    {
        OK,
        NoInputs,
        NoOutputs,
        PrepareFailed,
        Other
    };

    public enum IAVaryLimitsType { PDelta, XDelta, Abs };
    public enum IAVaryType { Uniform, Triangle, Beta, PERT, ModPERT, Table };
}
