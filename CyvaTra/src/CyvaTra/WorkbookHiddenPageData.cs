/*
 * Keeps workbook-level data on hidden worksheets: one sheet for common options and one for DSN
 * data, each found by name and optionally created hidden. Files are stored in a row of cells as
 * Base64 text, encoded and decoded by the native core. The start cell holds the number of pieces
 * and the cells to its right hold the pieces, each at most MAX_PART characters long. Chart options
 * use F2 and embedded reports use F3 on the options sheet, with file paths built from the short
 * workbook name inside the simulations folder. DSN lists pass to and from the core through native
 * string arrays that are created and deleted around each exchange.
 */
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class WorkbookHiddenPageData : CyvaTra
    {
        public static string MROPTIONS_SHEET_NAME1 = "ModelRiskSYS1";
        /// <summary>
        /// Looking up the sheet by name throws when it does not exist, so the catch serves as the
        /// existence test. With AutoCreate the sheet is added and hidden. Returns true when the
        /// sheet exists afterwards, and false when it is missing and not created or when creating
        /// it throws.
        /// </summary>
        public static bool InitHiddenPage_ForCommonOptions(bool AutoCreate = false) {
            bool Res_GetSheetName = true;
            try {
                string DummyName = SessionOptions.m_Workbook.Sheets[MROPTIONS_SHEET_NAME1].Name;
            } catch{
                Res_GetSheetName = false;
            }

            if (!Res_GetSheetName) {
                if (AutoCreate) {
                    try {
                        SessionOptions.m_Workbook.Worksheets.Add(MROPTIONS_SHEET_NAME1).Visible = false;

                    } catch {
                        return false;
                    }
                } else {
                    return false;
                }
            }

            return true;
        }

        public static string MRDSN_SHEET_NAME1 = "ModelRiskDSN";
        /// <summary>
        /// Same probe-and-create logic as the options sheet, applied to the DSN sheet.
        /// </summary>
        public static bool InitHiddenPage_ForDSN(bool AutoCreate = false) {
            bool Res_GetSheetName = true;
            try {
                string DummyName = SessionOptions.m_Workbook.Sheets[MRDSN_SHEET_NAME1].Name;
            } catch {
                Res_GetSheetName = false;
            }

            if (!Res_GetSheetName) {
                if (AutoCreate) {
                    try {
                        SessionOptions.m_Workbook.Worksheets.Add(MRDSN_SHEET_NAME1).Visible = false;
                    } catch {
                        return false;
                    }
                } else {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Refuses to run unless the DSN sheet already exists, since it is not created here; a core
        /// return value of 1 means success.
        /// </summary>
        public static bool ExtractDSNFiles() {
            if (!InitHiddenPage_ForDSN(false)) {
                return false;
            }

            int n_FilesSaved;
            return (1 == ExtractDSNFiles_Core(out n_FilesSaved));
        }

        /// <summary>
        /// Both outputs stay null on failure. Names come back as wide strings and contents as ANSI
        /// strings, paired by index, so the two native arrays must have the same size. A null
        /// string pointer is stored as an empty string, and both native arrays are deleted on every
        /// path after they are created.
        /// </summary>
        public static bool DSNFilesRead(out List<string> FileNames, out List<string> FileData) {
            FileNames = null;
            FileData = null;

            IntPtr pCString_FileNames = CYVATRA_Create_CStringW_CArray();
            IntPtr pCString_FileText = CYVATRA_Create_CStringA_CArray();
            if (0 == CyvaTra_GetListDSNFiles(pCString_FileNames, pCString_FileText)) {
                CYVATRA_Delete_CStringW_CArray(pCString_FileNames);
                CYVATRA_Delete_CStringA_CArray(pCString_FileText);
                return false;
            }

            int CArray_nFileNames = CYVATRA_Double_CStringW_GetSize(pCString_FileNames);
            int CArray_nFileText = CYVATRA_Double_CStringA_GetSize(pCString_FileText);
            if (CArray_nFileNames != CArray_nFileText) {
                CYVATRA_Delete_CStringW_CArray(pCString_FileNames);
                CYVATRA_Delete_CStringA_CArray(pCString_FileText);
                return false;
            }

            FileNames = new List<string>();
            FileData = new List<string>();
            IntPtr pString, pData;
            int pStringLen;
            for (int i = 0; i < CArray_nFileNames; i++) {
                pString = CYVATRA_GetStringPtrFrom_CStringW_CArray(pCString_FileNames, i, out pStringLen);
                FileNames.Add(Marshal.PtrToStringUni(pString) ?? "");

                pData = CYVATRA_GetStringPtrFrom_CStringA_CArray(pCString_FileText, i, out pStringLen);
                FileData.Add(Marshal.PtrToStringAnsi(pData) ?? "");
            }

            CYVATRA_Delete_CStringW_CArray(pCString_FileNames);
            CYVATRA_Delete_CStringA_CArray(pCString_FileText);

            return true;
        }

        /// <summary>
        /// Fails before any native allocation when the two lists differ in length. Otherwise each
        /// name and its content are pushed at the same index, and the core writes the pairs into
        /// the workbook.
        /// </summary>
        public static bool DSNFilesSave(List<string> FileNames, List<string> FileData) {
            int FileNames_Count = FileNames.Count;
            int FileData_Count = FileData.Count;
            if (FileNames_Count != FileData_Count) {
                return false;
            }

            IntPtr pCString_FileNames = CYVATRA_Create_CStringW_CArray();
            IntPtr pCString_FileText = CYVATRA_Create_CStringA_CArray();

            for (int i = 0; i < FileNames_Count; i++) {
                CYVATRA_AddStringTo_CStringW_CArray(pCString_FileNames, FileNames[i]);
                CYVATRA_AddStringTo_CStringA_CArray(pCString_FileText, FileData[i]);
            }

            int n_DSNSaved = CyvaTra_SaveListDSNFilesToWorkbook(pCString_FileNames, pCString_FileText);

            CYVATRA_Delete_CStringW_CArray(pCString_FileNames);
            CYVATRA_Delete_CStringA_CArray(pCString_FileText);

            return true;
        }


        /// <summary>
        /// The options sheet counts as upgraded only when A1 holds a number whose integer part is
        /// positive. Text, an empty cell, or 0.5 (which truncates to 0) all give false.
        /// </summary>
        private static bool CheckHiddenPageIsUpgraded() {
            int nStructVersion;

            CellRange StrVersion = Utils.get_range(MROPTIONS_SHEET_NAME1 + "!" + "A1");
            if (StrVersion == null) {
                return false;
            }

            try {
                if (!StrVersion.Value.IsNumeric) {
                    return false;
                }
                nStructVersion = (int)StrVersion.Value.NumericValue;
            } catch {
                return false;
            }

            if (nStructVersion <= 0) {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reassembles the Base64 text stored in a row and has the core decode it into OutputFile;
        /// LoadDataFromRow decodes the same text into the native vector at pData instead.
        /// </summary>
        public static bool LoadFileFromRow(string strStartCell, string OutputFile) {
            string StringData = "";
            if (!LoadStringFromRow(strStartCell, out StringData)) {
                return false;
            }
            return (1 == CyvaTra.CYVATRA_DecodeBase64_To_TempFile_W(StringData, OutputFile));
        }
        public static bool LoadDataFromRow(string strStartCell, IntPtr pData) {
            string StringData = "";
            if (!LoadStringFromRow(strStartCell, out StringData)) {
                return false;
            }
            return (1 == CyvaTra.CYVATRA_DecodeBase64_To_StdVector(StringData, pData));
        }


        /// <summary>
        /// The start cell must be numeric, and a count of zero or less yields an empty string and
        /// true. Otherwise exactly that many cells to the right are read, and each must hold text:
        /// a count of 3 read from F2 concatenates G2, H2 and I2. Any exception is reported as
        /// false.
        /// </summary>
        private static bool LoadStringFromRow(string strStartCell, out string Data) {
            Data = "";

            int nPieces;

            CellRange StrLen = Utils.get_range(strStartCell);
            if (StrLen == null) {
                return false;
            }

            try {
                if (!StrLen.Value.IsNumeric) {
                    return false;
                }
                nPieces = (int)StrLen.Value.NumericValue;
                if (nPieces <= 0) {
                    return true;
                }

                for (int i = 0; i < nPieces; i++) {
                    CellRange StrPart = StrLen.Offset(0, i + 1);
                    if (!StrPart.Value.IsText) {
                        return false;
                    }

                    Data += StrPart.Value.TextValue;
                }
            } catch {
                return false;
            }

            return true;
        }
        /// <summary>
        /// Keeps each piece below the 32,767-character limit that spreadsheet cells place on text.
        /// </summary>
        static int MAX_PART = 30000;
        /// <summary>
        /// Pieces are appended to chain, which is not cleared first. For 65000 characters,
        /// piece_count is 2, giving pieces starting at 0 and 30000, and the leftover 5000 becomes a
        /// third piece starting at 60000. Exactly 60000 characters give two pieces, and an empty
        /// string adds none.
        /// </summary>
        public static void SplitLargeData_To_Cells(ref List<string> chain, string sData) {
            int piece_count = (int)(sData.Length / (double)MAX_PART);
            for (int i = 0; i < piece_count; i++) {
                chain.Add(sData.Substring(i * MAX_PART, MAX_PART));
            }
            int leftover = sData.Length % (MAX_PART);
            if (leftover > 0)
                chain.Add(sData.Substring(piece_count * MAX_PART, leftover));
        }

        public static bool SaveFileToRow(string strStartCell, string FilePath) {
            // The core encodes the file as Base64 and returns IntPtr.Zero when it cannot.
            IntPtr pData = CYVATRA_EncodeBase64_From_File_W(FilePath);
            if (pData == IntPtr.Zero) {
                return false;
            }
            string StringData = CMRString.IntPtrToString(pData);

            List<string> data_chain = new List<string>();
            SplitLargeData_To_Cells(ref data_chain, StringData);
            int pieces_count = data_chain.Count;


            try {
                CellRange StrLen = Utils.get_range(strStartCell);
                if (StrLen == null) {
                    return false;
                }
                // The piece count goes first so that LoadStringFromRow knows how many cells to
                // read; cells past that count are never read.
                StrLen.Value = pieces_count;

                for (int i = 0; i < pieces_count; i++) {
                    CellRange StrPart = StrLen.Offset(0, i + 1);
                    StrPart.Value = data_chain[i];
                }
            } catch {
                return false;
            }

            return true;
        }

        /// <summary>
        /// The path is the simulations folder joined with the short workbook name plus
        /// _PageOptions, so a workbook named Model uses Model_PageOptions.
        /// </summary>
        public static bool MakeChartOptionsFileName(out string ChartOptionsFile) {
            ChartOptionsFile = "";

            string WBName;
            if (!Utils.GetShortWorkbookName(out WBName)) return false;

            string AppSimBasePath = "";
            if (!Utils.GetSimulationsFolder(out AppSimBasePath)) return false;
            if (AppSimBasePath == null) return false;

            string SimulationFileName = WBName + "_PageOptions";
            ChartOptionsFile = Path.Combine(AppSimBasePath, SimulationFileName);
            return true;
        }


        /// <summary>
        /// Same pattern with the _StatisticsRanges suffix; LoadEmbeddedReports builds the identical
        /// path itself.
        /// </summary>
        public static bool MakeEmbeddedReportsFileName(out string EmbeddedReportsFileName) {
            EmbeddedReportsFileName = "";

            string WBName;
            if (!Utils.GetShortWorkbookName(out WBName)) return false;

            string AppSimBasePath = "";
            if (!Utils.GetSimulationsFolder(out AppSimBasePath)) return false;
            if (AppSimBasePath == null) return false;

            string SimulationFileName = WBName + "_StatisticsRanges";
            EmbeddedReportsFileName = Path.Combine(AppSimBasePath, SimulationFileName);
            return true;
        }


        public static bool LoadEmbeddedReports(out string EmbeddedReportsOptionsFilePath) {
            EmbeddedReportsOptionsFilePath = "";
            // Called without AutoCreate, so nothing is loaded when the options sheet is absent.
            if (!InitHiddenPage_ForCommonOptions()) {
                return false;
            }

            string WBName;
            if (!Utils.GetShortWorkbookName(out WBName)) return false;

            string AppSimBasePath = "";
            if (!Utils.GetSimulationsFolder(out AppSimBasePath)) return false;
            if (AppSimBasePath == null) return false;

            string SimulationFileName = WBName + "_StatisticsRanges";
            EmbeddedReportsOptionsFilePath = Path.Combine(AppSimBasePath, SimulationFileName);

            // Decoding targets the full path in the simulations folder, which the core is also
            // given.
            if (LoadFileFromRow(MROPTIONS_SHEET_NAME1 + "!F3", EmbeddedReportsOptionsFilePath)) {
                CyvaTra.RV_SetEmbeddedReportsOptionsFile(EmbeddedReportsOptionsFilePath);
            }

            return true;
        }

        public static bool SaveChartOptionsToWorkbook() {
            string ChartOptionsFile;
            if (!MakeChartOptionsFileName(out ChartOptionsFile)) {
                return false;
            }

            if (!File.Exists(ChartOptionsFile)) {
                return false;
            }

            CalculationMode OldCalcMode = SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode;
            // Calculation is set to manual while the pieces are written so that the writes do not
            // start recalculation. The old mode is restored only when it was changed.
            if (OldCalcMode != CalculationMode.Manual) SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = CalculationMode.Manual;
            bool bSave = SaveFileToRow(MROPTIONS_SHEET_NAME1 + "!F2", ChartOptionsFile);
            if (OldCalcMode != CalculationMode.Manual) SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = OldCalcMode;

            return bSave;
        }

        public static bool SaveChartOptionsToCustomXML() {
            string ChartOptionsFile;
            if (!MakeChartOptionsFileName(out ChartOptionsFile)) {
                return false;
            }

            if (!File.Exists(ChartOptionsFile)) {
                return false;
            }

            // Instead of cells, the file is stored in the workbook's custom XML under the Charts
            // key.
            return ModelRisk_CustomXMLStorage.SaveFile_toCustomXML(SessionOptions.m_Workbook, "Charts", ChartOptionsFile);
        }

        public static bool SaveEmbeddedReportsToWorkbook() {
            string EmbeddedReportsFile;
            if (!MakeEmbeddedReportsFileName(out EmbeddedReportsFile)) {
                return false;
            }

            if (!File.Exists(EmbeddedReportsFile)) {
                return false;
            }

            // Same manual-calculation wrapper as the chart options save, writing the embedded
            // reports file to F3.
            CalculationMode OldCalcMode = SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode;
            if (OldCalcMode != CalculationMode.Manual) SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = CalculationMode.Manual;
            bool bSave = SaveFileToRow(MROPTIONS_SHEET_NAME1 + "!F3", EmbeddedReportsFile);
            if (OldCalcMode != CalculationMode.Manual) SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = OldCalcMode;

            return bSave;
        }

        /// <summary>
        /// True only when the options sheet exists but its A1 does not hold a positive structure
        /// version; a missing sheet never needs upgrading.
        /// </summary>
        public static bool CheckHiddenPageNeedToUpgrade() {
            try {
                string DummyName = SessionOptions.m_Workbook.Sheets[MROPTIONS_SHEET_NAME1].Name;
            } catch {
                return false;
            }

            if (CheckHiddenPageIsUpgraded()) {
                return false;
            }

            return true;
        }

    }
}
