/*
 * Exposes LantarioThielU, a two-range spreadsheet function that reads both arguments as numeric
 * arrays and returns the single double produced by the native LantarioThielU_Core export. Each
 * array is passed with its own element count. No shape or size checks are made on the C# side, so
 * ranges of different lengths or layouts reach the native call unchanged. A native return other
 * than 1 makes the function return the message left in the shared static error buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
public class LantarioThielU : ICustomFunction {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// Each array arrives with its own length, n1 for x and n2 for y, and the byte returned is
    /// compared with 1 to decide success.
    /// </summary>
    [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioThielU_Core")]
    public static extern byte LantarioThielU_Core(out double rc, double[] x, int n1, double[] y, int n2, byte[] error_bufer = null);
    /// <summary>
    /// Static buffer shared by every instance of this class and written by the native call.
    /// </summary>
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioThielU";

    public LantarioThielU() {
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
        // The first argument is read as known_ys, and a rejected range ends evaluation with a text
        // error.
        if (!CDigitsArray.InitArray(parameters[0], out known_ys, out known_ys_num, out known_ys_rows, out known_ys_cols, false))
            return "Error: {known_ys} is not valid";
        System.Double[] known_xs;
        int known_xs_rows, known_xs_cols, known_xs_num;
        if (!CDigitsArray.InitArray(parameters[1], out known_xs, out known_xs_num, out known_xs_rows, out known_xs_cols, false))
            return "Error: {known_xs} is not valid";

        System.Double result;
        // known_ys and its count go in as x and n1, and known_xs and its count go in as y and n2.
        // For example, a 10-cell range and a 12-cell range arrive as n1=10 and n2=12.
        if (LantarioThielU_Core(out result, known_ys, known_ys_num, known_xs, known_xs_num, error_buffer) != 1)
            return Utils.ReturnErrorStr(ref error_buffer);

        return result;
    }

    string IFunction.GetName(CultureInfo culture) {
        return this.functionName;
    }
}
}
