/*
 * Fills a single row or column of spreadsheet cells with values from a native routine, using
 * arguments n and beta, an optional T (default 1), an optional Log10 flag, and an argument at
 * index 4 handled by Utils.ApplyForecastPeriods. Evaluate sizes the output from the calling range
 * and lets that helper adjust it. It then validates the inputs and has the native code fill a
 * buffer of the chosen length. The buffer is copied down the first column or along the first row.
 * Native failures come back as text read from a static error buffer shared by every call.
 */
namespace CyvaTra
{
    using DevExpress.Spreadsheet.Functions;
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Runtime.InteropServices;

    public class LantarioTimeYule : ICustomFunction
    {
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeYule_Core([In] [Out] double[] rc, int rc_len, double n, double beta, double t, int bLog10, int idTwister = -1,[In, Out] byte[] error_bufer=null);

        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioTimeYule";
        /// <summary>
        /// Static, so every instance and call shares it. The native call writes into it and
        /// ReturnErrorStr reads it immediately after, so those two steps must stay together.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioTimeYule()
        {
            functionParameters = new[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        #region IFunction Members
        public string Name
        {
            get { return functionName; }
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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            // Volatile: it is re-evaluated on every recalculation and calls the native routine
            // again even when no argument has changed.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Get size of output range
            int rows = 1;
            int cols = 1;
            // The out parameters replace the initial 1s with the dimensions of the range the
            // formula occupies.
            int vector_out = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // Set orientation of function over output array
            string resulto = "";
            // Parameter index 4 may reshape rows and cols; on false, resulto already holds the text
            // to return.
            if (!Utils.ApplyForecastPeriods(parameters, 4, ref rows, ref cols, ref resulto))
                return resulto;

            int idelta_col = 0;
            int idelta_row = 0;
            int isize;
            // Tall or square ranges are filled down the first column and wide ones along the first
            // row. A 5x2 range gives isize 5 down column 0, and a 1x4 range gives isize 4 along
            // row 0. A 3x3 range fills only column 0, leaving the other cells unassigned.
            if (rows >= cols)
            {
                isize = rows;
                idelta_row = 1;
            }
            else
            {
                isize = cols;
                idelta_col = 1;
            }

            // Validate parameters
            double n = 0;
            // n and beta are required, and a missing value gets a different message from a
            // non-numeric one.
            if (Utils.param_is_missing(parameters[0])) return "Error: n is missing"; else if (!Utils.coerce_to_double(parameters[0], ref n)) return "Error: n must be a value";

            double beta = 0;
            if (Utils.param_is_missing(parameters[1])) return "Error: beta is missing"; else if (!Utils.coerce_to_double(parameters[1], ref beta)) return "Error: beta must be a value";

            // T stays 1 when the slot is absent or empty.
            double t = 1;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2])) if (!Utils.coerce_to_double(parameters[2], ref t)) return "Error: T must be a value";
            }

            bool logarithmic = false;
            // Unlike the other slots, this one is read without a missing check, so
            // GetDefaultArgBool determines how an empty cell is treated. With only three
            // arguments, logarithmic stays false.
            if (parameters.Count > 3) if (!Utils.GetDefaultArgBool(parameters[3], ref logarithmic))
                    return "Error: Log10 must be TRUE or FALSE(1 or 0)";

            int return_val;
            // The buffer length, rc_len and the copy loop all use isize, keeping the native write
            // and the copy within bounds.
            double[] rc_instore = new double[isize];
            // Passes -1 for idTwister, the same value as its declared default.
            return_val = LantarioTimeYule_Core(rc_instore, isize, n, beta, t, logarithmic ? 1 : 0, -1, error_buffer);
            // On failure, no cells are written and the message from the shared buffer is returned
            // instead.
            if (return_val == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // Write to cell
            CellValue[,] returned_val = new CellValue[rows, cols];
            int cur_row = 0;
            int cur_col = 0;
            // Exactly one of idelta_row and idelta_col is 1, so the walk stays on one line.
            // Because isize is the larger dimension, cur_row stays below rows and cur_col below
            // cols.
            for (int i = 0; i < isize; ++i)
            {
                returned_val[cur_row, cur_col] = rc_instore[i];
                cur_row += idelta_row;
                cur_col += idelta_col;
            }

            return returned_val;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion
    }
}
