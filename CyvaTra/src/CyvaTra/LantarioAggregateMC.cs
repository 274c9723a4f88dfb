/*
 * Exposes a volatile spreadsheet function that gets an aggregate result from a native library for
 * a frequency and a severity distribution expression. The frequency can be either a distribution
 * expression or a fixed number. Evaluate collects the optional min limit, max limit, shift and
 * timeout arguments and sizes a result array to the formula's output cells. It then makes one
 * native call, passing the evaluation context through a GCHandle. Results are copied row by row
 * into a CellValue block, and failures are reported through Utils.GetCoreError.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Threading;

namespace CyvaTra
{
    public class LantarioAggregateMC : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        public LantarioAggregateMC()
        {
            // Two required and four optional reference arguments, read by Evaluate as frequency,
            // severity, min limit, max limit, shift and timeout.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioAggregateMC";

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// dbFrequencyValue is NaN when lpstrFrequency holds an expression. Omitted limits and
        /// shift arrive as NaN. ContextPtr is a GCHandle to the EvaluationContext that is valid
        /// only for the duration of the call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern int LantarioAggregateMCEx_DLL(double[] rc,
                                                        int rc_len,
                                                        string lpstrFrequency,
                                                        double dbFrequencyValue,
                                                        string lpstrSeverity,
                                                        double MinLimit,
                                                        double MaxLimit,
                                                        double SeverityShift,
                                                        int TimeOut,
                                                        int idTwister,
                                                        IntPtr ContextPtr );

        #endregion

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile: the cell is recalculated on every sheet recalculation, so the native
                // call runs again each time rather than only when inputs change.
                return true;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // here we could have fixed or stochastic frequency
            string sFreqDistr = "";
            // NaN marks a stochastic frequency; a numeric first argument, or a cell holding a
            // number, is passed as a fixed count with an empty expression.
            double dbFreqOrValue = double.NaN;
            // Checked first so that a reference to a cell holding a number is taken as a fixed
            // frequency, not as an expression.
            if (parameters[0].IsRange && parameters[0].RangeValue.Value.IsNumeric)
                dbFreqOrValue = parameters[0].RangeValue.Value.NumericValue;
            else if (!parameters[0].IsNumeric)
            {
                if (!Utils.GetDistributionExpressionOnly(parameters[0], out sFreqDistr))
                    return "Error: Frequency Distribution is not valid";
            }
            else
            {
                dbFreqOrValue = parameters[0].NumericValue;
            }

            string sSevDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out sSevDistr))
                return "Error: Severity Distribution is not valid";

            // A limit or shift that cannot be coerced does not stop evaluation, unlike the timeout
            // below; NaN is passed when the argument is omitted.
            bool isMinLimit = false;
            double dbMinLimit = double.NaN;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    isMinLimit = Utils.coerce_to_double(parameters[2], ref dbMinLimit);
                }
            }

            bool isMaxLimit = false;
            double dbMaxLimit = double.NaN;
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                {
                    isMaxLimit = Utils.coerce_to_double(parameters[3], ref dbMaxLimit);
                }
            }

            bool isShift = false;
            double dbShift = double.NaN;
            if (parameters.Count > 4)
            {
                if (!Utils.param_is_missing(parameters[4]))
                {
                    isShift = Utils.coerce_to_double(parameters[4], ref dbShift);
                }
            }

            // Unlike the limits, a timeout that cannot be converted stops evaluation with an
            // error; 0 is passed when it is omitted.
            int timeout = 0;
            if (parameters.Count > 5)
            {
                if (!Utils.param_is_missing(parameters[5]))
                {
                    if (!Utils.coerce_to_int(parameters[5], ref timeout))
                        return "Error: Timeout value is not valid";
                }
            }

            //-------------------------------------------------------------------------------------

            int n = 1;
            int n2 = 1;
            // n and n2 receive the block's rows and columns, and _arr gets one slot per cell.
            int array_size = Utils.GetOutputCellsCount(out n, out n2, ref context);
            double[] _arr = new double[array_size];

            // The GCHandle gives the native code an opaque IntPtr for the context and keeps the
            // object reachable while the handle exists. It is freed as soon as the call returns,
            // so the native side must not hold on to the pointer afterwards.
            GCHandle gc = GCHandle.Alloc(context);
            var gcPtr = (IntPtr)gc;
            int call_result = LantarioAggregateMCEx_DLL(_arr,
                                                    array_size,
                                                    sFreqDistr,
                                                    dbFreqOrValue,
                                                    sSevDistr,
                                                    dbMinLimit,
                                                    dbMaxLimit,
                                                    dbShift,
                                                    timeout,
                                                    -1,
                                                    gcPtr);
            gc.Free();

            // 0 means failure; the message is taken from Utils.GetCoreError.
            if (call_result == 0)
            {
                //ERROR FOUND
                return Utils.GetCoreError();
            }

            // Row-major copy: in a 3x2 block, _arr[0] and _arr[1] fill row 0, and so on. Values
            // are stored as plain numbers with no infinity mapping, and even a single cell comes
            // back as a 1x1 block.
            CellValue[,] _ret = new CellValue[n, n2];
            int ii = 0;
            for (int j = 0; j < n; j++)
            {
                for (int k = 0; k < n2; k++)
                    _ret[j, k] = _arr[ii++];
            }
            return _ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        } 
        #endregion others
    }
}
