/*
 * Stores files in workbook cells as Base64 text and reads them back, using a hidden worksheet.
 * Saving encodes a file natively and splits the text into chunks of at most MAX_PART characters.
 * It writes the chunk count into a start cell and the chunks into the cells to its right. Loading
 * reads the count, joins that many text cells, and hands the string to a native decoder that
 * either writes a file or fills a native buffer. InitHiddenPage_ForDSN checks for the hidden
 * sheet, optionally creating it, and ExtractDSNFiles requires that sheet before running the shared
 * extraction.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class WorkbookHiddenPageDataForGUI : Local_CyvaTra
    {
        public static string MRDSN_SHEET_NAME1 = "ModelRiskDSN";
        private static int MAX_PART = 30000;

        public static bool InitHiddenPage_ForDSN(bool AutoCreate = false)
        {
            bool Found = true;

            try
            {
                // Looking up a missing sheet name throws, so the catch serves as the existence
                // test.
                string AA = SessionOptions.m_Workbook.Sheets[MRDSN_SHEET_NAME1].Name;
            }
            catch
            {
                Found = false;
            }

            if (!Found)
            {
                // Without AutoCreate, a missing sheet is reported and nothing is added.
                if (!AutoCreate) return false;

                try
                {
                    Worksheet MRDSN_worksheet1 = SessionOptions.m_Workbook.Worksheets.Add(MRDSN_SHEET_NAME1);
                    MRDSN_worksheet1.Visible = false;
                }
                catch
                {
                    return false;
                }
            }
            return true;
        }


        public static bool ExtractDSNFiles() //extracts the files stored in a (hidden) ModelRiskDSN worksheet
        {
            if (InitHiddenPage_ForDSN())
            {
                int nSavedFiles;
                // Only a core result of exactly 1 counts as success; the saved-file count is
                // discarded.
                return (1 == Local_CyvaTra.ExtractDSNFiles_Core(out nSavedFiles));
            }
            return false;
        }
        #region auxiliary routines
        public static bool LoadFileFromRow(string strStartCell, string OutputFile)
        {
            string Data = "";

            if (LoadStringFromRow(strStartCell, out Data))
            {
                // The native decoder signals success with 1; any other value is reported as false.
                return (1 == CYVATRA_DecodeBase64_To_TempFile_W(Data, OutputFile));
            }

            return false;
        }

        public static bool LoadDataFromRow(string strStartCell, IntPtr pData)
        {
            string Data = "";

            if (LoadStringFromRow(strStartCell, out Data))
            {
                return (1 == CYVATRA_DecodeBase64_To_StdVector(Data, pData));
            }

            return false;
        }

        private static bool LoadStringFromRow(string strStartCell, out string Data)
        {
            Data = "";

            int NumberOfCellsWithData = 0;

            DevExpress.Spreadsheet.CellRange range_StartCell = Utils.get_range(strStartCell);
            if (range_StartCell == null) return false;

            try
            {
                if (!range_StartCell.Value.IsNumeric) return false;
                // The start cell holds the chunk count. A non-numeric value fails, and a
                // fractional value is truncated.
                NumberOfCellsWithData = (int)range_StartCell.Value.NumericValue;

                // A count of zero or less succeeds with Data left as "", so callers pass an empty
                // string to the decoder.
                if (NumberOfCellsWithData <= 0) return true;

                for (int i = 0; i < NumberOfCellsWithData; i++)
                {
                    // Chunk i sits i+1 columns to the right of the start cell. Any non-text cell
                    // aborts the whole load.
                    CellRange CellWithData = range_StartCell.Offset(0, i + 1);
                    if (!CellWithData.Value.IsText) return false;
                    Data += CellWithData.Value.TextValue;
                }

            }
            catch
            {
                return false;
            }

            return true;
        }

        public static void SplitLargeData_To_Cells(ref List<string> chain, string sData)
        {
            // For example, 65,000 characters gives numphrases = 2, so two 30,000-character chunks
            // are added. The remainder of 5,000 then becomes a third chunk.
            int numphrases = (int)((double)sData.Length / (double)MAX_PART);
            for (int i = 0; i < numphrases; i++)
            {
                chain.Add(sData.Substring(i * MAX_PART, MAX_PART));
            }

            // A length that is an exact multiple of MAX_PART adds no remainder chunk, and an empty
            // string adds no chunks at all.
            int last_part_length = sData.Length % MAX_PART;
            if (last_part_length > 0)
                chain.Add(sData.Substring(numphrases * MAX_PART, last_part_length));
        }
        #endregion

        #region save file to row
        public static bool SaveFileToRow(string strStartCell, string FilePath) //base_64 code..
        {
            //read file and encode it
            IntPtr pDataStr = CYVATRA_EncodeBase64_From_File_W(FilePath);
            // A zero pointer means the native encoder could not read or encode the file.
            if (pDataStr == IntPtr.Zero) return false;

            //get as string
            string sData = CMRString.IntPtrToString(pDataStr);

            //split in chunks (because a cell can't have more than 32767 characters) and get the list of parts
            List<string> parts = new List<string>();
            SplitLargeData_To_Cells(ref parts, sData);
            int numparts = parts.Count;

            //Write number of parts as First item
            CellRange range_StartCell = Utils.get_range(strStartCell);
            try
            {
                // The count is written first because LoadStringFromRow reads exactly that many
                // cells. Older chunks further right are ignored. A null range throws here and is
                // caught as failure.
                range_StartCell.Value = numparts;

                for (int i = 0; i < numparts; i++)
                {
                    CellRange CellWithData = range_StartCell.Offset(0, i + 1);
                    CellWithData.Value = parts[i];
                }
            }
            catch
            {
                return false;
            }

            return true;
        }
        #endregion
    }
}
