using System.Globalization;
using CyvaTra;
using DevExpress.Spreadsheet;
using Xunit;

namespace CyvaTra.Tests
{
    // The spreadsheet functions of the library as the program registers them (SessionOptions.Init),
    // calculated in a stand-in workbook. The native engine stand-in refuses every statistical
    // call, so a call that passes the function's own checks shows the engine's message.
    public class FunctionsTests
    {
        private const string EngineRefusal = "native engine not available";

        private static Worksheet Calculate(string[,] cells)
        {
            var book = new Workbook();
            SessionOptions.Init(book);
            Worksheet ws = book.Worksheets[0];
            for (int i = 0; i < cells.GetLength(0); i++)
            {
                double number;
                if (cells[i, 1].StartsWith("="))
                    ws.Cells[cells[i, 0]].Formula = cells[i, 1];
                else if (double.TryParse(cells[i, 1], NumberStyles.Float, CultureInfo.InvariantCulture, out number))
                    ws.Cells[cells[i, 0]].Value = number;
                else
                    ws.Cells[cells[i, 0]].Value = cells[i, 1];
            }
            book.Calculate();
            return ws;
        }

        private static string Text(Worksheet ws, string cell)
        {
            return ws.Cells[cell].Value.TextValue;
        }

        // Object: the distribution text, with its bound and shift options written back as functions
        // after the empty U argument of the distribution call.
        [Fact]
        public void NormalObject_GivesTheDistributionTextWithItsOptions()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioNormalObject(0,1)" },
                { "A2", "=LantarioNormalObject(0,1,LantarioPBounds(0.1,0.9),LantarioShift(5))" },
                { "A3", "=LantarioNormalObject(0,1,LantarioPBounds(0.1,0.9),LantarioXBounds(-1,1))" },
                { "A4", "=LantarioNormalObject(,1)" },
            });

            Assert.Equal("LantarioNormal(0,1)", Text(ws, "A1"));
            Assert.Equal("LantarioNormal(0,1,,LantarioPBounds(0.1,0.9),LantarioShift(5))", Text(ws, "A2"));
            Assert.Equal("Error: Duplicating bounds is not allowed", Text(ws, "A3"));
            Assert.Equal("Error: mu is not valid", Text(ws, "A4"));
        }

        // Prob: each argument is checked in turn before the engine is asked; x must be one row or
        // column (CDigitsArray.InitSingleDimArray).
        [Fact]
        public void NormalProb_ChecksItsArgumentsBeforeTheEngine()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioNormalProb(1,0,1)" },
                { "A2", "=LantarioNormalProb(,0,1)" },
                { "A3", "=LantarioNormalProb({1,2;3,4},0,1)" },
                { "A4", "=LantarioNormalProb(1,0,\"s\")" },
                { "A5", "=LantarioNormalProb(1,0,1,2)" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
            Assert.Equal("Error: x is not valid", Text(ws, "A2"));
            Assert.Equal("Error: x is not valid", Text(ws, "A3"));
            Assert.Equal("Error: sigma is not valid", Text(ws, "A4"));
            Assert.Equal("Error: Cumulative is not valid", Text(ws, "A5"));
        }

        // U: a distribution that allows no truncation refuses bounds, but still takes a shift.
        [Fact]
        public void PolyaU_RefusesBoundsButTakesAShift()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioPolyaU(2,0.5,0.3,LantarioXBounds(0,5))" },
                { "A2", "=LantarioPolyaU(2,0.5,0.3,LantarioShift(1))" },
            });

            Assert.Equal("Error: Truncations are not allowed for this distribution", Text(ws, "A1"));
            Assert.Contains(EngineRefusal, Text(ws, "A2"));
        }

        // Fit: the data range is read into numbers through CDigitsArray; text in it, or a block of
        // several rows and columns, is refused before the engine is asked.
        [Fact]
        public void NormalFit_ReadsItsDataThroughCDigitsArray()
        {
            Worksheet ws = Calculate(new[,] {
                { "B1", "1" }, { "B2", "2.5" }, { "B3", "4" },
                { "C1", "1" }, { "C2", "abc" }, { "C3", "4" },
                { "A1", "=LantarioNormalFit(B1:B3)" },
                { "A2", "=LantarioNormalFit(C1:C3)" },
                { "A3", "=LantarioNormalFit(B1:C3)" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
            Assert.Equal("Error: data must be a valid array!", Text(ws, "A2"));
            Assert.Equal("Error: data must be a valid array!", Text(ws, "A3"));
        }

        // An array constant's empty text element counts as missing, like an empty cell
        // (Utils.coerce_to_array with data_len), so the data reach the engine.
        [Fact]
        public void NormalFit_TakesAnEmptyTextElementOfAnArrayAsMissing()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioNormalFit({1,\"\",3})" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
        }

        // Combined: the names argument is optional; without it any number of distributions is
        // taken, and the checks pass on to the engine (or build the object text).
        [Fact]
        public void Combined_TakesThreeDistributionsWithoutNames()
        {
            Worksheet ws = Calculate(new[,] {
                { "B1", "=LantarioNormalObject(0,1)" },
                { "B2", "=LantarioNormalObject(1,1)" },
                { "B3", "=LantarioNormalObject(2,1)" },
                { "A1", "=LantarioCombined(B1:B3,{0.2;0.3;0.5})" },
                { "A2", "=LantarioCombinedObject(B1:B3,{0.2;0.3;0.5})" },
                { "A3", "=LantarioCombinedProb(1,B1:B3,{0.2;0.3;0.5})" },
                { "A4", "=LantarioCombinedProb10(1,B1:B3,{0.2;0.3;0.5})" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
            Assert.StartsWith("LantarioCombined(", Text(ws, "A2"));
            Assert.Contains(EngineRefusal, Text(ws, "A3"));
            Assert.Contains(EngineRefusal, Text(ws, "A4"));
        }

        // Array functions: the calling range may have another shape than the data (a column of
        // data shown as a row, data wider than tall), and each cumulative count agrees with its
        // bin label (a value equal to the edge counts, as in LantarioFrequency's ">=" top bin).
        [Fact]
        public void ArrayFunctions_FillRangesOfAnotherShape()
        {
            var book = new Workbook();
            SessionOptions.Init(book);
            Worksheet ws = book.Worksheets[0];
            for (int i = 0; i < 6; i++) ws.Cells[i, 7].Value = i + 1;
            ws.Cells["J1"].Value = 1; ws.Cells["K1"].Value = 2; ws.Cells["L1"].Value = 3;
            ws.Cells["J2"].Value = 4; ws.Cells["K2"].Value = 5; ws.Cells["L2"].Value = 7;
            ws.Range["A1:E1"].ArrayFormula = "=LantarioRollingStats(H1:H6,\"Mean\")";
            ws.Range["A3:D6"].ArrayFormula = "=LantarioDataRawMoments(J1:L2)";
            ws.Range["A8:B9"].ArrayFormula = "=LantarioFrequencyCumulD(H1:H3,{2})";
            book.Calculate();

            Assert.Equal(1.0, ws.Cells["A1"].Value.NumericValue);
            Assert.Equal(3.0, ws.Cells["E1"].Value.NumericValue);
            Assert.Equal("Raw1", Text(ws, "A3"));
            Assert.Equal("Raw4", Text(ws, "A6"));
            Assert.Equal(3, ws.Cells["A9"].Value.NumericValue);
            Assert.Equal(">=2", Text(ws, "B8"));
            Assert.Equal(2, ws.Cells["B9"].Value.NumericValue);
        }

        // Multivariate time series: leaving out the optional trailing forecast-periods argument
        // keeps the calling range's size; APARCH's fourth argument is the initial value.
        [Fact]
        public void TimeMulti_WithoutForecastPeriodsUseTheCallingRange()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioTimeMultiGBM({0.1,0.2},{1,0;0,1},,{1,2})" },
                { "A2", "=LantarioTimeMultiAR1({0.1,0.2},{0.5,0;0,0.5},{1,0;0,1},{1,2},,{1,2})" },
                { "A3", "=LantarioTimeMultiMA1Fit({1,2;3,4;5,6})" },
                { "A4", "=LantarioTimeAPARCHFit({1;2;3},,,0.5)" },
            });

            Assert.Equal("Error: Number of output columns must be equal to covariance matrix size", Text(ws, "A1"));
            Assert.Equal("Error: Number of output columns must be equal to covariance matrix size", Text(ws, "A2"));
            Assert.Equal("Error: Number of output columns must be equal to number of historical series", Text(ws, "A3"));
            Assert.Contains(EngineRefusal, Text(ws, "A4"));
        }

        // LantarioSixSigmaDefectPPM's fourth argument is the simulation ID; LantarioDescription
        // reads the formula of the cell its argument refers to (the engine stand-in describes none).
        [Fact]
        public void SixSigmaDefectPPM_ReadsTheSimulationId_Description_ReadsTheReferencedFormula()
        {
            Worksheet ws = Calculate(new[,] {
                { "B1", "=LantarioNormal(0,1)" },
                { "A1", "=LantarioSixSigmaDefectPPM(1,0,2,0)" },
                { "A2", "=LantarioDescription(B1)" },
            });

            Assert.Equal("Error: Simulation ID must be a valid integer >0", Text(ws, "A1"));
            Assert.DoesNotContain("Error", Text(ws, "A2"));
        }

        // Time series: the forecast-periods argument sets the length of the series, so the time
        // stamps must match it rather than the one calling cell; a period count below 1 is refused.
        [Fact]
        public void TimeGBM_TakesItsLengthFromTheForecastPeriods()
        {
            Worksheet ws = Calculate(new[,] {
                { "A1", "=LantarioTimeGBM(0.1,0.2,100,{1,2,3},,3)" },
                { "A2", "=LantarioTimeGBM(0.1,0.2,100,{1,2,3})" },
                { "A3", "=LantarioTimeGBM(0.1,0.2,100,,,0)" },
                { "A4", "=LantarioTimeGBM(,0.2,100)" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
            Assert.Equal("Error: {Time Stamps} array size must be equal to output array size", Text(ws, "A2"));
            Assert.Equal("Error: Forecast periods must be an integer >= 1", Text(ws, "A3"));
            Assert.Equal("Error: Mu is missing", Text(ws, "A4"));
        }

        // A fixed frequency may stand in a cell, as the Tranche function also takes it; blank cells at
        // the end of a GBM fit's data range are left out, not read as zeros.
        [Fact]
        public void AggregateMC_TakesAFixedFrequencyFromACell_GBMFit_LeavesOutBlankCells()
        {
            Worksheet ws = Calculate(new[,] {
                { "E1", "1.1" }, { "E2", "1.2" }, { "E3", "1.3" },
                { "F1", "10" }, { "F2", "LantarioNormal(0,1)" },
                { "A1", "=LantarioAggregateMC(F1,F2)" },
                { "A2", "=LantarioTimeGBMFit(E1:E5)" },
                { "A3", "=LantarioTimeGBMFit(G1:G3)" },
            });

            Assert.Contains(EngineRefusal, Text(ws, "A1"));
            Assert.Contains(EngineRefusal, Text(ws, "A2"));
            Assert.Equal("Error: All elements in source data array are empty", Text(ws, "A3"));
        }

        // Distribution dialogs: the Lantario calls of a formula, nested ones too, with their
        // arguments split at the top level only; an edited call is written back in place.
        [Fact]
        public void ParsedFormula_FindsNestedCallsAndWritesAnEditBack()
        {
            var formula = new UserInterface.ParsedFormula();
            Assert.True(formula.Parse("=2*LantarioNormal(0,{1,2},,LantarioPBounds(0.1,0.9))+1"));
            Assert.Equal(2, formula.GetFunctionsCount());
            Assert.True(formula.GetFunction(0, out UserInterface.ParsedFunction normal));
            Assert.Equal(new[] { "0", "{1,2}", "", "LantarioPBounds(0.1,0.9)" }, normal.m_Parameters);
            Assert.True(formula.GetFunction(1, out UserInterface.ParsedFunction bounds));
            Assert.Equal("LantarioPBounds", bounds.m_strName);

            Assert.True(formula.UpdateFunction(1, "LantarioPBounds", new[] { "0.2", "0.8" }));
            Assert.Equal("=2*LantarioNormal(0,{1,2},,LantarioPBounds(0.2,0.8))+1", formula.GetFormula());
            Assert.False(formula.Parse("=LantarioNormal(0,1"));
        }
    }
}
