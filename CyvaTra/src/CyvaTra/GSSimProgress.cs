/*
 * Goal Seek progress counters, written by the running simulation and read from another thread.
 * Begin sets the totals and zeroes the counters, SetTrial moves to a new trial, SetSample advances
 * within that trial, and End clears the active flag.
 */
using System.Threading;

namespace CyvaTra
{
    /// <summary>
    /// Cross-thread progress fields read by MyMsgProgBar while Goal Seek runs.
    /// </summary>
    public static class GSSimProgress
    {
        private static int s_trial;
        private static int s_sample;
        /// <summary>
        /// Totals start at 1, and Begin floors them at 1, so a ratio such as Trial / TotalTrials
        /// always has a nonzero denominator.
        /// </summary>
        private static int s_totalTrials = 1;
        private static int s_totalSamples = 1;
        private static volatile bool s_active;

        /// <summary>
        /// Trial and sample use Volatile reads and writes so the reading thread sees fresh values.
        /// The totals are plain fields that only Begin assigns.
        /// </summary>
        public static int Trial { get { return Volatile.Read(ref s_trial); } }
        public static int Sample { get { return Volatile.Read(ref s_sample); } }
        public static int TotalTrials { get { return s_totalTrials; } }
        public static int TotalSamples { get { return s_totalSamples; } }
        public static bool Active { get { return s_active; } }

        public static void Begin(int totalTrials, int totalSamples)
        {
            s_totalTrials = totalTrials < 1 ? 1 : totalTrials;
            s_totalSamples = totalSamples < 1 ? 1 : totalSamples;
            Volatile.Write(ref s_trial, 0);
            Volatile.Write(ref s_sample, 0);
            s_active = true;
        }

        public static void SetTrial(int trial)
        {
            Volatile.Write(ref s_trial, trial);
            // A new trial restarts the sample count, so sample progress is per trial rather than
            // cumulative.
            Volatile.Write(ref s_sample, 0);
        }

        public static void SetSample(int sample)
        {
            Volatile.Write(ref s_sample, sample);
        }

        public static void End()
        {
            s_active = false;
        }
    }
}
