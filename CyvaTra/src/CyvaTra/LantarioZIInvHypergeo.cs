/*
 * Produces zero-inflated inverse hypergeometric samples as a DevExpress spreadsheet custom
 * function by checking cell arguments and passing them to a native library. Evaluate converts the
 * four required numbers s, d, m and pi, then the optional U. When more arguments follow U, it
 * passes them to CDistrExtendedParams for bounds, shift and a possible fixed value. The size of
 * the calling cell range decides between the scalar and the array native entry point. Both entry
 * points report failure through the static error_buffer, which every instance and every call
 * share. Results come back as one number, an infinity marker, or a row-by-column CellValue grid.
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
    // zero-inflated inverse hypergeometric distribution: based on inverse hypergeo distrib, but with extended parameters

    public class LantarioZIInvHypergeo : ICustomFunction
    {

        /// <summary>
        /// Receives the native error text. Utils.ReturnErrorStr reads it only after a native call
        /// has returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name => functionName;


        /// <summary>
        /// Number of required arguments, which is also the zero-based index of the optional U. With
        /// 4 here, U is parameters[4] and any extended arguments start at parameters[5].
        /// </summary>
        public static int BaseParametersCount = 4;
        private readonly ParameterInfo[] functionParameters;
        // params are: s, d, m, pi, U, followed by the extended parameters


        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIInvHypergeo_Core(out double rc, double s, double d, double m, 
           double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        /// <summary>
        /// Array entry point: the caller allocates rc and passes its length in rc_len, so a whole
        /// output range is produced in one native call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZIInvHypergeoArray_Core(double[] rc, int rc_len, double s, double d, double m,
           double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        private string functionName = "LantarioZIInvHypergeo";

        // constructor for custom function, to define characteristics and all parameters   
        public LantarioZIInvHypergeo()
        {   
            // Nine slots. The first four (s, d, m, pi) are required; the other five are optional,
            // namely U followed by the extended arguments. ConvertEmptyValueToZero is false in
            // every slot, so an empty cell is not handed over as 0.
            functionParameters = new ParameterInfo[] {
          new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
          new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        /// Volatile, so the spreadsheet draws a fresh sample on every recalculation instead of
        /// reusing the last result.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Checks the arguments in order and returns the first problem as a text result. For
        /// example, a bad s ends evaluation before d is examined.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams extendedParams = null;

            //first double argument: s
            double s = 0;
            if (!(Utils.coerce_to_double(parameters[0], ref s)))
                return ("Error: s is not valid");

            //second double argument: d
            double d = 0;
            if (!(Utils.coerce_to_double(parameters[1], ref d)))
                return ("Error: d is not valid");

            //third double argument: m
            double m = 0;
            if (!(Utils.coerce_to_double(parameters[2], ref m)))
                return ("Error: m is not valid");

            //fourth double argument: pi
            double pi = 0;
            if (!(Utils.coerce_to_double(parameters[3], ref pi)))
                return ("Error: pi is not valid");

            // -1 is the U the native call receives when the argument is absent or empty; it is
            // passed by reference.
            double U = -1;


            // fifth optional parameter (U)
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // An empty U cell keeps the -1 default instead of failing conversion. A U that is
                // present but not numeric produces an error.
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

                    // Checks the extended arguments against the distribution; if they fail, their
                    // message becomes the cell result.
                    if (!extendedParams.ReflectDistribBounds())
                        return (extendedParams.Error);

                    // check if we have fixed SIV -> return single value only without calling distrib function...
                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue())
                    {
                        // A fixed static value skips the native library entirely, and the output
                        // range size is never queried.
                        return (extendedParams.GetStaticValue());
                    }
                }
            }

            
            // get the output range
            int row_count = 1, col_count = 1;
            // Gives the cell count of the range the formula occupies and its shape. A single cell
            // yields N = 1 and takes the scalar path.
            int N = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);

            byte error = 0;
            // call scalar or array version and get result

            if (N == 1)
            {
                double tmp = 0.0;
                if (extendedParams == null)
                { //no extended params
                    // Without extended arguments the bounds-mode, min, max and shift arrays are
                    // all null. idTwister is -1 here, as in every call in this file.
                    error = LantarioZIInvHypergeo_Core(out tmp, s, d, m, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    // The shift array is sent only when UseShiftValue is set; otherwise null goes
                    // across even if pShift holds values.
                    error = LantarioZIInvHypergeo_Core(out tmp, s, d, m, pi, ref U, extendedParams.pBoundsMode, extendedParams.pMin, 
                        extendedParams.pMax, (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                // A native return of 0 means failure, and any other byte means tmp holds a result.
                // Double.MaxValue and -Double.MaxValue are read as positive and negative infinity
                // before a true infinity is tested.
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
                    error = LantarioZIInvHypergeoArray_Core(tmp, N, s, d, m, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    error = LantarioZIInvHypergeoArray_Core(tmp, N, s, d, m, pi, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax,
                            (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                if (error == 0)
                {
                    // One failure discards the whole array, so no partly filled grid is returned.
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }

                // we have to return double array !
                CellValue[,] arr = new CellValue[row_count, col_count];
                // Copies the flat buffer row by row. For a 2×3 range N = 6: tmp[0..2] fill row 0
                // and tmp[3..5] fill row 1, so N must equal row_count × col_count.
                int ndx = 0;
                for (int i = 0; i < row_count; ++i)
                {
                    // Each element goes through Utils.return_distrib_value rather than the
                    // explicit infinity checks of the scalar path.
                    for (int j = 0; j < col_count; ++j)
                        arr[i, j] = Utils.return_distrib_value(tmp[ndx++]);
                }
                return (arr);
            }

        }
        


        /// <summary>
        /// Ignores culture, so the function keeps the same name as Name in every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


    } // LantarioZIInvHypergeo



} // nmsp
