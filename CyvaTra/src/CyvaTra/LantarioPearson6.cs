/*
 * Provides a three-argument distribution sampler (alpha1, alpha2, beta) as a volatile spreadsheet
 * function whose sampling is done by a native library through P/Invoke. Evaluate coerces the three
 * required arguments, reads an optional U, and hands any bound arguments to CDistrExtendedParams,
 * which may return early with an error or a static value. The output range size picks between a
 * scalar native call and an array call whose flat result is laid out row by row. Every failing
 * native call leaves its message in one static buffer shared across evaluations.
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
    /// Spreadsheet function LantarioPearson6(alpha1, alpha2, beta, [U], [lower mode], [lower
    /// bound], [upper mode], [upper bound]). It returns one sample, or fills the whole selected
    /// range when entered as an array formula.
    /// </summary>
    public class LantarioPearson6 :
        ICustomFunction
    {

        /// <summary>
        /// Returns a sample through rc. Evaluate treats a zero byte as failure, with the message
        /// written to error_bufer. U is passed by reference and the bound arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson6_Core
        (
                   out double rc //result
        , [MarshalAs(UnmanagedType.R8)] double alpha1
        , [MarshalAs(UnmanagedType.R8)] double alpha2
        , [MarshalAs(UnmanagedType.R8)] double beta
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
        /// Writes rc_len samples into rc. SizeParamIndex = 1 ties the length of rc to rc_len. The
        /// rest of the arguments mirror the scalar entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll"
        , CharSet = CharSet.Unicode)]
        public static extern byte LantarioPearson6Array_Core(
        [MarshalAs(UnmanagedType.LPArray, SizeParamIndex = 1)] double[] rc
        , [MarshalAs(UnmanagedType.SysInt)] int rc_len
        , [MarshalAs(UnmanagedType.R8)] double alpha1
        , [MarshalAs(UnmanagedType.R8)] double alpha2
        , [MarshalAs(UnmanagedType.R8)] double beta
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
        /// One static buffer for all instances. Utils.ReturnErrorStr reads it only after a zero
        /// return byte.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioPearson6";
        /// <summary>
        /// Marks where optional arguments begin: U is parameters[3], and a fifth argument or more
        /// enables the bounds object.
        /// </summary>
        public static int BaseParametersCount = 3; // the minumum number of parameters

        /// <summary>
        /// Blank cells are not converted to zero, so Utils.param_is_missing can treat an empty U
        /// cell as absent.
        /// </summary>
        readonly ParameterInfo[] functionParameters = {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //alpha1
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //alpha2
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.None) { ConvertEmptyValueToZero = false } //beta  
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //U value
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //lower bound
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bounds mode
        , new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }  //upper bound
};
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Double; } }
        /// <summary>
        /// Volatile, so every recalculation of the sheet evaluates the formula again and draws a
        /// new sample.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        /// <summary>
        /// The first invalid required argument ends evaluation with a text error. Otherwise the
        /// result is a static value, a native error string, or samples shaped like the target
        /// range.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters,
                                EvaluationContext context)
        {
            //шапка общего фрагмента
            CDistrExtendedParams DistrExtendedParams = null; //общность с ревертом
            //шапка общего фрагмента - окончание

            //параметры распределения
            double alpha1 = 0;
            // Coercion failures produce messages naming alpha1, alpha2 or beta. Only the first
            // failing argument is reported.
            if (!Utils.coerce_to_double(parameters[0], ref alpha1))
                return "Error: alpha1 is not valid";
            double alpha2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref alpha2))
                return "Error: alpha2 is not valid";
            double beta = 0;
            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";


            //параметры прогнозного значения
            double U = -1;
            // U defaults to -1 when absent or blank. A U present but not coercible is rejected
            // with an error.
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
                // Only when Count >= 5. A ReflectDistribBounds failure returns Error. If both
                // IsAllowedFixedTwister and IsStaticValue hold, GetStaticValue is the result and
                // no sample is drawn.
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
            // Asks the context how many cells the formula fills. rows and cols are set through out
            // parameters, so the initial 1s never survive.
            int rc_len = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            //шапка для определения размерности выходного параметра - окончание            

            //вызов
            byte funcResult = 0;
            // The scalar path handles a single output cell. Every other count goes to the array
            // path with a buffer of rc_len doubles.
            if (rc_len == 1)
            {
                double rc = 0;
                if (DistrExtendedParams == null)
                {
                    // Without extended arguments the optional arrays are null and idTwister is -1.
                    funcResult = LantarioPearson6_Core(out rc
                , alpha1, alpha2, beta
                , ref U
                , null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is true, so shift data is
                    // ignored unless enabled.
                    funcResult = LantarioPearson6_Core(out rc
                , alpha1, alpha2, beta
                , ref U
            , DistrExtendedParams.pBoundsMode
            , DistrExtendedParams.pMin
            , DistrExtendedParams.pMax
            , DistrExtendedParams.UseShiftValue ? DistrExtendedParams.pShift : null
            , -1
            , error_buffer);
                    DistrExtendedParams = null;
                }

                // A success byte still gets sentinel checks in this order: MaxValue, MinValue,
                // then Utils.is_infinity. A sample of double.MaxValue is therefore shown as
                // INFINITE_POSITIVE, not as a number.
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
                // Holds the flat result for the whole range. Its length is passed to the native
                // side as rc_len.
                double[] rc = new double[rc_len];
                if (DistrExtendedParams == null)
                {
                    funcResult = LantarioPearson6Array_Core(rc, rc_len, alpha1, alpha2, beta
                , ref U
                , null, null, null, null, -1
                , error_buffer);
                }
                else
                {
                    // Same bound and shift arrays as the scalar call, forwarded for the array
                    // entry point.
                    funcResult = LantarioPearson6Array_Core(rc, rc_len, alpha1, alpha2, beta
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
                    // An array failure returns one error string instead of a grid.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // rcr has the shape of the target range. It is filled row by row from rc, for
                    // example rows = 1 and cols = 4 takes rc[0..3] into row 0.
                    CellValue[,] rcr = new CellValue[rows, cols];//выходной массив
                    int rc_index = 0;
                    for (int row = 0; row < rows; row++) //заполняем массив
                    {
                        // Each value passes through Utils.return_distrib_value, and rc_index
                        // advances once per cell.
                        for (int col = 0; col < cols; col++)
                            rcr[row, col] = Utils.return_distrib_value(rc[rc_index++]);
                    }
                    return rcr;
                }
            }
        }
        /// <summary>
        /// The culture argument is ignored, so the function name is the same in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        public string Name { get { return functionName; } }

    }
}
