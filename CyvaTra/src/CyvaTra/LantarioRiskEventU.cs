/*
 * Registers a spreadsheet function that takes a probability, a distribution expression and an
 * optional U value, and returns values from the native LantarioRiskEvent routines. It fills either
 * one cell or every cell of the caller's output range. Evaluate checks the arguments in order and
 * may return a static value from CDistrExtendedParams without touching the core. It then asks
 * Utils.GetOutputCellsCount how many cells to fill. A single cell goes through
 * LantarioRiskEvent_LIBCore, with its infinity markers mapped to Utils constants; several cells go
 * through LantarioRiskEvent_Array_LIBCore and are laid out row by row. Errors come back as text
 * from a static buffer shared by all instances.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using NLog;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioRiskEventU : ICustomFunction
    {
        /// <summary>
        /// Shared by all instances; ReturnErrorStr reads it only after a core call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Single-value entry: writes one result to rc; pU carries U as a one-element array, and a
        /// returned 0 is treated as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRiskEvent_LIBCore(out Double rc,
                                                        Double Probability,
                                                        String lpstrDistr,
                                                        Double[] pU = null,
                                                        Int32 idTwister = -1,
                                                        Byte[] error_bufer = null);

        /// <summary>
        /// Array entry: receives the output array and its length rc_len, one slot per output cell,
        /// with the same Probability, distribution and pU inputs as the single-value entry.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRiskEvent_Array_LIBCore(Double[] rc, Int32 rc_len,
                                                              Double Probability,
                                                              String lpstrDistr,
                                                              Double[] pU = null,
                                                              Int32 idTwister = -1,
                                                              Byte[] error_bufer = null);
        /// <summary>
        /// Probability and Distribution are required; index 2 holds the optional U and is also
        /// where CDistrExtendedParams starts reading.
        /// </summary>
        public static int BaseParametersCount = 2;
        public LantarioRiskEventU()
        {
            // Six slots, the first three marked Required and the rest optional; all are
            // References, and blank cells are not converted to 0.
            functionParameters = new ParameterInfo[]{ new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                                      new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                                                    };
        }
        private string functionName = "LantarioRiskEventU";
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
            get { return false; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams ExtParams = null;

            Double prob = 0;
            if (!Utils.coerce_to_double(parameters[0], ref prob))
                return "Error: Probability is not valid";

            string strDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out strDistr))
                return "Error: Distribution is not valid";

            // -1 is what the core receives whenever U is left out or blank.
            Double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                // A missing U slot keeps -1; a U that is present must convert to a double, or the
                // call fails with the U error.
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                if (parameters.Count > BaseParametersCount + 1)
                {
                    ExtParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!(ExtParams.ReflectDistribBounds()))
                        return ExtParams.Error;
                    // When both checks pass, the static value becomes the cell result, and neither
                    // the output-range lookup nor any native call happens.
                    if (ExtParams.IsAllowedFixedTwister ())
                        if (ExtParams.IsStaticValue())
                            return ExtParams.GetStaticValue();
                }

            }

            Int32 rows = 1;
            Int32 cols = 1;
            // rows and cols receive the shape of the output; the returned count decides between
            // the single-value path and the array path.
            Int32 outputCellsCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            Double[] _U = new Double[1] { U }; Byte res = 0;

            if (outputCellsCount == 1)
            {
                Double value = 0;
                if (ExtParams == null)
                {
                    res = LantarioRiskEvent_LIBCore(out value, prob, strDistr, _U, -1, error_buffer);
                }
                else
                {
                    res = LantarioRiskEvent_LIBCore(out value, prob, strDistr, _U,
                                                -1, error_buffer);
                    ExtParams = null;
                }
                _U = null;
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The exact markers are checked before the general infinity test: Double.MaxValue
                // maps to INFINITE_POSITIVE, Double.MinValue to INFINITE_NEGATIVE, and any other
                // infinite value to INFINITE_ALL.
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
                // Sized to outputCellsCount, which is also passed to the core as rc_len.
                Double[] value = new Double[outputCellsCount];
                if (ExtParams == null)
                {
                    res = LantarioRiskEvent_Array_LIBCore(value, outputCellsCount, prob, strDistr, _U, -1, error_buffer);
                }
                else
                {
                    res = LantarioRiskEvent_Array_LIBCore(value, outputCellsCount, prob, strDistr, _U, -1, error_buffer);
                    ExtParams = null;
                }
                _U = null;
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // Filled row by row: with rows 2 and cols 3, value[0..2] fill the first row and
                // value[3..5] the second; each number is converted by return_distrib_value.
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
