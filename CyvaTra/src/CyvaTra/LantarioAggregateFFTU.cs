/*
 * Exposes a spreadsheet function that evaluates an aggregate distribution in a native library,
 * built from a frequency distribution expression and a severity distribution expression. Evaluate
 * reads and validates the arguments in order and returns an error string on the first bad one. It
 * then asks Utils how many output cells the calling formula covers and uses the scalar or the
 * array native entry point to match. Optional bounds and shift settings for the severity travel in
 * a CDistrExtendedParams object; when that object reports a static value, the native call is
 * skipped. Native failures are reported through error_buffer, which all calls through this class
 * share.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet custom function; the spreadsheet calls Evaluate to compute each cell that uses
    /// it, and Name and GetName give the formula name.
    /// </summary>
    public class LantarioAggregateFFTU : ICustomFunction
    {
        /// <summary>
        /// Argument descriptors reported to the spreadsheet; their order fixes the index Evaluate
        /// reads for each argument.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        public LantarioAggregateFFTU()
        {
            // Two required and five optional arguments, all taken as references;
            // ConvertEmptyValueToZero = false keeps an empty cell from arriving as the number 0.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// Scalar entry point that writes one result to rc. Evaluate treats a return of 0 as
        /// failure and then reads the message from the error buffer it passed in. The bounds, min,
        /// max and shift arrays are sent as null when no extended severity settings were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateFFT_LIBCore(out double rc,
                                                                string lpstrFrequency,
                                                                string lpstrSeverity,
                                                                [Optional] int[] Density,
                                                                [Optional] double[] pU,
                                                                [Optional] int[] pBoundsMode,
                                                                [Optional] double[] pMin,
                                                                [Optional] double[] pMax,
                                                                [Optional] double[] pShiftValue,
                                                                int idTwister = -1,
                                                                byte[] error_bufer = null
                                                                );

        /// <summary>
        /// Array entry point that fills rc with rc_len values, one per output cell; it otherwise
        /// takes the same arguments as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateFFT_Array_LIBCore(double[] rc,
                                                                 int rc_len,
                                                                 string lpstrFrequency,
                                                                 string lpstrSeverity,
                                                                 [Optional] int[] Density,
                                                                 [Optional] double[] pU,
                                                                 [Optional] int[] pBoundsMode,
                                                                 [Optional] double[] pMin,
                                                                 [Optional] double[] pMax,
                                                                 [Optional] double[] pShiftValue,
                                                                 int idTwister = -1,
                                                                 byte[] error_bufer = null
                                                                );

        #endregion

        /// <summary>
        /// Returned by both Name and GetName, so the formula name is the same for every culture.
        /// </summary>
        string functionName = "LantarioAggregateFFTU";

        // '#####################################################################################
        // 'AGGREGATE DISTRIBUTIONS OPTIMIZED CODE
        // '#####################################################################################

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            // Not volatile: the spreadsheet recalculates the cell only when one of its inputs
            // changes.
            get { return false; }
        }

        /// <summary>
        /// Index of the first argument after frequency, severity and density. U is read at this
        /// index, and CDistrExtendedParams is built from the argument list with this same offset.
        /// </summary>
        public static int BaseParametersCount = 3;

        /// <summary>
        /// Every validation failure returns a plain error string instead of throwing. Arguments are
        /// checked in the order frequency, severity, density, U, extended settings, so the first
        /// bad one decides the message.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //INPUTS -------------------------------------------------------------------------------
            //-------------------------------------------------------------------------------------
            CDistrExtendedParams SeverityDistrParams = null;
            string sFreqDistr = "";
            // Only the expression text is taken from the argument, and that string goes unchanged
            // to the native call.
            if (!Utils.GetDistributionExpressionOnly(parameters[0], out sFreqDistr))
                return "Error: Frequency Distribution is not valid";

            string sSevDistr = "";
            if (!Utils.GetDistributionExpressionOnly(parameters[1], out sSevDistr))
                return "Error: Severity Distribution is not valid";

            // A one-element array so it fits the native int[] parameter; -1 stays in place when
            // density is omitted or empty.
            int[] _density = new int[1] { -1 };
            // Optional trailing arguments may be absent from the list, hence the Count check
            // before each index is read.
            if (parameters.Count >= 3)
            {
                if (!Utils.param_is_missing(parameters[2]))
                    if (!Utils.coerce_to_int(parameters[2], ref _density[0]))
                        return "Error: Density is not valid";
            }

            // -1 is kept when U is omitted; the value is wrapped into _u below for the native
            // double[] parameter.
            double _dbU = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref _dbU))
                        return "Error: U is not valid";
                }

                // Extended severity settings are read only when at least one argument follows U,
                // that is, with five or more arguments.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    SeverityDistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When ReflectDistribBounds returns false, evaluation stops and returns the
                    // object's own Error text.
                    if (!SeverityDistrParams.ReflectDistribBounds())
                        return SeverityDistrParams.Error;

                    // When both checks hold, the static value is returned at once and no native
                    // call is made, so density and U have no effect in that case.
                    if (SeverityDistrParams.IsAllowedFixedTwister())
                        if (SeverityDistrParams.IsStaticValue())
                            return SeverityDistrParams.GetStaticValue();
                }
            }

            //VALUES DETERMINATION FROM SHEET LINK --------------------------------------------------------------
            //------------------------------------------------------------------------------------------------------
            int n = 1;
            int n2 = 1;
            // n and n2 receive the rows and columns of the output block, and array_size decides
            // between the scalar and array entry points. The fill loop below reads n*n2 entries
            // from _arr, so it relies on array_size matching n*n2.
            int array_size = Utils.GetOutputCellsCount(out n, out n2, ref context);

            double[] _u = new double[1] { _dbU };
            byte call_result = 0;
            // A one-cell formula uses the scalar entry point and returns a plain value rather than
            // a 1x1 block.
            if (array_size == 1)
            {
                double value = 0;
                // Without extended settings, all four severity arrays are passed as null.
                if (SeverityDistrParams == null)
                {
                    call_result = LantarioAggregateFFT_LIBCore(out value,
                                                           sFreqDistr,
                                                           sSevDistr,
                                                           _density,
                                                           _u,
                                                           null,
                                                           null,
                                                           null,
                                                           null,
                                                           -1,
                                                           error_buffer);
                }
                else
                {
                    // Bounds mode, min and max are always sent from the settings object, but the
                    // shift array only when UseShiftValue is set.
                    call_result = LantarioAggregateFFT_LIBCore(out value,
                                                           sFreqDistr,
                                                           sSevDistr,
                                                           _density,
                                                           _u,
                                                           SeverityDistrParams.pBoundsMode,
                                                           SeverityDistrParams.pMin,
                                                           SeverityDistrParams.pMax,
                                                           (SeverityDistrParams.UseShiftValue) ? SeverityDistrParams.pShift : null,
                                                           -1,
                                                           error_buffer);
                    SeverityDistrParams = null;
                }

                _u = null;
                // 0 means the native call failed, and the message comes from the shared
                // error_buffer. On success, double.MaxValue and double.MinValue are mapped to the
                // positive and negative infinity results, and a value is_infinity flags becomes
                // INFINITE_ALL. The MaxValue and MinValue tests come first, so those two values
                // never reach the is_infinity branch.
                if (call_result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else if (value == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (value == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(value))
                    return Utils.INFINITE_ALL;
                else return value;
            }
            else
            {
                // One slot per output cell, filled by the native array call.
                double[] _arr = new double[array_size];
                if (SeverityDistrParams == null)
                {
                    call_result = LantarioAggregateFFT_Array_LIBCore(_arr,
                                                       array_size,
                                                       sFreqDistr,
                                                       sSevDistr,
                                                       _density,
                                                       _u,
                                                       null,
                                                       null,
                                                       null,
                                                       null,
                                                       -1,
                                                       error_buffer);
                }
                else
                {
                    call_result = LantarioAggregateFFT_Array_LIBCore(_arr,
                                                      array_size,
                                                      sFreqDistr,
                                                      sSevDistr,
                                                      _density,
                                                      _u,
                                                      SeverityDistrParams.pBoundsMode,
                                                      SeverityDistrParams.pMin,
                                                      SeverityDistrParams.pMax,
                                                      (SeverityDistrParams.UseShiftValue) ? SeverityDistrParams.pShift : null,
                                                      -1,
                                                      error_buffer);
                    SeverityDistrParams = null;
                }

                _u = null;
                // On failure the error text replaces the whole block.
                if (call_result == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Values are laid out row by row: in a 2x3 block, _arr[0..2] go to row 0 and
                // _arr[3..5] to row 1. Each value passes through return_distrib_value rather than
                // the sentinel mapping used in the single-cell branch.
                CellValue[,] _ret = new CellValue[n, n2];
                int ii = 0;
                for (int j = 0; j < n; j++)
                {
                    for (int k = 0; k < n2; k++)
                        _ret[j, k] = Utils.return_distrib_value(_arr[ii++]);
                }
                return _ret;

            }
        }

        /// <summary>
        /// Same name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        } 
        #endregion others
    }
}
