/*
 * Replaces the spreadsheet control's Save command. Chart options are written into the shared
 * workbook's custom XML while calculation is set to manual. Unlike Save As, automatic calculation
 * is restored before the base save runs, so the file is written with automatic mode set.
 */
using DevExpress.Spreadsheet;
using DevExpress.Skins;
using DevExpress.XtraEditors;
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;
using System.Security.Cryptography;
using Microsoft.Office.Interop.Excel;
using Sheet = DevExpress.Spreadsheet.Sheet;
using Directory = System.IO.Directory;
using Workbook = DevExpress.Spreadsheet.Workbook;
using Path = System.IO.Path;
using File = System.IO.File;

namespace CyvaTra
{
    public class CustomSaveCommand : SaveDocumentCommand
    {

        public CustomSaveCommand(DevExpress.XtraSpreadsheet.ISpreadsheetControl control) : base(control)
        {
        }
        protected override void ExecuteCore()
        {
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Manual;

            WorkbookHiddenPageData.SaveChartOptionsToCustomXML();

            // Automatic mode is restored here, before the base save, so the saved file records
            // automatic calculation.
            SessionOptions.m_Workbook.DocumentSettings.Calculation.Mode = DevExpress.Spreadsheet.CalculationMode.Automatic;

            base.ExecuteCore();
        }
    }
}
