/*
 * Exposes a volatile spreadsheet function that draws values from a native library, using p, an
 * optional U, and optional bounds and shift arguments. Evaluate first coerces the arguments. It
 * then lets the extended-parameter helper validate them or supply a fixed result. Finally it calls
 * the single-value or the array entry point, depending on how many cells the formula fills. A
 * native failure comes back as a zero byte, with a message in a buffer that every call of the
 * class shares.
 */
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioBernoulli : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// Returns zero on failure and writes a message into error_bufer. U is passed by reference,
        /// so the native side can write it back.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulli_Core( out double rc, double p, ref double U,
            int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            Int32 idTwister = -1,
            [Out, MarshalAs(UnmanagedType.LPArray)] byte[]? error_bufer = null);

        /// <summary>
        /// Fills rc_len slots of rc in place and reports failure the same way as the single-value
        /// call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBernoulliArray_Core( [In, Out] double[] rc, int rc_len,
            double p, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            Int32 idTwister = -1,
            [Out] byte[]? error_bufer = null);

        private string functionName = "LantarioBernoulli";
        
        public LantarioBernoulli()
        {
            // The order fixes argument positions: p at 0, U at BaseParametersCount, then the
            // bounds and shift arguments. Setting ConvertEmptyValueToZero to false keeps empty
            // cells from arriving as 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, // p
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // U
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // BoundsMode
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Min
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // Max
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, // ShiftValue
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
            get { return ParameterType.Value;  }
        }

        /// <summary>
        /// True makes every recalculation produce a fresh draw.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams cExParams = null;

            double dP = 0.0;
            if (!Utils.coerce_to_double(parameters[0], ref dP))
                return "Error: p is not valid";

            // The library receives -1 when U is absent or empty.
            double dU = -1;
            // With BaseParametersCount 1, a Count of 2 means only U is present, at index 1. A
            // Count of 3 or more also brings the extended arguments, starting at index 2.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dU))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount+1) // če so podani tudi shift, boundmode, min, max
                {
                    // If ReflectDistribBounds fails, its Error text becomes the result. If a fixed
                    // twister is allowed and a static value is set, that value is returned and no
                    // native call is made.
                    cExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!cExParams.ReflectDistribBounds())
                        return cExParams.Error;

                    if (cExParams.IsAllowedFixedTwister())
                    {
                        if (cExParams.IsStaticValue())
                        {
                            return cExParams.GetStaticValue();
                        }
                    }
                }
            }


            int numRows = 1;
            int numColumns = 1;
            // One output cell selects the scalar call; a larger range selects the array call.
            int outputCellsCount = Utils.GetOutputCellsCount(out numRows, out numColumns, ref context);
            byte res = 0;
            if (outputCellsCount == 1)
            {
                double dRes = 0;
                if (cExParams == null)
                {
                    // Null arrays tell the native side that no bounds or shift apply. idTwister is
                    // always -1 here.
                    res = LantarioBernoulli_Core(out dRes, dP, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is set.
                    res = LantarioBernoulli_Core(out dRes, dP, ref dU, cExParams.pBoundsMode, cExParams.pMin, cExParams.pMax,
                        cExParams.UseShiftValue ? cExParams.pShift : null, -1, error_buffer);
                    cExParams = null;
                }

                // Double.MaxValue and Double.MinValue are finite, so they are tested before
                // is_infinity catches any remaining infinite result.
                if (res == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (dRes == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (dRes == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(dRes))
                    return Utils.INFINITE_ALL;


                return dRes;
            }
            else
            {
                double[] rc = new double[outputCellsCount];

                if (cExParams == null)
                {
                    res = LantarioBernoulliArray_Core(rc, outputCellsCount, dP, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioBernoulliArray_Core(rc, outputCellsCount, dP, ref dU,
                        cExParams.pBoundsMode,
                        cExParams.pMin,
                        cExParams.pMax,
                        cExParams.UseShiftValue ? cExParams.pShift : null,
                        -1, error_buffer);
                    cExParams = null;
                }


                if (res == 0) // error
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {

                    // we successfuly got 'values' from the dll
                    CellValue[,] outputMatrix = new CellValue[numRows, numColumns];

                    // The matrix is filled row by row: in a 2-by-3 range, rc[0..2] go to row 0 and
                    // rc[3..5] to row 1.
                    int cnt = 0;
                    for (int r = 0; r < numRows; r++)
                    {
                        for (int c = 0; c < numColumns; c++)
                            outputMatrix[r, c] = Utils.return_distrib_value(rc[cnt++]);
                    }

                    return outputMatrix;
                }
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        

        /// <summary>
        /// Because this is static, every call of this class shares this one buffer of
        /// ERROR_BUFFERS_SIZE bytes.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


      
        /// <summary>
        /// The number of required arguments, which is also the index of U.
        /// </summary>
        public static int BaseParametersCount = 1; //p

    }
}
