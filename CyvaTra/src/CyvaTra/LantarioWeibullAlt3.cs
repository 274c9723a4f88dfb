/*
 * Exposes a spreadsheet function that samples a Weibull distribution described by Mean, High and p
 * through a native core library. Evaluate converts the three required arguments and an optional U.
 * If arguments follow U, it wraps them in CDistrExtendedParams, which can either end evaluation
 * with an error or a fixed value, or supply the bounds and shift arrays for sampling. The number
 * of output cells chooses the scalar or the array native routine, and both report failure through
 * a zero return plus a static message buffer.
 */
using System.Collections.Generic;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Office.PInvoke;

using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Computes a random sample from a Weibull distribution.
    /// Syntax
    /// LantarioWeibullAlt3(Mean, High, p, [U], [pBoundsMode], [pMin], [pMax], [pShiftValue])
    /// or equivalently: LantarioWeibullAlt3(Par.,[U])
    /// where Par.={Mean, High, p}
    /// </summary>
    public class LantarioWeibullAlt3 : ICustomFunction
    {
        //The number of base parameters used by the function
        public static int BaseParametersCount = 3;
        /// <summary>
        /// Holds eight descriptors: Mean, High and p are required, and U plus four extended
        /// arguments are optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //The name of the custom function
        string functionName = "LantarioWeibullAlt3";

        /// <summary>
        /// Scalar native routine. A zero return means failure; otherwise rc holds the drawn value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt3_Core(
            out double rc,
            double Mean,
            double High,
            double p,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native routine that writes rc_len samples into rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt3Array_Core(
            double[] rc,
            int rc_len,
            double Mean,
            double High,
            double p,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        public LantarioWeibullAlt3()
        {
            // Positions here line up with Evaluate: 0-2 are Mean, High and p, 3 is U, and 4-7 go
            // to CDistrExtendedParams. Empty cells are not converted to zero by the engine.
            functionParameters = new ParameterInfo[]
            { // Constructs the ParameterInfo object that describes the function's parameter.
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        //Function name
        public string Name { get { return functionName; } }
        //Function parameters of type 'ParameterInfo'
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        //Function return type
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        //here we can control what data do we want - if returns FALSE, we will not get all dependencies!!!
        bool IFunction.Volatile {
            get
            {
                // Returning true makes the engine re-evaluate this function on every
                // recalculation, giving a fresh draw each time.
                return true;
            }
        }

        //Main function body - evaluation
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Remains null when no argument follows U. That null later selects the native call
            // with null bounds, limits and shift.
            CDistrExtendedParams cDistrExtendedParams = null;

            double Mean = 0;
            // The required inputs are converted one by one, and the first failure returns an error
            // string before anything else runs.
            if (!Utils.coerce_to_double(parameters[0], ref Mean)) { return "Error: Mean is not valid"; }
            double High = 0;
            if (!Utils.coerce_to_double(parameters[1], ref High)) { return "Error: XHigh is not valid"; }
            double p = 0;
            if (!Utils.coerce_to_double(parameters[2], ref p)) { return "Error: p is not valid"; }

            // Without a usable U argument, -1 reaches the native routine. U is passed by ref, so
            // the call may change it.
            double U = -1;
            // With BaseParametersCount at 3, any count of 4 or more includes a U slot. A count
            // above 4 means extended arguments are present, for example 6 arguments give U plus
            // two extended ones.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // A failed bounds reflection returns the extended parameters' Error text as
                    // the result.
                    if (!cDistrExtendedParams.ReflectDistribBounds()) { return cDistrExtendedParams.Error; }

                    // When both conditions hold, the function returns GetStaticValue directly and
                    // skips the native library.
                    if (cDistrExtendedParams.IsAllowedFixedTwister())
                        if (cDistrExtendedParams.IsStaticValue())
                            return cDistrExtendedParams.GetStaticValue();
                }
            }

            //get the number of output cells and their layout
            int rows; int cols;
            // Finds how many cells the formula fills and their rows by cols shape.
            int retCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;

            //if the return is a single value
            if (retCount == 1)
            {
                double rc = 0;
                if (cDistrExtendedParams == null)
                {
                    // The plain call passes null arrays and -1, the same values as the extern's
                    // defaults.
                    ret = LantarioWeibullAlt3_Core(out rc, Mean, High, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is true.
                    ret = LantarioWeibullAlt3_Core(out rc, Mean, High, p, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }

                // On a zero return, the cell shows the message that Utils.ReturnErrorStr reads
                // from error_buffer.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                // The exact extremes double.MaxValue and double.MinValue are checked first, so
                // they map to the signed infinity results; other infinite values then get
                // INFINITE_ALL.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else
            {
                // Sized to the number of output cells so the array routine can fill it in one
                // pass.
                double[] rcs = new double[retCount];
                if (cDistrExtendedParams == null)
                {
                    ret = LantarioWeibullAlt3Array_Core(rcs, retCount, Mean, High, p, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioWeibullAlt3Array_Core(rcs, retCount, Mean, High, p, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }
                // If the array call fails, only the error text is returned.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                //create returning array
                CellValue[,] returnArray = new CellValue[rows, cols];
                // Copies samples row by row. With 3 rows and 2 columns, rcs[0],rcs[1] form row 0,
                // rcs[2],rcs[3] row 1 and rcs[4],rcs[5] row 2. This relies on rows*cols not
                // exceeding retCount.
                int j = 0;
                for (int r = 0; r < rows; r++)
                {
                    for (int c = 0; c < cols; c++)
                        returnArray[r, c] = Utils.return_distrib_value(rcs[j++]);
                }

                return returnArray;
            }
        }

        //Function name as a string
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        /// <summary>
        /// A single static buffer shared by every evaluation of this class and given to each native
        /// call for its error text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    } //end of class 
} //end of Namespace
