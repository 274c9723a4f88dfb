/*
 * Holds the current scenario and sample of a running simulation for other threads to poll. Begin
 * sets the totals and zeroes the counters, the runner calls SetScenario and SetSample as it goes,
 * and End clears only the active flag. The counters use Volatile reads and writes, while the
 * totals are plain fields written in Begin.
 */
using System.Threading;

namespace CyvaTra;

public static class ESASimProgress
{
    private static int s_totalScenarios = 1;
    private static int s_totalSamples = 1;

    private static int s_scenario;
    private static int s_sample;
    private static volatile bool s_active;

    public static int Scenario
    {
        get { return Volatile.Read(ref s_scenario); }
    }

    public static int Sample
    {
        get { return Volatile.Read(ref s_sample); }
    }

    public static int TotalScenarios
    {
        get { return s_totalScenarios; }
    }

    public static int TotalSamples
    {
        get { return s_totalSamples; }
    }

    public static bool Active
    {
        get { return s_active; }
    }

    public static void Begin(int totalScenarios, int totalSamples)
    {
        // Totals below 1 are raised to 1, so a reader can divide by them.
        s_totalScenarios = totalScenarios < 1 ? 1 : totalScenarios;
        s_totalSamples = totalSamples < 1 ? 1 : totalSamples;
        Volatile.Write(ref s_scenario, 0);
        Volatile.Write(ref s_sample, 0);
        s_active = true;
    }

    /// <summary>
    /// Moving to a scenario resets Sample to 0; a reader between the two writes can see the new
    /// scenario with the previous sample count.
    /// </summary>
    public static void SetScenario(int scenario)
    {
        Volatile.Write(ref s_scenario, scenario);
        Volatile.Write(ref s_sample, 0);
    }

    public static void SetSample(int sample)
    {
        Volatile.Write(ref s_sample, sample);
    }

    /// <summary>
    /// Counters and totals keep their last values after End.
    /// </summary>
    public static void End()
    {
        s_active = false;
    }
}
