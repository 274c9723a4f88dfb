using System;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Formulas;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Evaluates formula text with the session workbook's formula engine, at the cell of the
    /// function that asks for it.
    /// </summary>
    public class ExpressionEvaluator
    {
        /// <summary>
        /// pContext is a GCHandle to the caller's EvaluationContext (IntPtr.Zero for none). The
        /// expression is evaluated at that cell; without a context, at A1 of the first sheet. The
        /// result comes back as text, and any failure as an empty string, so it never throws.
        /// </summary>
        public static string EvaluatorString_Safe(string Expression, IntPtr pContext)
        {
            try
            {
                IWorkbook wb = SessionOptions.m_Workbook;
                if (wb == null || string.IsNullOrEmpty(Expression))
                    return "";

                Worksheet sheet = wb.Worksheets[0];
                int row = 0, col = 0;
                if (pContext != IntPtr.Zero)
                {
                    EvaluationContext context = GCHandle.FromIntPtr(pContext).Target as EvaluationContext;
                    if (context != null)
                    {
                        sheet = context.Sheet;
                        row = context.Row;
                        col = context.Column;
                    }
                }

                string formula = Expression.TrimStart().StartsWith("=") ? Expression : "=" + Expression;
                ParameterValue value = wb.FormulaEngine.Evaluate(formula, new ExpressionContext(col, row, sheet));

                string str = "";
                if (value == null || !Utils.coerce_to_string(value, ref str))
                    return "";
                return str;
            }
            catch
            {
                return "";
            }
        }
    }
}
