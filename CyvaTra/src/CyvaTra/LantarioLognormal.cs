/*
 * Exposes a DevExpress spreadsheet function that draws values from a native core library using mu
 * and sigma. Evaluate coerces the two required arguments, reads an optional U from index
 * BaseParametersCount, and passes any later arguments to CDistrExtendedParams, which may reject
 * them or return a static value without a native call. The evaluation context's output size then
 * selects the path: one cell goes through the scalar native entry and sentinel checks, while a
 * range goes through the array entry and is filled row by row. Both native entries report failure
 * through a shared static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// The parameter list belongs to each instance, while the error buffer and BaseParametersCount
    /// are static and shared by every instance of the class.
    /// </summary>
    public class LantarioLognormal : ICustomFunction   
    {
        #region Fields
        /// <summary>
        /// Built once by the constructor and returned by IFunction.Parameters; indexes used in
        /// Evaluate follow its order.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioLognormal";
        /// <summary>
        /// One buffer serves every call and instance; the native entries put failure text in it,
        /// and ReturnErrorStr reads it right after a call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Two required arguments, so U is parameters[2] and 2 is also the offset given to
        /// CDistrExtendedParams; the field is public and mutable, so changing it moves both.
        /// </summary>
        public static int BaseParametersCount = 2;
        #endregion

        #region Core Function
        /// <summary>
        /// Scalar native entry: stores one result in rc and returns 0 on failure; null arrays mean
        /// no bounds or shift, and the calls below always pass idTwister -1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormal_Core(out double rc,
                                                        double mu,
                                                        double sigma,
                                                        ref double U, // output, change to NaN if no U passed on
                                                        int[]? pBoundsMode = null,
                                                        double[]? pMin = null,
                                                        double[]? pMax = null,
                                                        double[]? pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[]? error_bufer = null);

        /// <summary>
        /// Array native entry: fills rc_len elements of the caller's rc array in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLognormalArray_Core(double[] rc,
                                                        int rc_len,
                                                        double mu,
                                                        double sigma,
                                                        ref double U, // output, change to NaN if no U passed on
                                                        int[]? pBoundsMode = null,
                                                        double[]? pMin = null,
                                                        double[]? pMax = null,
                                                        double[]? pShiftValue = null,
                                                        int idTwister = -1,
                                                        byte[]? error_bufer = null);

        #endregion

        #region Public Methods
        /// <summary>
        /// Declares seven scalar arguments: mu and sigma are required, then five optional ones, the
        /// first read as U and the rest used as extended distribution settings.
        /// </summary>
        public LantarioLognormal()
        {
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    // Empty cells are not converted to 0, so a blank argument does not become a
                    // valid-looking zero.
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false,
                },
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
        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Scalar; }
        }
        /// <summary>
        /// Volatile, so Evaluate and the native entries run again on each recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            // Stays null when nothing follows U; the later null checks then call the native
            // entries without bounds or shift arrays.
            CDistrExtendedParams distrParams = null;
            
            double mu = 0;
            if (!Utils.coerce_to_double(parameters[0], ref mu))
                return "Error: mu is not valid";

            double sigma = 0;
            if (!Utils.coerce_to_double(parameters[1], ref sigma))
                return "Error: sigma is not valid";

            // u check
            double U = -1;
            // Entered with 3 or more arguments. With only mu and sigma, U stays -1; with 3
            // arguments only U is read; 4 or more also build extended settings.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrParams.ReflectDistribBounds())
                        return distrParams.Error;

                    // If a fixed generator is allowed and the settings hold a static value, that
                    // value is returned and no native call is made.
                    if (distrParams.IsAllowedFixedTwister())
                        if (distrParams.IsStaticValue())
                            return distrParams.GetStaticValue();
                }
            }

            // Receives the dimensions of the target range and the cell count; a 2x2 range gives 4,
            // which selects the array path.
            int hRows, hCols;
            // might need to return an array
            int arrayCount = Utils.GetOutputCellsCount(out hRows, out hCols, ref context);
            byte success = 0;
            if (arrayCount == 1)
            {
                double rc;

                if (distrParams == null)
                {
                    success = LantarioLognormal_Core(out rc, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is forwarded only when UseShiftValue is set.
                    success = LantarioLognormal_Core(out rc, mu, sigma, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                // A zero result means failure and rc is ignored; otherwise the Double.MaxValue and
                // Double.MinValue sentinels are checked before is_infinity, so they map to their
                // one-sided markers.
                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                else if (rc == Double.MaxValue) // meaning the distribution result is positive infinite (no negative values)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == Double.MinValue) // meaning the distribution result is negative infinite (no positive values)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) // meaning the distribution result could be positive or negative infinite)
                    return Utils.INFINITE_ALL;
                else
                    return rc;
            }
            else // an array
            {
                // Sized to arrayCount, which is also passed as rc_len; the loops read hRows*hCols
                // values, so the two must match.
                double[] results = new double[arrayCount];

                if (distrParams == null)
                {
                    success = LantarioLognormalArray_Core(results, arrayCount, mu, sigma, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    success = LantarioLognormalArray_Core(results, arrayCount, mu, sigma, ref U, distrParams.pBoundsMode, distrParams.pMin, distrParams.pMax, distrParams.UseShiftValue ? distrParams.pShift : null, -1, error_buffer);
                    distrParams = null;
                }

                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Row-major fill: for a 2x2 range, results[0] and results[1] form row 0 and
                    // results[2] and results[3] form row 1, each converted by
                    // return_distrib_value.
                    CellValue[,] returnArray = new CellValue[hRows, hCols];
                    int arrayPos = 0;
                    for (int hRow = 0; hRow < hRows; hRow++)
                    {
                        for (int hCol = 0; hCol < hCols; hCol++)
                            returnArray[hRow, hCol] = Utils.return_distrib_value(results[arrayPos++]);
                    }                       
                    return returnArray;
                }
            }
        }

        /// <summary>
        /// The same name is returned for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return (functionName);
        }
        #endregion
    }
}
