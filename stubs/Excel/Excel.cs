// Stand-in for Microsoft.Office.Interop.Excel: Excel is a host program reached through COM, and it isn't here.
// Only the members WbOleObjectsReader calls are declared; creating the application fails as it does
// where Excel isn't installed.
using System.Runtime.InteropServices;

namespace Microsoft.Office.Interop.Excel
{
    public interface Application
    {
        Application Application { get; }
        Workbooks Workbooks { get; }
        bool DisplayAlerts { get; set; }
        void Quit();
    }

    public class ApplicationClass : Application
    {
        // REGDB_E_CLASSNOTREG, the error COM gives when the class isn't registered.
        public ApplicationClass()
        {
            throw new COMException("Microsoft Excel is not available on this machine.", unchecked((int)0x80040154));
        }

        public Application Application => this;
        public Workbooks Workbooks => null;
        public bool DisplayAlerts { get; set; }
        public void Quit() { }
    }

    public interface Workbooks
    {
        Workbook Open(string Filename, object UpdateLinks, object ReadOnly, object Format, object Password,
            object WriteResPassword, object IgnoreReadOnlyRecommended, object Origin, object Delimiter,
            object Editable, object Notify, object Converter, object AddToMru, object Local, object CorruptLoad);
    }

    public interface Workbook
    {
        Sheets Worksheets { get; }
        void Close(object SaveChanges, object Filename, object RouteWorkbook);
    }

    public interface Sheets
    {
        object this[object Index] { get; }
    }

    public interface Worksheet
    {
        object OLEObjects(object Index);
    }

    public interface OLEObjects
    {
        object Item(object Index);
    }

    public interface OLEObject
    {
        object Copy();
    }
}
