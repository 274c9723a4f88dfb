/*
 * Implements the LantarioWeibullAlt3U spreadsheet function, which takes Mean, High and p plus an
 * optional U and optional bound or shift arguments and returns whatever a native export computes
 * from them. Evaluate validates the inputs in order and may let CDistrExtendedParams reject the
 * bounds or supply a static answer. It then asks Utils for the size of the calling range. A
 * one-cell range gets a single value with extreme results turned into infinity markers; a larger
 * range gets an array filled by the core and laid out row by row.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;


namespace CyvaTra
{
    //*************************************************************************
    public class LantarioWeibullAlt3U: ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioWeibullAlt3U";

        /// <summary>
        /// Static, so every call shares this buffer. The native exports write their failure text
        /// into it, and Utils.ReturnErrorStr reads it back whenever a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Position of U in the argument list, and the start offset CDistrExtendedParams uses for
        /// the optional trailing arguments.
        /// </summary>
        public static int BaseParametersCount = 3;
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt3_Core(out double rc, double Mean, double High, double p, ref double U,
                              int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                              int idTwister = -1, byte[] error_bufer = null);
        //-----------
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt3Array_Core(double[] rc, int rc_len, double Mean, double High, double p, ref double U,
                            int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                            int idTwister = -1, byte[] error_bufer = null);
        //-------------
        public LantarioWeibullAlt3U()
        {

            // Eight descriptors: Mean, High, p and U first, then four optional extras. Because
            // empty values are not converted to zero, an omitted U can be told apart from a typed
            // 0.
            functionParameters = new [] {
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
            double Mean = 0;
            // Mean, High and p are coerced in order, and the first failure returns its own message
            // without touching the core.
            if (!Utils.coerce_to_double(parameters[0], ref Mean))
                return ("Error: Mean is not valid");

            double High = 0;
            if (!Utils.coerce_to_double(parameters[1], ref High))
                return ("Error: XHigh is not valid");
            //-----
            double p = 0;
            if (!Utils.coerce_to_double(parameters[2], ref p))
                return ("Error: p is not valid");
            //-----
            double U = -1;
            // U is read only when an argument exists at index 3 and is not missing; otherwise the
            // core receives -1.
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
                    // Exists only when arguments follow U. If ReflectDistribBounds fails, its
                    // Error is returned. If a fixed twister is allowed and the value is static,
                    // GetStaticValue answers with no native call.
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
           // Shape of the calling range; for example, a 3x1 range yields rows 3, columns 1 and
           // rc_len 3, which selects the array branch.
           int rc_len = Utils.GetOutputCellsCount(out rows, out columns, ref context);
           //-------------
           byte res = 0;
            //-----------+
            if (rc_len == 1)
            {
                // Filled by the scalar export. MaxValue and MinValue map to the positive and
                // negative infinity markers, and any other infinity maps to INFINITE_ALL.
                double dRes = 0;

                if (pExtParams == null)
                    res = LantarioWeibullAlt3_Core(out dRes, Mean, High, p, ref U, null, null, null, null, -1, error_buffer);                        
                else
                {
                    // With extended parameters, the bounds arrays are always passed, but the shift
                    // array only when UseShiftValue is true.
                    res = LantarioWeibullAlt3_Core(out dRes, Mean, High, p, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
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
                res = LantarioWeibullAlt3Array_Core(dData, rc_len, Mean, High, p, ref U, null, null, null, null, -1, error_buffer);
            else
            {
                // The core fills all rc_len slots of dData in one call, using the same bounds and
                // shift mapping as the scalar branch.
                res = LantarioWeibullAlt3Array_Core(dData, rc_len, Mean, High, p, ref U, pExtParams.pBoundsMode, pExtParams.pMin, pExtParams.pMax, pExtParams.UseShiftValue ? pExtParams.pShift : null, -1, error_buffer);
                pExtParams = null;
            }
            //---------
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);
            //---------------
            CellValue[,] rcData = new CellValue[rows, columns];
            // Walks dData in row-major order through return_distrib_value. In a 3x1 range,
            // rcData[2,0] takes dData[2]. The loop reads rows*columns values, so rc_len must be at
            // least that.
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
