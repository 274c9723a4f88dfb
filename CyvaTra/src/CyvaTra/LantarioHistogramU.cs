/*
 * Evaluates the spreadsheet function LantarioHistogramU. It takes a min, a max, an array f of
 * values and an optional U, and passes them to the native library. The f argument is declared as
 * an array parameter and is turned into a double array plus a count by CDigitsArray.InitArray;
 * both travel together to every native call. Arguments after U are handled by
 * CDistrExtendedParams, which can reject bounds or return a fixed value before any native work.
 * The size of the calling range then chooses the scalar or array entry point, and a native failure
 * is reported from the shared static error buffer.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    #region LantarioHistogram
    public class LantarioHistogramU : ICustomFunction
    {
        /// <summary>
        /// Shared across every evaluation of this class. Native calls write into it, and
        /// Utils.ReturnErrorStr reads it after a 0 return.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// f_count comes from the same InitArray call that produced f, so the two always describe
        /// one argument. U is passed by reference, and a return of 0 means failure.
        /// </summary>
        [DllImport(Utils.DLL_NAME, EntryPoint = "LantarioHistogram_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHistogram_Core([Out]	out double rc,
                                                    double min,
                                                    double max,
                                                    [In] double[]	f,
                                                    int	f_count,
                                                    ref     double  U,
                                                    [In] int[]	pBoundsMode = null,
                                                    [In] double[] pMin = null,
                                                    [In] double[] pMax = null,
                                                    [In] double[]	pShiftValue = null,
                                                    int idTwister = -1,
                                                    [Out] byte[] error_bufer = null);

        /// <summary>
        /// Writes rc_len values into rc, which Evaluate allocates with exactly nCells elements.
        /// </summary>
        [DllImport(Utils.DLL_NAME, EntryPoint = "LantarioHistogramArray_Core", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHistogramArray_Core(
                                                    [Out] double[]	rc,
                                                    int				rc_len,
                                                    double			min,
                                                    double			max,
                                                    [In] double[]	f,
                                                    int	f_count,
                                                    ref     double  U,
                                                    [In] int[]				pBoundsMode = null,
                                                    [In] double[]			pMin = null,
                                                    [In] double[]			pMax = null,
                                                    [In] double[]			pShiftValue = null,
                                                    int						idTwister = -1,
                                                    [Out] byte[]			error_bufer = null);


        /// <summary>
        /// Slot index of U. min, max and f occupy slots 0 to 2, U is slot 3, and extended arguments
        /// start at slot 4.
        /// </summary>
        public static int BaseParametersCount = 3;

        string functionName = "LantarioHistogramU";

        private readonly ParameterInfo[] functionParameters;
        public LantarioHistogramU()
        {
            // Slot 2 is declared ParameterType.Array, so f arrives as an array of values rather
            // than a reference. Slots 0 to 3 are required and the last four are optional, and
            // empty cells are not turned into 0.
            functionParameters = new ParameterInfo[8]
            {
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
				new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        /// <summary>
        /// A Reference return type covers a number, an error string or a CellValue array.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Reference;

        /// <summary>
        /// Not volatile, so it is recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;



        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless arguments follow U. Whether it is null decides which native call
            // variant runs.
            CDistrExtendedParams param_extended = null;
            // Check params
            double par_a = 0, par_b = 0;
            // min and max must coerce to numbers. The first failure ends evaluation with its
            // message.
            if (!Utils.coerce_to_double(parameters[0], ref par_a))
                return "Error: min is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref par_b))
                return "Error: max is not valid";
            double[] par_f;          
            int par_fcount;          // required not null for input array; not access in case of not array
            // If parameters[2] cannot become a numeric array, evaluation stops before U or any
            // extended argument is examined. A bad f therefore hides any later argument errors.
            if (!CDigitsArray.InitArray(parameters[2], out par_f, out par_fcount, false))       // input array of values
                return "Error: {f} must be a valid array";
            // Stays -1 unless U is given and not empty.
            double par_twister = -1;   
            // Four or more arguments means the U slot exists.
            if (parameters.Count >= BaseParametersCount + 1) //if there is another parameter
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))  // if twister is not missing
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref par_twister))  // convert twister
                        return "Error: U is not valid";                    
                }
                // More than four arguments means extended arguments start at slot 4.
                if (parameters.Count > BaseParametersCount + 1)                      // can be extended params
                {
                    param_extended = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds check returns its Error text as the cell result.
                    if (!param_extended.ReflectDistribBounds())                       // try to reflect on bounds
                        return param_extended.Error;
                    // When a fixed value is allowed and available, it is returned without calling
                    // the native library, so f is never passed on.
                    if (param_extended.IsAllowedFixedTwister())     //reflect on fixed twister value
                        if (param_extended.IsStaticValue())
                            return param_extended.GetStaticValue();
                }
            }

            //All input parameters are correct here
            int rows = 1, cols = 1;
            // nCells equals rows times cols of the calling range; 1 means one cell.
            int nCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte valid_result = 0;

            // One cell takes the scalar path. A 1-by-5 range, for example, gives nCells 5 and
            // takes the array path.
            if (nCells == 1)
            {
                //result is not array
                double rc = 0;
                if (param_extended == null)
                {
                    // In the plain call, all four extended pointers are null and idTwister is -1.
                    valid_result = LantarioHistogram_Core( out rc,
                                               par_a,
                                               par_b,
                                               par_f,
                                               par_fcount,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
                }
                else
                {
                    // The extended call passes the bounds mode, min and max arrays, plus the shift
                    // array only if UseShiftValue is set.
                    valid_result = LantarioHistogram_Core( out rc,
                                               par_a,
                                               par_b,
                                               par_f,
                                               par_fcount,
                                               ref par_twister,
                                               param_extended.pBoundsMode,
                                               param_extended.pMin,
                                               param_extended.pMax,
                                               param_extended.UseShiftValue ? param_extended.pShift : null,
                                               -1, error_buffer);
                    // Releases the reference. Nothing later reads it.
                    param_extended = null;
                }

                // A 0 return means the native call failed, and the message is taken from the
                // static buffer it wrote.
                if (valid_result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Exact double.MaxValue and double.MinValue map to the signed infinite markers
                // before a real infinity maps to INFINITE_ALL.
                if (rc == double.MaxValue)  // value causes overflow
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc)) // value is greater than double.MaxValue
                    return Utils.INFINITE_ALL;
                // Any value other than those extremes and infinity is returned as a number.
                return rc;

            }
            else
            {
                // result is array
                double[] rc = new double[nCells];
                // Mirrors the scalar choice. rc and rc_len both come from nCells, so they cannot
                // disagree.
                if (param_extended == null)
                {
                    valid_result = LantarioHistogramArray_Core( rc, nCells, 
                                               par_a,
                                               par_b,
                                               par_f,
                                               par_fcount,
                                               ref par_twister,
                                               null, null, null, null,
                                               -1, error_buffer);
                }
                else
                {
                    valid_result = LantarioHistogramArray_Core( rc, nCells,
                                               par_a,
                                               par_b,
                                               par_f,
                                               par_fcount,
                                               ref par_twister,
                                               param_extended.pBoundsMode,
                                               param_extended.pMin,
                                               param_extended.pMax,
                                               param_extended.UseShiftValue ? param_extended.pShift : null,
                                               -1, error_buffer);
                    param_extended = null;
                }

                if (valid_result == 0)
                    return Utils.ReturnErrorStr(ref error_buffer);

                // Shaped to the calling range, whose rows times cols equals nCells, so every
                // element of rc is placed once.
                CellValue[,] result_array = new CellValue[rows, cols];

                // Fill is row-major. With 2 rows and 4 columns, rc[5] goes to result_array[1,1],
                // because 1*4+1 = 5.
                int cur_index = 0;
                // Each element passes through Utils.return_distrib_value rather than the sentinel
                // checks of the scalar path.
                for (int i = 0; i < rows; i++)
                    for (int j = 0; j < cols; j++)
                        result_array[i, j] = Utils.return_distrib_value(rc[cur_index++]);

                return result_array;
            }
        }

        /// <summary>
        /// The culture is ignored, and the same name is always returned.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }
    #endregion LantarioHistogram
}
