/*
 * Replaces the spreadsheet control's Save As command. The shared workbook is switched to manual
 * calculation, and chart options are written into its custom XML. The base save-as then runs, and
 * automatic calculation is turned back on once it returns.
 */
using DevExpress.Spreadsheet;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using System.Security.Cryptography;
using Microsoft.Office.Interop.Excel;
using Sheet = DevExpress.Spreadsheet.Sheet;
using Directory = System.IO.Directory;
using Workbook = DevExpress.Spreadsheet.Workbook;
using Path = System.IO.Path;
using File = System.IO.File;

namespace CyvaTra
{
    public class CustomSaveAsCommand : SaveDocumentAsCommand
    {

        public CustomSaveAsCommand(DevExpress.XtraSpreadsheet.ISpreadsheetControl control) : base(control)
        {
        }
        public override void Execute()
        {
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Manual;

            WorkbookHiddenPageData.SaveChartOptionsToCustomXML();

            base.Execute();

            // Recalculation resumes only after the save-as dialog and the file write have both
            // completed.
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Automatic;
        }
    }
}
