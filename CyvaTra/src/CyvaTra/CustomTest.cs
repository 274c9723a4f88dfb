/*
 * Fills the shared workbook with test sheets for the add-in distribution functions, one sheet per
 * declared distribution. For each distribution that has a fit, a distribution formula is evaluated
 * 100 times and the results go into column A. A fit formula over A1:A100 is then written at B2.
 * The static sample buffer is shared by all runs.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Utils;
using DevExpress.XtraSpreadsheet;
using System;
using System.Linq;

namespace CyvaTra
{
    class CustomTest
    {
        public static readonly int m_DistributionValsCount = 100;
        /// <summary>
        /// Reused on every run and overwritten for each distribution, so it holds only the most
        /// recent sheet's samples.
        /// </summary>
        public static ParameterValue[] m_DistributionVals = new ParameterValue[m_DistributionValsCount];

        /// <summary>
        /// Visits every distribution in declaration order and adds a worksheet whenever the index
        /// reaches the current sheet count. Distributions without a fit still get a named sheet but
        /// no formulas.
        /// </summary>
        public static void RunFitPTest(ref SpreadsheetControl ctrl)
        {
            int DistributionsCount = DistrDecls.distrs.Count();
            for (int i = 0; i < DistributionsCount; i++)
            {
                if (i >= SessionOptions.m_Workbook.Sheets.Count())
                {
                    SessionOptions.m_Workbook.Worksheets.Add();
                }

                string SheetName = DistrDecls.distrs[i].name;
                if (!DistrDecls.distrs[i].HaveFit)
                    SheetName += "(noFit)";
                // Names the workbook's last sheet. When a sheet was just added for index i, that
                // sheet is the new one.
                SessionOptions.m_Workbook.Worksheets[SessionOptions.m_Workbook.Sheets.Count() - 1].Name = SheetName;

                if (!DistrDecls.distrs[i].HaveFit)
                    continue;

                GenerateDistributionResults(i, MakeDistributionFormula(i));
                GenerateFitPResult(i, MakeFitPFormula(i));
            }
        }
        /// <summary>
        /// Builds output for only one distribution: the first fitted one that comes after the one
        /// named "LantarioZTBetaGeometric". Every earlier distribution still gets a sheet, and the
        /// method returns after that single distribution.
        /// </summary>
        public static void RunFitObjectsTest(ref SpreadsheetControl ctrl)
        {
            int DistributionsCount = DistrDecls.distrs.Count();
            bool firstFound = false;
            for (int i = 0; i < DistributionsCount; i++)
            {
                if (i >= SessionOptions.m_Workbook.Sheets.Count())
                {
                    SessionOptions.m_Workbook.Worksheets.Add();
                }

                string SheetName = DistrDecls.distrs[i].name;
                if (!DistrDecls.distrs[i].HaveFit)
                    SheetName += "(noFit)";
                SessionOptions.m_Workbook.Worksheets[SessionOptions.m_Workbook.Sheets.Count() - 1].Name = SheetName;

                if (!DistrDecls.distrs[i].HaveFit)
                    continue;

                if (DistrDecls.distrs[i].name == "LantarioZTBetaGeometric")
                {
                    firstFound = true;
                    continue;
                }

                if (!firstFound)
                    continue;

                GenerateDistributionResults(i, MakeDistributionFormula(i));
                GenerateFitObjectResult(i, MakeFitObjectFormula(i));
                return;
            }
        }

        private static string MakeDistributionFormula(int i)
        {
            // For example, a distribution with name "Norm" and values "0,1" produces
            // "=_xll.Norm(0,1)".
            return String.Format("=_xll.{0}({1})", DistrDecls.distrs[i].name, DistrDecls.distrs[i].values);
        }
        private static void GenerateDistributionResults(int i, string Expression)
        {
            FormulaEngine fEngine = SessionOptions.m_Workbook.FormulaEngine;
            ExpressionContext cntx;

            Worksheet shSheet = (Worksheet)SessionOptions.m_Workbook.Sheets[i];
            // The evaluation context is placed to the right of the sheet's used range, so it falls
            // outside the cells being filled in column A.
            int nColumn = shSheet.GetUsedRange().RightColumnIndex + 1;
            cntx = new ExpressionContext(nColumn + 1, 1, shSheet);

            for (int j = 0; j < m_DistributionValsCount; j++)
            {
                // The same expression is evaluated once per row. Text results are stored as text
                // and all others as numbers in A1 through A100.
                m_DistributionVals[j] = fEngine.Evaluate(Expression, cntx);

                if (m_DistributionVals[j].IsText)
                    shSheet.Cells["A" + (j + 1).ToString()].Value = m_DistributionVals[j].TextValue;
                else
                    shSheet.Cells["A" + (j + 1).ToString()].Value = m_DistributionVals[j].NumericValue;
            }
        }
        private static string MakeFitPFormula(int i)
        {
            // With 100 samples and name "Norm", this produces "=_xll.NormFitP(A1:A100)".
            return String.Format("=_xll.{0}FitP(A1:A{1})", DistrDecls.distrs[i].name, m_DistributionValsCount);
        }
        private static string MakeFitObjectFormula(int i)
        {
            return String.Format("=_xll.{0}FitObject(A1:A{1})", DistrDecls.distrs[i].name, m_DistributionValsCount);
        }
        private static void GenerateFitPResult(int i, string Expression)
        {
            Worksheet shSheet = (Worksheet)SessionOptions.m_Workbook.Sheets[i];
            if (DistrDecls.distrs[i].count == 1)
                shSheet.Cells["B2"].Formula = Expression;
            else
            {
                // Each fitted parameter gets its own row starting at B2. For example, a count of 3
                // produces the range B2:B4, filled as one array formula.
                string rng = String.Format("B2:B{0}", 2 + DistrDecls.distrs[i].count - 1);
                shSheet.Range[rng].ArrayFormula = Expression;
            }
        }
        private static void GenerateFitObjectResult(int i, string Expression)
        {
            Worksheet shSheet = (Worksheet)SessionOptions.m_Workbook.Sheets[i];
            // A fit object is written as a single-cell formula, whatever the parameter count.
            shSheet.Cells["B2"].Formula = Expression;
        }
    }

}
