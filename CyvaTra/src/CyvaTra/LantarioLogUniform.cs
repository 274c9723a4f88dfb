/*
 * Exposes a volatile DevExpress spreadsheet function that forwards two required numbers, min and
 * max, plus an optional U and extra bounds arguments to native routines in ModelRisk_CoreForLIB.
 * Argument checking, the optional CDistrExtendedParams step, and the choice between one cell and a
 * range all happen in Evaluate. That choice depends on the output cell count from
 * Utils.GetOutputCellsCount. Each failed native call is reported through a static error buffer
 * that the class shares across calls.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;


namespace CyvaTra
{
    public class LantarioLogUniform : ICustomFunction
    {
        public LantarioLogUniform()
        {
            // Seven parameters: two are required, then five are optional. Because
            // ConvertEmptyValueToZero is false, a blank cell is not turned into 0 before Evaluate
            // sees it.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        /// <summary>
        /// Evaluate reads a return of 0 as failure; otherwise rc holds the single result. U is
        /// passed by reference.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniform_Core
        (
            out double rc,
            double min, double max,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null,  double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );

        /// <summary>
        /// This writes rc_len results into the array that the caller supplies.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioLogUniformArray_Core
        (
            double[] rc, int rc_len,
            double min, double max,
            ref /*in*/ double U,
            /*IDistribBoundsReflection::*/
            int[] pBoundsMode = null,  double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
            int idTwister = -1,
            byte[] error_bufer = null
        );


        private string functionName = "LantarioLogUniform";
        readonly ParameterInfo[] functionParameters;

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
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            get { return true; }
        }

        /// <summary>
        /// One buffer is shared by all calls of this class; ReturnErrorStr reads it only after a
        /// native call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// This is the index of U (2) and the starting offset for CDistrExtendedParams, and it has
        /// to match the two required parameters.
        /// </summary>
        public static int BaseParametersCount = 2;

        /// <summary>
        /// Evaluates function
        /// </summary>
        /// <param name="parameters">Function arguments</param>
        /// <param name="context">Evaluation context</param>
        /// <returns>Function result</returns>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extPar = null;
            double min = 0, max = 0;
            double U = 0;
            // The first required argument that fails conversion stops evaluation with a message
            // naming it.
            if (!Utils.coerce_to_double(parameters[0], ref min)) return "Error: min is not valid";
            if (!Utils.coerce_to_double(parameters[1], ref max)) return "Error: max is not valid";

            // If no U argument is given, U reaches the native call as -1.
            U = -1;

            // The U slot exists once three or more arguments are present. A missing U there leaves
            // -1 in place, but a value that cannot be converted returns an error.
            if (!(parameters.Count < (BaseParametersCount + 1)))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Four or more arguments mean extended parameters follow U. If
                // CDistrExtendedParams cannot reflect the bounds, its Error is returned and
                // nothing native runs.
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    extPar = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!extPar.ReflectDistribBounds())
                        return extPar.Error;

                    // Both checks must pass before the static value is returned in place of a
                    // computed one.
                    if (extPar.IsAllowedFixedTwister())
                        if (extPar.IsStaticValue()) return extPar.GetStaticValue();
                }
            }
            int rows = 1, cols = 1;
            int out_cells_cnt = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte res = 0;

            if (out_cells_cnt == 1)
            {
                double rc = 0;
                if (extPar == null)
                {
                    res = LantarioLogUniform_Core(out rc, min, max, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set; otherwise it is
                    // null.
                    res = LantarioLogUniform_Core(out rc, min, max, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                // Extreme doubles are mapped to Utils constants, with MaxValue and MinValue tested
                // first and then any infinity. Other results are returned as they are.
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                    if (rc == double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else
                            if (rc == double.MinValue)
                                return Utils.INFINITE_NEGATIVE;
                            else
                    if (Utils.is_infinity(rc)) return Utils.INFINITE_ALL;
                    else return rc;
            }
            else
            {
                // The array's length is out_cells_cnt, and the same count is passed as rc_len.
                double[] returnArray = new double[out_cells_cnt];

                if (extPar == null)
                {
                    res = LantarioLogUniformArray_Core(returnArray, out_cells_cnt, min, max, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioLogUniformArray_Core(returnArray, out_cells_cnt, min, max, ref U, extPar.pBoundsMode, extPar.pMin, extPar.pMax, extPar.UseShiftValue ? extPar.pShift : null, -1, error_buffer);
                    extPar = null;
                }

                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // For a 3 by 1 range, k takes 0, 1 and 2 into rv[0,0], rv[1,0] and rv[2,0].
                    // Each entry goes through Utils.return_distrib_value instead of the scalar
                    // path's checks.
                    CellValue[,] rv = new CellValue[rows, cols];
                    int k = 0;
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                            rv[i, j] = Utils.return_distrib_value(returnArray[k++]);
                    }
                    return rv;
                }
            }
        }
        /// <summary>
        /// Returns the name of the function when using a specific culture.
        /// </summary>
        /// <param name="culture">Culture for which the function name is requested.</param>
        /// <returns>The name of the function for the specified culture.</returns>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
    }
}
