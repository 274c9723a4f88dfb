/*
 * Tests a workbook whose custom functions are registered through SessionOptions.Init by comparing
 * it with direct function calls, saving and reloading it, and feeding it bad formulas. Each test
 * builds its own model with BuildModel, which fills B1:B3, writes formulas into A1:A3 and
 * calculates once, so the tests share no state. The round-trip test saves an xlsx to the temp
 * folder, reloads it into a fresh workbook, compares each cell, then edits an input and
 * recalculates.
 */
using System;
using System.Collections.Generic;
using System.IO;
using CyvaTra;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using Xunit;

namespace CyvaTra.Tests
{
    public class SpreadsheetTests
    {
        // A workbook whose functions are registered the way the program registers them (SessionOptions.Init),
        // with formulas calling a 002 function, plain arithmetic on a cell, and a 002 function reading a range.
        private static IWorkbook BuildModel()
        {
            IWorkbook book = new Workbook();
            Assert.True(SessionOptions.Init(book));
            Worksheet sheet = book.Worksheets[0];
            sheet.Cells["B1"].Value = 3;
            sheet.Cells["B2"].Value = 4;
            sheet.Cells["B3"].Value = 5;
            sheet.Cells["A1"].Formula = "=LantarioNormalObject(0,1)";
            sheet.Cells["A2"].Formula = "=B1*2+1";
            sheet.Cells["A3"].Formula = "=LantarioDataRowCount(B1:B3)";
            book.Calculate();
            return book;
        }

        [Fact]
        public void Calculate_GivesWhatTheRegisteredFunctionsReturn()
        {
            IWorkbook book = BuildModel();
            Worksheet sheet = book.Worksheets[0];

            IFunction normal = new LantarioNormalObject();
            // Calling the function directly with a null context gives the text the sheet cell must
            // show, so the test needs no hard-coded value.
            ParameterValue expected = normal.Evaluate(new List<ParameterValue> { 0.0, 1.0 }, null);
            Assert.True(expected.IsText);
            Assert.Equal(expected.TextValue, sheet.Cells["A1"].Value.TextValue);
            // B1 is 3, so 3*2+1 gives 7.
            Assert.Equal(7, sheet.Cells["A2"].Value.NumericValue);
            // B1:B3 holds three rows.
            Assert.Equal(3, sheet.Cells["A3"].Value.NumericValue);
        }

        [Fact]
        public void SaveAndLoad_KeepFormulasAndValues()
        {
            IWorkbook book = BuildModel();
            // The GUID in the name keeps runs from sharing or overwriting a file.
            string path = Path.Combine(Path.GetTempPath(), "spreadsheet_test_" + Guid.NewGuid().ToString("N") + ".xlsx");
            try
            {
                book.SaveDocument(path);
                IWorkbook loaded = new Workbook();
                Assert.True(loaded.LoadDocument(path, DocumentFormat.Xlsx));

                foreach (string cell in new[] { "A1", "A2", "A3", "B1" })
                {
                    CellRange before = book.Worksheets[0].Cells[cell], after = loaded.Worksheets[0].Cells[cell];
                    Assert.Equal(before.Formula, after.Formula);
                    Assert.Equal(before.Value, after.Value);
                }
                // With B1 changed to 10, recalculating must give 10*2+1 = 21, which shows the
                // loaded formula still works and is not just a stored value.
                loaded.Worksheets[0].Cells["B1"].Value = 10;
                loaded.Calculate();
                Assert.Equal(21, loaded.Worksheets[0].Cells["A2"].Value.NumericValue);
            }
            finally
            {
                // In finally, so the temp file is removed even when an assertion fails.
                File.Delete(path);
            }
        }

        [Fact]
        public void BadFormula_GivesAnErrorValue()
        {
            IWorkbook book = BuildModel();
            Worksheet sheet = book.Worksheets[0];
            // The missing closing parenthesis only needs to give some error, so no error code is
            // checked.
            sheet.Cells["C1"].Formula = "=LantarioNormalObject(0,";
            sheet.Cells["C2"].Formula = "=NoSuchFunction(1)";
            sheet.Cells["C3"].Formula = "=B1/0";

            book.Calculate();

            Assert.True(sheet.Cells["C1"].Value.IsError);
            Assert.Equal("#NAME?", sheet.Cells["C2"].Value.ToString());
            Assert.Equal("#DIV/0!", sheet.Cells["C3"].Value.ToString());
        }
    }
}
