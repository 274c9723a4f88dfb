/*
 * Wraps the spreadsheet command factory so that the FileSave and FileSaveAs commands are built as
 * the custom save commands. Every other command id is passed to the wrapped service.
 */
using DevExpress.XtraSpreadsheet.Commands;
using DevExpress.XtraSpreadsheet.Services;

namespace CyvaTra
{
    public class CustomService : SpreadsheetCommandFactoryServiceWrapper
    {
        public CustomService(ISpreadsheetCommandFactoryService service) : base(service) { }


        /// <summary>
        /// This must be assigned before a save command is requested, because it is handed directly
        /// to the custom command constructors.
        /// </summary>
        public DevExpress.XtraSpreadsheet.SpreadsheetControl Control { get; set; }

        public override SpreadsheetCommand CreateCommand(SpreadsheetCommandId id)
        {
            if (id == SpreadsheetCommandId.FileSave)
            {
                return new CustomSaveCommand(Control);
            }
            if (id == SpreadsheetCommandId.FileSaveAs)
            {
                return new CustomSaveAsCommand(Control);
            }
            return base.CreateCommand(id);
        }


    }
}
