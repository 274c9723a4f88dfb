/*
 * Exposes a non-volatile spreadsheet function that checks its arguments and passes them to a
 * native core routine. It returns the single number that routine produces, or an error string.
 * Evaluate reads the x array and the distribution expression, then the optional deductible, max
 * limit, zeros flag and cumulative flag. It builds a CDistrExtendedParams only when more than six
 * arguments are given. Each scalar option is wrapped in a one-element array so the native side
 * receives it by pointer. Failure is reported by a zero return byte, with the message written into
 * this class's static error buffer.
 */
using System;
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
public class LantarioDeductProb : ICustomFunction
    {
       
        private string functionName = "LantarioDeductProb";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Index of the first argument after the five fixed ones (x, distribution, deductible, max
        /// limit, zeros). The cumulative flag sits at this index, and any argument after it
        /// switches on CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 5;

        public LantarioDeductProb()
        {
            // Slots in order are x, distribution, deductible, max limit, zeros, cumulative, then
            // two more optional values. Only the first two are required, and empty cells are not
            // turned into zero, so a missing argument can be told apart from 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //x
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //distrib
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //D
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //L
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Zeros
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //Cumulative
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //boundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //min
            };
        }
        /// <summary>
        /// The native routine writes its error text here. The buffer is shared by every evaluation
        /// of this class and is read back by Utils.ReturnErrorStr when a call fails.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Returns nonzero on success with the value in rc. Array arguments are marshalled as
        /// pointers, so single values are passed in one-element arrays. UseLog10 defaults to 1
        /// unless the caller names it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioDeductProb_LIBCore(out double rc, double[] x, int x_count, string Distr, double[] Deductible, double[] MaxLimit, int[] Zeros,
            int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null, int UseLog10 = 1);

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
            double[] xx;

            CDistrExtendedParams dp = null;
            int arrLen;
            // x must reduce to a one-dimensional array; arrLen is its element count and is passed
            // to the native call as x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out xx, out arrLen))
            {
                return (ParameterValue)"Error: x is not valid";
            }

            string Distr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out Distr))
                return (ParameterValue)"Error: Distribution is not valid";

            //next Deductible
            double[] pDeduct = new double[1] { 0.0 };
            // Optional arguments are read by position. A call with four arguments reads deductible
            // and max limit, leaves Zeros at 0 and cumulative false, and creates no extended
            // parameters.
            if (parameters.Count >= 3)
            {
                // A missing deductible keeps the default 0.0 instead of being reported as invalid.
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_double(parameters[2], ref pDeduct[0]))
                        return (ParameterValue)"Error: Deductible is not valid";
            }

            //next MaxLimit
            double[] pMaxLimit = new double[1] { 0.0 };
            if (parameters.Count >= 4)
            {
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_double(parameters[3], ref pMaxLimit[0]))
                        return (ParameterValue)"Error: MaxLimit is not valid";
            }

            //next Zeros
            int[] pZeros = new int[1];
            // pZeros starts at 0 from the array default and becomes 1 only when the flag reads
            // true.
            if (parameters.Count >= 5)
            {
                bool bZ = false;
                if (!Utils.GetDefaultArgBool(parameters[4], ref bZ))
                    return (ParameterValue)"Error: Zeros is not valid";

                pZeros[0] = (bZ == true) ? 1 : 0;
            }

            //next Cumulative
            bool bC = false;
            // With more than five arguments, index 5 is the cumulative flag. Extended bounds
            // parameters are built only when a seventh argument exists, and a failure in
            // ReflectDistribBounds returns its error text.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bC)) return (ParameterValue)"Error: Cumulative is not valid";

                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dp.ReflectDistribBounds()) return (ParameterValue)dp.Error;
                }
            }
            int[] pAC = new int[] { (bC == true) ? 1 : 0};

             byte retVoid;
            double result;

            // Without extended parameters, the bounds mode, min, max and shift pointers are all
            // passed as null. With them, the shift array is passed only when dp.UseShiftValue is
            // set.
            if (dp == null)
            {
                // UseLog10 is 0 here, which sets this function apart from LantarioDeductProb10.
                retVoid = LantarioDeductProb_LIBCore(out result, xx, arrLen, Distr, pDeduct, pMaxLimit, pZeros, pAC, null, null, null, null, error_buffer, UseLog10:0);
            }
            else
            {
                retVoid = LantarioDeductProb_LIBCore(out result, xx, arrLen, Distr, pDeduct, pMaxLimit, pZeros, pAC, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, error_buffer, UseLog10:0);

                dp = null;
            }

            // A zero return byte means failure, so the message is taken from error_buffer and
            // result is ignored.
            if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
            return (ParameterValue)result;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
