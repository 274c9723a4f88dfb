/*
 * Exposes a two-argument spreadsheet function that reads two numeric ranges and checks that they
 * have the same shape and that each lies in one row or one column. It then hands them to the
 * native LantarioSpearman_Core export and returns the single double it writes. The native call
 * signals success with a byte of 1. Any other value means it has left a message in the shared
 * error buffer, which Utils.ReturnErrorStr turns into the returned text.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
public class LantarioSpearman : ICustomFunction {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Native entry point: it fills rc, takes w as the number of values per array, and its return
    /// value is compared with 1 to decide success.
    /// </summary>
    [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioSpearman_Core")]
    public static extern byte LantarioSpearman_Core(out double rc, double[] x, double[] y, int w, byte[] error_bufer = null);
    /// <summary>
    /// Static, so one buffer is shared by every instance of this class and reused by each native
    /// call.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioSpearman";

    public LantarioSpearman() {
        // Both arguments are required arrays, and setting ConvertEmptyValueToZero to false stops
        // the engine from turning empty cells into zeros before InitArray sees them.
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
    /// Not volatile, so the engine recomputes this only when an input range changes.
    /// </summary>
    bool IFunction.Volatile {
        get {
            return false;
        }
    }

    ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context) {
        int iNumOut_rows = 0, iNumOut_cols = 0, iNumOut;
        iNumOut = Utils.GetOutputCellsCount(out iNumOut_rows, out iNumOut_cols, ref context);
        System.Double[] known_ys;
        int known_ys_rows, known_ys_cols, known_ys_num;
        // The first argument becomes known_ys, and any range InitArray rejects ends the evaluation
        // with a text error.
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
        // With equal dimensions already enforced, a 1x5 range paired with a 1x5 range passes. A
        // 5x1 range paired with a 1x5 range fails the width check, and two 2x3 ranges fail here.
        if (known_ys_cols > 1 && known_ys_rows > 1)
            return "Error: known_ys values must be in single row or column";
        if (known_xs_cols > 1 && known_xs_rows > 1)
            return "Error: known_xs values must be in single row or column";

        System.Double result;
        // known_ys fills the native x slot and known_xs fills y. The checks above give both ranges
        // the same rows and columns, so known_ys_num serves as the count for both.
        if (LantarioSpearman_Core(out result, known_ys, known_xs, known_ys_num, error_buffer) != 1)
            return Utils.ReturnErrorStr(ref error_buffer);

        return result;
    }

    string IFunction.GetName(CultureInfo culture) {
        return this.functionName;
    }
}
}
