/*
 * Tracks a staged operation's progress as a stage number, stage count and stage name shared across
 * threads, and raises OnProgress after Attach and each StageStep. Callers run Attach with the
 * stage count, then StageStep once per stage, then Detach. The counters and name are read and
 * written under s_lock, while the active flag is volatile.
 */
namespace CyvaTra;

public static class ESAReportProgress
{
    private static readonly object s_lock = new object();
    private static int s_number;
    private static int s_total = 1;
    private static string s_name = "";
    private static volatile bool s_active;

    public delegate void Handler(int stageNumber, int totalStages, string stageName);

    public static event Handler? OnProgress;

    public static bool Active
    {
        get { return s_active; }
    }

    public static int Total
    {
        get { lock (s_lock) return s_total; }
    }

    public static int Number
    {
        get { lock (s_lock) return s_number; }
    }

    public static string Name
    {
        get { lock (s_lock) return s_name; }
    }

    public static void Attach(int totalSteps)
    {
        lock (s_lock)
        {
            s_number = 0;
            // Total stays at least 1 in every state, so callers can divide by it.
            s_total = totalSteps <= 0 ? 1 : totalSteps;
            s_name = "";
        }

        s_active = true;
        Fire();
    }

    public static void Detach()
    {
        // Clears the flag first and raises no event, so subscribers are not told of the reset.
        s_active = false;

        lock (s_lock)
        {
            s_number = 0;
            s_total = 1;
            s_name = "";
        }
    }

    public static void StageStep(string name)
    {
        lock (s_lock)
        {
            s_name = name ?? "";

            // Number stops at Total, so extra steps only update the name; e.g. with Total 3, a
            // fourth StageStep leaves Number at 3.
            if (s_number < s_total)
                s_number++;
        }

        Fire();
    }

    /// <summary>
    /// Copies the state under the lock and calls handlers outside it, so handler code never runs
    /// while s_lock is held.
    /// </summary>
    private static void Fire()
    {
        int n;
        int t;
        string nm;

        lock (s_lock)
        {
            n = s_number;
            t = s_total;
            nm = s_name;
        }

        try
        {
            // A throwing handler stops later subscribers for this call, but the exception does not
            // reach the stage code.
            OnProgress?.Invoke(n, t, nm);
        }
        catch
        {
        }
    }
}
