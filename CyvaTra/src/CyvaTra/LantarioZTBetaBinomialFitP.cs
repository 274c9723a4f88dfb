/*
 * Provides a volatile spreadsheet function that fits a range of data through a native routine and
 * returns three fitted values, with an optional value n passed alongside the data. Evaluate checks
 * that the output range is one-dimensional, then reads the data array, an optional uncertainty
 * flag and an optional third argument. It calls the native routine and copies the results into the
 * calling range in row-major order.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
  
namespace CyvaTra
{
    public class LantarioZTBetaBinomialFitP : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioZTBetaBinomialFitP";

        public LantarioZTBetaBinomialFitP()
        {

            // The data array is required and four optional scalars follow; empty cells stay empty
            // so an omitted argument is not read as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ConvertEmptyValueToZero= false}, 
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero= false},

            };
        }

        /// <summary>
        /// Evaluate calls this overload: it writes up to rc_len doubles into rc and takes n just
        /// after Shift, and Evaluate treats a return of 1 as success.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZTBetaBinomialFitP_Core(double[] rc, int rc_len, double[] data, int data_len, int[] uncertainty, double cMin = 1e+100, double cMax = 1e+100, double[] Shift = null, double n = 1e+100, byte[] UseStartValues = null, double[] StartVal = null, byte bCahingFunction = 0);
        [DllImport("ModelRisk_CoreForLIB.dll")]
        public static extern byte LantarioZTBetaBinomialFitP_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        public static int rc_len = 3;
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
            // Rejects only ranges where neither side is 1, so a 1x3 or 3x1 range passes and a 2x2
            // range receives this message as its value.
            if ((nb_cols != 1) && (nb_rows != 1))
                return "Output CellRange must be one-dimensional";

 
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out double[] data, out int data_len))
            {
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
            }

     

            // Set to 3 just before rc is allocated from it, so the buffer matches the count the
            // loops below stop at.
            rc_len = 3;
            Utils.CheckTruncData(out double cMin, out double cMax);
            
            bool uncertainty = false;
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1],ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
          
            // Without a third argument n keeps Utils.FITPARAM_INFINITY; a third argument that does
            // not read as a number ends the call with an error string.
            double n = Utils.FITPARAM_INFINITY;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgDouble(parameters[2], ref n))
                    return "Error: s must be valid value";
            }

            // The flag goes to the native routine as a one-element int array holding 1 or 0.
            int[] pUncertainty = { uncertainty ? 1 : 0 };            
            double[] rc = new double[rc_len];

            // Shift, start-value flags and start values go as null; any return other than 1 yields
            // the message from Utils.GetFitCoreError.
            if (1 != LantarioZTBetaBinomialFitP_Core(rc, rc_len, data, data_len, pUncertainty, cMin, cMax, null, n, null, null))
            {
                return Utils.GetFitCoreError();
            }
                        
            CellValue[,] res = new CellValue[nb_rows, nb_cols];
            // n1 is the running index into rc, kept apart from n, which already holds the third
            // argument. Filling stops once all three values are placed, so a 1x4 range leaves its
            // last cell unset and a 1x2 range receives only rc[0] and rc[1].
            int n1 = 0;
            for (int i = 0; i < nb_rows; ++i)
            {
                for (int j = 0; j < nb_cols; ++j)
                {

                    res[i, j] = rc[n1++];
                    if (n1 == rc_len)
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
