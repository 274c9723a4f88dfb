/*
 * Reduces one run's output samples to the single number the goal seek compares with its target.
 * NaN and infinite samples are filtered out first. The metric then selects a statistic routine,
 * the percentile helper, or the probability routine. The statistic routines write their result
 * into a one-element array. Probabilities are clamped to [0, 1], and the above-value probability
 * is derived as the complement of the at-or-below one.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using CyvaTra.MyForms;

namespace CyvaTra
{
    /// <summary>
    /// Computes the single target metric for a goal-seek iteration from the
    /// collected output samples, calling the core LantarioData* statistic
    /// routines directly.
    /// </summary>
    public static class GoalSeekStats
    {
        /// <summary>Error message buffer passed to the core statistic routines.</summary>
        private static byte[] ErrBuf()
        {
            // A fresh buffer is built on each call, sized by Utils.ERROR_BUFFERS_SIZE. Its
            // contents are never read here.
            return new byte[Utils.ERROR_BUFFERS_SIZE];
        }

        /// <summary>
        /// Single value of the requested metric over the finite samples.
        /// </summary>
        public static double CalcMetric(
            List<double> samples,
            GSMetric metric,
            double percentileFraction,
            double probValue)
        {
            // Filtering first means {1, NaN, 3} is passed on as {1, 3}. If nothing finite remains,
            // the metric is NaN.
            double[] data = Finite(samples);
            if (data.Length == 0)
                return double.NaN;

            switch (metric)
            {
                case GSMetric.Mean:
                    return CoreMean(data);
                case GSMetric.StDev:
                    return CoreStDev(data);
                case GSMetric.Variance:
                    return CoreVariance(data);
                case GSMetric.Skewness:
                    return CoreSkewness(data);
                case GSMetric.Kurtosis:
                    return CoreKurtosis(data);
                case GSMetric.Percentile:
                    // The filtered copy is sorted in place, leaving the caller's list untouched,
                    // so the percentile helper receives ascending data.
                    Array.Sort(data);
                    return ESAReportStats.PercentileLinear(data, percentileFraction);
                case GSMetric.ProbBelowEqualValue:
                    return CoreProbLE(data, probValue);
                case GSMetric.ProbAboveValue:
                    // P(var > x) = 1 - P(var <= x).
                    double pLe = CoreProbLE(data, probValue);
                    // A NaN probability stays NaN instead of becoming 1 - NaN.
                    return double.IsNaN(pLe) ? pLe : (1.0 - pLe);
                default:
                    // An unrecognised metric value falls back to the mean.
                    return CoreMean(data);
            }
        }

        private static double[] Finite(List<double> samples)
        {
            // A null list is treated as empty, which leads CalcMetric to return NaN.
            if (samples == null)
                return new double[0];
            List<double> res = new List<double>(samples.Count);
            foreach (double x in samples)
                if (!double.IsNaN(x) && !double.IsInfinity(x))
                    res.Add(x);
            return res.ToArray();
        }

        /// <summary>P(variable &lt;= x) from an empirical sample set.</summary>
        private static double CoreProbLE(double[] d, double x)
        {
            // The single query value is wrapped in a one-element array for the routine's array
            // parameter.
            double[] x1 = new double[] { x };
            double v = LantarioDataProbability.LantarioDataProbability_LIBCore(
                x1, 1, d, d.Length, 1);
            if (double.IsNaN(v))
                return v;
            // Out-of-range results are clamped to [0, 1]. NaN was already returned above, since
            // comparisons would not catch it.
            if (v < 0.0) v = 0.0;
            if (v > 1.0) v = 1.0;
            return v;
        }

        private static double CoreMean(double[] d)
        {
            // The routine writes its result into element 0 of this array.
            double[] m = new double[1];
            LantarioDataMean.LantarioDataMean_LIBCore(m, d, d.Length, 1, ErrBuf());
            return m[0];
        }

        private static double CoreStDev(double[] d)
        {
            double[] m = new double[1];
            LantarioDataStDev.LantarioDataStDev_LIBCore(m, d, d.Length, 1, ErrBuf());
            return m[0];
        }

        private static double CoreVariance(double[] d)
        {
            double[] m = new double[1];
            LantarioDataVariance.LantarioDataVariance_LIBCore(m, d, d.Length, 1, ErrBuf());
            return m[0];
        }

        private static double CoreSkewness(double[] d)
        {
            double[] m = new double[1];
            LantarioDataSkewness.LantarioDataSkewness_LIBCore(m, d, d.Length, 1, ErrBuf());
            return m[0];
        }

        private static double CoreKurtosis(double[] d)
        {
            double[] m = new double[1];
            LantarioDataKurtosis.LantarioDataKurtosis_LIBCore(m, d, d.Length, 1, ErrBuf());
            return m[0];
        }
    }
}
