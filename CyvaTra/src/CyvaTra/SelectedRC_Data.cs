using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Tells ModelRisk_StandAlone.dll which cells are selected, so its dialogs open on them
    /// (imported with "using static CyvaTra.SelectedRC_Data" in FormMain.RibbonCommands.cs).
    /// </summary>
    public static class SelectedRC_Data
    {
        [DllImport("ModelRisk_StandAlone.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void CYVATRA_OnSheetSelectionChanged(string strSelection);
    }
}
