/*
 * Checks that a start vector, a square matrix and a number T have matching shapes, then passes
 * them to the native LantarioMarkovSample_Core, which fills one value per matrix dimension.
 * DevExpress reads the name, the three required parameters and the array return type from the
 * IFunction members, then calls Evaluate. Evaluate reads the caller's output size only to decide
 * whether the result is laid out as a column or a row. Errors come back either as validation
 * strings or as text read from a static error buffer that every call shares.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioMarkovSample : ICustomFunction
    {
        /// <summary>
        /// Shared by every instance and call. The native routine writes its error text here, and
        /// Utils.ReturnErrorStr reads it back when the routine returns 0.
        /// </summary>
        static private byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native entry point. The caller allocates rc with one slot per matrix dimension and the
        /// routine fills it. Evaluate treats a return of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioMarkovSample_Core(double[] rc, double[] StartVector, int StartVector_rows, int StartVector_cols, double[] Matrix, int Matrix_rows, int Matrix_cols, double T, int idTwister = -1, byte[] error_bufer = null);

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioMarkovSample";

        public LantarioMarkovSample()
        {
            functionParameters = new ParameterInfo[] {
                //0 StartVector
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},

                //1 Matrix
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero = false},

                //2 = T,'
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Required){ConvertEmptyValueToZero = false}

            };
        }


        public string Name
        {
            get
            {
                return functionName;
            }
        }
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }
        /// <summary>
        /// A volatile function is recalculated on every spreadsheet recalculation, not only when
        /// its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // The result length comes from the matrix size, so of these values only the comparison
            // of OutputRows with OutputCols matters below.
            int OutputRows = 1;
            int OutputCols = 1;
            int outCount = Utils.GetOutputCellsCount(out OutputRows, out OutputCols, ref context);

            //Load StartVector array:
            double[] StartVector;
            int StartVector_len, StartVector_rows, StartVector_cols;
            // If the load fails, the function returns a plain error string instead of an array.
            if (!CDigitsArray.InitArray(parameters[0], out StartVector, out StartVector_len, out StartVector_rows, out StartVector_cols, false))
            {
                return "Error: StartVector must be a valid array";
            }

            //Load Matrix array:
            double[] Matrix;
            int Matrix_len, Matrix_rows, Matrix_cols;
            if (!CDigitsArray.InitArray(parameters[1], out Matrix, out Matrix_len, out Matrix_rows, out Matrix_cols, false))
            {
                return "Error: Matrix must be a valid array";
            }
            //Load T ................................

            double T = 0;

            // A missing T and a non-numeric T get different messages, so the missing check has to
            // run first.
            if (Utils.param_is_missing(parameters[2]))
                return "Error: T is not defined";
            else if (!Utils.coerce_to_double(parameters[2], ref T))
                return "Error: T must be a value";

            //---------------------------------------------


            int i = Matrix_cols;
            int j = Matrix_rows;
            int P_rows = StartVector_rows;
            int P_cols = StartVector_cols;
            // The matrix must be square: a 3 by 3 range passes and a 3 by 4 range stops here.
            if (i != j)
                return "Error: The width of the Matrix must be equal to its height";
            int P_m = i;
            // A 2 by 2 StartVector is rejected here even though it holds four values.
            if (!(P_rows == 1 || P_cols == 1))
                return "Error: StartVector values must be in single row or column";

            // The element count must equal the matrix size. With a 3 by 3 matrix, a 1 by 3 or 3 by
            // 1 vector passes and a 1 by 4 vector fails.
            if (!(P_rows * P_cols == P_m))
            {
                return "Error: The width of the StartVector must be equal to the width of the Matrix";
            }

            //---------------------------------------------
            int err;
            // There is one output value per matrix dimension, so a 3 by 3 matrix gives three
            // values.
            double[] rc = new double[P_m];

            // Passes -1 for idTwister, the same value the declaration uses as its default.
            err = LantarioMarkovSample_Core(rc, StartVector, StartVector_rows, StartVector_cols, Matrix, Matrix_rows, Matrix_cols, T, -1, error_buffer);

            // A tall caller range, such as 3 rows by 1 column, gets a column. A square or wide
            // range, including a single cell, gets a row.
            if (err == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if (OutputRows > OutputCols)
            {
                //rotate the array for the new values to be in column
                CellValue[,] rc_rotated = new CellValue[P_m, 1];
                // Values are copied one by one into CellValue because the function returns a
                // two-dimensional cell array.
                for (i = 0; i < P_m; i++) rc_rotated[i, 0] = rc[i];
                return rc_rotated;
            }
            else
            {
                CellValue[,] rc_cur = new CellValue[1, P_m];
                for (i = 0; i < P_m; i++) rc_cur[0, i] = rc[i];
                return rc_cur;
            }

        }//Evaluate

        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
