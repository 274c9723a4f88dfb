/*
 * Provides a volatile spreadsheet function that fits a range of data through a native routine and
 * writes the fitted values into the calling range. The constructor fixes the argument list the
 * engine sees. Evaluate checks the output shape, converts the data argument to doubles, reads an
 * optional uncertainty flag, calls the native routine and spreads its results over the output
 * cells. The static rc_len sets how many results are expected from the routine.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
  
namespace CyvaTra
{
    public class LantarioZISkellamFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZISkellamFitP";

        public LantarioZISkellamFitP()
        {

            // The data array comes first, then three optional scalars; empty cells stay empty
            // instead of being turned into zero, so an omitted argument is not read as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero= false}, 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},

            };
        }
        
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];



        /// <summary>
        /// Count of doubles the native routine writes; Evaluate sizes rc from it and stops filling
        /// cells once this many have been placed.
        /// </summary>
        public static int rc_len = 3;

        /// <summary>
        /// Evaluate calls this overload, which writes up to rc_len doubles into rc; any argument
        /// left out here takes the default shown in the signature.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZISkellamFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZISkellamFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);
        
        public string Name
        {
            get { return functionName; }
        }
        
        ParameterInfo[] IFunction.Parameters { 
            get { return functionParameters; } 
        }
        
        ParameterType IFunction.ReturnType { 
            get { return ParameterType.Value; } 
        }
        
        bool IFunction.Volatile
        {
            get { return true; }
        }

        
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Check number of OUTPUT cells
            int nb_rows = 0, nb_cols = 0;
            string strRef;
            int ret = Utils.GetOutputCellsCount(out strRef, out nb_rows, out nb_cols, ref context);
            // Rejects only ranges where neither side is 1: a 3x1 or 1x3 range passes, while a 2x2
            // range gets this message as its value.
            if ((nb_cols != 1) && (nb_rows != 1))
                return "Output CellRange must be one-dimensional";

 
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

     

            rc_len = 3;
            Utils.CheckTruncData(out double cMin, out double cMax);
            
            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1],ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
          
            // The native side takes the flag as a pointer to one int, so it is packed as a
            // one-element array holding 1 or 0.
            int[] pUncertainty = { uncertainty ? 1 : 0 };            
            double[] rc = new double[rc_len];

            // Shift, start-value flags and start values go as null; any return other than 1 counts
            // as failure and is replaced by the message from Utils.GetFitCoreError.
            if (1 != LantarioZISkellamFitP_Core(rc, rc_len, data, data_len, pUncertainty, cMin, cMax, null, null, null))
            {
                return Utils.GetFitCoreError();
            }
                        
            CellValue[,] res = new CellValue[nb_rows, nb_cols];
            int n = 0;
            // Fills row by row and returns once rc_len values are placed. With rc_len 3, a 1x5
            // range gets rc[0..2] in its first three cells and its last two are left unset; a 2x1
            // range gets only rc[0] and rc[1] before the loops end.
            for (int i = 0; i < nb_rows; ++i)
            {
                for (int j = 0; j < nb_cols; ++j)
                {

                    res[i, j] = rc[n++];
                    if (n == rc_len)
                        return res;
                }
            }
            return res;
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
