/*
 * Opens an OpenXML workbook for editing and walks its structure to test whether it can be read.
 * ReadFunctionsTest strips the FileSharing elements from the workbook root and enumerates the
 * worksheet parts without further work, reporting only whether an exception occurred. RunTest1
 * does the same stripping, maps each worksheet part back to its Sheet entry through its
 * relationship id, and visits every cell that carries a non-empty formula. When opening or reading
 * fails with an error whose message mentions "malformed", RunTest1 passes the path to UriFixer and
 * retries itself once.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using DocumentFormat.OpenXml.Packaging;
using DocumentFormat.OpenXml.Spreadsheet;


namespace XLReaderLib
{
    public class XLReaderTest
    {
        public static bool ReadFunctionsTest(string WorkbookPath)
        {
            try
            {
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(WorkbookPath, true))
                {
                    WorkbookPart workbookPart = doc.WorkbookPart;
                    var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();


                    // Removing FileSharing drops the workbook's file-sharing settings from the
                    // in-memory workbook element.
                    foreach (var el in doc.WorkbookPart.RootElement.Elements<FileSharing>())
                    {
                        el.Remove();
                    }


                    foreach (WorksheetPart worksheetPart in workbookPart.WorksheetParts)
                    {
                    } // foreach (WorksheetPart worksheetPart ...
                }

                // True means only that the file opened and was walked without throwing.
                return true;
            }
            catch
            {
                // Every exception, whatever its cause, is reported as false with no repair
                // attempt.
                return false;
            }
        }

        public static bool RunTest1(string WorkbookPath, bool bMalformedURIFixed = false)
        {
            bool malformedURI = false;
            try
            {
                using (SpreadsheetDocument doc = SpreadsheetDocument.Open(WorkbookPath, true))
                {
                    WorkbookPart workbookPart = doc.WorkbookPart;
                    var sheets = workbookPart.Workbook.Sheets.Cast<Sheet>().ToList();


                    foreach (var el in doc.WorkbookPart.RootElement.Elements<FileSharing>())
                    {
                        el.Remove();
                    }


                    foreach (WorksheetPart worksheetPart in workbookPart.WorksheetParts)
                    {
                        // get the relationshipID of the worksheet to extract its name
                        string partRelationshipId = doc.WorkbookPart.GetIdOfPart(worksheetPart);
                        // Sheets are matched to parts by relationship id because the worksheet
                        // part itself carries no sheet name, and a part with no matching Sheet
                        // ends the whole test with false.
                        Sheet sheet = sheets.FirstOrDefault(s => s.Id == partRelationshipId);
                        if (sheet == null)
                        {
                            return false;
                        }


                        foreach (SheetData sheetData in worksheetPart.Worksheet.Elements<SheetData>())
                        {
                            foreach (Row row in sheetData.Elements<Row>())
                            {
                                foreach (Cell cell in row.Elements<Cell>())
                                {
                                    if ((cell.CellFormula != null) && (cell.CellFormula.Text.Length > 0))
                                    {
                                        string cellRef;
                                        // FormulaType is optional in the markup, so a missing
                                        // value means a normal formula. For an array formula the
                                        // Reference attribute gives the whole spanned range, such
                                        // as A1:B3, rather than the single cell that holds it.
                                        bool bArrayFormula = cell.CellFormula.FormulaType != null ? cell.CellFormula.FormulaType == CellFormulaValues.Array : false;
                                        if (bArrayFormula)
                                        {
                                            cellRef = cell.CellFormula.Reference;
                                        }
                                        else
                                            cellRef = cell.CellReference;
                                    }
                                }
                            } //foreach (Row row ...
                        } // foreach (SheetData sheetData ...
                    } // foreach (WorksheetPart worksheetPart ...
                }
            }
            catch (System.IO.FileNotFoundException fnfEx)
            {
                // A missing file never reaches the malformed check and simply returns false.
                return false;
            }
            catch(Exception ex)
            {
                // Detection depends on the exception text containing the lowercase word
                // "malformed", and any other message leads to false.
                if(ex.Message != null)
                    malformedURI = ex.Message.IndexOf("malformed") > -1;                
                // Document is corrupted due to malformed URI part
                if(malformedURI && !bMalformedURIFixed)
                {
                    // try to fix it and then try again
                    try
                    {
                        UriFixer.FixSpreadsheetsMalformedURI(WorkbookPath);
                    }
                    catch
                    {
                        return false;
                    }
                    // The retry passes true, so if the repaired file still fails with a malformed
                    // message, the second call returns false instead of recursing again.
                    return RunTest1(WorkbookPath, true);
                }

                return false;
            }  

            return true;        
        }
    }
}
