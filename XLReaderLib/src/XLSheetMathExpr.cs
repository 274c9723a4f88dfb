namespace XLReaderLib
{
    public class XLSheetMathExpr
    {
        /// <summary>
        /// Kind of simulation function a formula handler rewrote. The handlers report it as an int
        /// cast, and the update writes that number into its result file, so the order must not
        /// change. Members follow the order in which CSimFunctionsProcessor registers its handlers.
        /// </summary>
        public enum TypeOfFunction
        {
            ft_SimPercentile,
            ft_SimProbability,
            ft_SimCorrelation,
            ft_SSimCorrelationMatrix,
            ft_SimCofV,
            ft_SimCVARp,
            ft_SimCVARx,
            ft_SimKurtosis,
            ft_SimMin,
            ft_SimMax,
            ft_SimMSE,
            ft_SimMean,
            ft_SimMeanDeviation,
            ft_SimStdev,
            ft_SimSkewness,
            ft_SimSemiVariance,
            ft_SimSemiStdev,
            ft_SimTable,
            ft_SimVariance,
            ft_SimValue,
            ft_CopulaMultiNormal,
            ft_CopulaMultiT,
            ft_SimMoments,
            ft_PrecisionProbability,
            ft_PrecisionPercentile,
            ft_SimSensitivityMean,
            ft_SimSensitivityPercentile,
            ft_SixSigmaDefectPPM,
            ft_SixSigmaProbDefectShift,
            ft_SixSigmaProbDefectShiftLower,
            ft_SixSigmaProbDefectShiftUpper,
            ft_SixSigmaDefectShiftPPMLower,
            ft_SixSigmaDefectShiftPPMUpper,
            ft_SixSigmaSigmaLevel,
            ft_SixSigmaYield,
            ft_SixSigmaDefectShiftPPM,
            ft_SimPercentileD,
            ft_SimProbabilityD,
            ft_SimTVARp,
            ft_SimTVARx
        }
    }
}
