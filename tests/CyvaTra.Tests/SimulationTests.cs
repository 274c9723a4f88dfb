using System;
using CyvaTra;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Xunit;

namespace CyvaTra.Tests
{
    public class SimulationTests
    {
        // The registration the main window makes at start (SessionOptions.Init) adds every
        // function class the registrator lists.
        [Fact]
        public void Init_RegistersEveryFunctionOfTheRegistrator()
        {
            var book = new Workbook();
            Assert.True(SessionOptions.Init(book));

            foreach (Type t in LantarioFunctionsRegistrator.m_allFunctions)
            {
                string name = ((IFunction)Activator.CreateInstance(t)).Name;
                Assert.True(book.Functions.GlobalCustomFunctions.Contains(name), name);
            }
        }

        // The bootstrap functions check their own arguments before the engine is asked; with valid
        // arguments the engine stand-in's refusal is the cell's text.
        [Fact]
        public void NBootPercentile_ChecksThePercentileThenAsksTheEngine()
        {
            var book = new Workbook();
            SessionOptions.Init(book);
            Worksheet ws = book.Worksheets[0];
            ws.Cells["A1"].Formula = "=LantarioNBootPercentile({1,2,3,4},1.5)";
            ws.Cells["A2"].Formula = "=LantarioNBootPercentile({1,2,3,4},0.5)";
            ws.Cells["A3"].Formula = "=LantarioNBootPaired({1,2,3},{1,2})";
            book.Calculate();

            Assert.Equal("Error: percentile must be in [0, 1]", ws.Cells["A1"].Value.TextValue);
            Assert.Contains("native engine not available", ws.Cells["A2"].Value.TextValue);
            Assert.Equal("Error: output CellRange must have 2 columns", ws.Cells["A3"].Value.TextValue);
        }
    }
}
