/*
 * Exposes a volatile spreadsheet function that draws samples from a native core, given a minimum,
 * three x values and three probabilities. Evaluate turns the seven required arguments into doubles
 * in order and reads an optional U. When more arguments follow, it builds a CDistrExtendedParams
 * that can bound or shift the sample, or return a fixed value at once. It then sizes the output
 * from the calling formula and calls either the single-value or the array native entry point. Both
 * entry points write failure text into one static buffer that every call of this class shares, and
 * Utils.ReturnErrorStr turns that text into the returned error string.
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
    /// Represents the LantarioThreePercentiles function.
    /// </summary>
    public class LantarioThreePercentiles : ICustomFunction
    {

        /// <summary>
        /// Native single-sample entry point. A return of 0 means failure, with the message written
        /// into error_bufer; any other value means rc holds the sample. The four bounds arrays are
        /// null when no reflection arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePercentiles_Core(out Double rc, Double MinimumX, Double x1, Double x2, Double x3, Double p1, Double p2, Double p3, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);

        /// <summary>
        /// Array form of the core. It fills the caller-allocated rc with rc_len samples in one call
        /// and reports failure the same way as the single-value entry point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePercentilesArray_Core([In, Out] Double[] rc, Int32 rc_len, Double MinimumX, Double x1, Double x2, Double x3, Double p1, Double p2, Double p3, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);


        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Returned both by Name and by GetName, so the registered name and the localized name are
        /// the same string.
        /// </summary>
        string functionName = "LantarioThreePercentiles";



        //Declaring these as fields avoids creating these objects in every   
        //function call, thus improving performance. 
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Also serves as the index of the optional U argument: with seven required arguments, U
        /// sits at index 7 and any reflection arguments follow it.
        /// </summary>
        public static int BaseParametersCount = 7; //input parameters for this function without Distribution reflection definitions


        /// <summary>
        /// Initializes a new instance of the LantarioThreePercentiles function.
        /// </summary>
        public LantarioThreePercentiles()
        {

            // Seven required value arguments, then five optional ones (U and the arguments
            // CDistrExtendedParams reads), twelve in all. ConvertEmptyValueToZero is false on
            // each, so Evaluate sees an empty cell as empty rather than as 0.
            this.functionParameters = new ParameterInfo[]
            {
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},
                    new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) {  ConvertEmptyValueToZero = false},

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
        /// Marked volatile so the spreadsheet re-evaluates the function on every recalculation, and
        /// each recalculation draws a fresh sample.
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
        /// <param name="parameters">Parameters with which the instance of the LantarioThreePercentiles function is called.</param>
        /// <param name="context">Evaluation context.</param>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams distr = null;

            // Arguments are checked in order, and the first one that cannot become a double ends
            // the call with its own error text. Later invalid arguments go unreported.
            Double MinimumX = 0;
            if (!Utils.coerce_to_double(parameters[0], ref MinimumX))
                return "Error: MinimumX is not valid";

            Double x1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref x1))
                return "Error: x1 is not valid";

            Double x2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref x2))
                return "Error: x2 is not valid";

            Double x3 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref x3))
                return "Error: x3 is not valid";

            Double p1 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref p1))
                return "Error: p1 is not valid";

            Double p2 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref p2))
                return "Error: p2 is not valid";

            Double p3 = 0;
            if (!Utils.coerce_to_double(parameters[6], ref p3))
                return "Error: p3 is not valid";

            // U stays -1 when the formula stops at p3 or leaves the U slot missing, and that value
            // goes to the native core unchanged.
            Double U = -1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // A missing U is skipped rather than coerced, so a formula can leave U blank and
                // still pass reflection arguments after it.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //Distribution reflection
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distr = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // If the bounds cannot be reflected, the reflection object's error text
                    // becomes the result and the native core is never called.
                    if (!distr.ReflectDistribBounds())
                        return distr.Error;

                    // When both checks hold, the fixed value is returned before the output size is
                    // read, so no sample is drawn and even an array formula gets this single
                    // value.
                    if (distr.IsAllowedFixedTwister())
                        if (distr.IsStaticValue())
                            return distr.GetStaticValue();
                }

            }

            int number_of_rows_needed = 1;
            int number_of_columns_needed = 1;

            // Gives the number of output cells along with the row and column counts the array path
            // lays them out in. A count of 1 takes the scalar path.
            int dimension = Utils.GetOutputCellsCount(out number_of_rows_needed, out number_of_columns_needed, ref context);


            byte bOk = 0;

            if (dimension == 1)
            {

                Double rc = 0;

                if (distr == null)
                {
                    bOk = LantarioThreePercentiles_Core(out rc, MinimumX, x1, x2, x3, p1, p2, p3, ref U, null, null, null, null, -1, LantarioThreePercentiles.error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set; otherwise the core
                    // gets null for it but still receives the bounds arrays.
                    bOk = LantarioThreePercentiles_Core(out rc, MinimumX, x1, x2, x3, p1, p2, p3, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePercentiles.error_buffer);
                    distr = null;
                }


                // On success, an exact Double.MaxValue or Double.MinValue is mapped to the
                // positive or negative infinity result before the general is_infinity test, so
                // neither comes back as a raw number.
                if (bOk == 0)
                {

                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePercentiles.error_buffer);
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
                var data = new Double[dimension];

                if (distr == null)
                    bOk = LantarioThreePercentilesArray_Core(data, dimension, MinimumX, x1, x2, x3, p1, p2, p3, ref U, null, null, null, null, -1, LantarioThreePercentiles.error_buffer);
                else
                {
                    bOk = LantarioThreePercentilesArray_Core(data, dimension, MinimumX, x1, x2, x3, p1, p2, p3, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePercentiles.error_buffer);
                    distr = null;
                }

                if (bOk == 0)
                {
                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePercentiles.error_buffer);
                    return errorStr;
                }

                else
                {
                    // Samples are laid out row by row. For 2 rows and 3 columns, dimension is 6
                    // and data[4] goes to results[1, 1], since the index is 1 × 3 + 1. The loop
                    // reads rows × columns entries, so dimension must equal that product.
                    CellValue[,] results = new CellValue[number_of_rows_needed, number_of_columns_needed];

                    int index = 0;

                    // Each element goes through Utils.return_distrib_value instead of the scalar
                    // path's MaxValue, MinValue and infinity checks.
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
        /// The culture is ignored, so the function keeps the same name in every locale.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }



}
