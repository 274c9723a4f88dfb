/*
 * Collects P/Invoke declarations for ModelRisk_StandAlone.dll, each a parameterless void entry
 * point using the StdCall convention, so nothing is passed in or returned to managed code. The
 * class holds no state, and the shared DllName constant binds every import to the same library.
 */
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Help, product information, support, related software and interface language of
    /// ModelRisk_StandAlone.dll (imported with "using static CyvaTra.ModelRiskInfo" in FormMain.RibbonCommands.cs).
    /// </summary>
    public static class ModelRiskInfo
    {
        /// <summary>
        /// Changing this one constant retargets all sixteen imports. The library is loaded on the
        /// first call to any of them, so a missing DLL surfaces then as a DllNotFoundException.
        /// </summary>
        const string DllName = "ModelRisk_StandAlone.dll";

        /// <summary>
        /// No EntryPoint is set, so each export is found by the method's own name; renaming a
        /// method breaks that lookup at its first call with an EntryPointNotFoundException.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowHelp();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowAboutDlg();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void ShowExampleModels();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioCheckForUpdate();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioShowMRVideos();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioShowMRPapers();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioShowMRELearning();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioShowMRSupport();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void SupportReportBug();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void SupportGetLicense();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void SupportNeedConsultancy();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioMRRelatedSoftTamara();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioMRRelatedSoftPelican();
        /// <summary>
        /// The three language switches take no argument, so each selects its interface language
        /// entirely on the native side.
        /// </summary>
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRChangeUILang_Eng();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRChangeUILang_French();
        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        public static extern void MRChangeUILang_Rus();
    }
}
