using CyvaTra;
using DevExpress.Spreadsheet;
using Xunit;

namespace CyvaTra.Tests
{
    public class NativeTests
    {
        // An Object function writes its arguments back as text through the native number
        // formatter: shortest form, no trailing zeros.
        [Fact]
        public void NormalObject_FormatsItsNumbersThroughTheNativeHelper()
        {
            var book = new Workbook();
            SessionOptions.Init(book);
            Worksheet ws = book.Worksheets[0];
            ws.Cells["A1"].Formula = "=LantarioNormalObject(2,0.125)";
            book.Calculate();

            Assert.Equal("LantarioNormal(2" + Utils.list_delimiter + "0.125)", ws.Cells["A1"].Value.TextValue);
        }

        // A Prob function asks the engine, which is not here: its refusal text is the cell's value.
        [Fact]
        public void NormalProb_ReturnsTheEngineRefusal()
        {
            var book = new Workbook();
            SessionOptions.Init(book);
            Worksheet ws = book.Worksheets[0];
            ws.Cells["A1"].Formula = "=LantarioNormalProb(1,0,1)";
            book.Calculate();

            Assert.Equal("native engine not available", ws.Cells["A1"].Value.TextValue);
        }
    }
}
