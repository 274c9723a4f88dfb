/*
 * Exposes a five-argument distribution sampler (low, mode, high, lowP, highP) as a volatile
 * spreadsheet function backed by a native library. Evaluate checks all five required arguments in
 * order, then an optional U, then any bound arguments, which go through CDistrExtendedParams. The
 * output range size from the evaluation context decides whether one native sample or an array of
 * rc_len samples is requested. Native failure is signalled by a zero byte, and the text then comes
 * from a static error buffer shared by all evaluations of this class.
 */
using System.Runtime.InteropServices;
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioPERTAlt(low, mode, high, lowP, highP, [U], [lower mode], [lower
    /// bound], [upper mode], [upper bound]). It returns one sample or fills the selected range.
    /// </summary>
    public class LantarioPERTAlt :
        ICustomFunction
    {

        /// <summary>
        /// Writes one sample to rc. lowP and highP are passed through as given. A zero return byte
        /// means failure, with the message in error_bufer. U is by reference, so the native side
        /// can both read and update it.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAlt_Core
        (
                   out double rc //result
        , [MarshalAs(UnmanagedType.R8)] double low
        , [MarshalAs(UnmanagedType.R8)] double mode
        , [MarshalAs(UnmanagedType.R8)] double high
        , [MarshalAs(UnmanagedType.R8)] double lowP
        , [MarshalAs(UnmanagedType.R8)] double highP
        , [MarshalAs(UnmanagedType.R8)] ref double U
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] int[]? pBoundsMode = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pMin = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pMax = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pShiftValue = null
                , [MarshalAs(UnmanagedType.I4)] int idTwister = -1
        , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] byte[] error_bufer = null
        );

        /// <summary>
        /// Array form: rc_len is both the element count for marshalling rc (SizeParamIndex = 1) and
        /// the number of samples requested. All other arguments match the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAltArray_Core(
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc
        , [MarshalAs(UnmanagedType.SysInt)] int rc_len
        , [MarshalAs(UnmanagedType.R8)] double low
        , [MarshalAs(UnmanagedType.R8)] double mode
        , [MarshalAs(UnmanagedType.R8)] double high
        , [MarshalAs(UnmanagedType.R8)] double lowP
        , [MarshalAs(UnmanagedType.R8)] double highP
        , [MarshalAs(UnmanagedType.R8)] ref double U
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] int[]? pBoundsMode = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pMin = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pMax = null
                , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] double[]? pShiftValue = null
                , [MarshalAs(UnmanagedType.I4)] int idTwister = -1

        , [MarshalAs(UnmanagedType.LPArray
                    , SizeParamIndex = 1)] byte[] error_bufer = null
        );

        /// <summary>
        /// Static and shared across every instance. It is only read after a native call has
        /// returned zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioPERTAlt";
        /// <summary>
        /// Five required arguments, so U is parameters[5] and bound arguments begin at
        /// parameters[6].
        /// </summary>
        public static int BaseParametersCount = 5; // the minumum number of parameters

        /// <summary>
        /// Unlike the three-argument functions, lowP and highP are required here.
        /// ConvertEmptyValueToZero = false lets a blank optional cell count as missing instead of
        /// zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters = {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //low
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //high
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //lowP
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //highP
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //U value
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bound
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bound
};
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        /// <summary>
        /// Volatile makes the host recalculate this formula on every recalculation, so each
        /// recalculation draws fresh samples.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        /// <summary>
        /// Argument errors are returned as plain strings before any native call. Later results come
        /// from the bounds object, the native library, or the array copy at the end.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
                                EvaluationContext context)
        {
            //шапка общего фрагмента
            CDistrExtendedParams DistrExtendedParams = null; //общность с ревертом
            //шапка общего фрагмента - окончание

            //параметры распределения
            double low = 0;
            // Arguments are checked strictly in order. A bad low is reported even if later
            // arguments are also bad, so only the first failure is shown.
            if (!Utils.coerce_to_double(parameters[0], ref low))
                return "Error: low is not valid";
            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";
            double high = 0;
            if (!Utils.coerce_to_double(parameters[2], ref high))
                return "Error: high is not valid";
            // lowP and highP go through the same coercion and are passed to the native side
            // unchanged. No range check on them happens here.
            double lowP = 0;
            if (!Utils.coerce_to_double(parameters[3], ref lowP))
                return "Error: lowP is not valid";
            double highP = 0;
            if (!Utils.coerce_to_double(parameters[4], ref highP))
                return "Error: highP is not valid";


            //параметры прогнозного значения
            double U = -1;
            // With only the five required arguments, or a missing sixth, U keeps -1. A supplied
            // sixth argument that fails coercion returns an error.
            if (parameters.Count >= BaseParametersCount + 1
                ) //если есть прогнозное значение в ячейке            
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }


            //прогнозные параметры границы распределений
            if (parameters.Count >= BaseParametersCount + 1 + 1)
            {
                // Built only when Count >= 7, i.e. at least one argument after U. A false
                // ReflectDistribBounds returns the object's Error. If a fixed twister is allowed
                // and IsStaticValue holds, GetStaticValue is returned without calling the native
                // library.
                DistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                if (!DistrExtendedParams.ReflectDistribBounds()) return DistrExtendedParams.Error;
                //шаги функции если twister зафиксирован
                if (DistrExtendedParams.IsAllowedFixedTwister())
                    if (DistrExtendedParams.IsStaticValue())
                        return DistrExtendedParams.GetStaticValue();
            }

            //шапка для определения размерности и выделения памяти под массив с результатом

            int rows = 1;//Rows count
            int cols = 1;//Cols count
            // Size of the target range. rows and cols receive its shape through out parameters and
            // replace their initial 1s.
            int rc_len = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //шапка для определения размерности выходного параметра - окончание            

            //вызов
            byte funcResult = 0;
            // A single target cell takes the scalar path. A multi-cell array formula allocates
            // rc_len doubles for the array path.
            if (rc_len == 1)
            {
                double rc = 0;
                if (DistrExtendedParams == null)
                {
                    // With no extended arguments, all four optional arrays are null and idTwister
                    // is -1.
                    funcResult = LantarioPERTAlt_Core(out rc
                , low, mode, high, lowP, highP
                , ref U
                , null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is true. Otherwise pShiftValue
                    // is null and the native side gets no shift.
                    funcResult = LantarioPERTAlt_Core(out rc
                , low, mode, high, lowP, highP
                , ref U
            , DistrExtendedParams.pBoundsMode
            , DistrExtendedParams.pMin
            , DistrExtendedParams.pMax
            , DistrExtendedParams.UseShiftValue ? DistrExtendedParams.pShift : null
            , -1
            , error_buffer);
                    // Drops the local reference once the arrays have been consumed by the call.
                    DistrExtendedParams = null;
                }

                // For a success byte the sample is still checked for sentinels: double.MaxValue
                // becomes INFINITE_POSITIVE, double.MinValue becomes INFINITE_NEGATIVE, and other
                // infinities recognised by Utils.is_infinity become INFINITE_ALL.
                if (funcResult == 0) //ошибка обработана и вырана размерность сообщения в левый верхний угол
                    return Utils.ReturnErrorStr(ref error_buffer);
                else //3 варианта бесконечного результата
                    if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else //вывыод обратно в excel в виде массива
            {
                // Sized from rc_len, which the array entry point is told through its second
                // argument.
                double[] rc = new double[rc_len];
                if (DistrExtendedParams == null)
                {
                    funcResult = LantarioPERTAltArray_Core(rc, rc_len, low, mode, high, lowP, highP
                , ref U
                , null, null, null, null, -1
                , error_buffer);
                }
                else
                {
                    funcResult = LantarioPERTAltArray_Core(rc, rc_len, low, mode, high, lowP, highP
                , ref U
            , DistrExtendedParams.pBoundsMode
            , DistrExtendedParams.pMin
            , DistrExtendedParams.pMax
            , DistrExtendedParams.UseShiftValue ? DistrExtendedParams.pShift : null
            , -1
            , error_buffer);
                    DistrExtendedParams = null;
                }
                if (funcResult == 0)
                {
                    // Returns one error string for the whole range rather than filling any cells.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Fills the grid in row-major order. With rows = 3 and cols = 2, row 0 gets
                    // rc[0] and rc[1], row 1 gets rc[2] and rc[3], and row 2 gets rc[4] and rc[5].
                    CellValue[,] rcr = new CellValue[rows, cols];//выходной массив
                    int rc_index = 0;
                    for (int row = 0; row < rows; row++) //заполняем массив
                    {
                        for (int col = 0; col < cols; col++)
                            rcr[row, col] = Utils.return_distrib_value(rc[rc_index++]);
                    }
                    return rcr;
                }
            }
        }
        /// <summary>
        /// Ignores the culture and returns the same name for every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        public string Name { get { return functionName; } }

    }
}
