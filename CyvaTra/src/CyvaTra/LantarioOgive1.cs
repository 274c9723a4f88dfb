/*
 * Worksheet function that samples an ogive distribution built from a data array between min and
 * max, filling one cell or a multi-cell range. Evaluate first reads the optional U and the
 * extended bound and shift arguments, which can end early with a static value. It then coerces min
 * and max, converts the data to doubles, builds a native ogive cache from it, and takes the output
 * size from the calling range. A single cell uses LantarioOgive1_Core with infinity sentinels
 * mapped to cell markers, and larger ranges use LantarioOgive1Array_Core with a row-major copy.
 * Any failed conversion, or a core return of 0, yields an error string.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Collections;
using System.Threading;
using System.Globalization;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet.Mathml;
using System.Dynamic;


namespace CyvaTra
{
    public class LantarioOgive1 : ICustomFunction
    {
        
        private string functionName = "LantarioOgive1";
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Number of required leading arguments (min, max, data); index 3 is U, and the extended
        /// arguments come after it.
        /// </summary>
        public static int BaseParametersCount = 3;

        public LantarioOgive1()
        {
            // Eight arguments: three required, then U and the four extended ones (boundsMode, min,
            // max, shift value) that go to CDistrExtendedParams.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //max
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  //data
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //boundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },  //max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //shiftvalue
            };
        }

        /// <summary>
        /// Static buffer shared by all instances; both core calls write error text into it, and
        /// ReturnErrorStr reads it when a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// The scalar and array entry points take the handle from MakeOgiveCache as values, not the
        /// raw array, and get U by reference; the array one adds rc and rc_len.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioOgive1_Core(out double rc, double min, double max, IntPtr values, int bSort, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioOgive1Array_Core(double[] rc, int rc_len, double min, double max, IntPtr values, int bSort, int values_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Builds the native cache handle that both sampling calls take instead of the data array.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CallingConvention = CallingConvention.StdCall, CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern IntPtr MakeOgiveCache(double[] Values, int Values_length);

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
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams dp = null; 

            //next U
            double twister = -1;
            // U is read only when at least four arguments are given; if it is missing, twister
            // keeps -1, and -1 is passed as U.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref twister))
                        return (ParameterValue)"Error: U is not valid";
                }

                // Extended bounds need a fifth argument or more; without them dp stays null, and
                // the cores get null for the bounds, min, max and shift arrays.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    dp = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!dp.ReflectDistribBounds()) return (ParameterValue)dp.Error;

                    //for static
                    if (dp.IsAllowedFixedTwister())
                    {
                        // This early return comes before min, max and data are checked, so bad
                        // values there go unreported when a static value applies.
                        if (dp.IsStaticValue()) return (ParameterValue)dp.GetStaticValue();
                    }
                }
            }

            //Min
            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return (ParameterValue)"Error: min is not valid";

            //Max
            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return (ParameterValue)"Error: max is not valid";
           
            double[] Values;
            int Values_length;
            if (!CDigitsArray.InitArray(parameters[2], out  Values, out Values_length, false))
            {
                return (ParameterValue)Utils.ReturnErrorStr("Error: {data} is not valid");
            }

            // The cache is built from Values once per evaluation, before the output size is known,
            // and whichever path runs next uses it.
            IntPtr ptrOgiveCache = MakeOgiveCache(Values, Values_length);

            int rows = 1, cols=1;
            // param_count is the output cell count, and it picks the path: 1 takes the scalar
            // call, any other count the array call.
            int param_count = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte retVoid;

            if (param_count == 1)
            {
                double result =0;

                if (dp == null)
                {
                    retVoid = LantarioOgive1_Core(out result, min, max, ptrOgiveCache, 0, Values_length, ref twister, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // bSort is passed as 0, and the shift array is passed only when
                    // dp.UseShiftValue is set; otherwise that argument is null.
                    retVoid = LantarioOgive1_Core(out result, min, max, ptrOgiveCache, 0, Values_length, ref twister, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, -1, error_buffer);

                    dp = null;
                }
                
                if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);

                // Exact double.MaxValue and double.MinValue are tested before the general infinity
                // check, so they map to the signed markers, not to INFINITE_ALL.
                if (result == double.MaxValue) return (ParameterValue)Utils.INFINITE_POSITIVE; //Infinity
                if (result == double.MinValue) return (ParameterValue)Utils.INFINITE_NEGATIVE; //Infinity
                if (Utils.is_infinity(result)) return (ParameterValue)Utils.INFINITE_ALL; //Infinity
                return (ParameterValue)result;
            }

            // For a multi-cell formula one array call fills every output cell, and they are then
            // laid out row by row like in LantarioDeductU.
            double[] arrResult = new double[param_count];
            
            if (dp == null)
            {
                retVoid = LantarioOgive1Array_Core(arrResult, param_count, min, max, ptrOgiveCache, 0, Values_length, ref twister, null, null, null, null, -1, error_buffer);
            }
            else
            {
                retVoid = LantarioOgive1Array_Core(arrResult, param_count, min, max, ptrOgiveCache, 0, Values_length, ref twister, dp.pBoundsMode, dp.pMin, dp.pMax, (dp.UseShiftValue) ? dp.pShift : null, -1, error_buffer);

                dp = null;
            }

            if (retVoid == 0) return (ParameterValue)Utils.ReturnErrorStr(ref error_buffer);
            
            // The copy is row-major: with rows = 2 and cols = 3, cell [1,2] takes arrResult[1*3+2]
            // = arrResult[5]. Each value passes through return_distrib_value instead of the scalar
            // path's explicit sentinel checks.
            CellValue[,] retValue = new CellValue[rows, cols];

            int ind = 0;

            for (int i = 0; i < rows; ++i)
                for (int j = 0; j < cols; ++j)
                    retValue[i,j] = Utils.return_distrib_value(arrResult[ind++]);

            return (ParameterValue)retValue;
            
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }


    }
}
