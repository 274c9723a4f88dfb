/*
 * Searches for the input at which a metric equals a target by recording evaluated trials and
 * proposing the next input from them. The caller sets the target, tolerance and bounds, then the
 * initial guess, and then alternates SuggestNextValue, evaluating the metric, and AddTrial. After
 * each trial it can check HasSolution or the best-so-far values. Suggestions come from the shared
 * trial list: the initial guess first, then a bound or a fixed step, then linear interpolation
 * inside the narrowest bracket, then a line through the extreme trials, and finally a doubling
 * outward probe. Each later candidate is clamped to the bounds and steered away from inputs
 * already tried.
 */
using System;

namespace CyvaTra
{
    /// <summary>
    /// Tracks trial input/output pairs for a one-dimensional root-finding problem
    /// of the form metric(input) - targetValue = 0.
    /// </summary>
    public class GoalSeekOptimizer
    {
        /// <summary>
        /// ErrorAbs is the absolute distance of Metric from the target at the time the trial was
        /// recorded.
        /// </summary>
        private struct Trial
        {
            public double Input;
            public double Metric;
            public double ErrorAbs;
            public Trial(double input, double metric, double err)
            {
                Input = input;
                Metric = metric;
                ErrorAbs = err;
            }
        }

        private double m_TargetValue;
        private double m_Tolerance;

        private double m_InitialGuess;

        private double m_MinValue;
        private double m_MaxValue;
        private bool m_HasMin;
        private bool m_HasMax;

        /// <summary>
        /// m_HasBest marks that at least one trial exists, because m_BestError starts at +infinity.
        /// </summary>
        private bool m_HasBest;
        private double m_BestInput;
        private double m_BestMetric;
        private double m_BestError;

        private readonly System.Collections.Generic.List<Trial> m_Trials =
            new System.Collections.Generic.List<Trial>();

        public GoalSeekOptimizer()
        {
            Reset();
        }

        public bool HasBest { get { return m_HasBest; } }
        public double BestInput { get { return m_BestInput; } }
        public double BestMetric { get { return m_BestMetric; } }
        public double BestError { get { return m_BestError; } }
        public int TrialCount { get { return m_Trials.Count; } }

        public void Reset()
        {
            m_TargetValue = 0.0;
            m_Tolerance = 0.0;
            m_InitialGuess = 0.0;
            m_MinValue = 0.0;
            m_MaxValue = 0.0;
            m_HasMin = false;
            m_HasMax = false;
            m_HasBest = false;
            m_BestInput = 0.0;
            m_BestMetric = 0.0;
            m_BestError = double.PositiveInfinity;
            m_Trials.Clear();
        }

        public void SetTarget(double targetValue, double tolerance)
        {
            m_TargetValue = targetValue;
            // Only the magnitude of the tolerance is kept, so SetTarget(10, -0.5) behaves like a
            // tolerance of 0.5.
            m_Tolerance = tolerance < 0 ? -tolerance : tolerance;
        }

        public void SetBounds(double minValue, bool hasMin, double maxValue, bool hasMax)
        {
            m_MinValue = minValue;
            m_MaxValue = maxValue;
            m_HasMin = hasMin;
            m_HasMax = hasMax;

            // Reversed bounds are swapped. For example, SetBounds(10, true, 2, true) gives [2,
            // 10], so ClampValue can apply min then max without conflict.
            if (m_HasMin && m_HasMax && m_MinValue > m_MaxValue)
            {
                double tmp = m_MinValue;
                m_MinValue = m_MaxValue;
                m_MaxValue = tmp;
            }
        }

        public void SetInitialGuess(double value)
        {
            // The guess is clamped with the bounds current at this call, so SetBounds must be
            // called before it.
            m_InitialGuess = ClampValue(value);
        }

        /// <summary>
        /// Records a trial, updating the best-so-far solution if this trial
        /// is the closest to the target seen so far.
        /// </summary>
        public void AddTrial(double inputValue, double metricValue)
        {
            // The recorded input is the clamped one. With bounds [0, 5], AddTrial(7, m) stores
            // input 5 paired with m.
            double clampedInput = ClampValue(inputValue);
            double err = Math.Abs(metricValue - m_TargetValue);
            m_Trials.Add(new Trial(clampedInput, metricValue, err));

            // The first trial always becomes best. The strict < means a later trial with an equal
            // error does not replace the earlier one.
            if (!m_HasBest || err < m_BestError)
            {
                m_HasBest = true;
                m_BestInput = clampedInput;
                m_BestMetric = metricValue;
                m_BestError = err;
            }
        }

        public bool HasSolution()
        {
            // The best error is compared inclusively, so a zero tolerance is met only by an exact
            // hit.
            return m_HasBest && m_BestError <= m_Tolerance;
        }

        private double ClampValue(double value)
        {
            // A non-finite input maps to the bounds' midpoint, to the single bound, or to 0 when
            // there are no bounds.
            if (double.IsNaN(value) || double.IsInfinity(value))
            {
                if (m_HasMin && m_HasMax)
                    return 0.5 * (m_MinValue + m_MaxValue);
                else if (m_HasMin)
                    return m_MinValue;
                else if (m_HasMax)
                    return m_MaxValue;
                else
                    return 0.0;
            }

            if (m_HasMin && value < m_MinValue)
                value = m_MinValue;
            if (m_HasMax && value > m_MaxValue)
                value = m_MaxValue;
            return value;
        }

        /// <summary>
        /// Finite probing step used when we do not yet have a valid bracket.
        /// The goal here is only to compute a next trial point, not to measure
        /// a derivative.
        /// </summary>
        private static double MakeFiniteStep(double baseValue)
        {
            // The step is 15% of the magnitude at or above 1, otherwise 1. A base of 200 gives 30;
            // a base of 0.3 gives 1.
            double ab = Math.Abs(baseValue);
            if (ab >= 1.0)
                return ab * 0.15;
            return 1.0;
        }

        /// <summary>
        /// Finds the closest pair of neighbouring trials in input space whose
        /// signed errors to the target bracket a root (opposite signs or zero).
        /// </summary>
        private bool TryFindBracket(out double x1, out double y1, out double x2, out double y2)
        {
            x1 = y1 = x2 = y2 = 0.0;
            // A bracket needs at least two trials.
            if (m_Trials.Count < 2)
                return false;

            System.Collections.Generic.List<Trial> sorted =
                new System.Collections.Generic.List<Trial>(m_Trials);
            // A copy is sorted so that m_Trials keeps its insertion order.
            sorted.Sort(delegate(Trial a, Trial b) { return a.Input.CompareTo(b.Input); });

            bool found = false;
            double bestSpacing = double.PositiveInfinity;

            for (int i = 1; i < sorted.Count; i++)
            {
                double e1 = sorted[i - 1].Metric - m_TargetValue;
                double e2 = sorted[i].Metric - m_TargetValue;

                // An exact hit (zero error) on either neighbour also counts as a bracket.
                bool signChange = (e1 == 0.0) || (e2 == 0.0) || ((e1 < 0.0) && (e2 > 0.0)) || ((e1 > 0.0) && (e2 < 0.0));
                if (!signChange)
                    continue;

                double spacing = Math.Abs(sorted[i].Input - sorted[i - 1].Input);
                // The narrowest bracket wins. On ties, the lower one is kept, because the scan
                // runs upward and uses a strict <.
                if (!found || spacing < bestSpacing)
                {
                    found = true;
                    bestSpacing = spacing;
                    x1 = sorted[i - 1].Input;
                    y1 = sorted[i - 1].Metric;
                    x2 = sorted[i].Input;
                    y2 = sorted[i].Metric;
                }
            }

            return found;
        }

        private bool IsNearExisting(double value)
        {
            for (int i = 0; i < m_Trials.Count; i++)
            {
                double existing = m_Trials[i].Input;
                // Uses a relative 1e-9 tolerance for magnitudes above 1 and an absolute 1e-9
                // below. An existing input of 1000 matches anything within 1e-6.
                double scale = Math.Max(1.0, Math.Abs(existing));
                if (Math.Abs(existing - value) <= scale * 1.0e-9)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Ensures candidate does not repeat an existing trial and remains
        /// inside the user-supplied hard bounds.
        /// </summary>
        private double MakeAlternativeCandidate(double proposed)
        {
            // Fallbacks, in order: the clamped proposal, the midpoint, the 25% and 75% points,
            // then one step down and one step up. If all of these repeat earlier inputs, the
            // repeated candidate is returned anyway.
            double candidate = ClampValue(proposed);
            if (!IsNearExisting(candidate))
                return candidate;

            if (m_HasMin && m_HasMax)
            {
                double mid = 0.5 * (m_MinValue + m_MaxValue);
                if (!IsNearExisting(mid))
                    return mid;

                double lowQ = m_MinValue + (m_MaxValue - m_MinValue) * 0.25;
                if (!IsNearExisting(lowQ))
                    return lowQ;

                double highQ = m_MinValue + (m_MaxValue - m_MinValue) * 0.75;
                if (!IsNearExisting(highQ))
                    return highQ;
            }

            double step = MakeFiniteStep(m_HasBest ? m_BestInput : candidate);
            double down = ClampValue(candidate - step);
            if (!IsNearExisting(down))
                return down;
            double up = ClampValue(candidate + step);
            if (!IsNearExisting(up))
                return up;

            return candidate;
        }

        /// <summary>
        /// Proposes the next input value. First tries linear interpolation
        /// within a bracket, then linear interpolation between the extreme
        /// trials, and finally a widening exploratory step if neither is usable.
        /// </summary>
        public double SuggestNextValue()
        {
            // No trials yet, so the initial guess is proposed.
            if (m_Trials.Count == 0)
                return ClampValue(m_InitialGuess);

            if (m_Trials.Count == 1)
            {
                double first = m_Trials[0].Input;
                // The second trial probes the minimum bound if the first was not already there,
                // otherwise the maximum. This can form a bracket across the whole allowed range.
                if (m_HasMin && Math.Abs(first - m_MinValue) > 1e-12)
                    return MakeAlternativeCandidate(m_MinValue);
                if (m_HasMax && Math.Abs(first - m_MaxValue) > 1e-12)
                    return MakeAlternativeCandidate(m_MaxValue);

                // Without usable bounds it steps upward: a first input of 0 gives 1, and 40 gives
                // 46.
                double step = MakeFiniteStep(first);
                return MakeAlternativeCandidate(first + step);
            }

            double x1, y1, x2, y2;
            if (TryFindBracket(out x1, out y1, out x2, out y2))
            {
                double deriv = y2 - y1;
                if (Math.Abs(deriv) > 1e-12)
                {
                    // This is linear interpolation between the bracket ends. With x1=1, y1=2,
                    // x2=3, y2=6 and a target of 4, it gives 1 + 2*2/4 = 2.
                    double proposed = x1 + (m_TargetValue - y1) * (x2 - x1) / deriv;
                    return MakeAlternativeCandidate(proposed);
                }
                // Equal metrics at both ends make interpolation undefined, so the bracket midpoint
                // is used instead.
                return MakeAlternativeCandidate(0.5 * (x1 + x2));
            }

            // With no bracket, it picks the trials with the lowest and highest inputs to
            // extrapolate from.
            int minT = 0;
            int maxT = 0;
            for (int i = 1; i < m_Trials.Count; i++)
            {
                if (m_Trials[i].Input < m_Trials[minT].Input) minT = i;
                if (m_Trials[i].Input > m_Trials[maxT].Input) maxT = i;
            }

            Trial p0 = m_Trials[minT];
            Trial p1 = m_Trials[maxT];
            double metricDiff = p1.Metric - p0.Metric;

            if (Math.Abs(metricDiff) > 1e-12)
            {
                double inputRange = p1.Input - p0.Input;
                double proposed = p0.Input + (m_TargetValue - p0.Metric) * inputRange / metricDiff;
                double clamped = ClampValue(proposed);
                // If the extrapolated point, once clamped, repeats a trial, the code falls through
                // to exploration instead of retrying it.
                if (!IsNearExisting(clamped))
                    return MakeAlternativeCandidate(proposed);
            }

            // A range of zero happens when all trials share one input; a step around that input is
            // used instead.
            double range = p1.Input - p0.Input;
            if (range <= 0)
                range = MakeFiniteStep(p1.Input);
            if (range <= 0)
                range = 1.0;

            // The probe distance doubles with each trial, with the exponent capped at 40 to keep
            // it finite. Three trials with a range of 2 give an expansion of 8.
            int extra = m_Trials.Count - 1;
            if (extra > 40)
                extra = 40;

            double expand = range * Math.Pow(2.0, extra);
            double candidateExplore;
            // Even trial counts probe above the highest input and odd counts below the lowest, so
            // probes alternate sides. Three trials with p0 at 0 propose -8.
            if (m_Trials.Count % 2 == 0)
                candidateExplore = p1.Input + expand;
            else
                candidateExplore = p0.Input - expand;

            return MakeAlternativeCandidate(candidateExplore);
        }
    }
}
