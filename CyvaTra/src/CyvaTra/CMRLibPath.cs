/*
 * Prepares a spreadsheet-driven simulation session and launches the simulation engine, keeping
 * every setting in static fields of SessionOptions that all its methods read and write. CMRLibPath
 * adds a folder to the native DLL search path, either from the ApplicationFolderPath app setting
 * or from a QRA\x64 folder beside this assembly. Settings reach the static fields through
 * ApplyOptions, through ReadOptionsFile parsing a tagged text file, or through the workbook via
 * the CyvaTra RV_SimulOptions calls. Init must assign the workbook before LoadFile or
 * InitDocument, since both dereference m_Workbook. RunSimulation writes the options with
 * CreateOptionsFile and starts the engine process with that file's path as its only argument.
 */
using System;
using System.Runtime.InteropServices;
using System.Configuration;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using DevExpress.Spreadsheet;
using DevExpress.Docs;

namespace CyvaTra
{
    public static class CMRLibPath
    {
        /// <summary>
        /// Win32 call that adds a directory to the search path used when native DLLs are loaded.
        /// </summary>
        [DllImport("kernel32.dll", CharSet = CharSet.Auto, SetLastError = true)]
        static extern bool SetDllDirectory(string lpPathName);

        /// <summary>
        /// Calls LoadPath, which always returns true, so SetDllDirectory always runs with the
        /// possibly adjusted path.
        /// </summary>
        public static void SetDllPath(string FullPathToDll)
        {
            if (LoadPath(ref FullPathToDll))
            {
                SetDllDirectory(FullPathToDll);
            }
        }

        /// <summary>
        /// Uses the ApplicationFolderPath app setting, or an empty string when the setting is
        /// absent.
        /// </summary>
        public static void SetDllPath()
        {
            string FullPathToDll = ApplicationFolderPath;
            if (LoadPath(ref FullPathToDll))
            {
                SetDllDirectory(FullPathToDll);
            }
        }

        public static bool LoadPath(ref string fullPathToDll)
        {
            // A path that is not an existing directory gets a trailing backslash, and the method
            // returns true either way.
            if (!System.IO.Directory.Exists(fullPathToDll))
                fullPathToDll = fullPathToDll + @"\";
            return true;
        }
        public static bool LoadPath()
        {
            var codeBase = typeof(CMRLibPath).Assembly.CodeBase;
            var path = new Uri(codeBase).LocalPath;
            var pathDir = System.IO.Path.GetDirectoryName(path);
            // The DLL folder is always the QRA\x64 subfolder beside this assembly, and the
            // trailing backslash is part of the value.
            var pathResult =  pathDir + @"\QRA\x64\";
            // The SetDllDirectory result is ignored, so this method returns true whether or not
            // the call succeeds.
            SetDllDirectory(pathResult);
            return true;
        }
        private static string ApplicationFolderPath
        {
            get
            {
                if (ConfigurationManager.AppSettings["ApplicationFolderPath"] != null)
                {
                    return ConfigurationManager.AppSettings["ApplicationFolderPath"];
                }
                else
                    return string.Empty;
            }
        }
    }

    /// <summary>
    /// All session state lives in static fields, so the instance methods work on the same shared
    /// state no matter which instance calls them.
    /// </summary>
    public class SessionOptions
    {
        //constansts
        public static string m_LantarioSoftware = "Lantario Software";

        /// <summary>
        /// An empty path makes LoadFile skip loading, and ApplyOptions and ReadOptionsFile
        /// overwrite it.
        /// </summary>
        public static string m_WorkbookPath = "";
        /// <summary>
        /// Simulation count, raised to at least 1 before it is used to size seed and name arrays.
        /// </summary>
        public static int m_Simulations = 1;
        public static int m_Samples = 1000;

        /// <summary>
        /// When true, the values in m_seeds are written out and used as fixed seeds.
        /// </summary>
        public static bool m_bUseFixedSeed = false;
        //seeds
        public static int m_SeedMode = 0;
        /// <summary>
        /// Holds one seed per simulation once filled by LoadSimulationOptions_FromWorkbook or
        /// ApplyOptions, and can be null when no seeds are set.
        /// </summary>
        public static uint[] m_seeds = null;
       
        public static ExpressionEvaluator m_EvaluatorOptions = new ExpressionEvaluator();
        public static WorkbookPathReader m_WorkbookPathReader = new WorkbookPathReader();
       
        /// <summary>
        /// Stays null until Init or InitDescriptions_ForPasteFnWindow assigns it, and the load and
        /// save methods check or rely on it.
        /// </summary>
        public static IWorkbook m_Workbook = null;

        public static bool m_bUseExternalWorkbooks = false;
        public static string m_ResultsPath = "";

        /// <summary>
        /// Receives the [ResultsPath] value from the options file, or the results path passed to
        /// ApplyOptions.
        /// </summary>
        public static string m_VMRS_FileName = "";
        public static string m_CustomLibraryPath = "";
        public static string m_CustomAppDataPath = "";

        //simulation options
        public static bool m_bAutoRun = false;  //autorun simulation and view results?
        /// <summary>
        /// Read from the [ShowWnd] tag, which defaults to 1 when the tag is absent.
        /// </summary>
        public static bool m_bShowWindow = true; //show rv window

        //simulation
        public static Simulation m_simulation = new Simulation();

        //open rv at the end of simulation
        public static bool m_bOpenRV_after_Finish = false;

        //special embedded results ranges
        public class ResultRange
        {
            /// <summary>
            /// Name shown for the range, and empty when the options file gives no [ResultRangeName]
            /// after the reference.
            /// </summary>
            public string m_strName = "";
            public string m_strRef = "";
            public ResultRange(string strRef, string strName)
            {
                m_strRef = strRef;
                m_strName = strName;
            }
        }
        /// <summary>
        /// Null, not empty, when there are no ranges, and ReadOptionsFile and
        /// ClearSpecialEmbeddedReportsRanges both keep that rule.
        /// </summary>
        public static List<ResultRange> m_ResultRanges = null;

        
        public static bool m_SimulationVisible = true;
        public static bool m_ApplicationsVisible = true;
        public static bool m_SplashScreenVisible = true;

        /// <summary>
        /// True only while InitDocument runs its error-check rebuild loop.
        /// </summary>
        public static bool m_bLoadingMode = false;
        /// <summary>
        /// Cleared before each rebuild in InitDocument and cleared again once that loop ends.
        /// </summary>
        public static bool m_bHaveErrors = false;

        //simulation and preview 
        public static string m_PublicFolder = "";

        /// <summary>
        /// Set first in ApplyOptions because GetAppDataFolder compares it to choose the data folder
        /// layout.
        /// </summary>
        public static string m_ApplicationSorce = "";

        /// <summary>
        /// An empty path returns true without loading anything, and a path that fails to load as
        /// Xlsx returns false before InitDocument runs.
        /// </summary>
        public bool LoadFile(string filepath)
        {
            m_WorkbookPath = filepath;
            if (m_WorkbookPath.Length > 0)
            {
                if (!m_Workbook.LoadDocument(m_WorkbookPath, DocumentFormat.Xlsx))
                {
                    return false;
                }

                InitDocument();
            }
            return true;
        }
        /// <summary>
        /// Wraps all recalculation in BeginUpdate and EndUpdate, turns off multithreaded
        /// calculation, and extracts DSN files before the first calculation.
        /// </summary>
        public void InitDocument()
        {
            m_Workbook.BeginUpdate();
            m_Workbook.DocumentSettings.Calculation.EnableMultiThreading = false;

            WorkbookHiddenPageData.ExtractDSNFiles();

            //special model calculation
            m_Workbook.CalculateFullRebuild();

            // Sets full calculation on load, then runs an ordinary Calculate after the full
            // rebuild.
            m_Workbook.DocumentSettings.Calculation.FullCalculationOnLoad = true;
            m_Workbook.Calculate();

            //error check
            m_bLoadingMode = true;
            // Rebuilds at most 5 times, and repeats only if m_bHaveErrors has become true during a
            // rebuild, since this method only ever clears it.
            int nCount = 0;
            do
            {
                m_bHaveErrors = false;
                m_Workbook.CalculateFullRebuild();
                nCount++;
            } while (m_bHaveErrors && nCount < 5);
            m_bLoadingMode = false;
            m_bHaveErrors = false;
            // Manual mode stops the workbook from recalculating on edits after loading.
            m_Workbook.DocumentSettings.Calculation.Mode = CalculationMode.Manual;

            // Rebuilds the simulation model from m_WorkbookPath while the workbook is still inside
            // BeginUpdate.
            CreateModel();

            m_Workbook.EndUpdate();
        }

        //simulation options
        public static bool LoadSimulationOptions_FromWorkbook()
        {
            // Returns false when no workbook is set or when the native load does not return 1, and
            // leaves the fields unchanged in that case.
            if (m_Workbook != null)
            {
                if (1 == CyvaTra.RV_SimulOptions_LoadFromWorkbook())
                {
                    m_Simulations = CyvaTra.RV_SimulOptions_GetSimulations();
                    // Clamped to at least 1 so the seed array below is never empty, while
                    // m_Samples is taken as it comes.
                    m_Simulations = Math.Max(1, m_Simulations);

                    m_Samples = CyvaTra.RV_SimulOptions_GetSamples();
                    m_bOpenRV_after_Finish = CyvaTra.RV_SimulOptions_GetShowResultsAtEnd() == 1;
                    m_bUseFixedSeed = CyvaTra.RV_SimulOptions_GetFixedSeed() == 1;

                    m_SeedMode = CyvaTra.RV_SimulOptions_GetMultiplySeedsType();
                    //read seeds
                    m_seeds = null;
                    // The array always has one slot per simulation, so with 3 simulations and 2
                    // stored seeds it becomes {s0, s1, 0}, and extra stored seeds are ignored.
                    m_seeds = new uint[m_Simulations];
                    int nCount = CyvaTra.RV_SimulOptions_GetSeedsCount();
                    nCount = Math.Min(nCount, m_Simulations);
                    for (int i = 0; i < nCount; i++)
                    {
                        m_seeds[i] = CyvaTra.RV_SimulOptions_GetSeed(i);
                    }
                    return true;
                }
            }
            return false;
        }
        /// <summary>
        /// Sends each option through its native setter and then asks the native side to save them,
        /// returning true only when that save returns 1.
        /// </summary>
        public static bool SaveSimulationOptions_ToWorkbook()
        {
            if (m_Workbook != null)
            {
                m_Simulations = Math.Max(1, m_Simulations);

                CyvaTra.RV_SimulOptions_SetSimulations(m_Simulations);
                CyvaTra.RV_SimulOptions_SetSamples(m_Samples);

                CyvaTra.RV_SimulOptions_SetShowResultsAtEnd((byte)(m_bOpenRV_after_Finish ? 1 : 0));
                CyvaTra.RV_SimulOptions_SetFixedSeed((byte)(m_bUseFixedSeed ? 1 : 0));
                CyvaTra.RV_SimulOptions_SetMultiplySeedsType(m_SeedMode);

                int nCount = 0;
                // Seeds are sent only when fixed seeds are on and present, and at most one per
                // simulation, so 5 seeds with 3 simulations sends 3.
                if (m_bUseFixedSeed && m_seeds != null) //seed mode
                {
                    nCount = Math.Min(m_seeds.Count(), m_Simulations);
                    CyvaTra.RV_SimulOptions_SetSeeds(m_seeds, nCount);
                }
                return (1 == CyvaTra.RV_SimulOptions_SaveToWorkbook());
            }
            return false;
        }
        /// <summary>
        /// Returns false for a null or empty list or when no workbook is set, and otherwise always
        /// sends exactly m_Simulations names.
        /// </summary>
        public static bool SetSimulation_Names(ref List<string> Names)
        {
            if (m_Workbook != null)
            {
                m_Simulations = Math.Max(1, m_Simulations);

                if (Names != null)
                {
                    int nCount = Names.Count;
                    if (nCount == 0)
                        return false;
                    // The name count is set before the names themselves are passed.
                    CyvaTra.RV_SimulOptions_SetSimulationNamesCount(m_Simulations);

                    //rewrite
                    string[] NamesArray = new string[m_Simulations];
                    // Default names come first, so with 3 simulations and Names {"A"} the result
                    // is {"A", "Simulation 2", "Simulation 3"}.
                    for (int i = 0; i < m_Simulations; i++)
                    {
                        NamesArray[i] = "Simulation " + (i + 1);
                    }
                    //read
                    int n = Math.Min(m_Simulations, nCount);
                    string[] SourceArray = Names.ToArray();
                    for (int i = 0; i < n; i ++)
                    {
                        NamesArray[i] = SourceArray[i];
                    }

                    CyvaTra.RV_SimulOptions_SetSimulationNames(NamesArray, m_Simulations);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Passes the workbook by ref, so the simulation call can replace the shared m_Workbook.
        /// </summary>
        public bool StartSimulation(int Simulations, int Samples, bool bUseFixedSeed, int SeedMode, uint[] seeds, out string ErrorMsg)
        {
          return m_simulation.StartSimulation(m_WorkbookPath, ref m_Workbook, Simulations, Samples, bUseFixedSeed, SeedMode, seeds, out ErrorMsg);
        }
        /// <summary>
        /// Runs with the settings currently held in the static fields.
        /// </summary>
        public bool StartSimulation(out string ErrorMsg)
        {
            return m_simulation.StartSimulation(m_WorkbookPath, ref m_Workbook, m_Simulations, m_Samples, m_bUseFixedSeed, m_SeedMode, m_seeds, out ErrorMsg);
        }
        public void CloseModel()
        {
            m_simulation.CloseSimulationModel();
        }
        /// <summary>
        /// Closes any existing model first, so only the newly created one stays open.
        /// </summary>
        public bool CreateModel()
        {
            m_simulation.CloseSimulationModel();
            return m_simulation.CreateSimulationModel(m_WorkbookPath);
        }

        //create default options file path dependent of workbook path
        public static string CreateDefaultOptionsFilePath(string WorkbookPath)
        {
            string FileName = Path.GetFileName(WorkbookPath);
            string SavePath = Path.Combine(Path.GetTempPath(), FileName + "_options");
            // A path with any space is wrapped in double quotes so that it passes as one process
            // argument, and CreateOptionsFile trims those quotes before writing.
            if (SavePath.IndexOf(" ") > -1)
            {
                SavePath = "\"" + SavePath + "\"";
            }
            return SavePath;
        }
        public static void CorrectPathToEngine(ref string PathToSimulEngine)
        {
            // Only an empty or blank path is replaced, and a non-empty path is returned trimmed
            // but otherwise as given.
            PathToSimulEngine = PathToSimulEngine.Trim();
            if (PathToSimulEngine.Length == 0)
            {
                 string curDirPath;
                 try 
	            {	        
	                curDirPath = Directory.GetCurrentDirectory();
                }
	             catch                 
	            {
                    // If the current directory cannot be read, the path becomes empty and the
                    // later process start will fail.
                    PathToSimulEngine = "";
                    return;
	            }
             
                // The fallback engine is the running application itself, taken from the current
                // directory plus the AppDomain friendly name.
                PathToSimulEngine = Path.Combine(curDirPath, AppDomain.CurrentDomain.FriendlyName);
            }
        }
        /// <summary>
        /// Synchronous version that writes the options file, starts the engine and blocks until the
        /// engine exits or stops responding.
        /// </summary>
        public static bool RunSimulation(string OptionsFilePath, string WorkbookPath, int Simulations, int Samples, bool bUseFixedSeed, int SeedMode, uint[] seeds, string ResultsFilePath, bool AutorunSimulation, bool ShowWnd, bool OpenRV_after_Finish, string PathToSimulEngine = "")
        {
            if (!CreateOptionsFile(OptionsFilePath, WorkbookPath, Simulations, Samples, bUseFixedSeed, SeedMode, seeds, ResultsFilePath, AutorunSimulation, ShowWnd, OpenRV_after_Finish))
            {
                return false;
            }

            if (PathToSimulEngine == null)
            {
                return false;
            }
            CorrectPathToEngine(ref PathToSimulEngine);
            //process
            System.Diagnostics.Process p = new System.Diagnostics.Process();
            // The engine gets the options file path, quoted if needed, as its only argument.
            p.StartInfo.FileName = PathToSimulEngine;
            p.StartInfo.Arguments = OptionsFilePath;
            // ErrorDialog off keeps a failed start from showing a system dialog, so the failure
            // surfaces only as the caught exception.
            p.StartInfo.ErrorDialog = false;
            try
            {
                p.Start();
            }
            catch (Exception)
            {
                return false;
            }
            // Polls every 100 ms, and the loop also ends when the process stops responding, so
            // true means the process started, not that it finished.
            while (!p.HasExited && p.Responding)
            {
                System.Threading.Thread.Sleep(100);
            }

            return true;
        }
        //run simulation asynchronously
        public static bool RunSimulation(string OptionsFilePath, string WorkbookPath, int Simulations, int Samples, bool bUseFixedSeed, int SeedMode, uint[] seeds, string ResultsFilePath, bool AutorunSimulation, bool ShowWnd, bool OpenRV_after_Finish, out System.Diagnostics.Process p, string PathToSimulEngine = "")
        {
            // p stays null when the options file or engine path check fails, and stays non-null
            // but not started when Start throws.
            p = null;
            if (!CreateOptionsFile(OptionsFilePath, WorkbookPath, Simulations, Samples, bUseFixedSeed, SeedMode, seeds, ResultsFilePath, AutorunSimulation, ShowWnd, OpenRV_after_Finish))
            {
                return false;
            }

            if (PathToSimulEngine == null)
            {
                return false;
            }
            CorrectPathToEngine(ref PathToSimulEngine);
            //process
            p = new System.Diagnostics.Process();
            p.StartInfo.FileName = PathToSimulEngine;
            p.StartInfo.Arguments = OptionsFilePath;
            p.StartInfo.ErrorDialog = false;
            try
            {
                p.Start();
            }
            catch (Exception)
            {
                return false;
            }

           
            return true;
        }

        /// <summary>
        /// Write errors from File.WriteAllText propagate as exceptions, so the method returns true
        /// whenever it does not throw.
        /// </summary>
        public static bool CreateOptionsFile(string OptionsFilePath, string WorkbookPath, int Simulations, int Samples, bool bUseFixedSeed, int SeedMode, uint[] seeds, string ResultsFilePath, bool AutorunSimulation, bool ShowWnd, bool OpenRV_after_Finish)
        {
            // Seeds are written in braces with commas, for example {12,34}, and a null or empty
            // array gives {}.
            string Seedsstring = "{}";
            if (seeds != null)
            {
                Seedsstring = "{";
                int nCount = seeds.Count();
                for (int i = 0; i < nCount; i++)
                {
                    Seedsstring += seeds[i].ToString();
                    if (i < nCount - 1)
                        Seedsstring += ",";
                }
                Seedsstring += "}";
            }

            // Each value follows its bracketed tag with no separator, as in
            // [Path]C:\m.xlsx[Simulations]3, so no value may contain "[" or it is cut there on
            // reading.
            string OptionsText = String.Format("[Path]{0}[Simulations]{1}[Samples]{2}[UseFixedSeed]{3}[SeedMode]{4}[Seeds]{5}[ResultsPath]{6}[AutoRun]{7}[ShowWnd]{8}[OpenRV]{9}",
                WorkbookPath,
                Simulations,
                Samples,
                bUseFixedSeed ? 1 : 0,
                SeedMode,
                Seedsstring,
                ResultsFilePath,
                AutorunSimulation ? 1 : 0,
                ShowWnd ? 1 : 0,
                OpenRV_after_Finish ? 1 : 0);

            File.WriteAllText(OptionsFilePath.Trim('"'), OptionsText);
            return true;
        }
        /// <summary>
        /// Reads the text between the first occurrence of the tag and the next "[" or the end of
        /// the text, so "[Samples]500[Seeds]" yields "500".
        /// </summary>
        private static bool getStringOption(ref string options, string optionname, out string val)
        {
            val = "";
            if (options != null)
            {
                val = "";
                int n = options.IndexOf(optionname);
                if (n > -1)
                {
                    n += optionname.Length;
                    int n2 = options.IndexOf("[", n);
                    if (n2 == -1)
                        n2 = options.Length;
                    val = options.Substring(n, n2 - n);
                    return true;

                }
            }
            return false;
        }
        /// <summary>
        /// Same parsing as getStringOption, but it starts searching at startFindingFrom and moves
        /// it to just past the found tag, so repeated calls walk through later occurrences.
        /// </summary>
        private static bool getStringOptionEx(ref string options, string optionname, out string val, ref int startFindingFrom)
        {
            val = "";
            if (options != null)
            {
                val = "";
                int n = options.IndexOf(optionname, startFindingFrom);
                if (n > -1)
                {
                    n += optionname.Length;
                    int n2 = options.IndexOf("[", n);
                    if (n2 == -1)
                        n2 = options.Length;
                    val = options.Substring(n, n2 - n);
                    startFindingFrom = n;
                    return true;

                }
            }
            return false;
        }
        /// <summary>
        /// Searches from the given position without moving it, which lets ReadOptionsFile find the
        /// name tag that follows a reference tag.
        /// </summary>
        private static bool getStringOptionEx(ref string options, string optionname, out string val, int startFindingFrom)
        {
            val = "";
            if (options != null)
            {
                val = "";
                int n = options.IndexOf(optionname, startFindingFrom);
                if (n > -1)
                {
                    n += optionname.Length;
                    int n2 = options.IndexOf("[", n);
                    if (n2 == -1)
                        n2 = options.Length;
                    val = options.Substring(n, n2 - n);
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// A missing tag or a value that Convert.ToInt32 rejects leaves the default value.
        /// </summary>
        private static void getIntOption(ref string options, string optionname, out int val, int defaultValue)
        {
            val = defaultValue;
            string valStr;
            if (getStringOption(ref options, optionname, out valStr))
            {
                try
                {
                    val = Convert.ToInt32(valStr);
                }
                catch (Exception)
                {
                    val = defaultValue;
                }
            }
        }

        /// <summary>
        /// Sets every output to a default first, so the outputs hold defined values even when the
        /// method returns false.
        /// </summary>
        public static bool ReadOptionsFile(string OptionsPath, out string WorkbookPath, out int Simulations, out int Samples, out bool bUseFixedSeed, out int SeedMode, out uint[] seeds, out string VMRS_FileName, out bool AutorunSimulation, out bool ShowWnd, out bool OpenRV_after_Finish, out string LibraryPath, out List<ResultRange> ResultRanges, out bool SimulationVisible, out bool ApplicationsVisible)
        {
            //defaults
            ResultRanges = null;
            WorkbookPath = "";
            Simulations = 1;
            Samples = 1000;
            bUseFixedSeed = false;
            SeedMode = 0;
            seeds = null;
            VMRS_FileName = "";
            AutorunSimulation = true;
            ShowWnd = false;
            OpenRV_after_Finish = false;
            LibraryPath = "";
            SimulationVisible = true;
            ApplicationsVisible = true;

            string options = "";
            try
            {
                // A file that cannot be read returns false with all defaults in place.
                options = File.ReadAllText(OptionsPath);
            }
            catch (Exception)
            {
                return false;
            }
            // [Path] is the only required tag, and without it the method returns false while the
            // later outputs keep their initial values.
            if (!getStringOption(ref options, "[Path]", out WorkbookPath))
                return false;
            WorkbookPath = WorkbookPath.Trim();

            getIntOption(ref options, "[Simulations]", out Simulations, 1);
            getIntOption(ref options, "[Samples]", out Samples, 1000);
            int nUseFixedSeed;
            getIntOption(ref options, "[UseFixedSeed]", out nUseFixedSeed, 0);
            // Only the exact value 1 counts as true, so 2 or a malformed value gives false.
            bUseFixedSeed = nUseFixedSeed == 1 ? true : false;
            getIntOption(ref options, "[SeedMode]", out SeedMode, 0);
            string Seedsstring;
            if (!getStringOption(ref options, "[Seeds]", out Seedsstring))
            {
                //no seeds
                seeds = null;
            }
            else
            {
                // The {..} seed text is turned into values by Utils.string_to_values.
                Utils.string_to_values(Seedsstring, out seeds);
            }

            getStringOption(ref options, "[ResultsPath]", out VMRS_FileName);
            VMRS_FileName = VMRS_FileName.Trim();

            int nAutorunSimulation;
            getIntOption(ref options, "[AutoRun]", out nAutorunSimulation, 1);
            AutorunSimulation = nAutorunSimulation == 1 ? true : false;

            int nShowWnd;
            // Missing tags default to 1 here, so ShowWnd becomes true when [ShowWnd] is absent
            // even though its initial value above is false.
            getIntOption(ref options, "[ShowWnd]", out nShowWnd, 1);
            ShowWnd = nShowWnd == 1 ? true : false;

            int nOpenRV_after_Finish;
            getIntOption(ref options, "[OpenRV]", out nOpenRV_after_Finish, 1);
            OpenRV_after_Finish = nOpenRV_after_Finish == 1 ? true : false;

            // [LibraryPath], [SimulationVisible], [ApplicationsVisible] and the range tags are
            // read here but are not written by CreateOptionsFile.
            getStringOption(ref options, "[LibraryPath]", out LibraryPath);
            LibraryPath = LibraryPath.Trim();

            //m_SimulationVisible, m_ApplicationsVisible
            int showControl;
            getIntOption(ref options, "[SimulationVisible]", out showControl, 1);
            SimulationVisible = showControl == 1 ? true : false;

            getIntOption(ref options, "[ApplicationsVisible]", out showControl, 1);
            ApplicationsVisible = showControl == 1 ? true : false;

            //special embedded report ranges
            ResultRanges = new List<ResultRange>();
            string RangeRef;
            string RangeName;
            //read model reference
            int n = 0;
            while (true)
            {
                //searching for ranges
                RangeName = "";
                if (!getStringOptionEx(ref options, "[ResultRangeRef]", out RangeRef, ref n))
                {
                    break; //no more ranges
                }
                //found new range - read range name
                getStringOptionEx(ref options, "[ResultRangeName]", out RangeName, n);
                ResultRanges.Add(new ResultRange(RangeRef, RangeName));
            }

            // An empty list becomes null to match the rule for m_ResultRanges.
            if (ResultRanges.Count == 0)
                ResultRanges = null;

            return true;
        }
        public static bool ReadOptionsFile(string OptionsPath)
        {
            // Fills the shared static fields directly through the out parameters.
            return ReadOptionsFile(OptionsPath, out m_WorkbookPath, out m_Simulations, out m_Samples, out m_bUseFixedSeed, out m_SeedMode, out m_seeds, out m_VMRS_FileName, out m_bAutoRun, out m_bShowWindow, out m_bOpenRV_after_Finish, out m_CustomLibraryPath, out m_ResultRanges, out m_SimulationVisible, out m_ApplicationsVisible);
        }
        /// <summary>
        /// The workbook stays assigned even when function registration throws and false is
        /// returned.
        /// </summary>
        public static bool Init(IWorkbook wb)
        {
            try
            {
                m_Workbook = wb;
                LantarioFunctionsRegistrator.RegisterFunctions(ref m_Workbook);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Works like Init but registers only function descriptions, for the paste-function window.
        /// </summary>
        public static bool InitDescriptions_ForPasteFnWindow(IWorkbook wb)
        {
            try
            {
                m_Workbook = wb;
                LantarioFunctionsRegistrator.RegisterFunctionsDescriptions(ref m_Workbook);
            }
            catch (Exception)
            {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Resets the list to null rather than leaving an empty list.
        /// </summary>
        public static void ClearSpecialEmbeddedReportsRanges()
        {
            if (m_ResultRanges != null)
            {
                m_ResultRanges.Clear();
                m_ResultRanges = null;
            }
        }
        /// <summary>
        /// Creates the list on first use, and duplicates are added as given.
        /// </summary>
        public static void AddSpecialEmbeddedReportsRange(string strRef, string Name = "")
        {
            if (m_ResultRanges == null)
            {
                m_ResultRanges = new List<ResultRange>();
            }
            m_ResultRanges.Add(new ResultRange(strRef, Name));
        }
        /// <summary>
        /// Stops at the first range Utils.AddSpecialEmbeddedReportsRange rejects, and returns true
        /// when there are no ranges.
        /// </summary>
        public static bool ApplySpecialEmbeddedReportsRanges()
        {
            if (m_ResultRanges != null)
            {
                foreach (ResultRange R in m_ResultRanges)
                {
                    if (!Utils.AddSpecialEmbeddedReportsRange(R.m_strRef, R.m_strName))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Performs the same registration loop as ApplySpecialEmbeddedReportsRanges.
        /// </summary>
        public static bool ReadSpecialEmbeddedReportsRanges()
        {

            if (m_ResultRanges != null)
            {
                foreach (ResultRange R in m_ResultRanges)
                {
                    if (!Utils.AddSpecialEmbeddedReportsRange(R.m_strRef, R.m_strName))
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        public static bool InitCulture(string Culture = "")
        {
            System.Globalization.CultureInfo SelCulture;
            try
            {
                // An empty name uses the current culture, and an unknown culture name makes the
                // constructor throw, so the method returns false.
                SelCulture = Culture.Length > 0 ?  new System.Globalization.CultureInfo(Culture) : System.Globalization.CultureInfo.CurrentCulture;
            }
	        catch (Exception)
	        {
                return false; 

	        }
            try
            {
                string CustomDecimalSeparator = SelCulture.NumberFormat.NumberDecimalSeparator;
                string CustomListSeparator = SelCulture.TextInfo.ListSeparator;
                //check separators
                if (CustomListSeparator == CustomDecimalSeparator)
                {
                    // When both separators match, the decimal separator is switched: a shared ","
                    // gives decimal "." and any other shared value gives decimal ",".
                    CustomDecimalSeparator = (CustomListSeparator == @",") ? @"." : @",";
                }
                Utils.SetDelimiters(CustomListSeparator, CustomDecimalSeparator);
            }
            catch (Exception)
            {
                return false;
            }
            try
            {
                // Failure to set the workbook culture is ignored, so the method still returns true
                // once the separators are set.
                if (m_Workbook != null)
                {
                    m_Workbook.Options.Culture = SelCulture;
                }
            }
            catch (Exception)
            {
            }

            return true;
        }
        /// <summary>
        /// The parameters hide the static fields of the same names, which is why the fields are
        /// written through the SessionOptions prefix.
        /// </summary>
        public static void ApplyOptions(string m_WorkbookPath, int m_Simulations, int m_Samples, uint m_Seed, string m_ResultsPath, string application )
        {
            m_ApplicationSorce = application;

            SessionOptions.m_WorkbookPath = m_WorkbookPath;
            SessionOptions.m_Simulations = m_Simulations;
            SessionOptions.m_Samples = m_Samples;
            // A seed of 0 leaves the seed settings unchanged, while any other value gives every
            // simulation that same seed, for example seed 7 with 3 simulations gives {7,7,7}.
            if (m_Seed != 0)
            {
                m_SeedMode = 0;
                m_seeds = null;
                m_seeds = new uint[m_Simulations];
                for (int i = 0; i < m_Simulations; i++)
                {
                    m_seeds[i] = m_Seed;
                }
                m_bUseFixedSeed = true;
            }

            m_VMRS_FileName = m_ResultsPath;
            // Both folder helpers read the static m_WorkbookPath and m_ApplicationSorce, so they
            // must run after those fields are set above.
            m_CustomLibraryPath = GetSIDsFolder();
            m_CustomAppDataPath = GetAppDataFolder();

            // The file name counts as one segment, so "C:\a\b\c\d\m.xlsx" goes up to "C:\a\b" and
            // gives "C:\a\b\Temp".
            m_PublicFolder = Path.GetFullPath(Path.Combine(m_WorkbookPath, @"..", "..", "..", "Temp"));
        }
        protected static string GetSIDsFolder()
        {
            // Four ".." steps from the workbook file and then GetParent, so
            // "C:\r\s\a\b\c\d\m.xlsx" gives the folder "C:\r\s".
            string FolderStr = Path.GetFullPath(Path.Combine(m_WorkbookPath, @"..", "..", "..", ".."));
            DirectoryInfo Folder = Directory.GetParent(FolderStr);
            if (Folder == null)
                return "";
            // Uses Services\AppData under that folder when a Services folder exists there, and
            // otherwise a fixed bin\AppData path under the folder's parent.
            if (Directory.Exists(Path.Combine(Folder.FullName, "Services")))
            {
                return Path.Combine(Folder.FullName, "Services", "AppData");
            }
            else
            {
                if (Folder.Parent == null)
                    return "";
                return Path.Combine(Folder.Parent.FullName, "PelicanSimulationService", "bin", "AppData");
            }
        }
        protected static string GetAppDataFolder()
        {
            // The literal application name chooses the deep layout, and any other source uses a
            // Spreadsheet folder beside the workbook.
            if (m_ApplicationSorce  == "Pelican")
            {
                string FolderStr = Path.GetFullPath(Path.Combine(m_WorkbookPath, @"..", "..", "..", ".."));
                DirectoryInfo Folder = Directory.GetParent(FolderStr);
                if (Folder == null)
                    return "";
                return Path.Combine(Folder.FullName, "AppData", "QRA");
            }
            else
            {
                // GetParent of the full workbook file path gives the folder that holds the
                // workbook.
                string FolderStr = Path.GetFullPath(m_WorkbookPath);
                DirectoryInfo Folder = Directory.GetParent(FolderStr);
                if (Folder == null)
                    return "";
                return Path.Combine(Folder.FullName, "Spreadsheet");
            }
        }
    }

    /// <summary>
    /// Plain holder for one formula's reference, formula text, output size and whether it is an
    /// array formula.
    /// </summary>
    public class ScannedFormulaInfo
    {
        //references/params
        public int m_OutRows;
        public int m_OutCols;
        public bool m_IsArrayFormula;
        public string m_strRef = "";
        public string m_strFormula = "";
    }

}
