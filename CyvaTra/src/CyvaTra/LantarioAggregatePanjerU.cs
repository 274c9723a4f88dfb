/*
 * Defines a spreadsheet function that returns values computed by native routines from a frequency
 * and a severity distribution expression, optional r, p and U, and optional extended bounds and
 * shift arguments. Evaluate validates the arguments in order and may return a static value from
 * the extended parameters without calling native code. It then asks Utils.GetOutputCellsCount how
 * many cells the calling formula covers. One cell goes to the scalar entry point and gets infinity
 * mapping. More cells go to the array entry point and are laid out row by row into a CellValue
 * grid. Both native calls use the static error buffer on failure.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioAggregatePanjerU : ICustomFunction, IFunction
    {
        /// <summary>
        /// Eight slots: two required distribution arguments, then r, p, U and three optional
        /// extended arguments; blanks are not converted to 0.
        /// </summary>
        readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Scalar entry point; idTwister is always passed as -1 by this class.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregatePanjer_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregatePanjer_LIBCore(out double rc, string lpstrFrequency, string lpstrSeverity, Int32[] pR = null, double[] pP = null, double[] pU = null,
            Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array entry point filling rc_len results in one call, used when the formula covers more
        /// than one cell.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioAggregatePanjer_Array_LIBCore", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregatePanjer_Array_LIBCore(double[] rc, Int32 rc_len, string lpstrFrequency, string lpstrSeverity, Int32[] pR = null, double[] pP = null, double[] pU = null,
            Int32[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Int32 idTwister = -1, byte[] error_bufer = null);

        string functionName = "LantarioAggregatePanjerU";

        public LantarioAggregatePanjerU()
        {
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional ) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false} };
        }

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
                return ParameterType.Value;
            }
        }

        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams Params = null;

            string sCFrequency = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out sCFrequency))
                return "Error: Frequency Distribution is not valid";
            string sCSeverity = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out sCSeverity))
                return "Error: Severity Distribution is not valid";

            // Because there is no x argument, r is at index 2 and p at index 3; each stays -1 when
            // omitted or missing.
            Int32[] pR=new Int32[1]{-1};
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_int(parameters[2], ref pR[0]))
                        return "Error: \"r\" is not valid";
            }
            double[] pP=new double[1] { -1.0 };
            if (parameters.Count > 3)
            {
                if (!Utils.param_is_missing(parameters[3]))
                    if (!Utils.coerce_to_double(parameters[3], ref pP[0]))
                        return "Error: p is not valid";
            }
            double rU = -1.0;
            // With BaseParametersCount 4, index 4 is U, which stays -1 when omitted or missing; a
            // sixth argument triggers the extended parameters.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref rU))
                        return "Error: U is not valid";
                }
                
                if (parameters.Count > (BaseParametersCount + 1))
                {
                    Params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!Params.ReflectDistribBounds())
                        return Params.Error;

                    // When a fixed twister is allowed and the extended parameters hold a static
                    // value, that value is returned at once and no native routine runs.
                    if (Params.IsAllowedFixedTwister())
                        if (Params.IsStaticValue())
                            return Params.GetStaticValue();
                }
            }

            Int32 iRowsCount = 1;
            Int32 iColumnsCount = 1;
            // Rows and columns describe the range the formula is entered in; a single cell selects
            // the scalar path below.
            Int32 iCellsCount = Utils.GetOutputCellsCount(out iRowsCount, out iColumnsCount, ref context);

            double[] pU = new double[1] { rU };
            byte res = 0;

            if (iCellsCount == 1)
            {
                double rc = 0.0;

                if (Params == null)
                {
                    res = LantarioAggregatePanjer_LIBCore(out rc, sCFrequency, sCSeverity, pR, pP, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    res = LantarioAggregatePanjer_LIBCore(out rc, sCFrequency, sCSeverity, pR, pP, pU, Params.pBoundsMode, Params.pMin,
                    Params.pMax, Params.UseShiftValue ? Params.pShift : null, -1, error_buffer);
                    Params = null;
                }
                pU = null;
                if (res == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Extreme values from the core are turned into Utils infinity markers:
                // double.MaxValue to INFINITE_POSITIVE, double.MinValue to INFINITE_NEGATIVE, and
                // any other infinity to INFINITE_ALL.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;
                return rc;
            }
            // Dynamically allocate array of size resolved earlier.
            double[] rcout = new double[iCellsCount];
            // The same argument arrays are reused here; the shift is sent only when UseShiftValue
            // is set.
            if (Params == null)
            {
                res = LantarioAggregatePanjer_Array_LIBCore(rcout, iCellsCount, sCFrequency, sCSeverity, pR, pP, pU, null, null, null, null, -1, error_buffer);
            }
            else
            {
                res = LantarioAggregatePanjer_Array_LIBCore(rcout, iCellsCount, sCFrequency, sCSeverity, pR, pP, pU, Params.pBoundsMode, Params.pMin,
                Params.pMax, Params.UseShiftValue ? Params.pShift : null, -1, error_buffer);
                Params = null;
            }
            pU = null;
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // adapt here results to output NON-FP arrays.
            CellValue[,] ret = new CellValue[iRowsCount, iColumnsCount];
            // idx walks rcout row by row, so in a 2-row by 3-column range ret[1,0] takes rcout[3];
            // each value passes through Utils.return_distrib_value.
            int idx = 0;
            for (int i = 0; i < iRowsCount; i++)
            {
                for (int j = 0; j < iColumnsCount; j++)
                    ret[i, j] = Utils.return_distrib_value(rcout[idx++]);
            }
            return ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Shared by every evaluation of this class; the native routines write their failure
        /// message here.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Index of the U argument and the offset handed to CDistrExtendedParams.
        /// </summary>
        public static Int32 BaseParametersCount = 4;
    }
}
