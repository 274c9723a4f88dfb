/*
 * Exposes three spreadsheet custom functions that draw values through a native core library, each
 * class pairing a scalar entry point with an array entry point. Each Evaluate coerces its fixed
 * numeric arguments, reads an optional U value and, when more arguments follow, builds a
 * CDistrExtendedParams from them for bounds and shift data. The size of the calling cell's output
 * range then picks the path: one cell calls the scalar core, more cells call the array core, and
 * the flat result is reshaped into a rows-by-cols grid. Native failures are reported through a
 * static per-class error buffer, so every evaluation of one class shares that buffer.
 */
using System.Collections.Generic;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Utils;
using System.Runtime.InteropServices;
using System.Globalization;
using System.Resources;


namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function with three required numbers (nu1, nu2, NCP), then U at index
    /// BaseParametersCount, then trailing optional arguments handed to CDistrExtendedParams.
    /// </summary>
    public class LantarioNCFU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        readonly string functionName = "LantarioNCFU";

        public LantarioNCFU()
        {
            // Eight declared arguments: the first four are not optional and the last four are.
            // ConvertEmptyValueToZero=false keeps an empty argument from becoming zero, so
            // Utils.param_is_missing can still tell an empty U apart from a real 0.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        /// <summary>
        /// Declared as Number even though Evaluate can also return error strings and a cell array
        /// for multi-cell ranges.
        /// </summary>
        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// Non-volatile, so the spreadsheet recalculates this function only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        /// <summary>
        /// Index of the U argument and the start offset passed to CDistrExtendedParams. With 3, a
        /// call with four arguments reads U from parameters[3], and any fifth or later argument
        /// switches on the extended-parameter path.
        /// </summary>
        public static int BaseParametersCount = 3;

        #region U interface
        /// <summary>
        /// Scalar native entry point: writes one value to rc and returns a byte status, where 0 is
        /// treated by Evaluate as failure with text left in error_bufer. The trailing arrays may be
        /// null when no extended parameters were given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCF_Core(out double rc, double nu1, double nu2, double NCP, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array native entry point: fills rc_len values of the caller-allocated rc buffer in one
        /// call, with the same status and error-buffer contract as the scalar form.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNCFArray_Core(double[] rc, int rc_len, double nu1, double nu2, double NCP, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Shared by every call of this class, sized by Utils.ERROR_BUFFERS_SIZE; the native side
        /// writes into it and Utils.ReturnErrorStr turns it into the returned text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Returns a string on invalid input or native failure, a single number or infinity marker
        /// for a one-cell range, or a rows-by-cols CellValue array otherwise.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? mcdep = null;

            double nu1 = 0.0;
            // Each required argument must coerce to a double; the first one that fails ends
            // evaluation with a message naming it, so later arguments are not examined.
            if (!Utils.coerce_to_double(parameters[0], ref nu1)) return "Error: nu1 is not valid";
            double nu2 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref nu2)) return "Error: nu2 is not valid";
            double NCP = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref NCP)) return "Error: NCP is not valid";
            
            // -1.0 is passed to the core whenever U is absent or left empty. A supplied U is
            // passed by reference, so the core may change it.
            double U = -1.0;
            // U is read only when the argument list reaches index BaseParametersCount; a shorter
            // list leaves U at -1.0 and mcdep null.
            if (parameters.Count >= LantarioNCFU.BaseParametersCount + 1)
            {
                // An empty U slot keeps the default rather than failing coercion, so later
                // extended arguments can still be given after a blank U.
                if (!Utils.param_is_missing(parameters[LantarioNCFU.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioNCFU.BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                // Extended parameters exist only when at least one argument follows U; the
                // constructor receives the U index as its offset.
                if (parameters.Count > LantarioNCFU.BaseParametersCount + 1)
                {
                    mcdep = new CDistrExtendedParams(parameters, LantarioNCFU.BaseParametersCount, false);

                    // A bounds problem found by ReflectDistribBounds stops evaluation with the
                    // text held in mcdep.Error.
                    if (!mcdep.ReflectDistribBounds()) return mcdep.Error;
                    // Both checks must pass for the early return: only when a fixed twister is
                    // allowed and the parameters reduce to a static value does the function skip
                    // the native call and return that value.
                    if (mcdep.IsAllowedFixedTwister())
                        if (mcdep.IsStaticValue()) return mcdep.GetStaticValue();
                }
            }

            // GetOutputCellsCount overwrites rows and cols. They are the sizes of the first and second
            // dimensions of the returned array.
            int rows = 1;
            int cols = 1;
            // The count drives the choice between the scalar and array cores. A single-cell
            // formula gives 1, and a 2-by-3 array formula gives rows=2, cols=3 and a count of 6.
            int nCellCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte uRes = 0;
            if (nCellCount == 1)
            {
                double rc = 0.0;

                // Without extended parameters, all four optional arrays go to the core as null;
                // idTwister stays -1 in every call in this file.
                if (mcdep == null)
                    uRes = LantarioNCF_Core(out rc, nu1, nu2, NCP, ref U,null,null,null,null,
                        -1,error_buffer);
                else
                {
                    // The shift array is forwarded only when mcdep.UseShiftValue is set; otherwise
                    // null is sent even if pShift holds data.
                    uRes = LantarioNCF_Core(out rc, nu1, nu2, NCP, ref U, mcdep.pBoundsMode, mcdep.pMin, 
                        mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                        -1, error_buffer);

                    mcdep = null;
                }

                // A zero status means the native call failed, and rc is ignored in favour of the
                // message in error_buffer.
                if (uRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // double.MaxValue and double.MinValue from the core are mapped to the positive and
                // negative infinity markers; any other infinite value gets the general marker.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                // A finite result goes back to the cell as a plain number.
                return rc;
            }

            // The managed buffer is sized exactly to the output range, and the same length is
            // passed as rc_len so the core fills every slot.
            double[] rca = new double[nCellCount];
            if (mcdep == null)
                uRes = LantarioNCFArray_Core(rca, nCellCount, nu1, nu2, NCP, ref U, null, null, null, null,
                    -1, error_buffer);
            else
            {
                uRes = LantarioNCFArray_Core(rca, nCellCount, nu1, nu2, NCP, ref U, mcdep.pBoundsMode, mcdep.pMin, mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                    -1, error_buffer);

                mcdep = null;
            }

            // Array failures return one error string for the whole range instead of a partial
            // grid.
            if (uRes == 0)          {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            
            // The flat buffer is laid out with cols values per row index. For example, with rows=2 and
            // cols=3, rca[0..2] fill rcv[0,0..2] and rca[3..5] fill rcv[1,0..2]. Changing the loop
            // order changes where each sample lands.
            CellValue[,] rcv = new CellValue[rows, cols];
            int offs = 0;
            for (int irow = 0; irow < rows; irow++)
            {
                for (int icol = 0; icol < cols; icol++)
                {
                    // Utils.return_distrib_value converts each raw sample into a cell value,
                    // unlike the scalar path, which does its infinity checks inline.
                    rcv[irow, icol] = Utils.return_distrib_value(rca[offs++]);
                }
            }

            return rcv;
        }
        #endregion

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function with two required numbers (s, p), then U at index BaseParametersCount
    /// and optional extended arguments, evaluated the same way as LantarioNCFU.
    /// </summary>
    public class LantarioNegBinU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        readonly string functionName = "LantarioNegBinU";
        /// <summary>
        /// U sits at parameters[2]; with four or more arguments, parameters from index 2 onward
        /// feed CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioNegBinU()
        {
            // Seven declared arguments: three not optional, four optional, none converting empties
            // to zero.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        bool IFunction.Volatile => false;

        #region U interface
        /// <summary>
        /// Scalar native call taking s and p; a status of 0 signals failure with text in
        /// error_bufer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegBin_Core(out double rc, double s, double p, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array native call filling rc_len values of rc in one pass.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNegBinArray_Core(double[] rc, int rc_len, double s, double p, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Static buffer shared by all evaluations of this class for native error text.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? mcdep = null;

            double s = 0.0;
            // Invalid s or p stops evaluation with a message naming the argument.
            if (!Utils.coerce_to_double(parameters[0], ref s)) return "Error: s is not valid";
            double p = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";
            
            // U stays -1.0 unless a non-empty third argument coerces to a number.
            double U = -1.0;
            if (parameters.Count >= LantarioNegBinU.BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[LantarioNegBinU.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioNegBinU.BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                if (parameters.Count > LantarioNegBinU.BaseParametersCount + 1)
                {
                    // Built only when arguments go past U; ReflectDistribBounds and the
                    // static-value check below can end evaluation before any native call.
                    mcdep = new CDistrExtendedParams(parameters, LantarioNegBinU.BaseParametersCount, false);

                    if (!mcdep.ReflectDistribBounds()) return mcdep.Error;
                    if (mcdep.IsAllowedFixedTwister())
                        if (mcdep.IsStaticValue()) return mcdep.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // A count of 1 takes the scalar path; any larger range takes the array path.
            int nCellCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte uRes = 0;
            if (nCellCount == 1)
            {
                double rc = 0.0;

                if (mcdep == null)
                    uRes = LantarioNegBin_Core(out rc, s, p, ref U,null,null,null,null,
                        -1,error_buffer);
                else
                {
                    // Bounds, min and max come from mcdep, and the shift only when UseShiftValue
                    // is true.
                    uRes = LantarioNegBin_Core(out rc, s, p, ref U, mcdep.pBoundsMode, mcdep.pMin, 
                        mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                        -1, error_buffer);

                    mcdep = null;
                }

                if (uRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // The extreme double values from the core become infinity markers rather than
                // being shown as huge numbers.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            // One buffer slot per output cell, filled by a single native call.
            double[] rca = new double[nCellCount];
            if (mcdep == null)
                uRes = LantarioNegBinArray_Core(rca, nCellCount, s, p, ref U, null, null, null, null,
                    -1, error_buffer);
            else
            {
                uRes = LantarioNegBinArray_Core(rca, nCellCount, s, p, ref U, mcdep.pBoundsMode, mcdep.pMin, mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                    -1, error_buffer);

                mcdep = null;
            }

            // A failed array call returns the error text for the whole range.
            if (uRes == 0)          {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            
            // The samples fill cols cells per row index in buffer order. For example, with rows=2 and cols=2,
            // rca[2] goes to rcv[1,0].
            CellValue[,] rcv = new CellValue[rows, cols];
            int offs = 0;
            for (int irow = 0; irow < rows; irow++)
            {
                for (int icol = 0; icol < cols; icol++)
                {
                    // Each sample is converted through Utils.return_distrib_value as it is copied.
                    rcv[irow, icol] = Utils.return_distrib_value(rca[offs++]);
                }
            }

            return rcv;
        }
        #endregion

        /// <summary>
        /// Same fixed name regardless of culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

    /// <summary>
    /// Spreadsheet function with four required numbers (Value1, Prob1, Value2, Prob2), then U and
    /// optional extended arguments, following the same evaluation path as the other two classes.
    /// </summary>
    public class LantarioNormalAltU : ICustomFunction
    {
        readonly ParameterInfo[] functionParameters;
        readonly string functionName = "LantarioNormalAltU";
        /// <summary>
        /// U sits at parameters[4], so a sixth or later argument switches on the extended-parameter
        /// path.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioNormalAltU()
        {
            // Nine declared arguments: five not optional, four optional.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false},
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional){ConvertEmptyValueToZero=false}
            };
        }

        public string Name => functionName;

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        bool IFunction.Volatile => false;

        #region U interface
        /// <summary>
        /// Scalar native call taking two value/probability pairs; status 0 means failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalAlt_Core(out double rc, double Value1, double Prob1, double Value2, double Prob2, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Array form that fills rc_len values of rc in one call.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioNormalAltArray_Core(double[] rc, int rc_len, double Value1, double Prob1, double Value2, double Prob2, ref double U, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
            int idTwister = -1, byte[]? error_bufer = null);

        /// <summary>
        /// Error text buffer shared by all evaluations of this class.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams? mcdep = null;

            double Value1 = 0.0;
            // The four required arguments are checked in order, and the first that fails to coerce
            // names itself in the returned message.
            if (!Utils.coerce_to_double(parameters[0], ref Value1)) return "Error: Value1 is not valid";
            double Prob1 = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref Prob1)) return "Error: Prob1 is not valid";
            double Value2 = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref Value2)) return "Error: Value2 is not valid";
            double Prob2 = 0.0;
            if (!Utils.coerce_to_double(parameters[3], ref Prob2)) return "Error: Prob2 is not valid";
            
            // -1.0 is sent to the core unless a non-empty fifth argument is given.
            double U = -1.0;
            if (parameters.Count >= LantarioNormalAltU.BaseParametersCount + 1)
            {
                if (!Utils.param_is_missing(parameters[LantarioNormalAltU.BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[LantarioNormalAltU.BaseParametersCount], ref U)) return "Error: U is not valid";
                }

                if (parameters.Count > LantarioNormalAltU.BaseParametersCount + 1)
                {
                    // Extended parameters start at index 4; a bounds error or a static value can
                    // end evaluation here.
                    mcdep = new CDistrExtendedParams(parameters, LantarioNormalAltU.BaseParametersCount, false);

                    if (!mcdep.ReflectDistribBounds()) return mcdep.Error;
                    if (mcdep.IsAllowedFixedTwister())
                        if (mcdep.IsStaticValue()) return mcdep.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // For a single-column 3-row range, rows=3, cols=1 and the count is 3, so the array
            // path is taken.
            int nCellCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);
            byte uRes = 0;
            if (nCellCount == 1)
            {
                double rc = 0.0;

                if (mcdep == null)
                    uRes = LantarioNormalAlt_Core(out rc, Value1, Prob1, Value2, Prob2, ref U,null,null,null,null,
                        -1,error_buffer);
                else
                {
                    // The shift is forwarded only when mcdep.UseShiftValue is set.
                    uRes = LantarioNormalAlt_Core(out rc, Value1, Prob1, Value2, Prob2, ref U, mcdep.pBoundsMode, mcdep.pMin, 
                        mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                        -1, error_buffer);

                    mcdep = null;
                }

                if (uRes == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                // MaxValue and MinValue map to the signed infinity markers, and other infinities
                // to the general one.
                if (rc == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (rc == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(rc))
                    return Utils.INFINITE_ALL;

                return rc;
            }

            // The buffer length equals the output cell count and is also passed as rc_len.
            double[] rca = new double[nCellCount];
            if (mcdep == null)
                uRes = LantarioNormalAltArray_Core(rca, nCellCount, Value1, Prob1, Value2, Prob2, ref U, null, null, null, null,
                    -1, error_buffer);
            else
            {
                uRes = LantarioNormalAltArray_Core(rca, nCellCount, Value1, Prob1, Value2, Prob2, ref U, mcdep.pBoundsMode, mcdep.pMin, mcdep.pMax, mcdep.UseShiftValue ? mcdep.pShift : null, 
                    -1, error_buffer);

                mcdep = null;
            }

            // Any native failure yields one error string for the range.
            if (uRes == 0)          {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            
            // The samples fill cols cells per row index in buffer order, matching the order of the flat
            // buffer.
            CellValue[,] rcv = new CellValue[rows, cols];
            int offs = 0;
            for (int irow = 0; irow < rows; irow++)
            {
                for (int icol = 0; icol < cols; icol++)
                {
                    // With rows=3 and cols=1, rca[0], rca[1] and rca[2] land in rcv[0,0], rcv[1,0]
                    // and rcv[2,0].
                    rcv[irow, icol] = Utils.return_distrib_value(rca[offs++]);
                }
            }

            return rcv;
        }
        #endregion

        /// <summary>
        /// Fixed name returned for every culture.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
    
 }//namespace CyvaTra
