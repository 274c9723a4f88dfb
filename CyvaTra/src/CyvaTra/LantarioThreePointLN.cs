/*
 * Provides a volatile spreadsheet function that draws samples from a native core taking alpha,
 * beta, minimum and maximum. Evaluate converts those four arguments to doubles, then handles an
 * optional U and any further arguments, which CDistrExtendedParams uses to bound or shift the draw
 * or to supply a fixed value. The calling formula's output size selects either one native draw or
 * a single array call that yields a sample per cell. A static buffer shared across every call of
 * this class receives the native error text, which is returned when a draw fails.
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
    /// Represents the LantarioThreePointLN function.
    /// </summary>
    public class LantarioThreePointLN : ICustomFunction
    {

        /// <summary>
        /// Single-draw native entry point; a nonzero return means rc is valid, and 0 means
        /// error_bufer holds the failure message. The bounds and shift arrays are optional and may
        /// be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePointLN_Core(out Double rc, Double alpha, Double beta, Double minimum, Double maximum, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);

        /// <summary>
        /// Writes rc_len draws into the caller's rc array, reporting failure the same way as the
        /// single-draw form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public extern static Byte LantarioThreePointLNArray_Core([In, Out] Double[] rc, Int32 rc_len, Double alpha, Double beta, Double minimum, Double maximum, ref Double U, [In] Int32[] pBoundsMode = null, [In] Double[] pMin = null, [In] Double[] pMax = null, [In] Double[] pShiftValue = null, Int32 idTwister = -1, [In] Byte[] error_bufer = null);


        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Shared by Name and GetName.
        /// </summary>
        string functionName = "LantarioThreePointLN";



        //Declaring these as fields avoids creating these objects in every   
        //function call, thus improving performance. 
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Also indexes U: with four required arguments, U is at index 4 and reflection arguments
        /// start after it.
        /// </summary>
        public static int BaseParametersCount = 4; //input parameters for this function without Distribution reflection definitions


        /// <summary>
        /// Initializes a new instance of the LantarioThreePointLN function.
        /// </summary>
        public LantarioThreePointLN()
        {

            // Four required arguments plus five optional ones, nine in total. Empty cells are not
            // converted to zero, which lets a blank U slot be detected as missing.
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
        /// As a volatile function it is recalculated on every sheet recalculation, giving a new
        /// draw each time.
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
        /// <param name="parameters">Parameters with which the instance of the LantarioThreePointLN function is called.</param>
        /// <param name="context">Evaluation context.</param>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams distr = null;

            // Coercion runs from alpha to maximum and stops at the first failure, returning that
            // argument's message.
            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[0], ref alpha))
                return "Error: alpha is not valid";

            Double beta = 0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return "Error: beta is not valid";

            Double minimum = 0;
            if (!Utils.coerce_to_double(parameters[2], ref minimum))
                return "Error: minimum is not valid";

            Double maximum = 0;
            if (!Utils.coerce_to_double(parameters[3], ref maximum))
                return "Error: maximum is not valid";

            // Starts at -1 and stays there unless a non-missing U argument is coerced
            // successfully.
            Double U = -1;
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // Skipping a missing U keeps -1 while still allowing reflection arguments after
                // it.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                //Distribution reflection
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    distr = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Failed bound reflection returns its own error text, and the core is not
                    // called.
                    if (!distr.ReflectDistribBounds())
                        return distr.Error;

                    // An allowed fixed value is returned immediately, before the output size is
                    // read, so the native draw is skipped even for array formulas.
                    if (distr.IsAllowedFixedTwister())
                        if (distr.IsStaticValue())
                            return distr.GetStaticValue();
                }

            }

            int number_of_rows_needed = 1;
            int number_of_columns_needed = 1;

            // Supplies the output cell count together with the row and column counts; a count of 1
            // means a single draw.
            int dimension = Utils.GetOutputCellsCount(out number_of_rows_needed, out number_of_columns_needed, ref context);


            byte bOk = 0;

            if (dimension == 1)
            {

                Double rc = 0;

                if (distr == null)
                {
                    bOk = LantarioThreePointLN_Core(out rc, alpha, beta, minimum, maximum, ref U, null, null, null, null, -1, LantarioThreePointLN.error_buffer);
                }
                else
                {
                    // The shift array is included only when UseShiftValue is set.
                    bOk = LantarioThreePointLN_Core(out rc, alpha, beta, minimum, maximum, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePointLN.error_buffer);
                    distr = null;
                }


                // After a successful draw, exact Double.MaxValue and Double.MinValue are turned
                // into the infinity results first, then any remaining infinity becomes
                // INFINITE_ALL.
                if (bOk == 0)
                {

                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePointLN.error_buffer);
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
                // Holds dimension draws filled in by the array core.
                var data = new Double[dimension];

                if (distr == null)
                    bOk = LantarioThreePointLNArray_Core(data, dimension, alpha, beta, minimum, maximum, ref U, null, null, null, null, -1, LantarioThreePointLN.error_buffer);
                else
                {
                    bOk = LantarioThreePointLNArray_Core(data, dimension, alpha, beta, minimum, maximum, ref U, distr.pBoundsMode, distr.pMin, distr.pMax, distr.UseShiftValue ? distr.pShift : null, -1, LantarioThreePointLN.error_buffer);
                    distr = null;
                }

                if (bOk == 0)
                {
                    var errorStr = Utils.ReturnErrorStr(ref LantarioThreePointLN.error_buffer);
                    return errorStr;
                }

                else
                {
                    // Copies draws into the grid row by row. For 1 row and 4 columns, data[2] goes
                    // to results[0, 2]. The nested loop reads rows × columns values, so dimension
                    // must match that product.
                    CellValue[,] results = new CellValue[number_of_rows_needed, number_of_columns_needed];

                    int index = 0;

                    // Elements are converted by Utils.return_distrib_value, not by the scalar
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
        /// The culture argument has no effect on the name.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }



}
