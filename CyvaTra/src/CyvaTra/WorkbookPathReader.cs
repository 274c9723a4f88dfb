/*
 * Registers a callback through which the native core asks for the current workbook's path.
 */
using System;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class WorkbookPathReader
    {
        [UnmanagedFunctionPointer(CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public delegate int CallbackWorkbookPath(IntPtr pCString, string WbName);

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.StdCall)]
        public static extern void LantarioSetWorkbookPathHandler(CallbackWorkbookPath fnc);

        /// <summary>
        /// Held in a field so the delegate passed to native code stays reachable while this object
        /// lives.
        /// </summary>
        public CallbackWorkbookPath m_InstanceCallback = ReadWorkbookPath;

        public WorkbookPathReader() {
            LantarioSetWorkbookPathHandler(m_InstanceCallback);
        }

        /// <summary>
        /// Returns 0 when no workbook is open; otherwise writes the workbook's Path into the native
        /// string and returns 1.
        /// </summary>
        public static int ReadWorkbookPath(IntPtr pCString, string WbName) {
            if (SessionOptions.m_Workbook == null) return 0;
            CMRString.SetCStringValue_LIBCore(pCString, SessionOptions.m_Workbook.Path);
            return 1;
        }

    }
}
