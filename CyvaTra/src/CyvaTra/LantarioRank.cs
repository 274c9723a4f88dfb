using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// Fills its output range with the rank of each data value, in ascending order unless
    /// Descending is TRUE; the output range must have as many cells as the data.
    /// </summary>
    public class LantarioRank : ICustomFunction, IFunction
    {
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
};
        string functionName = "LantarioRank";
        public LantarioRank()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rows, cols;
            int out_cells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            double[] data;
            int data_len;
            if (!CDigitsArray.InitArray(parameters[0], out data, out data_len, false))
                return Utils.ReturnErrorStr("Error: {data} must be a valid array!");

            // Every data value gets exactly one rank, so the output range must have the same
            // number of cells.
            if (out_cells != data_len) return "Error: input and output arrays must contain same number of elemens";

            bool descending = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref descending))
                    return "Error: Descending must be TRUE or FALSE (1 or 0)";
            }

            double[] rc = new double[out_cells];
            byte success = CyvaTra.LantarioRank_Core(rc, out_cells, data, descending ? 1 : 0);
            if (success != 1) { return "Error: invalid parameters"; }

            CellValue[,] returnValue = new CellValue[rows, cols];
            int cpt = 0;
            for (int j = 0; j < rows; j++)
                for (int k = 0; k < cols; k++)
                    returnValue[j, k] = rc[cpt++];
            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
