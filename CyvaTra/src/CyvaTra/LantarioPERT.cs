/*
 * Lets a spreadsheet cell draw samples from a three-argument distribution computed by a native
 * library through P/Invoke. Evaluate checks minimum, mode and maximum, reads an optional U, and,
 * when more arguments follow, builds a CDistrExtendedParams whose bound and shift arrays are
 * passed to the native call. The size of the output range, taken from the evaluation context,
 * decides between the scalar entry point and the array one. A zero byte from either native call
 * counts as failure, and the message is then read from a static buffer shared by every evaluation
 * of this class.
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
    /// Spreadsheet function LantarioPERT(minimum, mode, maximum, [U], [lower mode], [lower bound],
    /// [upper mode], [upper bound]). It returns one sample or fills the selected range.
    /// </summary>
    public class LantarioPERT :
        ICustomFunction
    {

        /// <summary>
        /// Writes one sample to rc. Evaluate treats a zero return byte as failure, with the message
        /// left in error_bufer. U is passed by reference, so the native side can both read and
        /// write it. The bound arrays are null when no bound arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERT_Core
        (
                   out double rc //result
        , [MarshalAs(UnmanagedType.R8)] double minimum
        , [MarshalAs(UnmanagedType.R8)] double mode
        , [MarshalAs(UnmanagedType.R8)] double maximum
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
        /// Fills rc with rc_len samples in one call. SizeParamIndex = 1 tells the marshaller that
        /// rc_len holds the length of rc. It uses the same return convention and optional arrays as
        /// the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTArray_Core(
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc
        , [MarshalAs(UnmanagedType.SysInt)] int rc_len
        , [MarshalAs(UnmanagedType.R8)] double minimum
        , [MarshalAs(UnmanagedType.R8)] double mode
        , [MarshalAs(UnmanagedType.R8)] double maximum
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
        /// Static, so one buffer of Utils.ERROR_BUFFERS_SIZE bytes serves every instance and every
        /// call. Its contents only matter right after a native call has returned zero.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioPERT";
        /// <summary>
        /// Also the index of the first optional argument: U is parameters[3], and any argument from
        /// parameters[4] on triggers the extended bounds.
        /// </summary>
        public static int BaseParametersCount = 3; // the minumum number of parameters

        /// <summary>
        /// ConvertEmptyValueToZero = false keeps empty cells from becoming 0, so an omitted U or
        /// bound can still be told apart from a real zero.
        /// </summary>
        readonly ParameterInfo[] functionParameters = {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //minimum
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //maximum      
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //U value
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bound
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bound
};
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        /// <summary>
        /// Volatile, so the host evaluates the formula again on every recalculation and a new
        /// sample is drawn each time.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        /// <summary>
        /// Returns, in order of precedence, a text error from argument checks, an error from the
        /// bounds object, a static value, a native error string, or the sample itself as a scalar
        /// or a rows x cols array.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
                                EvaluationContext context)
        {
            //шапка общего фрагмента
            CDistrExtendedParams DistrExtendedParams = null; //общность с ревертом
            //шапка общего фрагмента - окончание

            //параметры распределения
            double minimum = 0;
            // A false result from coerce_to_double stops evaluation with a message naming the
            // argument, before any native work is done.
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";
            double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";
            double maximum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref maximum))
                return "Error: maximum is not valid";


            //параметры прогнозного значения
            double U = -1;
            // U stays -1 when only three arguments are given or the fourth is missing. A U that is
            // present but cannot be coerced is an error, not ignored.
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
                // Created only when Count >= 5 here. If ReflectDistribBounds fails, its Error text
                // is the result. If the twister may be fixed and the value is static,
                // GetStaticValue is returned and the native library is never called.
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
            // Counts the cells of the range receiving the formula. It also sets rows and cols, so
            // their initial values of 1 are always overwritten.
            int rc_len = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //шапка для определения размерности выходного параметра - окончание            

            //вызов
            byte funcResult = 0;
            // One cell uses the scalar entry point. Any other count allocates rc_len doubles and
            // uses the array entry point.
            if (rc_len == 1)
            {
                double rc = 0;
                if (DistrExtendedParams == null)
                {
                    funcResult = LantarioPERT_Core(out rc
                , minimum, mode, maximum
                , ref U
                , null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Shift values are passed only when UseShiftValue is set. Every native call
                    // here passes idTwister as -1.
                    funcResult = LantarioPERT_Core(out rc
                , minimum, mode, maximum
                , ref U
            , DistrExtendedParams.pBoundsMode
            , DistrExtendedParams.pMin
            , DistrExtendedParams.pMax
            , DistrExtendedParams.UseShiftValue ? DistrExtendedParams.pShift : null
            , -1
            , error_buffer);
                    DistrExtendedParams = null;
                }

                // double.MaxValue maps to INFINITE_POSITIVE and double.MinValue to
                // INFINITE_NEGATIVE. Any other value that Utils.is_infinity accepts maps to
                // INFINITE_ALL. Finite samples are returned unchanged.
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
                double[] rc = new double[rc_len];
                if (DistrExtendedParams == null)
                {
                    funcResult = LantarioPERTArray_Core(rc, rc_len, minimum, mode, maximum
                , ref U
                , null, null, null, null, -1
                , error_buffer);
                }
                else
                {
                    funcResult = LantarioPERTArray_Core(rc, rc_len, minimum, mode, maximum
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
                    // On failure the whole range receives this single error string instead of an
                    // array.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Copies the flat buffer row by row. For rows = 2 and cols = 3, rc[0..2] fill
                    // row 0 and rc[3..5] fill row 1, so rc must hold at least rows * cols values.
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
        /// The culture is ignored, so the function has the same name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        public string Name { get { return functionName; } }

    }
}
