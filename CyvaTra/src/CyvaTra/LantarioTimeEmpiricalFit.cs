/*
 * Spreadsheet function LantarioTimeEmpiricalFit is an array formula that fills the selected range
 * with a series computed by the native core from a data column. The series length equals the
 * longer side of the selection. Evaluate converts the data and three optional arguments: a
 * log-returns flag, a single initial value and an uncertainty flag. It asks the core for that many
 * values and writes them in order along the chosen direction. Any native failure returns the
 * message left in the static error buffer.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioTimeEmpiricalFit : ICustomFunction
    {
        /// <summary>
        /// One static buffer shared by all calls; the native core writes its error text here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        readonly ParameterInfo[] functionParameters;
        public LantarioTimeEmpiricalFit()
        {
            // Data array plus three optional values: log-returns flag, initial value, uncertainty
            // flag.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Array, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        /// <summary>
        /// Fills rc with rc_len values and returns 0 on failure. pLastValue receives either a
        /// one-element array or null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioTSEmpiricalFit_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTSEmpiricalFit_Core(double[] rc, int rc_len, double[] data, int data_len, int Multiply, double[] pLastValue, int Uncertainty, int idTwister, byte[] error_buffer);




        private string functionName = "LantarioTimeEmpiricalFit";
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        #region IFunction Members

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
                // Declared as returning an array, matching the CellValue grid built at the end of
                // Evaluate.
                return ParameterType.Array;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile, so a new series is produced on each recalculation.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strCell = "";
            int row_count = 0;
            int col_count = 0;             
            int chars_n = Utils.GetOutputCellsCount(out strCell,out row_count, out col_count, ref context);
            int n = 0;
            int x_inc = 0, y_inc = 0;

            // choose the longer dimension
            if (row_count >= col_count)
            {
                n = row_count;
                x_inc = 1;
            }
            else
            {
                n = col_count;
                y_inc = 1;
            }


            // get data as array
            double[] data;
            int data_len;
            if (! CDigitsArray.InitSingleDimArray(parameters[0], out data, out data_len))
            { 
                return Utils.ReturnErrorStr("Error: data must be a valid array!"); 
            }

        
            // optional parameter LogReturn
            bool LogReturns = false;
            if (parameters.Count > 1)
            {
                 // GetDefaultArgBool handles this optional flag; a value it cannot read returns
                 // the error text.
                 if (!Utils.GetDefaultArgBool(parameters[1], ref LogReturns))
                 {
                    return "Error: Log Returns must be TRUE or FALSE(1 or 0)";  
                 }
            }


            // optional parameter InitialValue
            double[] InitialValue = null;
            // InitialValue stays null when the argument is absent or missing; otherwise it wraps
            // the single converted value.
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    double initV = double.NaN;
                    if (!Utils.coerce_to_double(parameters[2],  ref  initV))
                    {
                        return "Error: Init Value is not valid"; 
                    }
                    InitialValue = new double[1] { initV };
                }
            }

            // optional parameter Uncertainty
            bool uncertainty = false;
            if (parameters.Count > 3)
            {
                if (!Utils.GetDefaultArgBool(parameters[3], ref uncertainty))
                {
                    return "Error: Uncertainty must be TRUE or FALSE(1 or 0)"; 
                }
            }


           
            // result var
            double[] result = new double[n];

            // The LogReturns flag goes into the Multiply slot as 1 or 0; idTwister is fixed at -1.
            int code = LantarioTSEmpiricalFit_Core(result, n, data, data_len, LogReturns ? 1 : 0, InitialValue, uncertainty ? 1 : 0, -1, error_buffer);

            if (code == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            
            // Select a array
            CellValue[,] cells = new CellValue[row_count, col_count];
            int x = 0, y = 0;
            // assign result values
            for (int i = 0; i < n; ++i)
            {
                // With x_inc 1, the loop writes [0,0], [1,0] and onward; with y_inc 1 it writes
                // [0,0], [0,1] and onward.
                cells[x, y] = result[i];
                x += x_inc;
                y += y_inc;
            }

            return cells;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
