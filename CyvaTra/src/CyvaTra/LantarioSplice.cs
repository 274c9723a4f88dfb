/*
 * Registers a volatile spreadsheet function that joins a low and a high distribution expression at
 * a splice point and samples the result through the native LantarioSplice routines. Evaluate
 * checks the two expressions and the splice point, then reads an optional U. When extra arguments
 * are present, CDistrExtendedParams validates bounds, may supply a static value, or provides the
 * bounds mode, min, max and shift arrays for the core. Utils.GetOutputCellsCount then chooses
 * between one scalar call and one array call that fills the whole output range row by row. A zero
 * status from either call returns the text in a static buffer shared by all instances.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using NLog;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    public class LantarioSplice : ICustomFunction
    {
        /// <summary>
        /// Shared by every LantarioSplice instance; it is passed to each core call and read only
        /// when the status is 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Scalar entry: rc receives one value; pU and the four optional arrays are passed as
        /// pointers, and each of the four arrays is null when no extended arguments were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioSplice_LIBCore(out Double rc,
                                                     String lpstrLowDistribution,
                                                     String lpstrHighDistribution,
                                                     Double SplicePoint,
                                                     Double[] pU = null,
                                                     Int32[] pBoundsMode = null,
                                                     Double[] pMin = null,
                                                     Double[] pMax = null,
                                                     Double[] pShiftValue = null,
                                                     Int32 idTwister = -1,
                                                     Byte[] error_bufer = null);

        /// <summary>
        /// LowDistribution, HighDistribution and SplicePoint are required; the argument at this
        /// index is U, and CDistrExtendedParams also begins reading here.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Array entry: takes the same inputs as the scalar one, plus the output array rc and its
        /// length rc_len, one slot per cell of the output range.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioSplice_Array_LIBCore(Double[] rc, Int32 rc_len,
                                                           String lpstrLowDistribution,
                                                           String lpstrHighDistribution,
                                                           Double SplicePoint,
                                                           Double[] pU = null,
                                                           Int32[] pBoundsMode = null,
                                                           Double[] pMin = null,
                                                           Double[] pMax = null,
                                                           Double[] pShiftValue = null,
                                                           Int32 idTwister = -1,
                                                           Byte[] error_bufer = null);
        public LantarioSplice()
        {
            // Eight slots, three required and five optional, all References, with blank cells left
            // unconverted.
            functionParameters = new ParameterInfo[]{ new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                                                    };
        }
        private string functionName = "LantarioSplice";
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
            get { return ParameterType.Reference; }
        }

        Boolean IFunction.Volatile
        {
            // Volatile, unlike the other functions in this set, so the spreadsheet recalculates
            // the cell on every recalculation instead of only when an argument changes.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;
            string strLowCmd = "";
            // Only the expression part of the argument is kept in strLowCmd; a failure returns the
            // low-distribution error before any other argument is read.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out strLowCmd))
                return "Error: Low Distribution is not valid";

            string strHighCmd = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out strHighCmd))
                return "Error: High Distribution is not valid";

            Double SplicePoint = 0;
            if (!Utils.coerce_to_double(parameters[2], ref SplicePoint))
                return "Error: SplicePoint is not valid";

            // Stays -1 when U is omitted or blank; that -1 reaches the core as the single entry of
            // _U.
            Double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended arguments are read only when at least five arguments are present, that
                // is, beyond U.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!(ExtParams.ReflectDistribBounds()))
                        return ExtParams.Error;
                    // A static value ends the call here, before the output range is measured and
                    // before any native call.
                    if (ExtParams.IsAllowedFixedTwister ())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }

            }

            Int32 rows = 1;
            Int32 cols = 1;
            // Returns the number of cells to fill and sets rows and cols; a count of 1 selects the
            // scalar path.
            Int32 outputCellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            Double[] _U = new Double[1] { U }; Byte res = 0;

            if (outputCellsCount == 1)
            {
                Double value = 0;
                // Without extended arguments, all four optional arrays go as null; with them,
                // pShift is passed only when UseShiftValue is set.
                if (ExtParams == null)
                {
                    res = LantarioSplice_LIBCore(out value, strLowCmd, strHighCmd, SplicePoint, _U,
                                                null, null, null, null,
                                                -1, error_buffer);
                }
                else
                {
                    res = LantarioSplice_LIBCore(out value, strLowCmd, strHighCmd, SplicePoint, _U,
                                                ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax, (ExtParams.UseShiftValue) ? ExtParams.pShift : null,
                                                -1, error_buffer);
                    ExtParams = null;
                }
                _U = null;
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Order matters: the exact Double.MaxValue and Double.MinValue markers are checked
                // before is_infinity, which maps any remaining infinite value to INFINITE_ALL.
                if (value == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                if (value == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                if (Utils.is_infinity(value))
                    return Utils.INFINITE_ALL;
                return value;
            }
            else
            {
                // outputCellsCount sizes the buffer and is also passed as rc_len.
                Double[] value = new Double[outputCellsCount];
                if (ExtParams == null)
                {
                    res = LantarioSplice_Array_LIBCore(value, outputCellsCount, strLowCmd, strHighCmd, SplicePoint, _U,
                                                      null, null, null, null,
                                                      -1, error_buffer);
                }
                else
                {
                    // Same bounds, min, max and conditional shift arrays as the scalar call, so
                    // both paths see identical extended settings.
                    res = LantarioSplice_Array_LIBCore(value, outputCellsCount, strLowCmd, strHighCmd, SplicePoint, _U,
                                                   ExtParams.pBoundsMode, ExtParams.pMin, ExtParams.pMax,
                                                    (ExtParams.UseShiftValue) ? ExtParams.pShift : null,
                                                   -1, error_buffer);
                    ExtParams = null;
                }
                _U = null;
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Laid out row-major: with rows 3 and cols 2, value[0] and value[1] go to the
                // first row, value[2] and value[3] to the second, and value[4] and value[5] to the
                // third; each is converted by return_distrib_value.
                CellValue[,] res_array = new CellValue[rows, cols];
                int cell_index = 0;
                for (int irow = 0; irow < rows; irow++)
                {
                    for (int icol = 0; icol < cols; icol++)
                        res_array[irow, icol] = Utils.return_distrib_value(value[cell_index++]);
                }
                return res_array;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
