/*
 * Tracks the progress of a staged job in static state shared by all callers under one lock, and
 * reports each change through the OnProgress event. Attach sets the total and resets the position,
 * then Step, SetPos and SetStageName move it and notify; Detach resets without notifying.
 */
using System;
using System.Text.Json;


namespace CyvaTra
{
   public static class ImpactReportProgress
   {
      public delegate void Handler (int stageNumber, string stageName);

      public static event Handler OnProgress;
      public static int Total { get { return s_total; } }
      public static int Number { get { return s_number; } }

      public static void Attach (int totalSteps)
      {
         lock (s_lock) {
            s_number = 0;
            // A total of zero or less becomes 1, so Step and SetPos always have at least one step
            // to reach.
            s_total = (totalSteps <= 0) ? 1 : totalSteps;
            s_name = "";
         }
         Fire();
      }

      public static void Detach()
      {
         lock (s_lock) {
            s_number = 0;
            s_total = 1;
            s_name = "";
         }
      }

      public static void SetStageName (string stageName)
      {
         lock (s_lock) { s_name = stageName ?? ""; }
         Fire();
      }

      public static void Step()
      {
         // Step stops at the total, so extra calls still fire but don't advance.
         lock (s_lock) { if (s_number < s_total) s_number++; }
         Fire();
      }

      public static void SetPos (int pos)
      {
         // Clamped to 0..total; e.g. with total 5, SetPos(9) gives 5 and SetPos(-2) gives 0.
         lock (s_lock) { s_number = Math.Max(0, Math.Min(pos, s_total)); }
         Fire();
      }

      private static void Fire ()
      {
         int num;
         string name;
         // Copies the state under the lock so that handlers run outside it; any exception a
         // handler throws is swallowed.
         lock (s_lock) {
            num = s_number;
            name = s_name;
         }
         try { OnProgress?.Invoke(num, name); } catch { }
      }

      public static string MakeOutputStageCaption (string outputName, int idOutput, string stage)
      {
         // idOutput is shown one-based; e.g. an empty name, id 0 and stage "Save" give "Tornado 1
         // - Save".
         if (!string.IsNullOrEmpty(outputName))
            return string.IsNullOrEmpty(stage) ? "Tornado - " + outputName : "Tornado - " + outputName + " - " + stage;
         else
            return string.IsNullOrEmpty(stage) ? "Tornado " + (idOutput + 1) : "Tornado " + (idOutput + 1) + " - " + stage;
      }

      private static readonly object s_lock = new object();
      private static int s_total = 1;
      private static int s_number = 0;
      private static string s_name = "";
   }

}
