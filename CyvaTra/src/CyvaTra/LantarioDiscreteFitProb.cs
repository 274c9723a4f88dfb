/*
 * Exposes a spreadsheet function that takes one or more x values and a data range, plus the same
 * optional Min, Max, Increment, FillGaps and Uncertainty arguments as LantarioDiscreteFit. It
 * returns the number computed by a native routine in ModelRisk_CoreForLIB.dll. Where
 * LantarioDiscreteFit takes U, the eighth argument here is a Cumulative flag, sent to the core as
 * a one-element integer array. Evaluate checks the arguments in order and stops with an error
 * string at the first bad one. Status 0 from the native call yields the text in the class-wide
 * error buffer; any other status returns the raw result.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioDiscreteFitProb : ICustomFunction
    {
        /// <summary>
        /// Same layout as LantarioDiscreteFit_Core, except that x and x_count come before the data
        /// and pCumulative takes the place of U; a return byte of 0 is read as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteFitProb_Core
            (out double rc,
             double[] x, Int32 x_count,
             double[] data, Int64 sz,
             double[] pMinValue,
             double[] pMaxValue,
             double[] pIncrement,
             int FillGaps,
             int Uncertainty,
             Int32[] pCumulative,
             Int32[] pBoundsMode = null,
             double[] pMin = null,
             double[] pMax = null,
             double[] pShiftValue = null,
             int idTwister = -1,
             byte[] error_bufer = null);

        private string functionName = "LantarioDiscreteFitProb";

        ParameterInfo[] functionParameters;

        /// <summary>
        /// Shared by every instance and every call of this class; the native routine writes it, and
        /// it is read only after that routine reports failure.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Position of Cumulative, since x, data, Min, Max, Increment, FillGaps and Uncertainty
        /// fill indices 0 to 6.
        /// </summary>
        public static int BaseParametersCount = 7; //new parameters must me attached after FillGaps, Uncertainty, U as they are common to all distributions

        public LantarioDiscreteFitProb()
        {
            // Ten slots: two required arrays (x and data), then eight numbers that may be omitted;
            // empty cells are not converted to 0.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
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
        /// Volatile, so the function is re-evaluated on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //first argument x-----------------------
            CDistrExtendedParams Ex = null;
            double[] x;
            int x_count;
            // InitSingleDimArray supplies the x values and their count, and both are passed to the
            // core; an invalid x returns before the data is read.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            //second argument data-----------------------
            double[] d_array;
            int num_rows;
            int num_columns, elements_count;

            // As in LantarioDiscreteFit, the data size passed to the core is num_rows.
            if (!CDigitsArray.InitArray(parameters[1], out d_array, out num_rows, out num_columns, out elements_count, false))
                return "Erorr: {data} array is not valid";

            //third argument pMinValue
            double[] pMinValue = null;
            double temp0 = 0;
            // Min, Max and Increment each stay null when omitted and otherwise become a
            // one-element array; for example, Max 20 is sent as { 20 }.
            if (!Utils.param_is_missing(parameters[2]))
            {
                if (!Utils.coerce_to_double(parameters[2], ref temp0))
                    return "Error: Min must be a value";

                pMinValue = new double[1] { temp0 };
            }

            //fourth argument pMaxValue
            double[] pMaxValue = null;
            double temp1 = 0;
            if (!Utils.param_is_missing(parameters[3]))
            {
                if (!Utils.coerce_to_double(parameters[3], ref temp1))
                    return "Error: Max must be a value";

                pMaxValue = new double[1] { temp1 };
            }

            //fifth argument increment
            double[] pIncrement = null;
            double temp2 = 0;
            if (!Utils.param_is_missing(parameters[4]))
            {
                if (!Utils.coerce_to_double(parameters[4], ref temp2))
                    return "Error: Increment must be a value";

                pIncrement = new double[1] { temp2 };
            }

            //sixth argument FillGaps
            bool bFillGaps = false;
            if (!Utils.GetDefaultArgBool(parameters[5], ref bFillGaps))
            {
                return "Error: FillGaps must be TRUE or FALSE (1 or 0)";
            }

            //seventh argument Uncertainty
            bool bUncertainty = false;
            if (!Utils.GetDefaultArgBool(parameters[6], ref bUncertainty))
            {
                return "Error: Uncertainty must be TRUE or FALSE (1 or 0)";
            }

            // Cumulative defaults to false and is read only when at least eight arguments are
            // present.
            bool bCumulative = false;
            //cumulative, bouds, pmn, pmax,shiftvalue,twister
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                //eighth argument Cumulative
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";

                //other optional arguments
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Extended parsing starts at the Cumulative index, the same as in
                    // LantarioDiscreteFit. There is no static-value shortcut here, so the core is
                    // always called.
                    Ex = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Ex.ReflectDistribBounds())
                        return Ex.Error;
                }
            }            

            // Wrapped in a one-element array because the core takes Int32[]; TRUE gives { 1 }, and
            // FALSE or an omitted flag gives { 0 }.
            Int32[] iCumulative = { bCumulative ? 1 : 0 };

            //call Core library
            byte rc = 0;
            double result = 0;

            // The plain branch sends null for bounds mode, min, max and shift; the extended branch
            // sends Ex's arrays, and the shift array only when UseShiftValue is set.
            if (Ex == null)
            {
                rc = LantarioDiscreteFitProb_Core(out result,
                    x, x_count, 
                    d_array, num_rows,
                    pMinValue,
                    pMaxValue,
                    pIncrement,
                    bFillGaps ? 1 : 0,
                    bUncertainty ? 1 : 0,
                    iCumulative,
                    null, null, null, null,
                    -1, //twister type is default
                    error_buffer);
            }
            else
            {
                rc = LantarioDiscreteFitProb_Core(out result,
                    x, x_count,
                    d_array, num_rows,
                    pMinValue,
                    pMaxValue,
                    pIncrement,
                    bFillGaps ? 1 : 0,
                    bUncertainty ? 1 : 0,
                    iCumulative,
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
                // Status 0 means failure, and the message is taken from error_buffer.
                return Utils.ReturnErrorStr(ref error_buffer);
            }            

            // Unlike LantarioDiscreteFit, this function returns double.MaxValue, double.MinValue
            // and infinities unchanged.
            return result;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
