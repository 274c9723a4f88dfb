/*
 * Registers a managed callback with the native library so native code can ask for the current
 * workbook's folder. Constructing an instance performs the registration. The callback writes
 * SessionOptions.m_Workbook.Path into the native string it receives and returns 1.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace CyvaTra
{
    public class WorkbookPathReaderGUI
    {
        [UnmanagedFunctionPointerAttribute(CallingConvention.StdCall, CharSet = CharSet.Unicode)]
        public delegate int CallbackWorkbookPath(IntPtr pCString, string WbName);
        /// <summary>
        /// The delegate lives in an instance field so it stays reachable while native code holds
        /// its function pointer. If this instance is collected, later native calls would hit a
        /// released thunk.
        /// </summary>
        public CallbackWorkbookPath m_InstanceCallback = new CallbackWorkbookPath(ReadWorkbookPath);

        [DllImport("ModelRisk_StandAlone.dll", EntryPoint = "LantarioSetWorkbookPathHandler", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioSetWorkbookPathHandler(CallbackWorkbookPath fnc);

        public WorkbookPathReaderGUI()
        {
            LantarioSetWorkbookPathHandler(m_InstanceCallback);
        }

        public static int ReadWorkbookPath(IntPtr pCString, string WbName)
        {
            // WbName is ignored; the path of the session workbook is always returned.
            CMRString.SetCStringValue_LIBCore(pCString, SessionOptions.m_Workbook.Path);
            return 1;
        }
    }
}
