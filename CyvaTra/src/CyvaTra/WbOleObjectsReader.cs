/*
 * Opens a workbook in a separate Excel instance through COM interop and looks for a hidden options
 * sheet with embedded OLE objects. For each of two named objects, it copies the object to the
 * clipboard, has the native library write the clipboard contents to a file, and registers that
 * file's path with the native library. GetChartsData runs the whole sequence: it opens the file,
 * finds the sheet and its OLE collection, calls both readers, then closes without saving and
 * releases the COM objects. Each object's Copy must come directly before the native clipboard
 * dump.
 */
using System;
using Excel = Microsoft.Office.Interop.Excel;

using System.Runtime.InteropServices;

namespace CyvaTra
{
    class WbOleObjectsReader
    {
        /// <summary>
        /// The result is treated as success whenever it is nonzero; the file is then expected at
        /// FolderName combined with pszFileName.
        /// </summary>
        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int CYVATRA_CopyNativeClipboardData_ToFile(string FolderName, string pszFileName, int bUseNormalSize = 0);

        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_SetChartOptionFile(string ChartOptionsFile);

        [DllImport("ModelRisk_StandAlone.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern void RV_SetEmbeddedReportsOptionsFile(string EmbeddedReportsOptionsFile);

        /// <summary>
        /// These are the names of the hidden sheet and of the two OLE objects looked up in it.
        /// </summary>
        private static string MROPTIONS_SHEET_NAME1 = "ModelRiskSYS1";
        private static string PAGEOPTIONS_OLEOBJ_NAME = "PAGEOPTIONS";
        private static string STATRANGES_OLEOBJ_NAME = "STATRANGES";

        /// <summary>
        /// Returns false only if Excel cannot be started or the file cannot be opened. A missing
        /// sheet or missing objects still return true, with the output paths left as "".
        /// </summary>
        public static bool GetChartsData(string thisFileName, out string ChartOptionFile, out string EmbeddedReportsOptionsFile)
        {
            ChartOptionFile = "";
            EmbeddedReportsOptionsFile = "";

            Excel.Application thisApplication = null;
            Excel.Workbook thisWb;

            try
            {
                // Each call starts its own Excel process, which must be quit and released on every
                // exit path.
                thisApplication = new Excel.ApplicationClass();
                thisWb = thisApplication.Workbooks.Open(thisFileName, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing, Type.Missing);
            }
            catch
            {
                // If Open throws after Excel has started, the process is shut down here so it does
                // not linger.
                if (thisApplication != null)
                {
                    try { thisApplication.Quit(); } catch { }
                    Marshal.ReleaseComObject(thisApplication);
                }
                return false;
            }

            Excel.Worksheet modelRisk_OLE_storage = null;
            try
            {
                // Indexing by a sheet name that does not exist throws; the catch leaves the
                // variable null, so both readers are skipped.
                modelRisk_OLE_storage = (Excel.Worksheet)thisWb.Worksheets[MROPTIONS_SHEET_NAME1];
            }
            catch { }

            Excel.OLEObjects ole_objects = null;

            if (modelRisk_OLE_storage != null)
            {
                try
                {
                    // Passing Type.Missing returns the whole OLEObjects collection rather than one
                    // item.
                    ole_objects = (Excel.OLEObjects)modelRisk_OLE_storage.OLEObjects(Type.Missing);
                }
                catch { }
            }

            if (ole_objects != null)
            {
                ReadSimpleChartsOptions(thisFileName, ref ole_objects, out ChartOptionFile);
                ReadEmbeddedReportsOptions(thisFileName, ref ole_objects, out EmbeddedReportsOptionsFile);
            }

            try
            {
                // Turning off alerts stops Close and Quit from showing dialogs that would block
                // automation.
                thisApplication.Application.DisplayAlerts = false;
                // Closes without saving, since the workbook is only read.
                thisWb.Close(false, Type.Missing, false);
                thisApplication.Quit();
            }
            catch { }

            // Releasing the runtime callable wrappers after Quit lets the Excel process exit.
            Marshal.ReleaseComObject(thisWb);
            Marshal.ReleaseComObject(thisApplication);

            return true;
        }

        private static void ReadSimpleChartsOptions(string thisFileName, ref Excel.OLEObjects ole_objects, out string ChartOptionFile)
        {
            ChartOptionFile = "";

            Excel.OLEObject PageOptionsOleObject;

            try
            {
                // Copy places the object on the clipboard. The native call below reads whatever
                // the clipboard holds, so nothing may use the clipboard in between. A missing
                // object throws and leaves the path empty.
                PageOptionsOleObject = (Excel.OLEObject)ole_objects.Item(PAGEOPTIONS_OLEOBJ_NAME);
                PageOptionsOleObject.Copy();
            }
            catch
            {
                return;
            }

            // For example, a file named Model.xlsx produces "Model.xlsx_Extended_PageOptions" in
            // the simulation folder.
            string strName = System.IO.Path.GetFileName(thisFileName);
            string strFileName = strName + "_Extended_PageOptions";
            string strFolderName = Local_Utils.GetSimulationFolder();

            if (CYVATRA_CopyNativeClipboardData_ToFile(strFolderName, strFileName) != 0)
            {
                ChartOptionFile = System.IO.Path.Combine(strFolderName, strFileName);
                // The path is reported to the native library only when the dump succeeded.
                RV_SetChartOptionFile(ChartOptionFile);
            }
        }

        private static void ReadEmbeddedReportsOptions(string thisFileName, ref Excel.OLEObjects ole_objects, out string EmbeddedReportsOptionsFile)
        {
            EmbeddedReportsOptionsFile = "";

            Excel.OLEObject StatRangesOleObject;

            try
            {
                StatRangesOleObject = (Excel.OLEObject)ole_objects.Item(STATRANGES_OLEOBJ_NAME);
                StatRangesOleObject.Copy();
            }
            catch
            {
                return;
            }

            string strName = System.IO.Path.GetFileName(thisFileName);
            string strFileName = strName + "_StatisticsRanges";
            // Statistics ranges go to the system temp folder, while page options go to the
            // simulation folder.
            string strFolderName = System.IO.Path.GetTempPath();

            if (CYVATRA_CopyNativeClipboardData_ToFile(strFolderName, strFileName) != 0)
            {
                EmbeddedReportsOptionsFile = System.IO.Path.Combine(strFolderName, strFileName);
                RV_SetEmbeddedReportsOptionsFile(EmbeddedReportsOptionsFile);
            }
        }

    }
}
