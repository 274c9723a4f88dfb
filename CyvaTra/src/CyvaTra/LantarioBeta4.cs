/*
 * Implements a volatile spreadsheet function that draws values through a native library from
 * alpha, beta, minimum and maximum. Optional arguments are U and the BoundsMode, Min, Max and
 * ShiftValue extended settings. Evaluate coerces all four required values before anything else,
 * then hands the remaining arguments to the extended-parameter helper, which can reject them or
 * supply a static result. The output range size decides whether one value or a filled matrix is
 * returned. Native calls report failure by returning zero, with the message placed in a static
 * buffer shared by all calls of this class.
 */
using DevExpress.Spreadsheet.Functions;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioBeta4 : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        
        /// <summary>
        /// The minimum and maximum parameters here are distribution arguments, separate from the
        /// optional pMin and pMax bounds arrays. U is passed by reference, and a zero return means
        /// failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4_Core( out double rc, double alpha, double beta, double minimum, double maximum, ref double U,
            int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            Int32 idTwister = -1,
            [Out, MarshalAs(UnmanagedType.LPArray)] byte[]? error_bufer = null);

        /// <summary>
        /// The array form writes rc_len results into rc in place and keeps the same zero-on-failure
        /// rule.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioBeta4Array_Core( [In, Out] double[] rc, int rc_len,
            double alpha, double beta, double minimum, double maximum, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            Int32 idTwister = -1,
            [Out] byte[]? error_bufer = null);

        private string functionName = "LantarioBeta4";
        
        public LantarioBeta4()
        {
            // Nine slots: four required values, then U at index 4, and BoundsMode, Min, Max and
            // ShiftValue at indexes 5 to 8. With ConvertEmptyValueToZero off, an empty cell does
            // not become 0.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, // alpha
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, // beta
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, // minimum
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false }, // maximum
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
        /// Volatile, so each sheet recalculation draws again.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams cExParams = null;
            double dAlpha = 0.0;
            // The four required arguments are checked in order, and the first one that fails to
            // coerce decides which error text the cell shows.
            if (!Utils.coerce_to_double(parameters[0], ref dAlpha))
                return "Error: alpha is not valid";

            double dBeta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref dBeta))
                return "Error: beta is not valid";


            double dMin = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref dMin))
                return "Error: minimum is not valid";

            double dMax = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref dMax))
                return "Error: maximum is not valid";
            
            // Defaults to -1, which is passed on when U is absent or empty.
            double dU = -1;
            // With BaseParametersCount 4, a Count of 5 supplies only U. A Count of 6 or more also
            // supplies extended arguments, starting at index 5.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref dU))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount+1) // če so podani tudi shift, boundmode, min, max
                {
                    // Built only when extended arguments exist; otherwise cExParams stays null and
                    // the plain calls are used. A failed ReflectDistribBounds returns its Error
                    // text.
                    cExParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!cExParams.ReflectDistribBounds())
                        return cExParams.Error;

                    // Both checks must pass before GetStaticValue replaces the native call.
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
            // A range of numRows by numColumns cells gives the count; a single cell uses
            // LantarioBeta4_Core.
            int outputCellsCount = Utils.GetOutputCellsCount(out numRows, out numColumns, ref context);
            byte res = 0;
            if (outputCellsCount == 1)
            {
                double dRes = 0;
                if (cExParams == null)
                {
                    res = LantarioBeta4_Core(out dRes, dAlpha, dBeta, dMin, dMax, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array goes through only when UseShiftValue is set; otherwise null
                    // is passed in its place.
                    res = LantarioBeta4_Core(out dRes, dAlpha, dBeta, dMin, dMax, ref dU, cExParams.pBoundsMode, cExParams.pMin, cExParams.pMax,
                        cExParams.UseShiftValue ? cExParams.pShift : null, -1, error_buffer);
                    cExParams = null;
                }

                // On failure the message is read from error_buffer. Success values equal to
                // Double.MaxValue or Double.MinValue map to the infinity markers before
                // is_infinity is consulted, because those extremes are finite.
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
                // One slot per output cell.
                double[] rc = new double[outputCellsCount];

                if (cExParams == null)
                {
                    // With no extended parameters, all four optional arrays go out as null.
                    res = LantarioBeta4Array_Core(rc, outputCellsCount, dAlpha, dBeta, dMin, dMax, ref dU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioBeta4Array_Core(rc, outputCellsCount, dAlpha, dBeta, dMin, dMax, ref dU,
                        cExParams.pBoundsMode,
                        cExParams.pMin,
                        cExParams.pMax,
                        cExParams.UseShiftValue ? cExParams.pShift : null, 
                        -1, error_buffer);
                    cExParams = null;
                }


                if (res == 0) // error
                {
                    // Returns before the matrix is built, so no partial results reach the sheet.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // we successfuly got 'values' from the dll

                CellValue[,] outputMatrix = new CellValue[numRows, numColumns];

                // cnt runs from 0 to outputCellsCount−1 across rows. In a 2-by-2 range, rc[0] and
                // rc[1] fill row 0, and rc[2] and rc[3] fill row 1. Each value passes through
                // return_distrib_value.
                int cnt = 0;
                for (int r = 0; r < numRows; r++)
                {
                    for (int c = 0; c < numColumns; c++)
                        outputMatrix[r, c] = Utils.return_distrib_value(rc[cnt++]);
                }

                return outputMatrix;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        

        /// <summary>
        /// This buffer is static, so all evaluations of this class write native error text into it.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];


      
        /// <summary>
        /// Required argument count and also the index of U; extended arguments begin one slot
        /// later.
        /// </summary>
        public static int BaseParametersCount = 4; //alpha, beta, minimum, maximum

    }
}
