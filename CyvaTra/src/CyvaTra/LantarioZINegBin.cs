/*
 * Produces zero-inflated negative binomial samples as a DevExpress spreadsheet custom function
 * backed by a native library. Evaluate converts the required s, p and pi, then the optional U. Any
 * extra arguments go to CDistrExtendedParams, which may reject them or return a fixed value
 * without sampling. The number of cells the formula covers chooses between the scalar and the
 * array native entry point. Both share the static error_buffer for failure text, and array results
 * are laid out row by row into a CellValue grid.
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
    // zero-inflated negative binomial distribution: based on neg bin distrib, but with extended parameters

    public class LantarioZINegBin : ICustomFunction
    {

        /// <summary>
        /// Static, so one buffer is shared by every instance and every evaluation. It holds native
        /// error text, read only when a call returns 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public string Name => functionName;


        /// <summary>
        /// Three required arguments, so U is parameters[3] and extended arguments start at
        /// parameters[4].
        /// </summary>
        public static int BaseParametersCount = 3;
        private readonly ParameterInfo[] functionParameters;
        // params are: s, p, pi, U, followed by the extended parameters


        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBin_Core(out double rc, double s, double p,
           double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        /// <summary>
        /// Array variant: rc is allocated by the caller with rc_len entries, one per output cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioZINegBinArray_Core(double[] rc, int rc_len, double s, double p,
           double pi, ref double U,
           int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null, int idTwister = -1, byte[]? error_bufer = null);


        private string functionName = "LantarioZINegBin";

        // constructor for custom function, to define characteristics and all parameters   
        public LantarioZINegBin()
        {   
           // Eight slots: s, p and pi are required, and five optional ones follow, U and then the
           // extended arguments. ConvertEmptyValueToZero is false, so blanks stay blank.
           functionParameters = new ParameterInfo[] {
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
        /// Volatile, so the sample is recomputed on every recalculation.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Checks s, p, pi, U and the extended arguments in that order, returning text for the
        /// first failure.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams extendedParams = null;

            //first double argument: s
            double s = 0;
            if (!(Utils.coerce_to_double(parameters[0], ref s)))
                return ("Error: s is not valid");

            //second double argument: p
            double p = 0;
            if (!(Utils.coerce_to_double(parameters[1], ref p)))
                return ("Error: p is not valid");

            //third double argument: pi
            double pi = 0;
            if (!(Utils.coerce_to_double(parameters[2], ref pi)))
                return ("Error: pi is not valid");

            // Default U when no usable U argument exists; it is passed to the native call by
            // reference.
            double U = -1;


            // fourth optional parameter (U)
            if (parameters.Count >= (BaseParametersCount + 1))
            {
                // Only a U that is present but not numeric is an error; a blank keeps -1.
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

                    // Invalid extended bounds make their error message the cell result.
                    if (!extendedParams.ReflectDistribBounds())
                        return (extendedParams.Error);

                    // check if we have fixed SIV -> return single value only without calling distrib function...
                    if (extendedParams.IsAllowedFixedTwister() && extendedParams.IsStaticValue())
                    {
                        // A fixed static value is returned at once; no native sampling happens and
                        // the output range is not examined.
                        return (extendedParams.GetStaticValue());
                    }
                }
            }

            
            // get the output range
            int row_count = 1, col_count = 1;
            // Counts the cells in the formula's range and reports its rows and columns. A single
            // cell gives N = 1.
            int N = Utils.GetOutputCellsCount(out row_count, out col_count, ref context);

            byte error = 0;
            // call scalar or array version and get result

            if (N == 1)
            {
                double tmp = 0.0;
                if (extendedParams == null)
                { //no extended params
                    // Plain call: null for every extended array, and -1 for idTwister, as in every
                    // native call in this file.
                    error = LantarioZINegBin_Core(out tmp, s, p, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    // The shift array is passed only when UseShiftValue is set; min, max and
                    // bounds mode are always forwarded on this branch.
                    error = LantarioZINegBin_Core(out tmp, s, p, pi, ref U, extendedParams.pBoundsMode, extendedParams.pMin, 
                        extendedParams.pMax, (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                // A 0 byte from the native side means failure. ±Double.MaxValue is mapped to the
                // positive and negative infinity markers, and any other infinity to INFINITE_ALL.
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
                    error = LantarioZINegBinArray_Core(tmp, N, s, p, pi, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                { // extended params entered
                    error = LantarioZINegBinArray_Core(tmp, N, s, p, pi, ref U,
                        extendedParams.pBoundsMode, extendedParams.pMin, extendedParams.pMax,
                            (extendedParams.UseShiftValue ? extendedParams.pShift : null), -1, error_buffer);
                    extendedParams = null;
                }

                if (error == 0)
                {
                    // Any array failure replaces the whole range with the error text.
                    return (Utils.ReturnErrorStr(ref error_buffer));
                }

                // we have to return double array !
                CellValue[,] arr = new CellValue[row_count, col_count];
                // Walks tmp in row-major order. A 1×4 range puts tmp[0..3] all in row 0, and N
                // must equal row_count × col_count.
                int ndx = 0;
                for (int i = 0; i < row_count; ++i)
                {
                    // Each value goes through Utils.return_distrib_value rather than the scalar
                    // infinity checks.
                    for (int j = 0; j < col_count; ++j)
                        arr[i, j] = Utils.return_distrib_value(tmp[ndx++]);
                }
                return (arr);
            }

        }
        


        /// <summary>
        /// Culture is ignored, so the name matches Name everywhere.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }


    } // LantarioZINegBin



} // nmsp
