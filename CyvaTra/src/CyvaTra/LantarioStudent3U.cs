/*
 * Publishes LantarioStudent3U, a spreadsheet custom function backed by the native LantarioStudent3
 * routines in ModelRisk_CoreForLIB.dll and taking mu, sigma, nu, U and optional extras. Evaluate
 * validates the three base numbers, reads U when its slot exists, and builds CDistrExtendedParams
 * from any later arguments. That object may reject the bounds or return a static value before
 * native code runs. A single output cell gets one value from the scalar routine, and a larger
 * range gets a buffer filled by the array routine and copied row by row. A zero status from either
 * routine turns into the message held in the class-wide static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra {
    public class LantarioStudent3U : ICustomFunction {
        /// <summary>
        /// Returns zero on failure with the message in error_bufer. U is passed by reference, and
        /// the option arrays can be null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent3_Core(out double rc, double mu, double sigma, double nu,
                ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
                byte[] error_bufer = null);

        /// <summary>
        /// Multi-value variant that fills rc with rc_len results at once.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioStudent3Array_Core(double[] rc, int rc_len,
                    double mu, double sigma, double nu, ref double U, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1,
                    byte[] error_bufer = null);

        /// <summary>
        /// Shared across every instance and evaluation of this class, and consulted only after a
        /// zero status.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        string functionName = "LantarioStudent3U";
        readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// mu, sigma and nu come first, so U is read at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        public LantarioStudent3U() {
            // Eight slots: mu, sigma, nu and U required, then four optional extras.
            // ConvertEmptyValueToZero is false so empty inputs are not silently turned into 0.
            functionParameters = new ParameterInfo[] {new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // mu
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // sigma
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },  // nu
                                                      // U should be >= 0, not possible -1
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // shift
                                                      new ParameterInfo(ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } }; // twiter        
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
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams Par = null;

            double dmu = 0;
            // The first parameter that cannot be coerced to a double produces its own error string
            // and stops evaluation.
            if (!Utils.coerce_to_double(parameters[0], ref dmu))
                return "Error: mu is not valid";

            double dsigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref dsigma))
                return "Error: sigma is not valid";

            double dnu = 0;
            if (!Utils.coerce_to_double(parameters[2], ref dnu))
                return "Error: nu is not valid";

            // Remains -1 if U is missing or empty, a value the constructor comment excludes for a
            // real U.
            double dU = -1;
            
            // Needs at least four arguments for U to exist. Five or more also build Par.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[(int)(BaseParametersCount)]))
                {
                    if (!Utils.coerce_to_double(parameters[(int)(BaseParametersCount)], ref dU))
                        return "Error: U is not valid";
                }

                if (parameters.Count > (BaseParametersCount + 1))
                {

                    Par = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Invalid bounds return Par.Error without any native call.
                    if (!Par.ReflectDistribBounds())
                        return Par.Error;

                    if (Par.IsAllowedFixedTwister())
                    {
                        // A static value under an allowed fixed twister is returned immediately.
                        if (Par.IsStaticValue())
                            return Par.GetStaticValue();
                    }
                }
            }

            int nOutRows = 1; int nOutCols = 1;
            // The calling range size decides the branch: 1 means scalar output.
            int nOutputCount = Utils.GetOutputCellsCount(out nOutRows, out nOutCols, ref context);

            byte ret;
            if (nOutputCount == 1)
            // single value
            {
                double result = 0;
                if (Par == null)
                {
                    ret = LantarioStudent3_Core(out result, dmu, dsigma, dnu, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // Optional arrays come from Par, with shift only when UseShiftValue is set.
                    // The twister id is -1.
                    ret = LantarioStudent3_Core(out result, dmu, dsigma, dnu, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Sentinels are tested in order: double.MaxValue, double.MinValue, then any
                // infinity, each mapped to a Utils marker.
                if (result == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;

                if (result == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;

                if (Utils.is_infinity(result))
                    return Utils.INFINITE_ALL;

                return result;
            }
            else
            // array
            {
                // Allocates exactly one double per output cell.
                int cnt_added_values = nOutputCount;

                // allocate a buffer
                double[] rc = new double[cnt_added_values];

                if (Par == null)
                {
                    ret = LantarioStudent3Array_Core(rc, cnt_added_values, dmu, dsigma, dnu, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioStudent3Array_Core(rc, cnt_added_values, dmu, dsigma, dnu, ref dU, Par.pBoundsMode, Par.pMin, Par.pMax, Par.UseShiftValue ? Par.pShift : null, -1, error_buffer);
                    Par = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // return an array into Excell matrix
                CellValue[,] result = new CellValue[nOutRows, nOutCols];
                int rc_p = 0;
                // Row-major fill: for 2 rows by 2 columns, rc[2] lands in result[1,0]. Each value
                // passes through return_distrib_value.
                for (int r = 0; r < nOutRows; r++)
                {
                    for (int c = 0; c < nOutCols; c++)
                        result[r, c] = Utils.return_distrib_value(rc[rc_p++]);
                }
                return result;
            }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
