/*
 * Exposes LantarioSpearmanU, which reads and validates its two ranges the same way
 * LantarioSpearman does and returns the double produced by the native LantarioSpearmanU_Core
 * export. Its native call takes one extra argument, idTwister, which is fixed here at -1. A native
 * result other than 1 means failure. In that case the message left in the class's static error
 * buffer is returned as text.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
/// <summary>
/// Same as LantarioSpearman but marked volatile, so the engine recalculates it on every
/// recalculation, not only when its inputs change.
/// </summary>
public class LantarioSpearmanU : ICustomFunction {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// The contract matches LantarioSpearman_Core except for idTwister, an int that is passed
    /// straight through to the native code.
    /// </summary>
    [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioSpearmanU_Core")]
    public static extern byte LantarioSpearmanU_Core(out double rc, double[] x, double[] y, int w, int idTwister, byte[] error_bufer = null);
    /// <summary>
    /// Shared by all instances of this class; its size comes from Utils.ERROR_BUFFERS_SIZE.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioSpearmanU";

    public LantarioSpearmanU() {
        // Two required array arguments, with empty cells kept empty rather than read as zero.
        this.functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {
            ConvertEmptyValueToZero = false
        }, new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {
            ConvertEmptyValueToZero = false
        } };
    }

    public string Name {
        get {
            return this.functionName;
        }
    }

    ParameterInfo[] IFunction.Parameters {
        get {
            return this.functionParameters;
        }
    }

    ParameterType IFunction.ReturnType {
        get {
            return ParameterType.Array;
        }
    }

    /// <summary>
    /// Returning true makes the engine evaluate this function again on every recalculation.
    /// </summary>
    bool IFunction.Volatile {
        get {
            return true;
        }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
        int iNumOut_rows = 0, iNumOut_cols = 0, iNumOut;
        iNumOut = Utils.GetOutputCellsCount(out iNumOut_rows, out iNumOut_cols, ref context);
        System.Double[] known_ys;
        int known_ys_rows, known_ys_cols, known_ys_num;
        // A range that InitArray rejects stops evaluation with a text error naming that argument.
        if (!CDigitsArray.InitArray(parameters[0], out known_ys, out known_ys_num, out known_ys_rows, out known_ys_cols, false))
            return "Error: {known_ys} is not valid";
        System.Double[] known_xs;
        int known_xs_rows, known_xs_cols, known_xs_num;
        if (!CDigitsArray.InitArray(parameters[1], out known_xs, out known_xs_num, out known_xs_rows, out known_xs_cols, false))
            return "Error: {known_xs} is not valid";

        // Run a few other standard checks on inputs
        if (known_xs_cols != known_ys_cols)
            return "Error: The width of known_xs and known_ys must be equal";
        if (known_xs_rows != known_ys_rows)
            return "Error: The height of known_xs and known_ys must be equal";
        // Because widths and heights already match, pairs of 1xN or Nx1 ranges pass, while a range
        // with more than one row and more than one column is rejected.
        if (known_ys_cols > 1 && known_ys_rows > 1)
            return "Error: known_ys values must be in single row or column";
        if (known_xs_cols > 1 && known_xs_rows > 1)
            return "Error: known_xs values must be in single row or column";

        System.Double result;
        // known_ys fills the native x slot and known_xs fills y, and -1 goes in as idTwister. The
        // count comes from known_ys because both ranges now share one shape.
        if (LantarioSpearmanU_Core(out result, known_ys, known_xs, known_ys_num, -1, error_buffer) != 1)
            return Utils.ReturnErrorStr(ref error_buffer);
        return result;
    }

    string IFunction.GetName(CultureInfo culture) {
        return this.functionName;
    }
}
}
