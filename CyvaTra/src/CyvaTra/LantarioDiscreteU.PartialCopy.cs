/*
 * Defines a spreadsheet custom function that samples from a values array and a matching
 * probabilities array through the native core. Evaluate reads the optional output mode from the
 * last slot, checks both arrays and their sizes, and reads U, which is -1 when omitted. When
 * further parameters follow U, it hands them to CDistrExtendedParams for bounds and shift, and
 * that object may also supply a static value. Mode 0 calls the scalar core entry and maps extreme
 * results to infinity markers. Mode 1 calls the array entry and fills every cell of the calling
 * range. Failures come back as strings.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    public partial class LantarioDiscreteU : ICustomFunction
    {
        /// <summary>
        /// There are nine slots: values, probabilities, U, bounds mode, four more optional numbers,
        /// and the output mode. Evaluate finds the output mode by the index Length - 1, so adding a
        /// slot changes where that mode is read from. ConvertEmptyValueToZero = false keeps empty
        /// cells from arriving as zeros.
        /// </summary>
        readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //value 0
			new ParameterInfo(ParameterType.Array) {  ConvertEmptyValueToZero = false }, //Probabilities 1
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //U 2
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //pBoundsMode 3
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 4
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 5
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 6
			new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false }, //anyOptional 7
            new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false} //pOutputMode 8
		};

        string functionName = "LantarioDiscreteU";

        public LantarioDiscreteU()
        {
        }

        #region ICustomFunction Members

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
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// The function is not volatile, so unlike the bootstrap functions it is not redrawn on
        /// every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return false; }
        }

        #region DLL Import Functions
        [DllImport(InitDLLib.DllName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteU_Core(out double rc, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null); //при вызове массивы нуно записыать так (double[])(Array)arr
        [DllImport(InitDLLib.DllName, CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteUArray_Core(double[] rc, int rc_len, double[] values, int values_count, double[] probabilities, int probabilities_count, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);
        #endregion

        /// <summary>
        /// This value is the index of U and also the first index handed to CDistrExtendedParams. It
        /// is a mutable static, so changing it shifts where Evaluate reads those parameters for
        /// every instance.
        /// </summary>
        public static int BaseParametersCount = 2; //стандартное количество входных параметров

        //
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            int OutputMode = 0;
            // The output mode is read only when the caller fills all nine slots; otherwise it
            // stays 0. Any value other than 0 or 1 is rejected.
            if (parameters.Count >= functionParameters.Length)
            {
                if (!Utils.param_is_missing(parameters[functionParameters.Length - 1]))
                {
                    if (!Utils.coerce_to_int32(parameters[functionParameters.Length - 1], ref OutputMode))
                    {
                        return "Error: pOutputMode is not valid."; //к сожалению нет доступа к имени параметра
                    }
                    if ((OutputMode != 0) && (OutputMode != 1))
                    {
                        return "Error: pOutputMode must be 0 or 1 (default 0).";
                    }
                }
            }

            //values
            double[] values;
            int values_count;
            if (!CDigitsArray.InitArray(parameters[0], out values, out values_count, false))
            {
                return "Error: values is not valid";
            }

            //probabilities
            double[] probabilities;
            int probabilities_count;
            if (!CDigitsArray.InitArray(parameters[1], out probabilities, out probabilities_count, false))
            {
                return "Error: values is not valid";
            }

            // Both counts go to the core, so they must agree; for example, three values with two
            // probabilities are rejected here.
            if (values_count != probabilities_count)
                return "Error: Values and Probabilities arrays must be same size";

            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) //U
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }


                // Any slot after U, even only the output mode, makes CDistrExtendedParams parse
                // the parameters from index 2 onward. If the bounds cannot be set up, its Error
                // text is returned.
                if (parameters.Count > BaseParametersCount + 1) // еще может быть параметр OutputMode
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!ExtParams.ReflectDistribBounds())
                        return ExtParams.Error;

                    // When a fixed twister is allowed and a static value is set, that value is
                    // returned and the core is not called.
                    if (ExtParams.IsAllowedFixedTwister())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }
            }

            int columns_count = 1,
               rows_count = 1;
            // The row and column counts of the calling range are used only in report mode.
            int output_cells_count = Utils.GetOutputCellsCount(out rows_count, out columns_count, ref context);
            byte rc = 0;

            double ResVal = -1;
            if (OutputMode < 1)
            {
                if (ExtParams == null)
                {
                    rc = LantarioDiscreteU_Core(out ResVal, values, values_count, probabilities, probabilities_count,
                           ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Both branches pass
                    // twister id -1 and the shared error_buffer.
                    rc = LantarioDiscreteU_Core(out ResVal, values, values_count, probabilities, probabilities_count,
                                            ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                // A core result of 0 means failure, and the message is read from error_buffer.
                // Double.MaxValue and Double.MinValue become INFINITE_POSITIVE and
                // INFINITE_NEGATIVE, and any other infinity becomes INFINITE_ALL. A finite result
                // falls through to the final return.
                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (ResVal == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (ResVal == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(ResVal))
                    return Utils.INFINITE_ALL;
            }
            else //Report
            {
                // The report buffer has one slot per output cell, and its length is passed to the
                // core as rc_len.
                double[] Report = new double[output_cells_count];

                if (ExtParams == null)
                {
                    rc = LantarioDiscreteUArray_Core(Report, output_cells_count, values, values_count, probabilities, probabilities_count,
                                                ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    rc = LantarioDiscreteUArray_Core(Report, output_cells_count, values, values_count, probabilities, probabilities_count,
                                                ref U, ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, ExtParams.UseShiftValue ? ExtParams.pShift : null, -1, error_buffer);
                    ExtParams = null;
                }

                if (rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Report is laid out row by row; for example, in a 2x3 range, cell [1,0] takes
                // Report[3].
                var CResult = new CellValue[rows_count, columns_count];
                int pos = 0;
                for (int r = 0; r < rows_count; r++)
                    for (int c = 0; c < columns_count; c++)
                        CResult[r, c] = Utils.return_distrib_value(Report[pos++]); //double (empty/text)
                return CResult;

            }
            // This line is reached only in mode 0 with a finite sample.
            return ResVal;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

    }
}
