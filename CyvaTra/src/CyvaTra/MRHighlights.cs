/*
 * Defines two custom spreadsheet functions used for highlighting. MRHighlightCells reports whether
 * the cell in its first argument lies inside the range in its third argument on the same sheet.
 * MRHighlightsCategories classifies a cell's formula through HighlightCategories and returns the
 * category as a number. Both catch every exception and return false or 0 instead of a spreadsheet
 * error.
 */
#pragma warning disable IDE1006 // Naming Styles

using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra.Highlight;

namespace CyvaTra
{
    public class MRHighlightCells : ICustomFunction
    {
        private readonly string functionName = "MRHighlightCells";

        private readonly ParameterInfo[] functionParameters;

        public MRHighlightCells()
        {
            // Evaluate needs all three arguments supplied: the calling cell, an optional array,
            // and the range to test.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Reference),
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional),
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional),
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }
        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }
        /// <summary>
        /// Not volatile, so the engine recalculates it only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            try
            {
                // A call with fewer than three arguments yields false rather than an error.
                if (parameters == null || parameters.Count < 3)
                    return false;

                if (!parameters[0].IsRange || !parameters[2].IsRange)
                    return false;

                CellRange cell = parameters[0].RangeValue; // This is the cell running the formula
                CellRange rng = parameters[2].RangeValue;  // This is the range to be checked against
                if (cell == null || rng == null)
                    return false;

                // Ranges on different sheets never match, even when the row and column would.
                if (cell.Worksheet != rng.Worksheet)
                    return false;

                // Only the top-left cell of the first argument is tested. For example, C5 (row 4,
                // column 2, zero-based) against B2:D10 (rows 1 to 9, columns 1 to 3) gives true.
                int row = cell.TopRowIndex;
                int col = cell.LeftColumnIndex;

                return (row >= rng.TopRowIndex) && (row <= rng.BottomRowIndex) && (col >= rng.LeftColumnIndex) && (col <= rng.RightColumnIndex);
            }
            catch
            {
                return false;
            }
        }
    }

    public class MRHighlightsCategories : ICustomFunction
    {
        private readonly string functionName = "MRHighlightsCategories";

        private readonly ParameterInfo[] functionParameters;

        public MRHighlightsCategories()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional),
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            try
            {
                Cell targetCell = ResolveTargetCell(parameters, context);
                // With no resolvable cell, the result is 0.
                if (targetCell == null)
                    return 0.0;

                string formula = targetCell.Formula;
                HighlightCategoryId category = HighlightCategories.ClassifyFormula(formula);
                // The enum's numeric value is returned as a double, so formulas can compare it
                // directly.
                return (double)category;
            }
            catch
            {
                return 0.0;
            }
        }

        /// <summary>
        /// An explicit range argument takes priority. Without one, the cell evaluating the function
        /// is used.
        /// </summary>
        private static Cell ResolveTargetCell(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Preferred mode: MRHighlightsCategories(overlay_cell) evaluates the
            // overlay cell's own formula and returns its highlight category.
            if (parameters != null &&
                parameters.Count > 0 &&
                parameters[0].IsRange)
            {
                CellRange target = parameters[0].RangeValue;
                if (target != null)
                    return target.Worksheet[target.TopRowIndex, target.LeftColumnIndex];
            }

            // Backward-compatible mode: MRHighlightsCategories() with no argument
            // evaluates the cell in which the custom function itself is written.
            try
            {
                // Any failure reading the context gives null, which Evaluate turns into 0.
                return context.Sheet[context.Row, context.Column];
            }
            catch
            {
                return null;
            }
        }
    }
}
