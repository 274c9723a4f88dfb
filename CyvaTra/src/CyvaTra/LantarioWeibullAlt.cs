/*
 * Exposes a spreadsheet function that draws Weibull samples by passing five numeric inputs (two
 * value/probability pairs and a minimum) to a native core library. Evaluate converts each required
 * argument to a double and reads an optional U. When more arguments follow U, it builds a
 * CDistrExtendedParams from them and passes its bounds, limit and shift arrays to the native call.
 * The output range size from GetOutputCellsCount decides between the single-value and the array
 * entry point. A native failure comes back as a zero byte, and the message is read from a static
 * byte buffer shared by all evaluations of this class.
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
    /// LantarioWeibullAlt(value1, probability1, value2, probability2, minimum, [U], [pBoundsMode], [pMin], [pMax], [pShiftValue])
    /// or equivalently:
    /// LantarioWeibullAlt(Par.,[U])
    /// where Par.={value1, probability1, value2, probability2, minimum}
    /// </summary>
    public class LantarioWeibullAlt : ICustomFunction
    {
        //The number of base parameters used by the function
        public static int BaseParametersCount = 5;
        /// <summary>
        /// Filled in the constructor with ten entries: the five required inputs, then U and four
        /// extended arguments as optional ones.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        //The name of the custom function
        string functionName = "LantarioWeibullAlt";

        /// <summary>
        /// Single-sample native entry point. It returns zero on failure and otherwise writes the
        /// sample to rc.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAlt_Core(
            out double rc,
            double value1,
            double probability1,
            double value2,
            double probability2,
            double minimum,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array native entry point. It fills rc_len values of rc in one call and uses the same
        /// zero-on-failure convention as the single-value version.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioWeibullAltArray_Core(
            double[] rc,
            int rc_len,
            double value1,
            double probability1,
            double value2,
            double probability2,
            double minimum,
                ref double U,
                int[] pBoundsMode = null,
                double[] pMin = null,
                double[] pMax = null,
                double[] pShiftValue = null,
                int idTwister = -1, byte[] error_bufer = null);

        public LantarioWeibullAlt()
        {
            // The order must match the positions read in Evaluate: indexes 0-4 are the base
            // inputs, 5 is U, and 6-9 feed CDistrExtendedParams. ConvertEmptyValueToZero=false
            // stops empty cells from being turned into zero before Evaluate sees them.
            functionParameters = new ParameterInfo[]
            { // Constructs the ParameterInfo object that describes the function's parameter.
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Value,ParameterAttributes.Required){ConvertEmptyValueToZero=false},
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
                // A volatile function is recalculated on every spreadsheet recalculation, so a new
                // sample is drawn each time rather than only when inputs change.
                return true;
            }
        }

        //Main function body - evaluation
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless arguments past U were given. The null checks below then pick the
            // native call that passes null arrays.
            CDistrExtendedParams cDistrExtendedParams = null;

            double value1 = 0;
            // Each base input is converted in order. The first one that fails ends evaluation with
            // its own error string, and no native call is made.
            if (!Utils.coerce_to_double(parameters[0], ref value1)) { return "Error: value1 is not valid"; }
            double probability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref probability1)) { return "Error: probability1 is not valid"; }
            double value2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref value2)) { return "Error: value2 is not valid"; }
            double probability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref probability2)) { return "Error: probability2 is not valid"; }
            double minimum = 0;
            if (!Utils.coerce_to_double(parameters[4], ref minimum)) { return "Error: minimum is not valid"; }

            // The native code receives -1 when U is absent or left blank. U is passed by ref, so
            // the native call may overwrite it.
            double U = -1;
            // A count of at least 6 means a U slot exists, even if it is empty, and anything past
            // index 5 is an extended argument. Five arguments skip this block entirely, while
            // seven arguments read U and build the extended parameters.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U)) { return "Error: U is not valid"; }
                }
                if (parameters.Count > BaseParametersCount + 1)
                {
                    cDistrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If the extended arguments cannot be reflected into bounds, their Error text
                    // becomes the cell result.
                    if (!cDistrExtendedParams.ReflectDistribBounds()) { return cDistrExtendedParams.Error; }

                    // When both checks pass, the value from GetStaticValue is returned and no
                    // native sampling happens.
                    if (cDistrExtendedParams.IsAllowedFixedTwister())
                        if (cDistrExtendedParams.IsStaticValue())
                            return cDistrExtendedParams.GetStaticValue();
                }
            }

            //get the number of output cells and their layout
            int rows; int cols;
            // retCount is the number of output cells, and rows and cols give their layout. Exactly
            // one cell takes the scalar path.
            int retCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte ret = 0;

            //if the return is a single value
            if (retCount == 1)
            {
                double rc = 0;
                if (cDistrExtendedParams == null)
                {
                    // With no extended arguments, null arrays and idTwister -1 are passed, the
                    // same as the extern defaults.
                    ret = LantarioWeibullAlt_Core(out rc, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set; otherwise null goes
                    // in its place.
                    ret = LantarioWeibullAlt_Core(out rc, value1, probability1, value2, probability2, minimum, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }

                // A zero from the native call means failure, and Utils.ReturnErrorStr builds the
                // result from error_buffer.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                // Exact double.MaxValue and double.MinValue are tested before the general infinity
                // check, so those two values get the signed positive and negative results.
                if (rc == double.MaxValue) return Utils.INFINITE_POSITIVE;
                if (rc == double.MinValue) return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                return rc;
            }
            else
            {
                // Holds one slot per output cell, all filled by a single native call.
                double[] rcs = new double[retCount];
                if (cDistrExtendedParams == null)
                {
                    ret = LantarioWeibullAltArray_Core(rcs, retCount, value1, probability1, value2, probability2, minimum, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioWeibullAltArray_Core(rcs, retCount, value1, probability1, value2, probability2, minimum, ref U,
                                cDistrExtendedParams.pBoundsMode,
                                cDistrExtendedParams.pMin, cDistrExtendedParams.pMax,
                                cDistrExtendedParams.UseShiftValue ? cDistrExtendedParams.pShift : null, -1, error_buffer);
                    cDistrExtendedParams = null;
                }
                // Uses the same failure rule as the scalar path, so no partial array is returned.
                if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
                //create returning array
                CellValue[,] returnArray = new CellValue[rows, cols];
                // j walks rcs in row-major order. With 2 rows by 3 columns, rcs[0..2] fill row 0
                // and rcs[3..5] fill row 1. rows*cols must not exceed retCount, or j runs past the
                // end of rcs.
                int j = 0;
                for (int r = 0; r < rows; r++)
                {
                    // Each element goes through Utils.return_distrib_value instead of the explicit
                    // infinity checks used for a single cell.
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
        /// Being static, this one buffer of Utils.ERROR_BUFFERS_SIZE bytes is handed to every
        /// native call made by this class.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    } //end of class 
} //end of Namespace
