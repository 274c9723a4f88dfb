using System;

namespace CyvaTra
{
    /// <summary>
    /// Nice-axis algorithm: picks value-axis bounds and a major unit so that
    /// the tick labels are round numbers covering the data range.
    /// </summary>
    public static class ESAChartAxis
    {
        // Chooses numTicks/x0/dX so that the labels cover [low, up] with a 1-2-3-5-10 step.
        private static void NiceInterval(double low, double up, ref int n, out double x0, out double dx)
        {
            x0 = 0; dx = 1;
            // With n below 1 the step would divide by zero or go negative.
            if (n < 1) n = 1;
            double a = (up - low) / n;
            if (!(a > 0) || double.IsInfinity(a) || double.IsNaN(a)) { x0 = 0; dx = 1; return; }

            double expn = 0, b = a;
            // Normalises the raw step into the range 1 to 10. For example, a = 0.037 gives expn -2
            // and b 3.7, so ne is 3 and dx is 0.03.
            if (a > 10 || a < 1) { expn = Math.Floor(Math.Log10(a)); b = a / Math.Pow(10.0, expn); }
            if (double.IsInfinity(b) || double.IsNaN(b)) { x0 = low; dx = a; return; }

            int ne;
            if (b < 1.5) ne = 1; else if (b < 3) ne = 2; else if (b < 4) ne = 3; else if (b < 7) ne = 5; else ne = 10;
            dx = ne * Math.Pow(10.0, expn);

            if (!(dx > 0) || double.IsInfinity(dx) || double.IsNaN(dx)) { x0 = low; dx = a; return; }

            // Truncation rounds toward zero, so for negative low x0 can land above low. For
            // example, low -0.05 with dx 0.03 gives x0 -0.03. The caller steps it back down.
            x0 = Math.Truncate(low / dx) * dx;
            double dint = (up - x0) / dx;
            // n is the floor of the whole steps from x0 to up, so x0 + n*dx can fall short of up.
            // The caller extends it.
            if (double.IsInfinity(dint) || double.IsNaN(dint) || dint <= 0) n = 1; else n = (int)dint;
            if (n < 1) n = 1;
        }

        // Widens [left, right] to a nice interval. nTicks is the target interval count on input
        // and the effective count on output. Returns false when no usable interval was found.
        private static bool CalcNiceRange(ref double left, ref double right, ref double dx, ref int nTicks)
        {
            // Equal bounds return unchanged with one unit interval. CalcNiceAxisBounds pads such
            // ranges before calling.
            if (left == right) { dx = 1; nTicks = 1; return true; }
            if (left > right) { double t = left; left = right; right = t; }

            int target = nTicks >= 1 ? nTicks : 1;
            int nt = target;
            NiceInterval(left, right, ref nt, out double nLeft, out double nDx);
            if (double.IsInfinity(nLeft) || double.IsNaN(nLeft) || double.IsInfinity(nDx) || double.IsNaN(nDx) || !(nDx > 0))
                return false;

            // A nice start beyond the whole range is unusable, so the range is split evenly
            // instead.
            if (nLeft > right)
            {
                // Fall back to an equal split of the raw range into the requested interval count.
                nt = target;
                nLeft = left;
                nDx = (right - left) / nt;
                if (!(nDx > 0) || double.IsInfinity(nDx) || double.IsNaN(nDx)) return false;
            }

            // The loop keeps the interval count within target±1. Each pass lowers the ceiling, and
            // the guards bound every loop even for pathological input.
            int lower = target - 1;
            int upper = target + 1;
            double hi = nLeft + nt * nDx;
            int outer = 0;
            bool again;
            do
            {
                // Too many intervals: retry with fewer requested intervals.
                int guard = 0;
                while (nt > upper && guard++ < 1000)
                {
                    nt = lower;
                    if (nt < 1) nt = 1;
                    NiceInterval(left, right, ref nt, out nLeft, out nDx);
                    if (!(nDx > 0) || double.IsInfinity(nDx) || double.IsNaN(nDx)) return false;
                    lower--;
                }

                hi = nLeft + nt * nDx;
                guard = 0;
                // Adds steps until the top reaches right, then steps the start down until it
                // covers left.
                while (hi < right && guard++ < 10000) { nt++; hi = nLeft + nt * nDx; }
                guard = 0;
                while (nLeft > left && guard++ < 10000) { nt++; nLeft -= nDx; }

                upper--;
                again = nt > target + 1 && outer++ < 1000;
            } while (again);

            left = nLeft;
            right = hi;
            dx = nDx;
            nTicks = nt;
            return true;
        }

        // Nice value-axis lower/upper bounds and major-unit step from raw chart values.
        public static void CalcNiceAxisBounds(double rawMin, double rawMax, int labelCount, out double axisMin, out double axisMax, out double majorUnit)
        {
            axisMin = 0; axisMax = 1; majorUnit = 1;
            if (double.IsInfinity(rawMin) || double.IsNaN(rawMin) || double.IsInfinity(rawMax) || double.IsNaN(rawMax)) return;

            if (rawMin > rawMax) { double t = rawMin; rawMin = rawMax; rawMax = t; }

            // At least two labels, so there is always at least one interval.
            int labels = labelCount >= 2 ? labelCount : 2;
            double low = rawMin, up = rawMax;
            double amp = Math.Max(Math.Abs(low), Math.Abs(up));
            double eps = 1e-12 * (1.0 + amp);
            // A flat or near-flat range is padded by max(1, 5% of its centre). For example,
            // 100..100 becomes 95..105.
            if (up - low <= eps)
            {
                double c0 = 0.5 * (low + up);
                double pad0 = Math.Max(1.0, Math.Abs(c0) * 0.05);
                if (!(pad0 > 0) || double.IsInfinity(pad0) || double.IsNaN(pad0)) pad0 = 1.0;
                low = c0 - pad0; up = c0 + pad0;
            }

            int targetIntervals = labels - 1;
            double dx = 1;
            double niceLow = low, niceUp = up;
            bool ok = CalcNiceRange(ref niceLow, ref niceUp, ref dx, ref targetIntervals);
            if (ok && !double.IsInfinity(niceLow) && !double.IsNaN(niceLow) && !double.IsInfinity(niceUp) && !double.IsNaN(niceUp) && !double.IsInfinity(dx) && !double.IsNaN(dx) && dx > 0 && niceLow < niceUp)
            {
                axisMin = niceLow; axisMax = niceUp; majorUnit = dx;
            }
            else
            {
                // Equal split into labels-1 nice steps covering the range.
                double eqRange = (up - low) / (labels - 1);
                majorUnit = ESAReportStats.NiceStep(eqRange);
                if (!(majorUnit > 0) || double.IsInfinity(majorUnit) || double.IsNaN(majorUnit)) majorUnit = 1.0;
                double span = majorUnit * (labels - 1);
                axisMin = Math.Floor(low / majorUnit) * majorUnit;
                axisMax = axisMin + span;
                // Shifts the window up one step at a time until its top covers up; the 1e-9
                // slack absorbs rounding error.
                while (axisMax + majorUnit * 1e-9 < up) { axisMin += majorUnit; axisMax = axisMin + span; }
            }

            // Snap values that are zero up to rounding noise.
            double snap = majorUnit * 1e-9 + 1e-12;
            if (Math.Abs(axisMin) <= snap) axisMin = 0;
            if (Math.Abs(axisMax) <= snap) axisMax = 0;
            if (Math.Abs(majorUnit) <= snap) majorUnit = 1;
        }
    }
}
