/*
 * Samples from an ogive distribution built from a list of values by calling native routines in
 * ModelRisk_CoreForLIB.dll, returning one number or an array of numbers that fills the calling
 * cells. Evaluate converts min and max, turns the values into a native cache handle with
 * MakeOgiveCache, then reads an optional U and optional bound and shift settings. The output cell
 * count read from the evaluation context picks the routine: LantarioOgiveU_Core for one cell, or
 * LantarioOgiveUArray_Core for a block. Native failures report their text through the static
 * error_buffer shared by every call.
 */
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

/***************************************************
 * LantarioOgiveU spreadsheet function
 * 
 * the class executes LantarioOgiveU_Core function, located in ModelRisk_CoreForLIB.dll, where actual math is done
 ***************************************************/
namespace CyvaTra
{
    /// <summary>
    /// Registered as a spreadsheet function with three required arguments (min, max, values)
    /// followed by up to four optional ones, the first of which is U.
    /// </summary>
    public class LantarioOgiveU : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioOgiveU";
        /// <summary>
        /// Index of the first optional argument; parameters[3] is read as U and is also the start
        /// index given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 3;

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];   // error string buffer that can be passed a LIB function

        /// <summary>
        /// Single-sample routine; U is passed by reference, and idTwister takes -1 at every call
        /// site here.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOgiveU_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioOgiveU_Core(out double rc,
               double            min,
               double            max,
               nint              values,
               int               bSort,
               int               values_count,
               ref double        U,
               int[]             pBoundsMode  = null,
               double[]          pMin         = null,
               double[]          pMax         = null,
               double[]          pShiftValue = null,
               int               idTwister    = -1,  // no by default
               byte[]            error_bufer  = null );

        /// <summary>
        /// Array routine that writes rc_len samples into rc, which the caller allocates at that
        /// length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioOgiveUArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioOgiveUArray_Core(
               double[]  rc,
               int       rc_len,
               double            min,
               double            max,       
               nint              values,
               int               bSort,
               int               values_count,
               ref double        U,
               int[]             pBoundsMode  = null,
               double[]          pMin         = null,
               double[]          pMax         = null,
               double[]          pShiftValue = null,
               int               idTwister    = -1,  // no by default
               byte[] error_bufer = null);

        /// <summary>
        /// Builds a native cache from the values array and returns its handle, which both core
        /// routines take as their values argument.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "MakeOgiveCache", CharSet = CharSet.Unicode)]
        public static extern nint MakeOgiveCache(double[] Values, int Values_length);


        public LantarioOgiveU()      // constructor
        {
                       
            // Seven slots in all: indexes 0 to 2 are required and 3 to 6 are optional.
            functionParameters = new ParameterInfo[]
            { 
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
                 new ParameterInfo(ParameterType.Number, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter
                 new ParameterInfo(ParameterType.Array, 0)
                 { ConvertEmptyValueToZero = false},            // obligatory parameter

                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter   
                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter
                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter
                 new ParameterInfo(ParameterType.Number, 1)
                 { ConvertEmptyValueToZero = false},            // optinal parameter

            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        // result of this function is a number
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        // function is "volatile", i.e. it is recalculated each time the spreadsheet recalculates
        bool IFunction.Volatile
        {
            get { return true; }
        }


        // evaluation callback defined with the ICustomFunction interface
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams pAdvancedParams = null;     // for optional parameters

            // convert spreadsheet parameters to doubles

            double min = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref min))
                return "Error: min is not valid";

            double max = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref max))
                return "Error: max is not valid";

            // The values argument is flattened to a double array; values_length is passed on as
            // values_count.
            if (!CDigitsArray.InitArray(parameters[2], out double[] values, out int values_length, false))
            {
                return "Error: values is not valid";
            }
            // The cache is built before the optional arguments are checked, so it is created even
            // when a later check returns an error.
            nint pOgive = MakeOgiveCache(values, values_length);


            // A U of -1.0 stands when the argument is absent or left empty; otherwise the cell
            // value replaces it, for example 0.25.
            double U = -1.0;               // external parameter that can be passed from the spreadsheet  
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // An argument skipped inside the list, such as LantarioOgiveU(1,5,A1:A9,,2), keeps
                // the default U and still lets later settings be read.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))        // U value expected if parameter is not missed
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Bound and shift settings are parsed only when at least one argument follows U.
                if (parameters.Count > (BaseParametersCount + 1))          // optinal parameters are defined?
                {

                    //---------------------------------------------------------------------------------------
                    // optional parameters validation
                    pAdvancedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!pAdvancedParams.ReflectDistribBounds())
                        return pAdvancedParams.Error;

                    // When a fixed twister is allowed and the settings describe a static value,
                    // that value is returned at once and no native sampling runs.
                    if (pAdvancedParams.IsAllowedFixedTwister() &&
                        pAdvancedParams.IsStaticValue())
                        return pAdvancedParams.GetStaticValue();

                    //---------------------------------------------------------------------------------------
                }
            }


            // get output params count
            int numRows = 1;
            int numCols = 1;
            // Gives the number of results to produce and the row and column shape of the cell
            // block they will fill.
            int call_count = Utils.GetOutputCellsCount(out numRows, out numCols, ref context);
            // call a ModelRisk function to get result
            byte bInit;
            // A single calling cell takes the scalar routine and returns one number instead of a
            // one-by-one array.
            if (call_count == 1)
            {
                double result = 0.0;
                if (pAdvancedParams == null)
                {
                    // Without extra settings every bound and shift array is null, so the native
                    // routine applies its own defaults.
                    bInit = LantarioOgiveU_Core(out result,
                               min, max, pOgive, 0, values_length, ref U, null, null, null, null, -1,
                                            error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise null is
                    // sent as in the plain call.
                    bInit = LantarioOgiveU_Core(out result,
                               min, max, pOgive, 0, values_length, ref U,
                                            pAdvancedParams.pBoundsMode, pAdvancedParams.pMin, pAdvancedParams.pMax, pAdvancedParams.UseShiftValue ? pAdvancedParams.pShift : null, -1,
                                            error_buffer);
                    pAdvancedParams = null;
                }

                // A zero return means failure; the message the native code wrote into error_buffer
                // is returned as the cell value.
                if (bInit == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // The extreme double values are checked before the general infinity test so that
                // each keeps its own signed marker.
                if (result == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                // check for infinite - shouldn't be in this distribution
                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;                          // and function ends here
            }
            else             // LantarioOgiveUArray_Core function can return array, so we call it if numRows and numCols have bigger values
            {
                // Sized by call_count, since the native routine fills exactly rc_len entries.
                double[] results = new double[call_count];
                if (pAdvancedParams == null)
                {
                    bInit = LantarioOgiveUArray_Core(results, call_count,
                               min, max, pOgive, 0, values_length, ref U, null, null, null, null, -1,
                                            error_buffer);
                }
                else
                {
                    bInit = LantarioOgiveUArray_Core(results, call_count,
                               min, max, pOgive, 0, values_length, ref U,
                                            pAdvancedParams.pBoundsMode, pAdvancedParams.pMin, pAdvancedParams.pMax, pAdvancedParams.UseShiftValue ? pAdvancedParams.pShift : null, -1,
                                            error_buffer);
                    pAdvancedParams = null;
                }
                if (bInit == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // end convert to a cells array
                CellValue[,] result_cells = new CellValue[numRows, numCols];
                // Results are laid out row by row: for a 2-by-3 block, results[0..2] fill row 0
                // and results[3..5] fill row 1. The loop reads numRows*numCols entries from an
                // array of call_count entries.
                int actPosition = 0;
                // Each sample goes through Utils.return_distrib_value, which turns the raw double
                // into a cell value.
                for (int iRow = 0; iRow < numRows; iRow++)
                    for (int iCol = 0; iCol < numCols; iCol++)
                        result_cells[iRow, iCol] = Utils.return_distrib_value(results[actPosition++]);

                return result_cells;                                // and function ends here
            }
        }


        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }
}
