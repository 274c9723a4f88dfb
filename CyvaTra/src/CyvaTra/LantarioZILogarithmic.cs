/*
 * Produces zero-inflated logarithmic samples as a DevExpress spreadsheet custom function backed by
 * a native library. Evaluate converts the required theta and pi and reads the optional U. It hands
 * any further arguments to CDistrExtendedParams, which can reject them or supply a fixed value
 * that skips the native call. Otherwise the cell count of the calling range selects the scalar or
 * the array native entry point. Both entry points write failures into one static error_buffer
 * shared by all instances.
 */
using System; //Math
using System.Threading; // Thread
using System.Linq; // Where
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.IO; //file
using System.Reflection; // Assembly

using NLog;
using NLog.Config;
using NLog.Targets;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    // zero-inflated logarithmic distribution: based on logarithmic distrib, but with extended parameters

    public class LantarioZILogarithmic : ICustomFunction
    {

        /// <summary>
        /// Native error text is written here. It is read back only when a native call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name => functionName;


        /// <summary>
        /// Two required arguments, so U sits at parameters[2] and extended arguments begin at
        /// parameters[3].
        /// </summary>
        public static int BaseParametersCount = 2;
        private readonly ParameterInfo[] functionParameters;
        // params are: theta, pi, U, followed by the extended parameters


        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZILogarithmic_Core(out double rc, double theta, double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        /// <summary>
        /// Fills a caller-sized rc buffer of rc_len values in one call, used when the formula spans
        /// several cells.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZILogarithmicArray_Core(double[] rc, int rc_len, double theta, double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        private string functionName = "LantarioZILogarithmic";

        // constructor for custom function, to define characteristics and all parameters   
        public LantarioZILogarithmic()
        {   
           // Seven slots: theta and pi are required, then five optional ones, U followed by the
           // extended arguments. Empty cells are not turned into 0.
           functionParameters = new ParameterInfo[] {
          new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
      };

        }



        ParameterInfo[] IFunction.Parameters => functionParameters;
        ParameterType IFunction.ReturnType => ParameterType.Number;
        /// <summary>
        /// Volatile, so every recalculation draws a new sample.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Returns the first argument problem as text, checking theta, then pi, then U, then the
        /// extended arguments.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams extendedParams = null;

            //first double argument: theta
            double theta = 0;
            if (!(Utils.coerce_to_double(parameters[0], ref theta)))
                return ("Error: theta is not valid");

            //second double argument: pi
            double pi = 0;
            if (!(Utils.coerce_to_double(parameters[1], ref pi)))
                return ("Error: pi is not valid");

            // Default U when the argument is missing or empty; the native call receives it by
            // reference.
            double U = -1;


            // third optional parameter (U)
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // A blank U is allowed and keeps -1; only a non-numeric U is an error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!(Utils.coerce_to_double(parameters[BaseParametersCount], ref U)))
                        return ("Error: U is not valid");
                }

                // we have extended parameters after base, let's parse and validate the parameters
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    // get extended parameters params
                    extendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // Bounds that do not fit the distribution end evaluation with the extended
                    // parameters' own message.
                    if (!extendedParams.ReflectDistribBounds())
                        return (extendedParams.Error);

                    // check if we have fixed SIV -> return single value only without calling distrib function...
                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue())
                    {
                        // A fixed value returns immediately, without querying the output range or
                        // calling the native library.
                        return (extendedParams.GetStaticValue());
                    }
                }
            }

            
            // get the output range
            int row_count = 1, col_count = 1;
            // Fills row_count and col_count with the shape of the output range. N = 1 means one
            // cell and the scalar path.
            int N = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);

            byte error = 0;
            // call scalar or array version and get result

            if (N == 1)
            {
                double tmp = 0.0;
                if (extendedParams == null)
                { //no extended params
                    // No extended arguments: null for the bounds-mode, min, max and shift arrays,
                    // and -1 for idTwister.
                    error = LantarioZILogarithmic_Core(out tmp, theta, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    // pShift is forwarded only if UseShiftValue is true; otherwise the shift
                    // argument is null.
                    error = LantarioZILogarithmic_Core(out tmp, theta, pi, ref U, extendedParams.pBoundsMode, extendedParams.pMin, 
                        extendedParams.pMax, (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                // Zero from the native call signals an error, not success. The Double.MaxValue and
                // -Double.MaxValue results are tested before any true infinity.
                if (error == 0) {
                    return (Utils.ReturnErrorStr(ref error_buffer));
                } else if (tmp == Double.MaxValue) // returned +INFINITY
                    return (Utils.INFINITE_POSITIVE);
                else if (tmp == -Double.MaxValue) // returned -INFINITY
                    return (Utils.INFINITE_NEGATIVE);
                else if (Utils.is_infinity(tmp))
                    return (Utils.INFINITE_ALL);
                else return (tmp);
            }
            else
            {
                // array
                double[] tmp = new double[N];
                if (extendedParams == null)
                { // no extended -> simple case
                    error = LantarioZILogarithmicArray_Core(tmp, N, theta, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    error = LantarioZILogarithmicArray_Core(tmp, N, theta, pi, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax,
                            (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                if (error == 0)
                {
                    // A failed array call returns the error text for the whole range instead of
                    // partial values.
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }

                // we have to return double array !
                CellValue[,] arr = new CellValue[row_count, col_count];
                // Flat index into tmp, advanced row-major. For a 3×2 range N = 6: tmp[0..1] go to
                // row 0, tmp[2..3] to row 1 and tmp[4..5] to row 2.
                int ndx = 0;
                for (int i = 0; i < row_count; ++i)
                {
                    // Utils.return_distrib_value converts each sample, in place of the scalar
                    // path's infinity branches.
                    for (int j = 0; j < col_count; ++j)
                        arr[i, j] = Utils.return_distrib_value(tmp[ndx++]);
                }
                return (arr);
            }

        }
        


        /// <summary>
        /// Returns functionName for every culture.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


    } // LantarioZILogarithmic



} // nmsp
