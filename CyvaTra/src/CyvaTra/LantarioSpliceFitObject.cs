/*
 * Spreadsheet function LantarioSpliceFitObject fits spliced low and high distributions to a data
 * column in the native core library. It returns the result as a fit-object cell value. Evaluate
 * first takes the calling cell's address from the evaluation context. It then converts the data,
 * the two distribution names, an optional splice point and an optional uncertainty flag.
 * Truncation bounds are read from the shared state set by LantarioTruncData. The native call
 * returns an object string and four statistics. Utils.ReturnFitObject combines these with the cell
 * address, and the stat functions later read the statistics back from that fit object.
 */
using System;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Runtime.CompilerServices;
using System.Collections.Generic;
using Microsoft.VisualBasic;
using System.Runtime;


using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioSpliceFitObject : ICustomFunction
    {
        /// <summary>
        /// Static, so one buffer serves every call of this class; the native core writes its
        /// failure message here and Utils.ReturnErrorStr reads it back.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


        readonly ParameterInfo[] functionParameters;
        public LantarioSpliceFitObject()
        {
            // Six parameters are declared: data (reference or array), low name, high name, then
            // three optional values. Evaluate reads only indices 0 to 4.
            functionParameters = new ParameterInfo[]{new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Default){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}, new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false}};
        }

        /// <summary>
        /// Returns 0 on failure. On success it sets ptrResultSpliceObject to a native string and
        /// writes four doubles into stats. Unicode CharSet marshals the .NET strings as UTF-16.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSpliceFitObject_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSpliceFitObject_LIBCore(ref IntPtr ptrResultSpliceObject, string strCell, double[] data, int data_len, string lpstrLowDistribution, string lpstrHiDistribution, double SplicePoint, int Uncertainty, double cMin, double cMax, int idTwister, byte[] error_buffer, double[] stats);




        private string functionName = "LantarioSpliceFitObject";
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
                return ParameterType.Value;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile, so the cell recalculates on every recalculation, which also picks up
                // truncation bounds that are not among its arguments.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string strCell = "";
            int row_count = 0;
            int col_count = 0;
          

            // strCell receives the calling cell's address; it is passed both to the native fit and
            // to ReturnFitObject.
            int n = Utils.GetOutputCellsCount(out strCell, out row_count, out col_count, ref context);
            double[] Data = null;
            int data_len = 0;
            // The data argument is flattened into a one-dimensional array, with data_len giving
            // its length.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out Data, out data_len))
            { 
                return Utils.ReturnErrorStr("Error: {data} array is not valid");  
            }

            // get LOW distr
            string strLowDistr = "";
            if (!Utils.coerce_to_string(parameters[1], ref strLowDistr))
            {
                return  "Error: Low Distribution Name is not valid";
            }

            // get HI distr
           
            string strHiDistr = "";
            if (!Utils.coerce_to_string(parameters[2], ref strHiDistr))
            {
                return "Error: Hi Distribution Name is not valid"; 
            }


            // get SplicePoint value
            double splicePoint = double.NaN;
            // An absent or explicitly missing splice point leaves NaN, which is passed to the
            // native core unchanged.
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    if (!Utils.coerce_to_double(parameters[3], ref splicePoint))
                    {
                        return "Error: SplicePoint is not valid";
                    }
                }
            }
            


            // get Uncertainty value
            bool uncertainty = false;
            if (parameters.Count > 4)
            {
                if (!Utils.coerce_to_bool(parameters[4], ref uncertainty))
                {
                    return "Error: Uncertainty must TRUE or FALSE(default) or 1 or 0";     
                }
            }


            // get params
            double cMin, cMax;
            // Truncation bounds come from the last LantarioTruncData call rather than from this
            // formula's arguments.
            Utils.CheckTruncData(out cMin, out cMax);


            IntPtr ptrResultObj = IntPtr.Zero;

            Double[] Out_Stat = new double[4];
            // The uncertainty flag crosses as 1 or 0, and idTwister is always -1 from this
            // function.
            byte result = LantarioSpliceFitObject_LIBCore(ref ptrResultObj, strCell, Data, data_len, strLowDistr, strHiDistr, splicePoint, uncertainty ? 1 : 0, cMin, cMax, -1, error_buffer, Out_Stat);

            if (result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // The native pointer is turned into a managed string before building the fit-object
            // value.
            string strFitObj = CMRString.IntPtrToString(ptrResultObj);
            return Utils.ReturnFitObject(strCell,strFitObj,  Out_Stat);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion
    }
}
