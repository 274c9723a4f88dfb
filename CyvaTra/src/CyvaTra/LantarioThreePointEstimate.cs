/*
 * Registers a volatile spreadsheet function that samples a native core from a minimum, a mode, an
 * X and a P. Evaluate coerces those four arguments to doubles, reads an optional U at index 4, and
 * passes any arguments after U to CDistrExtendedParams for bounds, shift or a fixed-value
 * shortcut. The output size of the calling formula decides between the single-value native call
 * and the array call that fills every output cell at once. Native failures leave their text in a
 * static buffer shared by all calls of this class, and that text is returned as the cell result.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading;
using System.Collections;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Represents the LantarioThreePointEstimate function.
    /// </summary>
    public class LantarioThreePointEstimate : ICustomFunction
    {

        /// <summary>
        /// Draws one sample into rc. A return of 0 signals failure, with the text placed in
        /// error_bufer. The bounds and shift arrays may be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePointEstimate_Core(out Double rc, Double minimum, Double mode, Double X, Double P, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);

        /// <summary>
        /// Fills the caller-allocated rc with rc_len samples, using the same 0-means-failure
        /// convention as the single-value form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePointEstimateArray_Core([In, Out] Double[] rc, Int32 rc_len, Double minimum, Double mode, Double X, Double P, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);


        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Serves as both the Name and the GetName result.
        /// </summary>
        string functionName = "LantarioThreePointEstimate";



        //Declaring these as fields avoids creating these objects in every   
        //function call, thus improving performance. 
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Also the position of U in the argument list: index 4, directly after the four required
        /// arguments.
        /// </summary>
        public static int BaseParametersCount = 4; //input parameters for this function without Distribution reflection definitions


        /// <summary>
        /// Initializes a new instance of the LantarioThreePointEstimate function.
        /// </summary>
        public LantarioThreePointEstimate()
        {

            // Four required value arguments, then five optional ones for U and the reflection
            // arguments, nine in all. Because empty cells are not turned into zero, Evaluate can
            // tell an omitted U apart from an explicit 0.
            this.functionParameters = new ParameterInfo[]
            {
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false}
            };
        }
        #region ICustomFunction Members

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        public string Name
        {
            get { return functionName; }
        }

        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }


        /// <summary>
        /// Volatile, so every recalculation of the sheet calls Evaluate again and produces a new
        /// sample.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// Performs the instance of the function.
        /// </summary>
        /// <returns>Either a single sampled value, an array of sampled values 
        /// or an error text.</returns>
        /// <param name="parameters">Parameters with which the instance of the LantarioThreePointEstimate function is called.</param>
        /// <param name="context">Evaluation context.</param>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams distr = null;

            // The first argument that fails coercion ends the call with its own message; the
            // checks run in order from minimum to P.
            Double minimum = 0;
            if (!Utils.coerce_to_double(parameters[0], ref minimum))
                return "Error: minimum is not valid";


            Double mode = 0;
            if (!Utils.coerce_to_double(parameters[1], ref mode))
                return "Error: mode is not valid";

            Double X = 0;
            if (!Utils.coerce_to_double(parameters[2], ref X))
                return "Error: X is not valid";

            Double P = 0;
            if (!Utils.coerce_to_double(parameters[3], ref P))
                return "Error: P is not valid";

            // Without a usable U argument, -1 is what reaches the native core.
            Double U = -1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // A blank U slot is left at -1, which still lets reflection arguments be supplied
                // after it.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //Distribution reflection
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distr = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A reflection error is returned as text, and no sample is drawn.
                    if (!distr.ReflectDistribBounds())
                        return distr.Error;

                    // A permitted fixed value is returned before the output size is read, so the
                    // native core is skipped and array callers also get just this value.
                    if (distr.IsAllowedFixedTwister())
                        if (distr.IsStaticValue())
                            return distr.GetStaticValue();
                }

            }

            int number_of_rows_needed = 1;
            int number_of_columns_needed = 1;

            // Reports the cell count along with the row and column counts the array path uses; 1
            // selects the scalar path.
            int dimension = Utils.GetOutputCellsCount(out number_of_rows_needed, out number_of_columns_needed, ref context);


            byte bOk = 0;

            if (dimension == 1)
            {

                Double rc = 0;

                if (distr == null)
                {
                    bOk = LantarioThreePointEstimate_Core(out rc, minimum, mode, X, P, ref U, null, null, null, null, -1, LantarioThreePointEstimate.error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set, and null is sent
                    // otherwise.
                    bOk = LantarioThreePointEstimate_Core(out rc, minimum, mode, X, P, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePointEstimate.error_buffer);
                    distr = null;
                }


                // After success, exact Double.MaxValue and Double.MinValue become the positive and
                // negative infinity results, and any other infinity becomes INFINITE_ALL.
                if (bOk == 0)
                {

                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePointEstimate.error_buffer);
                    return errorStr;
                }

                else if (rc == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                else
                    return rc;

            }
            else
            {
                // Buffer for the array core to fill with dimension samples.
                var data = new Double[dimension];

                if (distr == null)
                    bOk = LantarioThreePointEstimateArray_Core(data, dimension, minimum, mode, X, P, ref U, null, null, null, null, -1, LantarioThreePointEstimate.error_buffer);
                else
                {
                    bOk = LantarioThreePointEstimateArray_Core(data, dimension, minimum, mode, X, P, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePointEstimate.error_buffer);
                    distr = null;
                }

                if (bOk == 0)
                {
                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePointEstimate.error_buffer);
                    return errorStr;
                }

                else
                {
                    // Fills the grid row by row from data. With 3 rows and 2 columns, data[3]
                    // lands in results[1, 1], since the index is 1 × 2 + 1. This requires
                    // dimension to equal rows × columns.
                    CellValue[,] results = new CellValue[number_of_rows_needed, number_of_columns_needed];

                    int index = 0;

                    // Elements pass through Utils.return_distrib_value rather than the scalar
                    // path's infinity checks.
                    for (int i = 0; i < number_of_rows_needed; i++)
                    {
                        for (int j = 0; j < number_of_columns_needed; j++)
                            results[i, j] = Utils.return_distrib_value(data[index++]);
                    }


                    return results;
                }


            }


        }
        #endregion



        /// <summary>
        /// Returns the same name whatever the culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }



}
