/*
 * Implements the LantarioWeibullAltU spreadsheet function. It takes value1, probability1, value2,
 * probability2 and minimum, an optional U and optional bound or shift arguments, and delegates the
 * numeric work to a native library through a scalar and an array export. Evaluate coerces the five
 * inputs in order and may let CDistrExtendedParams reject bounds or return a static value. It then
 * reads the calling range's size to choose between the exports. Single results have extreme values
 * replaced by Utils infinity markers, while array results are copied row by row into a CellValue
 * grid.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    //*************************************************************************
    public class LantarioWeibullAltU: ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioWeibullAltU";

        /// <summary>
        /// Shared static buffer passed to both native exports. When either returns 0, its contents
        /// become the error returned by Evaluate via Utils.ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Five distribution arguments precede U, so U sits at index 5 and CDistrExtendedParams
        /// starts reading at this offset.
        /// </summary>
        public static int BaseParametersCount = 5;
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt_Core(out double rc, double value1, double probability1, double value2, double probability2,
                              double minimum, ref double U,
                              int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                              int idTwister = -1, byte[] error_bufer = null);
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAltArray_Core(double[] rc, int rc_len, double value1, double probability1, double value2, double probability2,
                            double minimum, ref double U, 
                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, 
                            int idTwister = -1, byte[] error_bufer = null);
        //-------------
        public LantarioWeibullAltU()
        {

            // Ten descriptors: the five distribution inputs and U at indices 0 to 5, then four
            // optional extras at indices 6 to 9. Keeping empty values unconverted lets
            // param_is_missing detect an omitted U instead of seeing 0.
            functionParameters = new [] {
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        // ------------------------  
        public string Name =>
            functionName;

        ParameterInfo[] IFunction.Parameters =>
            functionParameters;

        ParameterType IFunction.ReturnType =>
            ParameterType.Array;

        bool IFunction.Volatile =>
            false;
        //---------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pExtParams = null;
            double value1 = 0;
            // Each of the five inputs must coerce to a double. The first that fails returns a
            // message naming it, and later inputs are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref value1))
                return ("Error: value1 is not valid");
            //-----
            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1))
                return ("Error: probability1 is not valid");
            //-----
            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref value2))
                return ("Error: value2 is not valid");
            //-----
            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2))
                return ("Error: probability2 is not valid");
            //-----
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref minimum))
                return ("Error: minimum is not valid");
            //-----
            double U = -1;
            // U changes from -1 only when a sixth argument exists and is not missing; otherwise -1
            // reaches the core as given.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return ("Error: U is not valid");
                }
                //---------
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Created only with seven or more arguments. A bounds failure returns its
                    // Error, and when a fixed twister is allowed and the value is static, that
                    // value is returned before any native call or range sizing.
                    pExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    if (!pExtParams.ReflectDistribBounds())
                        return pExtParams.Error;

                    if (pExtParams.IsAllowedFixedTwister())
                    if (pExtParams.IsStaticValue())                                                     
                            return pExtParams.GetStaticValue();                         
                }
            }
            //---------
           int rows = 1;
           int columns = 1;
           // Yields the calling range's rows and columns and their product as rc_len. For example,
           // 1x4 gives rc_len 4 and the array branch, while 1x1 gives rc_len 1 and the scalar
           // branch.
           int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
           //-------------
           byte res = 0;
            //-----------+
            if (rc_len == 1)
            {
                // Receives the scalar result. After a nonzero return, double.MaxValue maps to
                // INFINITE_POSITIVE, double.MinValue to INFINITE_NEGATIVE, other infinities to
                // INFINITE_ALL, and finite values pass through.
                double dRes = 0;
                //--------------
                if (pExtParams == null)
                    res = LantarioWeibullAlt_Core(out dRes, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);                        
                else
                {
                    // Bounds mode, min and max come from pExtParams. pShift is passed only when
                    // UseShiftValue is true and is null otherwise, so the core applies no shift.
                    res = LantarioWeibullAlt_Core(out dRes, value1, probability1, value2, probability2, minimum, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
                    pExtParams = null;
                }
                //---------
                if (res == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);
                //------------       
                return dRes == double.MaxValue ? Utils.INFINITE_POSITIVE
                             : dRes == double.MinValue ? Utils.INFINITE_NEGATIVE
                             : Utils.is_infinity(dRes) ? Utils.INFINITE_ALL : dRes;
            }
            //-------------
            double[] dData = new double[rc_len];
            //------------
            if (pExtParams == null)
                res = LantarioWeibullAltArray_Core(dData, rc_len, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // One native call fills every slot of dData with the same argument mapping; a
                // return of 0 means the message is in error_buffer.
                res = LantarioWeibullAltArray_Core(dData, rc_len, value1, probability1, value2, probability2, minimum, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
                pExtParams = null;
            }
            //---------
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            //---------------
            CellValue[,] rcData = new CellValue[rows, columns];
            // Row-major index into dData. For a 1x4 range, columns run 0 to 3 and ind follows
            // them, so rcData[0,3] takes dData[3]. rows*columns values are read, so rc_len must be
            // at least that, and each value is converted through return_distrib_value.
            int ind = 0;
            //--------
            for (int i = 0; i < rows; i++)
            {
                for (int j = 0; j < columns; j++)
                    rcData[i, j] = Utils.return_distrib_value(dData[ind++]);
            }
            //-------------------
            return rcData;
        }

        //---------
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        //-----------
    }
    //*************************************************************************
}
