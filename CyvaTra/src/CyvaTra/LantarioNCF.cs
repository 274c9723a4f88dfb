using System.Runtime.InteropServices;
using DevExpress.Office.Utils;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Globalization;


namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioNCF(nu1, nu2, NCP, U, ...). It returns one value, or fills the
    /// whole output range when entered over several cells, through the native library.
    /// </summary>
    public class LantarioNCF : ICustomFunction
    {
        /// <summary>
        /// Method which returns the value of the LantarioNCF(nu1,nu2,NCP,U;...) function, for given input parameters
        /// </summary>
        /// <param name="rc">the result</param>
        /// <param name="nu1">parameter nu1</param>
        /// <param name="nu2">parameter nu2</param>
        /// <param name="NCP">parameter NCP</param>
        /// <param name="U">input probability U (if equal to -1 then value is sampled from MersenneTwister)</param>
        /// <param name="pBoundsMode">pointer to bounds mode (not mandatory)</param>
        /// <param name="pMin">pointer to lower bound (not mandatory)</param>
        /// <param name="pMax">pointer to upper bound (not mandatory)</param>
        /// <param name="pShiftValue">pointer to shifted value (not mandatory)</param>
        /// <param name="idTwister">mandatory to allow the ModelRisk environment to use fixed random sampling. If value is -1, value is treated as non-fixed</param>
        /// <param name="error_bufer">error buffer</param>
        /// <returns>return 1 if the computations are ok; 0 if there is an error, in which case call last_error</returns>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCF_Core(out double rc, double nu1, double nu2, double NCP,
            [In] ref double U,
            [MarshalAs(UnmanagedType.LPArray), In()] int[] pBoundsMode = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pMin = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pMax = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Method which returns an array with values from LantarioNCF(nu1,nu2,NCP,U;...) function, for given input parameters
        /// </summary>
        /// <param name="rc">array with values in which the result is stored</param>
        /// <param name="rc_len">dimension of "rc" array</param>
        /// <param name="nu1">parameter nu1</param>
        /// <param name="nu2">parameter nu2</param>
        /// <param name="NCP">parameter NCP</param>
        /// <param name="U">input probability U (if equal to -1 then value is sampled from MersenneTwister)</param>
        /// <param name="pBoundsMode">pointer to bounds mode (not mandatory)</param>
        /// <param name="pMin">pointer to lower bound (not mandatory)</param>
        /// <param name="pMax">pointer to upper bound (not mandatory)</param>
        /// <param name="pShiftValue">pointer to shifted value (not mandatory)</param>
        /// <param name="idTwister">mandatory to allow the ModelRisk environment to use fixed random sampling. If value is -1, value is treated as non-fixed</param>
        /// <param name="error_bufer">error buffer</param>
        /// <returns>return 1 if the computations are ok; 0 if there is an error, in which case call last_error</returns>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCFArray_Core(double[] rc, int rc_len, double nu1, double nu2, double NCP,
            [In] ref double U,
            [MarshalAs(UnmanagedType.LPArray), In()] int[] pBoundsMode = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pMin = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pMax = null,
            [MarshalAs(UnmanagedType.LPArray), In()] double[] pShiftValue = null,
            int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static buffer shared by every instance and by both native calls. The native side writes
        /// its message here when it returns 0, and ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// nu1, nu2 and NCP are required. U sits at index 3, and indexes 4 to 7 are the four
        /// optional extended settings.
        /// </summary>
        public static int BaseParametersCount = 3; // minimum number of parameters
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioNCF";
        
        public LantarioNCF()
        {
            // Order must match Evaluate's indexes: three required values, then U, then four
            // extended settings, eight in all.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value)
                {
                    // Keeps empty cells as empty rather than 0, so param_is_missing can tell an
                    // omitted U from U = 0.
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional)
                {
                    ConvertEmptyValueToZero = false
                },
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Volatile, so every recalculation draws again instead of reusing a cached sample.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams exParams = null; // extended parameters object; will be used if needed

            // start parameter coercion
            double nu1 = 0;
            if (!Utils.coerce_to_double(parameters[0], ref nu1))
                return "Error: nu1 is not valid";

            double nu2 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref nu2))
                return "Error: nu2 is not valid";

            double NCP = 0;
            if (!Utils.coerce_to_double(parameters[2], ref NCP))
                return "Error: NCP is not valid";

            // -1 tells the native code to sample U itself. Passing U = -1 explicitly behaves the
            // same as leaving it out.
            double U = -1;
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount])) // if U parameter is missing its value will be random-ly generated
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // handle extended parameters if users provides them
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // Built only when something follows U. Bounds are checked before the
                    // static-value shortcut, so invalid bounds report an error even when a static
                    // value exists.
                    exParams = new CDistrExtendedParams(parameters, BaseParametersCount, false); // last false = no bounded distributions allowed
                    if (!exParams.ReflectDistribBounds())
                        return exParams.Error;
                    // full QMC integration not allowed for this function
                    if (exParams.IsAllowedFixedTwister()) // only fixed twister here
                    {
                        // A static value is returned without calling the native library at all.
                        if (exParams.IsStaticValue()) // static value detected => return this value without computing LantarioNCF_Core(...)
                            return exParams.GetStaticValue(); // return static value
                    }
                }
            }
            // end parameter coercion

            // start computations
            int rows = 1;
            int cols = 1;
            // rows and cols come from the output range. rc_len is expected to equal rows * cols,
            // because the fill loop reads that many results.
            int rc_len = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte success;
            if (rc_len == 1) // normal value
            {
                double rc;
                if (exParams == null)
                {
                    // idTwister is always -1 here, so sampling is never fixed from this path.
                    success = LantarioNCF_Core(out rc, nu1, nu2, NCP, ref U, null, null, null, null, -1, error_buffer);
                }
                else // extended parameters
                {
                    success = LantarioNCF_Core(out rc, nu1, nu2, NCP, ref U, exParams.pBoundsMode, exParams.pMin, exParams.pMax, (exParams.UseShiftValue ? exParams.pShift : null), -1, error_buffer);
                    exParams = null;
                }

                if (success == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // The exact MaxValue and MinValue checks must stay before is_infinity, or the
                // signed markers would be reported as the generic infinity value.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }

            // array computations
            var results = new double[rc_len];

            if (exParams == null)
            {
                success = LantarioNCFArray_Core(results, rc_len, nu1, nu2, NCP, ref U, null, null, null, null, -1, error_buffer);
            }
            else // extended parameters
            {
                success = LantarioNCFArray_Core(results, rc_len, nu1, nu2, NCP, ref U, exParams.pBoundsMode, exParams.pMin, exParams.pMax, (exParams.UseShiftValue ? exParams.pShift : null), -1, error_buffer);
                exParams = null;
            }

            if (success == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            var retValues = new CellValue[rows, cols];
            // Results are read row by row. In a 2 x 3 range, cell (1,0) takes results[3].
            int c = 0; // counter for results array
            for (int i = 0; i < rows; i++)
                for (int j = 0; j < cols; j++)
                    retValues[i, j] = Utils.return_distrib_value(results[c++]);

            return retValues;
        }
    }
}
