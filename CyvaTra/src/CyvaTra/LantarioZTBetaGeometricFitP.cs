/*
 * Provides a volatile spreadsheet function that fits a range of data through a native routine and
 * writes two fitted values into the calling range. Evaluate checks the output shape and converts
 * the first argument to a double array. It then reads an optional uncertainty flag and passes the
 * truncation bounds from Utils.CheckTruncData to the native call. The results are written row by
 * row.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
  
namespace CyvaTra
{
    public class LantarioZTBetaGeometricFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTBetaGeometricFitP";

        public LantarioZTBetaGeometricFitP()
        {

            // The data array is required and three optional scalars follow; empty cells are not
            // coerced to zero.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero= false}, 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},

            };
        }

        /// <summary>
        /// Evaluate calls this overload, which writes up to rc_len doubles into rc; a return of 1
        /// means the fit succeeded.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZTBetaGeometricFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZTBetaGeometricFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        /// <summary>
        /// Two results are expected from this routine; Evaluate assigns it again before sizing rc.
        /// </summary>
        public static int rc_len = 2;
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
            // Only a range with no side equal to 1 is rejected, so a 2x1 range passes and a 2x2
            // range gets this message.
            if ((nb_cols != 1) && (nb_rows != 1))
                return "Output CellRange must be one-dimensional";

 
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

     

            rc_len = 2;
            // The fit bounds come from Utils, not from any argument.
            Utils.CheckTruncData(out double cMin, out double cMax);
            
            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1],ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
          

            // The native side reads the flag through a pointer, so it is packed as a one-element
            // array of 1 or 0.
            int[] pUncertainty = { uncertainty ? 1 : 0 };            
            double[] rc = new double[rc_len];

            // Any return other than 1 is replaced by the message from Utils.GetFitCoreError.
            if (1 != LantarioZTBetaGeometricFitP_Core(rc, rc_len, data, data_len, pUncertainty, cMin, cMax, null, null, null))
            {
                return Utils.GetFitCoreError();
            }
                        
            CellValue[,] res = new CellValue[nb_rows, nb_cols];
            int n = 0;
            // Filling stops after two values. A 3x1 range gets rc[0] and rc[1] in its first two
            // rows and its third row is left unset; a 1x1 range gets only rc[0].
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
