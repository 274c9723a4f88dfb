/*
 * Provides a non-volatile spreadsheet function that draws values from a distribution expression,
 * computed by native core routines. It takes an optional deductible, max limit, zeros flag and U
 * value. Evaluate parses arguments by position, may build CDistrExtendedParams and return a static
 * value early, then asks Utils.GetOutputCellsCount how many cells the calling formula covers. One
 * cell uses the scalar routine, and its extreme results are mapped to infinity markers. Several
 * cells use the array routine once, and its results are spread into a rows by cols grid. Failures
 * in either routine return text from the shared error buffer.
 */
using System.Runtime.InteropServices;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Dynamic;
using DevExpress.Spreadsheet.Mathml;
using System.Collections;

using System.Resources;
using System.Globalization;

using System.Runtime.CompilerServices;

using System.Threading;

namespace CyvaTra
{
    public class LantarioDeductU : ICustomFunction
    {
        private string functionName = "LantarioDeductU";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Index of U, the first argument after distribution, deductible, max limit and zeros; any
        /// argument after U turns on extended bounds parameters.
        /// </summary>
        public static int BaseParametersCount = 4;
        
        public LantarioDeductU()
        {
            // There is no x array here: the distribution comes first, then deductible, max limit,
            // zeros, U and three more optional values. Only the distribution is required.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //distrib
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //D
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //L
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Zeros
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //boundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //max
            };
        }

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// The scalar form writes one value to rc. pU points to the single U value, and every call
        /// here passes idTwister as -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioDeduct_LIBCore(out double rc, string Distr, double[] Deductible, double[] MaxLimit, int[] Zeros, 
            double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// The array form fills rc_len values into rc in one call, taking the same arguments as the
        /// scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioDeduct_Array_LIBCore(double[] rc, int rc_len, string Distr, double[] Deductible, double[] MaxLimit, int[] Zeros, 
            double[] pU = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
       
        public string Name
        { 
            get { return functionName; } 
        }
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile 
        {
            get { return false; } 
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null;
            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out Distr))
                return (ParameterValue)"Error: Distribution is not valid";
            
            //next Deductible
            double[] pDeduct = new double[1] { 0.0 };
            // Each optional argument is read only when the call has enough arguments to reach its
            // position. A missing deductible or max limit stays 0.0.
            if (parameters.Count >= 2)
            {
                if (!Utils.param_is_missing(parameters[1]))
                    if (!Utils.coerce_to_double(parameters[1], ref pDeduct[0]))
                        return (ParameterValue)"Error: Deductible is not valid";
            }

            //next MaxLimit
            double[] pMaxLimit = new double[1] { 0.0 };
            if (parameters.Count >= 3)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_double(parameters[2], ref pMaxLimit[0]))
                        return (ParameterValue)"Error: MaxLimit is not valid";
            }

            //next Zeros
            int[] pZeros = new int[1];
                if (parameters.Count >= 4)
                {
                    bool bZ = false;
                    if (!Utils.GetDefaultArgBool(parameters[3], ref bZ))
                        return (ParameterValue)"Error: Zeros is not valid";

                    pZeros[0] = (bZ == true) ? 1 : 0;
                }  

            //next U
            double twister = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref twister))//U
                        return (ParameterValue)"Error: U is not valid";
                }

                // Extended parameters need at least six arguments. When a fixed U is allowed and
                // dp reports a static value, that value is returned before any native call or cell
                // count is made.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dp.ReflectDistribBounds()) return (ParameterValue)dp.Error;

                    //for static
                    if (dp.IsAllowedFixedTwister())
                    {
                        if (dp.IsStaticValue()) return (ParameterValue)dp.GetStaticValue();
                    }
                }
            }

            int rows = 1 , cols=1;
            // Shape of the calling range: rows by cols, and param_count is the
            // number of cells to fill.
            int param_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            // U reaches the native side by pointer through this one-element array; the same array
            // serves both the scalar and the array path.
            double[] ptwister = { twister }; 

            byte retVoid;
            // With a single output cell the scalar routine is used, and its result is checked for
            // extreme values before returning.
            if (param_count == 1)
            {
                double result = 0;
                
                if (dp == null)
                {
                    retVoid = LantarioDeduct_LIBCore(out result, Distr, pDeduct, pMaxLimit, pZeros, ptwister, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    retVoid = LantarioDeduct_LIBCore(out result, Distr, pDeduct, pMaxLimit, pZeros, ptwister, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, -1, error_buffer);

                    dp = null;
                }
                ptwister = null;

                if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);

                // double.MaxValue and double.MinValue are tested first and mapped to the positive
                // and negative markers. Any other result that Utils.is_infinity flags becomes
                // INFINITE_ALL.
                if (result == double.MaxValue) return (ParameterValue)Utils.INFINITE_POSITIVE; //Infinity
                if (result == double.MinValue) return (ParameterValue)Utils.INFINITE_NEGATIVE; //Infinity
                if (Utils.is_infinity(result)) return (ParameterValue)Utils.INFINITE_ALL; //Infinity
                return (ParameterValue)result;
            }

            //arrays
            double[] arrResult = new double[param_count];
            
            // For several output cells, arrResult is sized to param_count and filled by one array
            // call, with the same null-or-dp choice for bounds and shift as the scalar path.
            if (dp == null)
            {
                retVoid = LantarioDeduct_Array_LIBCore(arrResult, param_count, Distr, pDeduct, pMaxLimit, pZeros, ptwister, null, null, null, null, -1, error_buffer);
            }
            else
            {
                retVoid = LantarioDeduct_Array_LIBCore(arrResult, param_count, Distr, pDeduct, pMaxLimit, pZeros, ptwister, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, -1, error_buffer);

                dp = null;
            }
            ptwister = null;

            // On failure no grid is built; only the error text from error_buffer is returned.
            if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);

            // Results are laid out row by row, so arrResult must hold rows * cols values, e.g. 2
            // rows by 3 columns use indices 0 to 5.
            CellValue[,] retValue = new CellValue[rows, cols];
            int ind = 0;

            // ind moves through arrResult once per cell, and Utils.return_distrib_value turns each
            // number into the cell value stored at that position.
            for (int i = 0; i < rows; ++i)
                for (int j = 0; j < cols; ++j)
                    retValue[i, j] = Utils.return_distrib_value(arrResult[ind++]);

            return (ParameterValue)retValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
