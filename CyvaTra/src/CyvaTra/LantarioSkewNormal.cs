/*
 * Exposes a volatile spreadsheet function that reads three required numbers, an optional U and
 * optional extended bound arguments from a formula, then asks a native library for one value or a
 * block of values. Evaluate validates the inputs in order and may return a static value without
 * calling native code. Otherwise it sizes the output from the evaluation context and picks the
 * scalar or the array entry point. Both entry points signal failure by returning zero and writing
 * a message into one static byte buffer, which Evaluate turns into the returned error text.
 */
using System;
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Globalization;
using System.Runtime.InteropServices;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioSkewNormal : ICustomFunction
    {
        /// <summary>
        /// Eight slots: three required doubles, then five optional ones. Index 3 is U, and
        /// CDistrExtendedParams reads the slots from index 3 on.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Returns zero on failure and leaves its message in error_bufer; rc receives the single
        /// value. The bounds, min, max and shift arrays may be null, which Evaluate passes when no
        /// extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSkewNormal_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkewNormal_Core(out Double rc, double mu, double sigma,
         double alpha, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
        /// <summary>
        /// Array form: fills the first rc_len entries of rc, which Evaluate allocates with exactly
        /// that length.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioSkewNormalArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioSkewNormalArray_Core(Double[] rc, int rc_len, double mu, double sigma,
         double alpha, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null
           , int idTwister = -1, byte[] error_bufer = null);
                // Constructor
        string functionName = "LantarioSkewNormal";
public LantarioSkewNormal()
        {
            functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None), new ParameterInfo(ParameterType.Double, ParameterAttributes.None),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional),
        new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional), new ParameterInfo(ParameterType.Double, ParameterAttributes.Optional)
        };
            // Keeps an empty argument apart from zero, so Utils.param_is_missing can treat an
            // empty U cell as absent instead of as U = 0.
            for (int l = 0; l < functionParameters.Length; ++l)
                functionParameters[l].ConvertEmptyValueToZero = false;
        }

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
            get { return ParameterType.Double; }
        }

        /// <summary>
        /// True makes the spreadsheet re-evaluate the formula on every recalculation, not only when
        /// its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        /// <summary>
        /// Every failure path returns a string, which becomes the cell's value, so bad input shows
        /// as text instead of throwing.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
{

         
            CDistrExtendedParams specialParametersObj = null;
            Double mu = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";



            Double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error:  sigma is not valid";

            Double alpha = 0;
            if (!Utils.coerce_to_double(parameters[2], ref alpha))
                return "Error:  alpha is not valid";


            // get U now
            Double U = -1;
            // With BaseParametersCount = 3, four arguments make parameters[3] the U value and skip
            // the extended block; only a fifth argument or more builds CDistrExtendedParams. U
            // stays -1 when absent or empty.
            if (parameters.Count >= BaseParametersCount + 1)  // are there some more parameters?
            {
            // here the U parameter can be empty
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)  //  are there some additional xtended params U, Bounds etc?
                {
                    // Built over the same list with offset BaseParametersCount, so it sees U and
                    // every argument after it.
                    specialParametersObj = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A bound conversion failure ends evaluation with the object's own Error text.
                    // The static-value shortcut returns before any native call, so the output size
                    // is never queried on that path.
                    if (!specialParametersObj.ReflectDistribBounds())
                        return specialParametersObj.Error; // there were some problem in the special parameters convert
                    // check if we need static value - can we have fixed U here? in that case we return the static value
                    if (specialParametersObj.IsAllowedFixedTwister())
                        if (specialParametersObj.IsStaticValue())
                            return specialParametersObj.GetStaticValue();
                }
            }

            int row_high;
            int column_high;
            // row_high and column_high give the shape of the cells the formula fills; a count of
            // one selects the scalar path.
            int count = Utils.GetOutputCellsCount(out row_high, out column_high, ref context);

            byte rc_corr = 0;

if (count == 1)
            {
                Double rc = 0;

                if (specialParametersObj == null)
                {
                    // idTwister is always -1 in these calls. U is passed by reference, so the
                    // native routine may write it, but Evaluate does not read it afterwards.
                    rc_corr = LantarioSkewNormal_Core(out rc, mu, sigma, alpha, ref U, null, null, null, null, -1, error_buffer
                        );
                }
                else
                {
                    // pShift is passed only when UseShiftValue is set, otherwise null, so a shift
                    // array that was filled in is ignored unless that flag is on.
                    rc_corr = LantarioSkewNormal_Core(out rc, mu, sigma, alpha, ref U, specialParametersObj.pBoundsMode,
                         specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                // Zero means failure. Otherwise Double.MaxValue and Double.MinValue map to the
                // Utils positive and negative infinity markers, any other infinity maps to
                // INFINITE_ALL, and a finite value is returned as is.
                if (rc_corr == 0)  // an error
                {
                    // Reads the message the failed native call just wrote into the shared
                    // error_buffer.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (rc == Double.MaxValue) return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                else return rc;
            }
            else
            {
                // Exactly count entries, matching the rc_len passed to the array entry point.
                Double[] rc = new Double[count];
                if (specialParametersObj == null)
                {
                    rc_corr = LantarioSkewNormalArray_Core(rc, count, mu, sigma, alpha, ref U, null, null, null, null, -1, error_buffer
                    );
                }
                else
                {
                    rc_corr = LantarioSkewNormalArray_Core(rc, count, mu, sigma, alpha, ref U, specialParametersObj.pBoundsMode,
                  specialParametersObj.pMin, specialParametersObj.pMax, specialParametersObj.UseShiftValue ? specialParametersObj.pShift : null
                        , -1, error_buffer);
                    specialParametersObj = null; // erase any special parameters 
                }

                if (rc_corr == 0)  // an error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row by row: for a 2 by 3 output, rc[0..2] fill row 0 and rc[3..5]
                    // fill row 1, so count must equal row_high times column_high. Each element
                    // goes through return_distrib_value instead of the scalar sentinel checks.
                    CellValue[,] value = new CellValue[row_high, column_high];
                    int index = 0;
                    for (int i = 0; i < row_high; i++)
                        for (int j = 0; j < column_high; j++)
                            value[i, j] = Utils.return_distrib_value(rc[index++]);
                    return value;
                }
            }
}
        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this class; after a
        /// failure it holds whatever the native routine wrote last.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Ignores culture, so the function carries the same name in every locale.
        /// </summary>
        public string GetName(CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// The count of required arguments and also the index of U. Evaluate's branches and the
        /// CDistrExtendedParams offset rely on it matching the three required slots declared in the
        /// constructor.
        /// </summary>
        public static int BaseParametersCount = 3;
    }
}
