/*
 * Turns simulated sample lists into descriptive statistics and chart-ready series for histograms,
 * cumulative distribution curves and box plots. Each builder first drops NaN and infinite values
 * with FiniteArray and sorts a copy, then reads percentiles from it with PercentileLinear. Moments
 * come from the Lantario library wrappers at the end of the class. BuildBoxplot calls
 * CalcStatistics once per scenario result. Axis steps are rounded with NiceStep and CeilToStep.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace CyvaTra
{
    public class ESAStatistics {
        public double Mean, Min, Max, Mode, Median, StDev, Variance, Kurtosis, Skewness;
        public double P05, P25, P75, P95;
        public bool HasMode;
    }

    /// <summary>
    /// Per bar, the fill series gets 17 points and the outline series gets 4; there are two
    /// delimiter points and three percent labels, all in chart units.
    /// </summary>
    public class ESAHistogramData {
        public List<double> fillX = new List<double>(), fillY = new List<double>();
        public List<double> outlineX = new List<double>(), outlineY = new List<double>();
        public List<double> delimiterX = new List<double>(), delimiterY = new List<double>();
        public List<double> percentLabelX = new List<double>(), percentLabelY = new List<double>();
        public string delimiterLabel1 = "", delimiterLabel2 = "";
        public string percentLabel1 = "", percentLabel2 = "", percentLabel3 = "";
        public string numberFormat = "General";
        /// <summary>
        /// These defaults stay in place when BuildHistogram returns false.
        /// </summary>
        public double XMin = 0, XMax = 1, XMajor = 1, YMax = 1, YMajor = 0.1;
    }

    public class ESACdfSeries {
        public string Name = "";
        public List<double> X = new List<double>(), P = new List<double>();
        public System.Drawing.Color LineColor = System.Drawing.Color.FromArgb(77, 129, 183);
    }

    /// <summary>
    /// Every list holds one entry per scenario that had finite outputs, in the same order. The
    /// length fields are gaps between consecutive percentiles, so P25 = 10 and Median = 14 give
    /// LowerBoxLen = 4.
    /// </summary>
    public class ESABoxplotData {
        public List<string> Labels = new List<string>();
        public List<double> XMain = new List<double>(), Means = new List<double>();
        public List<double> P05 = new List<double>(), P25 = new List<double>(), Medians = new List<double>();
        public List<double> P75 = new List<double>(), P95 = new List<double>();
        public List<double> LowerWhiskerLen = new List<double>(), LowerBoxLen = new List<double>();
        public List<double> UpperBoxLen = new List<double>(), UpperWhiskerLen = new List<double>();
        public List<List<double>> Outliers = new List<List<double>>();
        public double AxisMin = 0, AxisMax = 1;
        public System.Drawing.Color LowerColor = System.Drawing.Color.FromArgb(77, 129, 183);
        public System.Drawing.Color UpperColor = System.Drawing.Color.FromArgb(77, 129, 183);
        public System.Drawing.Color BaseVarColor = System.Drawing.Color.FromArgb(192, 80, 77);
    }

    public static class ESAReportStats
    {
        /// <summary>
        /// Returns false, leaving every statistic at zero, when no finite samples remain.
        /// </summary>
        public static bool CalcStatistics(List<double> samples, out ESAStatistics st) {
            st = new ESAStatistics();
            double[] d = FiniteArray(samples);
            if (d.Length == 0) return false;

            // Percentiles and the mode use the sorted copy, while the moment functions get the
            // finite values in their original order.
            double[] sorted = (double[])d.Clone();
            Array.Sort(sorted);

            st.Mean = CoreMean(d);
            st.Min = CoreMin(d);
            st.Max = CoreMax(d);
            st.Variance = CoreVariance(d);
            st.StDev = CoreStDev(d);
            st.Kurtosis = CoreKurtosis(d);
            st.Skewness = CoreSkewness(d);
            st.Median = PercentileLinear(sorted, 0.5);
            st.P05 = PercentileLinear(sorted, 0.05);
            st.P25 = PercentileLinear(sorted, 0.25);
            st.P75 = PercentileLinear(sorted, 0.75);
            st.P95 = PercentileLinear(sorted, 0.95);
            st.HasMode = TryMode(sorted, out st.Mode);
            return true;
        }

        /// <summary>
        /// Splits the range from min to max into barsCount equal bins and plots each bin's share of
        /// the samples. lowP and highP are fractions in 0..1 that place the two delimiter lines.
        /// </summary>
        public static bool BuildHistogram(List<double> samples, int barsCount, double lowP, double highP, string numberFormat, out ESAHistogramData outData) {
            outData = new ESAHistogramData();
            double[] d = FiniteArray(samples);
            if (d.Length == 0 || barsCount < 1) return false;

            double[] sorted = (double[])d.Clone();
            Array.Sort(sorted);
            int n = d.Length;
            double minV = sorted[0], maxV = sorted[sorted.Length - 1];
            double span = maxV - minV;
            // When all samples are equal, the span is widened so the bins have nonzero width: all
            // 5 gives a span of 0.5 and maxV 5.5, and all 0 gives a span of 1.
            if (span == 0) {
                span = (maxV == 0) ? 1.0 : Math.Abs(maxV) * 0.1;
                maxV = minV + span;
            }

            double binW = span / barsCount;
            long[] counts = new long[barsCount];
            for (int i = 0; i < d.Length; i++) {
                // The maximum value lands exactly on index barsCount and is clamped into the last
                // bin: with min 0, span 10 and 5 bars, binW is 2 and the value 10 gives 5, clamped
                // to 4.
                int idx = (int)((d[i] - minV) / binW);
                if (idx < 0) idx = 0;
                if (idx >= barsCount) idx = barsCount - 1;
                counts[idx]++;
            }
            double[] probs = new double[barsCount];
            double maxProb = 0;
            for (int i = 0; i < barsCount; i++) {
                probs[i] = (double)counts[i] / n;
                if (probs[i] > maxProb) maxProb = probs[i];
            }

            // Adds 20% headroom above the tallest bar. For a largest share of 0.3, yMax is 0.36,
            // NiceStep(0.072) gives 0.1, and yMax is rounded up to 0.4.
            double yMax = maxProb * 1.2;
            double yMajor = NiceStep(yMax / 5.0);
            if (yMajor <= 0) yMajor = 0.01;
            yMax = CeilToStep(yMax, yMajor);
            if (yMax <= 0) yMax = yMajor;
            // Aims for about three major ticks across the x range.
            double xMajor = NiceStep(span / 3.0);
            if (xMajor <= 0) xMajor = 1;

            double delLo = PercentileLinear(sorted, lowP);
            double delHi = PercentileLinear(sorted, highP);

            outData.numberFormat = string.IsNullOrEmpty(numberFormat) ? "General" : numberFormat;
            outData.delimiterLabel1 = delLo.ToString("G6", CultureInfo.InvariantCulture);
            outData.delimiterLabel2 = delHi.ToString("G6", CultureInfo.InvariantCulture);

            // The labels give the shares of the central region, the lower tail and the upper tail;
            // lowP 0.05 and highP 0.95 give "90%", "5%" and "5%".
            outData.percentLabel1 = FormatPercentLabel(highP - lowP);
            outData.percentLabel2 = FormatPercentLabel(lowP);
            outData.percentLabel3 = FormatPercentLabel(1 - highP);

            outData.XMin = minV;
            outData.XMax = maxV;
            outData.XMajor = xMajor;
            outData.YMax = yMax;
            outData.YMajor = yMajor;

            for (int i = 0; i < barsCount; i++) {
                double xLo = minV + i * binW;
                double xHi = xLo + binW;
                double p = probs[i];
                // Each bar is filled with 17 points, spaced binW/16 apart at height p, so the last
                // point of one bar shares its x with the first point of the next.
                double fillPad = binW / 16.0;
                for (int k = 0; k <= 16; k++) {
                    outData.fillX.Add(xLo + k * fillPad);
                    outData.fillY.Add(p);
                }
                // Traces the bar from its base, up, across and back down.
                outData.outlineX.Add(xLo); outData.outlineY.Add(0);
                outData.outlineX.Add(xLo); outData.outlineY.Add(p);
                outData.outlineX.Add(xHi); outData.outlineY.Add(p);
                outData.outlineX.Add(xHi); outData.outlineY.Add(0);
            }

            outData.delimiterX = new List<double> { delLo, delHi };
            outData.delimiterY = new List<double> { yMax * 0.96, yMax * 0.96 };

            // Centres the three percent labels over the central region, the left tail and the
            // right tail.
            outData.percentLabelX = new List<double> { (delLo + delHi) / 2.0, (minV + delLo) / 2.0, (delHi + maxV) / 2.0 };
            outData.percentLabelY = new List<double> { yMax * 0.97, yMax * 0.97, yMax * 0.97 };

            return true;
        }

        /// <summary>
        /// Fills X with pointCount evenly spaced values from min to max and P with the share of
        /// samples at or below each one, so the last P is always 1. Only X and P are replaced; Name
        /// and LineColor are kept.
        /// </summary>
        public static bool BuildCdf(List<double> samples, int pointCount, ESACdfSeries outSeries) {
            double[] d = FiniteArray(samples);
            if (d.Length == 0 || pointCount < 2) return false;
            Array.Sort(d);
            double minV = d[0], maxV = d[d.Length - 1];
            double step = pointCount > 1 ? (maxV - minV) / (pointCount - 1) : 0;
            outSeries.X = new List<double>(pointCount);
            outSeries.P = new List<double>(pointCount);
            for (int i = 0; i < pointCount; i++) {
                double x = minV + i * step;
                // If all samples are equal, the step is 0 and every point sits at the minimum with
                // P equal to 1.
                int count = UpperBound(d, x);
                outSeries.X.Add(x);
                outSeries.P.Add((double)count / d.Length);
            }
            return true;
        }

        /// <summary>
        /// Results with no finite outputs are skipped. XMain numbers the kept scenarios 1, 2, 3 and
        /// so on, while each label comes from the scenario's original index i.
        /// </summary>
        public static bool BuildBoxplot(List<ExtremeScenario.StressResult> allResults, ExtremeScenario sa, out ESABoxplotData outData) {
            outData = new ESABoxplotData();
            if (allResults == null || allResults.Count == 0) return false;
            double gAxisMin = double.MaxValue, gAxisMax = double.MinValue;

            for (int i = 0; i < allResults.Count; i++) {
                ESAStatistics st;
                if (!CalcStatistics(allResults[i].Outputs, out st)) continue;
                double[] sorted = FiniteArray(allResults[i].Outputs);
                Array.Sort(sorted);

                outData.Labels.Add(sa.GetScenarioReportName(i));
                outData.XMain.Add(outData.XMain.Count + 1);
                outData.Means.Add(st.Mean);
                outData.P05.Add(st.P05);
                outData.P25.Add(st.P25);
                outData.Medians.Add(st.Median);
                outData.P75.Add(st.P75);
                outData.P95.Add(st.P95);
                outData.LowerWhiskerLen.Add(st.P25 - st.P05);
                outData.LowerBoxLen.Add(st.Median - st.P25);
                outData.UpperBoxLen.Add(st.P75 - st.Median);
                outData.UpperWhiskerLen.Add(st.P95 - st.P75);
                List<double> outl = new List<double>();
                // Outliers are the values outside P05..P95; because the array is sorted, they come
                // out in ascending order.
                for (int k = 0; k < sorted.Length; k++) if (sorted[k] < st.P05 || sorted[k] > st.P95) outl.Add(sorted[k]);
                // More than 10 outliers are thinned to the 5 lowest and 5 highest: with 14,
                // indices 0-4 and 9-13 are kept.
                if (outl.Count > 10) {
                    List<double> kept = new List<double>();
                    for (int k = 0; k < 5 && k < outl.Count; k++) kept.Add(outl[k]);
                    for (int k = outl.Count > 5 ? outl.Count - 5 : 0; k < outl.Count; k++) kept.Add(outl[k]);
                    outl = kept;
                }
                outData.Outliers.Add(outl);
                // The shared axis covers every whisker and every kept outlier across all
                // scenarios.
                gAxisMin = Math.Min(gAxisMin, st.P05);
                gAxisMax = Math.Max(gAxisMax, st.P95);
                for (int k = 0; k < outl.Count; k++) { gAxisMin = Math.Min(gAxisMin, outl[k]); gAxisMax = Math.Max(gAxisMax, outl[k]); }
            }
            if (outData.XMain.Count == 0) return false;
            // Adds 8% padding on each side; a zero or NaN span falls back to 1, so identical
            // values still get a visible range.
            double span = gAxisMax - gAxisMin; if (!(span > 0)) span = 1.0;
            outData.AxisMin = gAxisMin - span * 0.08;
            outData.AxisMax = gAxisMax + span * 0.08;
            return true;
        }

        /// <summary>
        /// Rounds v to 1, 2, 5 or 10 times a power of ten. For 3.4 the power is 1 and the mantissa
        /// 3.4 becomes 5; for 0.072 the mantissa 7.2 becomes 10, giving 0.1. Zero, negative, NaN or
        /// infinite input gives 1.
        /// </summary>
        public static double NiceStep(double v) {
            if (!(v > 0) || double.IsInfinity(v) || double.IsNaN(v)) return 1.0;
            double pow = Math.Pow(10, Math.Floor(Math.Log10(v)));
            double n = v / pow;
            double mant = (n < 1.5) ? 1.0 : (n < 3.0) ? 2.0 : (n < 7.0) ? 5.0 : 10.0;
            return mant * pow;
        }

        /// <summary>
        /// Rounds v up to a whole multiple of step, so 0.36 with step 0.1 gives 0.4; a step that is
        /// not positive returns v unchanged.
        /// </summary>
        public static double CeilToStep(double v, double step) {
            if (!(step > 0)) return v;
            return Math.Ceiling(v / step) * step;
        }

        /// <summary>
        /// Math.Round rounds midpoints to even, so 0.125 gives "12%" while 0.9 gives "90%".
        /// </summary>
        public static string FormatPercentLabel(double p) {
            double v = Math.Round(p * 100.0);
            return v.ToString("0", CultureInfo.InvariantCulture) + "%";
        }

        /// <summary>
        /// First calls the library percentile on a copy, and when that call returns nonzero, its
        /// out value is returned as the result. Otherwise it interpolates linearly between the
        /// nearest ranks. An empty array gives 0.
        /// </summary>
        public static double PercentileLinear(double[] sortedVals, double p) {
            if (sortedVals == null || sortedVals.Length == 0) return 0;
            double errCode;
            double[] tmp = (double[])sortedVals.Clone();
            if (LantarioDataPercentile.LantarioPercentile_Core(out errCode, tmp, tmp.Length, p, 1, ErrBuf()) != 0)
                return errCode;

            if (tmp.Length == 1) return tmp[0];
            if (p <= 0) return sortedVals[0];
            if (p >= 1) return sortedVals[sortedVals.Length - 1];
            // With 5 values, p 0.25 gives idx 1.0, which is exactly sorted[1]; p 0.3 gives 1.2,
            // which is sorted[1] + 0.2 × (sorted[2] − sorted[1]).
            double idx = p * (sortedVals.Length - 1);
            int lo = (int)Math.Floor(idx), hi = (int)Math.Ceiling(idx);
            double frac = idx - lo;
            return sortedVals[lo] + (sortedVals[hi] - sortedVals[lo]) * frac;
        }

        /// <summary>
        /// A null list gives an empty array; the finite values keep their order.
        /// </summary>
        static double[] FiniteArray(List<double> samples) {
            if (samples == null) return new double[0];
            List<double> f = new List<double>(samples.Count);
            foreach (double v in samples) if (!double.IsNaN(v) && !double.IsInfinity(v)) f.Add(v);
            return f.ToArray();
        }
        /// <summary>
        /// Binary search that returns how many elements are less than or equal to value; for
        /// [1,2,2,3] and 2 it returns 3.
        /// </summary>
        static int UpperBound(double[] sorted, double value) {
            int lo = 0, hi = sorted.Length;
            while (lo < hi) {
                int mid = (lo + hi) >> 1;
                if (sorted[mid] <= value) lo = mid + 1; else hi = mid;
            }
            return lo;
        }

        /// <summary>
        /// Estimates the mode as the centre of the fullest of max(10, √n) equal bins, so 400
        /// samples use 20 bins; ties go to the lowest bin.
        /// </summary>
        static bool TryMode(double[] sortedVals, out double mode) {
            mode = 0;
            int n = sortedVals.Length;
            if (n == 0) return false;
            if (n == 1) { mode = sortedVals[0]; return true; }
            double minV = sortedVals[0], maxV = sortedVals[n - 1];
            if (maxV <= minV) { mode = minV; return true; }
            int bins = Math.Max(10, (int)Math.Sqrt(n));
            double binW = (maxV - minV) / bins;
            long[] counts = new long[bins];
            for (int i = 0; i < n; i++) {
                int idx = (int)((sortedVals[i] - minV) / binW);
                if (idx < 0) idx = 0;
                if (idx >= bins) idx = bins - 1;
                counts[idx]++;
            }
            int best = 0;
            for (int i = 1; i < bins; i++) if (counts[i] > counts[best]) best = i;
            mode = minV + (best + 0.5) * binW;
            return true;
        }

        /// <summary>
        /// A fresh error buffer is allocated for every library call.
        /// </summary>
        static byte[] ErrBuf() { return new byte[Utils.ERROR_BUFFERS_SIZE]; }

        /// <summary>
        /// Each wrapper passes a one-element array, which the library call fills with the
        /// statistic, and returns that element; the Min and Max calls take no error buffer.
        /// </summary>
        static double CoreMean(double[] d) { double[] r = new double[1]; LantarioDataMean.LantarioDataMean_LIBCore(r, d, d.Length, 1, ErrBuf()); return r[0]; }
        static double CoreMin(double[] d) { double[] r = new double[1]; LantarioDataMin.LantarioDataMin_LIBCore(r, d, d.Length, 1); return r[0]; }
        static double CoreMax(double[] d) { double[] r = new double[1]; LantarioDataMax.LantarioDataMax_LIBCore(r, d, d.Length, 1); return r[0]; }
        static double CoreVariance(double[] d) { double[] r = new double[1]; LantarioDataVariance.LantarioDataVariance_LIBCore(r, d, d.Length, 1, ErrBuf()); return r[0]; }
        static double CoreStDev(double[] d) { double[] r = new double[1]; LantarioDataStDev.LantarioDataStDev_LIBCore(r, d, d.Length, 1, ErrBuf()); return r[0]; }
        static double CoreKurtosis(double[] d) { double[] r = new double[1]; LantarioDataKurtosis.LantarioDataKurtosis_LIBCore(r, d, d.Length, 1, ErrBuf()); return r[0]; }
        static double CoreSkewness(double[] d) { double[] r = new double[1]; LantarioDataSkewness.LantarioDataSkewness_LIBCore(r, d, d.Length, 1, ErrBuf()); return r[0]; }
    }
}
