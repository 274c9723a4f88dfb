/*
 * Exposes a native numeric routine as a volatile custom function for DevExpress Spreadsheet.
 * Evaluate reads six required numbers, an optional U and up to four further constraint arguments.
 * Before any native call, it rejects bad input with an error string. It then picks the
 * single-value or array entry point of the native library from the number of cells the calling
 * formula fills. Both entry points signal failure with a zero byte and write message text into one
 * static buffer, which Evaluate turns into the returned error. Exact Double.MaxValue and
 * Double.MinValue results and infinities become Utils markers before reaching the sheet.
 */
using DevExpress.Docs;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO.Compression;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// The argument list built in the constructor and the indexes read in Evaluate must stay in
    /// step; adding or removing an entry shifts U and every constraint slot.
    /// </summary>
    public class LantarioPERTAlt6 : ICustomFunction
    {
        /// <summary>
        /// Holds eleven entries: indexes 0 to 5 are required, 6 to 10 are optional.
        /// </summary>
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioPERTAlt6";

        /// <summary>
        /// Single-value entry: writes one result into rc and returns 0 on failure, with message
        /// text in error_bufer. Evaluate passes the four arrays as null when no constraints are
        /// given, and always passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAlt6_Core([Out] out double rc, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry: fills rc_len slots of rc in one call; Evaluate allocates rc with exactly
        /// nNumCells elements and passes that same count.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioPERTAlt6Array_Core([Out] double[] rc, int rc_len, double value1, double probability1, double value2, double probability2, double value3, double probability3, ref double U, [In]int[] pBoundsMode = null, [In] double[] pMin = null, [In] double[] pMax = null, [In] double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Static, so one buffer is shared by every evaluation through every instance of this
        /// class; Utils.ReturnErrorStr reads it only after a native call has returned 0.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Both the count of required arguments and the index of U; arguments after index 6 are
        /// handed to CDistrExtendedParams. It is not readonly, so changing it moves every index
        /// Evaluate uses.
        /// </summary>
        public static int BaseParametersCount = 6;

        public LantarioPERTAlt6()
        {
            // ConvertEmptyValueToZero false stops an empty argument from arriving as 0, so an
            // empty U slot can be told apart from an explicit zero.
            functionParameters = new ParameterInfo[] 
            {
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number,ParameterAttributes.None){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Number,ParameterAttributes.Optional){ ConvertEmptyValueToZero = false }            
            };
        }

        /// <summary>
        /// Name and GetName both return functionName, so the two always agree.
        /// </summary>
        public string Name
        {
            get
            {
                return functionName;
            }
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
            get
            {
                return ParameterType.Number;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                // Volatile makes the host re-evaluate the formula on every recalculation, not only
                // when an input changes, so each recalculation calls the native routine again.
                return true; /* careful: the default value is FALSE */
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, DevExpress.Spreadsheet.Functions.EvaluationContext context)
        {
            CDistrExtendedParams pParams = null;

            double pValue1 = 0;
            // Arguments are checked in order and the first failure wins; for example, if value1
            // and value2 are both invalid, only the value1 message is returned.
            if (!Utils.coerce_to_double(parameters[0], ref pValue1))
                return "Error: value1 is not valid";

            double pProbability1 = 0;
            if (!Utils.coerce_to_double(parameters[1], ref pProbability1))
                return "Error: probability1 is not valid";

            double pValue2 = 0;
            if (!Utils.coerce_to_double(parameters[2], ref pValue2))
                return "Error: value2 is not valid";

            double pProbability2 = 0;
            if (!Utils.coerce_to_double(parameters[3], ref pProbability2))
                return "Error: probability2 is not valid";

            double pValue3 = 0;
            if (!Utils.coerce_to_double(parameters[4], ref pValue3))
                return "Error: value3 is not valid";

            double pProbability3 = 0;
            if (!Utils.coerce_to_double(parameters[5], ref pProbability3))
                return "Error: probability3 is not valid";

            // Stays -1 when U is absent or empty. It is passed by ref so the native side may write
            // to it, but Evaluate never reads it back.
            double pU = -1;          
            // A Count of 7 means only the U slot was supplied, so U is read and pParams stays
            // null; counts of 8 to 11 also carry constraint arguments.
            if (parameters.Count >= LantarioPERTAlt6.BaseParametersCount + 1)
            {
                // An empty U slot keeps the -1 default instead of raising an error, so constraint
                // arguments can be given while U is skipped.
                if (!Utils.param_is_missing(parameters[LantarioPERTAlt6.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioPERTAlt6.BaseParametersCount], ref pU))
                        return "Error: U is not valid";
                }

                /****************************************/
                /* handle extended parameters if exists */
                /****************************************/
                if (parameters.Count > LantarioPERTAlt6.BaseParametersCount + 1)
                {
                    // Built only when at least one argument follows U; BaseParametersCount tells
                    // it where the base arguments end.
                    pParams = new CDistrExtendedParams(parameters, LantarioPERTAlt6.BaseParametersCount, false);

                    /* - validate the constraints (bounds mode, min, max, shift)                     */
                    /* - make up the distribution acceptable bounds according to the constraints
                         and store that to compare against the minimtum and maximum returned values   */
                    if (!pParams.ReflectDistribBounds())
                        return pParams.Error;

                    // When both checks hold, the constraint object supplies the value itself, so
                    // no output sizing and no native call happen.
                    if (pParams.IsAllowedFixedTwister())
                        if (pParams.IsStaticValue())
                            return pParams.GetStaticValue();
                }

            }

            /* determine the output array size */
            int rows = 1, cols = 1;
            // The returned count decides the branch: 1 takes the scalar call, any other value
            // takes the array call sized from rows and cols.
            int nNumCells = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            byte result_ = 0;

            /* calling single core distribution function */
            if (nNumCells == 1)
            {
                double dblTempResult = 0;

                if (pParams == null)
                {
                    result_ = LantarioPERTAlt6_Core(out dblTempResult, pValue1, pProbability1, pValue2, pProbability2, pValue3, pProbability3, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // pShift is forwarded only when UseShiftValue is true; otherwise the shift
                    // slot is null even though bounds arrays are passed.
                    result_ = LantarioPERTAlt6_Core(out dblTempResult, pValue1, pProbability1, pValue2, pProbability2, pValue3, pProbability3, ref pU, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // Order matters: failure first, then the exact MaxValue and MinValue values, then
                // other infinities. For example, a result of Double.MaxValue returns
                // INFINITE_POSITIVE rather than the number, and only values passing all three
                // checks come back unchanged.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (dblTempResult == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (dblTempResult == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(dblTempResult))
                    return Utils.INFINITE_ALL;
                else
                    return dblTempResult;
            }
            else /* calling array distribution function */
            {
                double[] ret = new double[nNumCells];

                if (pParams == null)
                {
                    result_ = LantarioPERTAlt6Array_Core(ret, nNumCells, pValue1, pProbability1, pValue2, pProbability2, pValue3, pProbability3, ref pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    result_ = LantarioPERTAlt6Array_Core(ret, nNumCells, pValue1, pProbability1, pValue2, pProbability2, pValue3, pProbability3, ref pU, pParams.pBoundsMode, pParams.pMin, pParams.pMax, (pParams.UseShiftValue ? pParams.pShift : null), -1, error_buffer);

                    pParams = null;
                }

                // On failure the whole range receives one error value instead of partial results.
                if (result_ == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Filled row by row from ret. For a 2 by 3 range, ret[0] to ret[2] fill row 0
                    // and ret[3] to ret[5] fill row 1, so ret[4] lands at row 1, column 1; each
                    // value passes through return_distrib_value.
                    CellValue[,] arrValues = new CellValue[rows, cols];

                    int i = 0;
                    for (int row = 0; row < rows; row++)
                    {
                        for (int col = 0; col < cols; col++)
                            arrValues[row, col] = Utils.return_distrib_value(ret[i++]);
                    }

                    return arrValues;
                }

            }

        }

        /// <summary>
        /// Culture is ignored, so the function has one name in every locale.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

    }
}
