/*
 * Exposes LantarioValidCorrmat, an array spreadsheet function that takes one square numeric matrix
 * and sets every diagonal entry to 1. For a 3x3 matrix those are flat indices 0, 4 and 8. It then
 * passes the matrix to the native LantarioValidCorrmat_Core export, which writes a same-sized
 * matrix into rc. That flat result is laid out row by row into a CellValue grid that fills the
 * calling range. The calling range must have the matrix's exact dimensions, because
 * GetOutputCellsCount supplies the output size that is checked.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra {
public class LantarioValidCorrmat : ICustomFunction {
    private readonly ParameterInfo[] functionParameters;
    /// <summary>
    /// The caller must allocate rc with rows*cols slots before the call, and a return of 1 means
    /// success.
    /// </summary>
    [DllImport(@"ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, EntryPoint = "LantarioValidCorrmat_Core")]
    public static extern byte LantarioValidCorrmat_Core(double[] rc, double[] Matrix, int rows, int cols, byte[] error_bufer = null);
    private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    private string functionName = "LantarioValidCorrmat";

    public LantarioValidCorrmat() {
        this.functionParameters = new ParameterInfo[] { new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) {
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
        System.Double[] Matrix;
        int Matrix_rows, Matrix_cols, Matrix_num;
        if (!CDigitsArray.InitArray(parameters[0], out Matrix, out Matrix_num, out Matrix_rows, out Matrix_cols, false))
            return "Error: Matrix must be a valid array!";

        // Run a few other standard checks on inputs
        if (Matrix_rows != Matrix_cols)
            return "Error: Matrix a must be square";
        // The formula's output range must match the input exactly. A 3x3 matrix entered over a 3x3
        // range passes, while the same matrix entered in a single cell fails.
        if (iNumOut_rows != Matrix_rows || iNumOut_cols != Matrix_cols)
            return "Error: input and output matrices must be of same size";
        // set the diagonals to ones
        for (int i = 0, loopTo = Matrix_rows - 1; i <= loopTo; i++)
            Matrix[i * Matrix_cols + i] = 1d;
        // rc has rows*rows slots, which equals rows*cols because the matrix was checked to be
        // square.
        System.Double[] rc = new System.Double[Matrix_rows * Matrix_rows];
        // Diagonal values the user entered have already been replaced by 1 at this point, so only
        // the off-diagonal entries reach the native code as given.
        if (LantarioValidCorrmat_Core(rc, Matrix, Matrix_rows, Matrix_cols, error_buffer) != 1)
            return Utils.ReturnErrorStr(ref error_buffer);
        // cnt walks rc in the same row-major order the diagonal indexing assumes, so rc[i*cols+j]
        // lands in v[i, j].
        DevExpress.Spreadsheet.CellValue[,] v = new DevExpress.Spreadsheet.CellValue[Matrix_rows, Matrix_cols];
        var cnt = 0;
        for (int i = 0, loopTo1 = Matrix_rows - 1; i <= loopTo1; i++) {
            for (int j = 0, loopTo2 = Matrix_cols - 1; j <= loopTo2; j++)
                v[i, j] = rc[cnt++];
        }

        // The two-dimensional CellValue array is returned as the function's array result, one
        // value per cell of the calling range.
        return v;
    }

    string IFunction.GetName(CultureInfo culture) {
        return this.functionName;
    }
}
}
