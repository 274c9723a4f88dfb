/*
 * Exposes a spreadsheet function that checks a data range and the optional Min, Max, Increment,
 * FillGaps, Uncertainty and U arguments, passes them to a native routine in
 * ModelRisk_CoreForLIB.dll, and returns the one number that routine produces. Evaluate reads the
 * arguments by fixed position and returns an error string at the first invalid one. It builds a
 * CDistrExtendedParams object only when arguments beyond U are present. When the native call
 * returns status 0, the text in the class-wide error buffer is returned instead of a number;
 * otherwise extreme results are turned into the Utils infinity values.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioDiscreteFit : ICustomFunction
    {
        /// <summary>
        /// Native entry point. Evaluate treats a returned byte of 0 as failure, with the message
        /// written to error_bufer, and the computed value comes back through rc. Each optional
        /// array is null when the matching spreadsheet argument was omitted.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteFit_Core
            (out double rc,
             double[] data, Int64 sz,
             double[] pMinValue,
             double[] pMaxValue,
             double[] pIncrement,
             int FillGaps,
             int Uncertainty,
             ref double U,
             Int32[] pBoundsMode = null,
             double[] pMin = null,
             double[] pMax = null,
             double[] pShiftValue = null,
             int idTwister = -1,
             byte[] error_bufer = null);

        private string functionName = "LantarioDiscreteFit";

        ParameterInfo[] functionParameters;

        /// <summary>
        /// One buffer for the class, shared by every instance and every call; the native routine
        /// writes into it, and ReturnErrorStr reads it only after a failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index of U in the argument list, since data, Min, Max, Increment, FillGaps and
        /// Uncertainty take indices 0 to 5; it is also the start index handed to
        /// CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 6; //new parameters must me attached after FillGaps, Uncertainty, U as they are common to all distributions

        public LantarioDiscreteFit()
        {
            // Nine slots: the required data array, then eight numbers that may be omitted;
            // ConvertEmptyValueToZero = false keeps an empty cell from arriving as 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false}
            };
        }

        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Volatile, so the spreadsheet recomputes this function on every recalculation and not
        /// only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //first argument data
            CDistrExtendedParams Ex = null;
            double[] d_array;
            int num_rows;
            int num_columns, elements_count;

            // InitArray fills d_array from the data argument and reports its rows, columns and
            // element count; only num_rows is later passed to the core as the data size.
            if (!CDigitsArray.InitArray(parameters[0], out d_array, out num_rows, out num_columns, out elements_count, false))
                return "Erorr: {data} array is not valid";

            //second argument pMinValue
            double[] pMinValue = null;
            double temp0 = 0;
            // Min, Max and Increment each stay null when omitted and otherwise become a
            // one-element array, so the core gets null for a missing value and an array for a
            // given one; for example, Min 5 is sent as { 5 }.
            if (!Utils.param_is_missing(parameters[1]))
            {
                if (!Utils.coerce_to_double(parameters[1], ref temp0))
                    return "Error: Min must be a value";

                pMinValue = new double[1] { temp0 };
            }

            //third argument pMaxValue
            double[] pMaxValue = null;
            double temp1 = 0;
            if (!Utils.param_is_missing(parameters[2]))
            {
                if (!Utils.coerce_to_double(parameters[2], ref temp1))
                    return "Error: Max must be a value";

                pMaxValue = new double[1] { temp1 };
            }

            //fourth argument increment
            double[] pIncrement = null;
            double temp2 = 0;
            if (!Utils.param_is_missing(parameters[3]))
            {
                if (!Utils.coerce_to_double(parameters[3], ref temp2))
                    return "Error: Increment must be a value";

                pIncrement = new double[1] { temp2 };
            }

            //fifth argument FillGaps
            bool bFillGaps = false;
            if (!Utils.GetDefaultArgBool(parameters[4], ref bFillGaps))
            {
                return "Error: FillGaps must be TRUE or FALSE (1 or 0)";
            }

            //six argument Uncertainty
            bool bUncertainty = false;
            if (!Utils.GetDefaultArgBool(parameters[5], ref bUncertainty))
            {
                return "Error: Uncertainty must be TRUE or FALSE (1 or 0)";
            }

            //seventh argument U
            double U = -1;
            // U is read only when at least seven arguments were supplied; otherwise it stays -1
            // and is still passed to the core by reference.
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //other optional arguments
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // With more than seven arguments, the trailing ones are parsed by
                    // CDistrExtendedParams, which receives the whole list and index 6; if
                    // ReflectDistribBounds fails, its Error text is returned.
                    Ex = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Ex.ReflectDistribBounds())
                        return Ex.Error;

                    // When a fixed twister is allowed and the extended arguments describe a static
                    // value, that value is returned at once and the core is not called.
                    if (Ex.IsAllowedFixedTwister())
                        if (Ex.IsStaticValue()) return Ex.GetStaticValue();
                }
            }

            //variables for output array
            int rows = 1;
            int columns = 1;
            int elements_count1 = Utils.GetOutputCellsCount(out rows, out columns, ref context);

            //call Core library
            byte rc = 0;
            double result = 0;

            // Without extended arguments, the bounds mode, min, max and shift slots are sent as
            // null; with them, Ex supplies those arrays, and the shift array is sent only when
            // UseShiftValue is set.
            if (Ex == null)
            {
                rc = LantarioDiscreteFit_Core(out result,
                    d_array, num_rows,
                    pMinValue,
                    pMaxValue,
                    pIncrement,
                    bFillGaps ? 1 : 0,
                    bUncertainty ? 1 : 0, 
                    ref  U,
                    null, null, null, null,
                    -1, //twister type is default
                    error_buffer);
            }
            else 
            {
                rc = LantarioDiscreteFit_Core(out result,
                    d_array, num_rows,
                    pMinValue,
                    pMaxValue,
                    pIncrement,
                    bFillGaps ? 1 : 0,
                    bUncertainty ? 1 : 0,
                    ref  U,
                    Ex.pBoundsMode,
                    Ex.pMin,
                    Ex.pMax, 
                    Ex.UseShiftValue ? Ex.pShift : null,
                    -1, //twister type is default                                        
                    error_buffer);
                Ex = null;
            }

            //prepare output -------------------
            if (rc == 0)
            {
                // Status 0 means failure, so the message is read from error_buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if (result == double.MaxValue)
                return Utils.INFINITE_POSITIVE;
            else if (result == double.MinValue)
                return Utils.INFINITE_NEGATIVE;
            else if (Utils.is_infinity(result))
                return Utils.INFINITE_ALL;

            // Reached only when the status is nonzero and the result is finite; double.MaxValue,
            // double.MinValue and any infinity were already mapped to INFINITE_POSITIVE,
            // INFINITE_NEGATIVE and INFINITE_ALL.
            return result;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
