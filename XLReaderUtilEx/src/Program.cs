/*
 * Reads launch parameters from the raw command line and starts one of three workbook jobs in the
 * XLReader library: a cluster optimization, a model update, or a finder run. Main first checks for
 * the /CLUSTERS switch and, if IsClustersMode handles it, exits. Otherwise
 * ScanCommandLineParameters picks finder or optimization parsing by the presence of the [[FINDER]]
 * marker, and each parser fills the shared static fields below. The run methods only read those
 * fields, so a scan must complete successfully before either run is called.
 */
using System;
using System.Windows.Forms;
using XLReaderLib;
using System.Collections.Generic;
using System.Diagnostics;
using XLReaderLib.Cluster_optimization;
using static XLReaderLib.XLReader;


namespace XLReaderUtilEx
{
    internal static class Program
    {
        
        /// <summary>
        /// Parallel lists: the path at index i belongs with the workbook name at index i, since
        /// each parser adds one path and then one name per workbook.
        /// </summary>
        static List<string> g_csWbPathArray = new List<string>(); 
        static List<string> g_csWbNameArray = new List<string>();
        /// <summary>
        /// Filled from the [[REFSTYLE:...]] value and passed unchanged to the library calls.
        /// </summary>
        static int g_lRefStyle;
        static string g_csResultPath = "";

        /// <summary>
        /// Each parameter is written as a prefix, then its value, then "]]"; the value is the text
        /// between the end of the prefix and the next "]]".
        /// </summary>
        static string PrefixWBPATH = "[[WBPATH:";
        static string PrefixWBNAME = "[[WBNAME:";
        static string PrefixREFSTYLE = "[[REFSTYLE:";
        static string PrefixRESPATH = "[[RESPATH:";

        /// <summary>
        /// Precomputed so a parser can move its index from the start of a found prefix to the first
        /// character of the value.
        /// </summary>
        static int LenPrefixWBPATH = PrefixWBPATH.Length;
        static int LenPrefixWBNAME = PrefixWBNAME.Length;
        static int LenPrefixREFSTYLE = PrefixREFSTYLE.Length;
        static int LenPrefixRESPATH = PrefixRESPATH.Length;

        //Количество копий для симуляции
        static string PrefixMULTIPLE_COUNT = "[[MULTIPLE_COUNT:";
        static int LenPrefixMULTIPLE_COUNT = PrefixMULTIPLE_COUNT.Length;

        //Параметры необходимые для активации режима Finder
        static string PrefixFINDER = "[[FINDER]]";
        static int LenPrefixFINDER = PrefixFINDER.Length;
        /// <summary>
        /// Set by ScanCommandLineParameters and read by Main to choose between RunFinder and
        /// RunModelUpdating.
        /// </summary>
        public static bool m_gFinderMode = false;



        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);

            //Открыли файл решения на оптимизацию
            if (Environment.CommandLine != null
                && Environment.CommandLine.IndexOf("/CLUSTERS") != -1)
            {
                // When IsClustersMode returns false, control falls through to normal parameter
                // parsing.
                if (IsClustersMode())
                {
                    return;
                }
            }

            // Nothing runs if any required parameter is missing or malformed; the process just
            // ends.
            if (ScanCommandLineParameters())
            {
                XLReader.SetLocaleToEnglish();
                if (m_gFinderMode)
                {
                    RunFinder();
                }
                else
                {
                    RunModelUpdating();
                }
            }
        }

        /// <summary>
        /// Passes every collected workbook, plus the shared reference style and result path, to the
        /// library in one call and returns its result.
        /// </summary>
        public static bool RunModelUpdating()
        {
            return XLReader.Update_LantarioFunctions_BeforeSimulation_AllModels(g_csWbPathArray, g_csWbNameArray,
                g_lRefStyle, g_csResultPath);
        }

        public static bool RunFinder()
        {
            return XLReader.RunSWAP(g_csWbPathArray, g_csWbNameArray,
                g_lRefStyle, g_csResultPath);
        }

        static bool ScanCommandLineParameters()
        {
            // The finder marker anywhere on the command line switches parsing to the
            // single-workbook finder format.
            m_gFinderMode = Environment.CommandLine.IndexOf(PrefixFINDER) > -1;
            if (!m_gFinderMode)
            {
                return ScanCommandLine_OptimizationParameters();
            }
            else
            {
                return ScanCommandLine_FinderParameters();
            }
        }

        /// <summary>
        /// Reads an optional copy count, then that many path/name pairs, then the reference style
        /// and result path. Example:
        /// "[[MULTIPLE_COUNT:2]][[WBPATH:a]][[WBNAME:x]][[WBPATH:b]][[WBNAME:y]][[REFSTYLE:1]][[RESPATH:r]]"
        /// gives paths [a, b], names [x, y], style 1 and result path r.
        /// </summary>
        static bool ScanCommandLine_OptimizationParameters()
        {
            string csCmdLine = Environment.CommandLine;
            int lId_Current = 0;
            int lId_Next = 0;

            // Without a MULTIPLE_COUNT parameter one pair is read, and lId_Next stays 0 so the
            // first path search starts at the beginning of the command line.
            int copienCount = 1;
            lId_Current = csCmdLine.IndexOf(PrefixMULTIPLE_COUNT);
            if (lId_Current > -1)
            {
                lId_Current += LenPrefixMULTIPLE_COUNT;
                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                string countStr = csCmdLine.Substring(lId_Current, lId_Next - lId_Current);
                try
                {
                    copienCount = Convert.ToInt32(countStr);
                }
                catch
                {
                    return false;
                }
            }

            // Each search begins at the previous "]]", so pairs are consumed left to right and the
            // i-th WBPATH is matched with the WBNAME that follows it; a count larger than the
            // number of pairs returns false.
            for (int i = 0; i < copienCount; ++i)
            {
                //Считывание имени файла
                lId_Current = csCmdLine.IndexOf(PrefixWBPATH, lId_Next);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixWBPATH;

                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                g_csWbPathArray.Add(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));

                lId_Current = csCmdLine.IndexOf(PrefixWBNAME, lId_Next);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixWBNAME;
                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }

                g_csWbNameArray.Add(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));
            }
            

            // Unlike the workbook pairs, the reference style and result path are searched from the
            // start of the command line, so their position does not matter and only the first
            // occurrence is used.
            lId_Current = csCmdLine.IndexOf(PrefixREFSTYLE);
            if (lId_Current == -1)
            {
                return false;
            }
            lId_Current += LenPrefixREFSTYLE;
            lId_Next = csCmdLine.IndexOf("]]", lId_Current);
            if (lId_Next == -1)
            {
                return false;
            }
            g_lRefStyle = Convert.ToInt32(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));

            lId_Current = csCmdLine.IndexOf(PrefixRESPATH);
            if (lId_Current == -1)
            {
                return false;
            }
            lId_Current += LenPrefixRESPATH;
            lId_Next = csCmdLine.IndexOf("]]", lId_Current);
            if (lId_Next == -1)
            {
                return false;
            }
            g_csResultPath = csCmdLine.Substring(lId_Current, lId_Next - lId_Current);
            return true;
        }

        /// <summary>
        /// Reads exactly one path/name pair after the finder marker, then the reference style and
        /// result path; returns false if the marker or any value is missing.
        /// </summary>
        static bool ScanCommandLine_FinderParameters()
        {
            string csCmdLine = Environment.CommandLine;
            int lId_Current = 0;
            int lId_Next = 0;
            // The path search starts after the marker, so a WBPATH placed before [[FINDER]] is not
            // found.
            lId_Current = csCmdLine.IndexOf(PrefixFINDER);
            if (lId_Current > -1)
            {
                //Считывание имени файла

                lId_Current = csCmdLine.IndexOf(PrefixWBPATH, lId_Current+LenPrefixFINDER);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixWBPATH;

                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                g_csWbPathArray.Add(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));


                lId_Current = csCmdLine.IndexOf(PrefixWBNAME, lId_Next);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixWBNAME;
                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                g_csWbNameArray.Add(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));



                // The reference style is searched from the start of the command line, while the
                // result path below is searched only after the reference style value.
                lId_Current = csCmdLine.IndexOf(PrefixREFSTYLE);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixREFSTYLE;
                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                g_lRefStyle = Convert.ToInt32(csCmdLine.Substring(lId_Current, lId_Next - lId_Current));

                lId_Current = csCmdLine.IndexOf(PrefixRESPATH, lId_Next);
                if (lId_Current == -1)
                {
                    return false;
                }
                lId_Current += LenPrefixRESPATH;
                lId_Next = csCmdLine.IndexOf("]]", lId_Current);
                if (lId_Next == -1)
                {
                    return false;
                }
                g_csResultPath = csCmdLine.Substring(lId_Current, lId_Next - lId_Current);
                return true;
            }
            return false;
        }

        /// <summary>
        /// Runs the dependency optimization on a workbook path given before the /CLUSTERS switch
        /// and reports the elapsed time in a message box. It returns false only when the switch is
        /// not found in the trimmed command line; every other path, including a failed
        /// optimization, returns true so Main exits.
        /// </summary>
        public static bool IsClustersMode()
        {
            Stopwatch sw = Stopwatch.StartNew();
            DependenciesOptimization.OptimizationResults results = default(DependenciesOptimization.OptimizationResults);
            try
            {
                // Drops the executable path by skipping its length plus three characters, which
                // matches a quoted path followed by one space.
                string csCommandLine = Environment.CommandLine.Substring(Environment.GetCommandLineArgs()[0].Length + 3);
                int pos = csCommandLine.IndexOf("/CLUSTERS");
                if (pos == -1)
                {
                    return false;
                }

                string part2 = csCommandLine.Substring(pos + "/CLUSTERS".Length).Trim();
                string part1 = !string.IsNullOrEmpty(part2) ? part2 : "";
                // Everything before the switch, trimmed, is taken as the workbook path.
                string mainExcelPath = csCommandLine.Substring(0, pos).Replace("/CLUSTERS", "").Trim();

                try
                {
                    // Exceptions from the optimization are discarded; the results value is not
                    // used after the call.
                    DependenciesOptimization.RunOptimization2(mainExcelPath, out results);
                    return true;
                }
                catch
                {
                }
                return true;
            }
            finally
            {
                // The timing message is shown on every exit from the try block, including the
                // early false return.
                sw.Stop();
                string message = string.Format("IsClustersMode elapsed: {0:F3} s", sw.Elapsed.TotalSeconds);
                try
                {
                    MessageBox.Show(message, "Timing", MessageBoxButtons.OK, MessageBoxIcon.Information);
                } catch { }
            }
        }
    }
}
