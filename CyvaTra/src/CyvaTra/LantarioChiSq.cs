/*
 * Exposes a native sampling routine with one numeric input, nu, as a custom spreadsheet function.
 * Evaluate coerces nu and an optional U, and builds bound and shift settings from any trailing
 * arguments. It then calls one of two imported entry points: the scalar one for a one-cell
 * formula, or the array one for a larger range, filling a rows by cols matrix. A zero status from
 * native code becomes a text error read back from the class's shared error_buffer. The spreadsheet
 * engine reads Parameters, ReturnType, Volatile and GetName to register and call the function.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioChiSq : ICustomFunction
    {
        /// <summary>
        /// Scalar entry point that writes one sample to rc and returns a status byte. Evaluate
        /// treats zero as failure, and the message is then in error_bufer. U is passed by
        /// reference, so the native side can both read and write it. The four optional arrays are
        /// null when no bound or shift settings exist.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioChiSq_Core(out Double rc,
            Double nu,
            ref Double U,
            int[] pBoundsMode = null,
            Double[] pMin = null,
            Double[] pMax = null,
            Double[] pShiftValue = null,
            Int32 idTwister = -1,
            Byte[] error_bufer = null);


        /// <summary>
        /// Array entry point that fills the caller-allocated rc with rc_len samples in a single
        /// call. It uses the same status byte and error-buffer convention as the scalar entry
        /// point.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioChiSqArray_Core(Double[] rc,
            int rc_len,
            Double nu,
            ref Double U,
            int[] pBoundsMode = null,
            Double[] pMin = null,
            Double[] pMax = null,
            Double[] pShiftValue = null,
            Int32 idTwister = -1,
            Byte[] error_bufer = null);


        /// <summary>
        /// One static buffer for the class, shared by every instance and every call. It is handed
        /// to each native call and read by Utils.ReturnErrorStr only after a zero status.
        /// </summary>
        private static Byte[] error_buffer = new Byte[0x190];


        private readonly DevExpress.Spreadsheet.Functions.ParameterInfo[] functionParameters;
        /// <summary>
        /// Declares six numeric parameters in order: nu (required), U, then four optional values
        /// consumed by CDistrExtendedParams. ConvertEmptyValueToZero is false, so an empty cell is
        /// not handed to Evaluate as 0.
        /// </summary>
        public LantarioChiSq()
        {
            functionParameters = new DevExpress.Spreadsheet.Functions.ParameterInfo[] 
            {
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new DevExpress.Spreadsheet.Functions.ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }


        string functionName = "LantarioChiSq";
        public string Name
        {
            get { return functionName; }
        }

        /// <summary>
        /// Count of fixed leading arguments, which is also the index of U. It is passed to
        /// CDistrExtendedParams together with the full argument list.
        /// </summary>
        public static int BaseParametersCount = 1;


        DevExpress.Spreadsheet.Functions.ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Number;

        /// <summary>
        /// A volatile function is recalculated on every recalculation, so the native sampler runs
        /// again each time instead of a cached result being reused.
        /// </summary>
        bool IFunction.Volatile => true;

        /// <summary>
        /// Checks arguments in order and returns a text error at the first invalid one, before any
        /// native call. For example, with only nu=5 given, U stays -1, distr_extended stays null
        /// and the plain native call runs.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams distr_extended = null;
            Double df = 0;
            if (!Utils.coerce_to_double(parameters[0], ref df))
                return "Error: nu is not valid";

 
            // -1 is the value the native call receives whenever U is omitted or its cell is empty.
            Double U = -1;
            // True only when at least BaseParametersCount+1 arguments were passed, so U's slot
            // exists; here that means two or more arguments.
            if (!(parameters.Count < BaseParametersCount + 1))
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }
                // A third argument or later enables the extended path. Otherwise distr_extended
                // stays null and every native call gets null arrays.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    distr_extended = new CDistrExtendedParams(parameters, BaseParametersCount, false);

                    // A failed ReflectDistribBounds aborts with its Error text. When both
                    // IsAllowedFixedTwister and IsStaticValue hold, GetStaticValue is returned
                    // directly and no native routine runs.
                    if(!distr_extended.ReflectDistribBounds())
                        return distr_extended.Error;
                    if(distr_extended.IsAllowedFixedTwister())
                        if (distr_extended.IsStaticValue())
                            return distr_extended.GetStaticValue();
                }
            }

            int rows = 1;
            int cols = 1;
            // retCount is the number of cells the formula fills, reported as rows by cols. A value of 1
            // takes the single-value path.
            int retCount = Utils.GetOutputCellsCount(out rows, out cols, ref context);

            // 0 is the value both branches below treat as failure, and one of the native calls
            // always overwrites it.
            Byte ret = 0;
            if (retCount == 1)
            {
                Double rc = 0;
                if (distr_extended == null)
                {
                    // With no extended settings, all four optional arrays are null and idTwister
                    // is -1.
                    ret = LantarioChiSq_Core(out rc, df, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is sent only when UseShiftValue is set, while the bounds
                    // mode, min and max arrays are sent whenever extended settings exist.
                    ret = LantarioChiSq_Core(out rc, df, ref U,
                        distr_extended.pBoundsMode,
                        distr_extended.pMin,
                        distr_extended.pMax,
                        distr_extended.UseShiftValue ? distr_extended.pShift : null, -1, error_buffer);
                    // Nothing after this point reads distr_extended.
                    distr_extended = null;
                }

                if (ret == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // Native sentinels become Utils markers: exact Double.MaxValue maps to
                    // INFINITE_POSITIVE, exact Double.MinValue to INFINITE_NEGATIVE, and any other
                    // value accepted by is_infinity to INFINITE_ALL. The exact comparisons run
                    // first, so MaxValue never reaches is_infinity, and an ordinary result such as
                    // 3.7 is returned as is.
                    if (rc == Double.MaxValue)
                        return Utils.INFINITE_POSITIVE;
                    else if (rc == Double.MinValue)
                        return Utils.INFINITE_NEGATIVE;
                    else if (Utils.is_infinity(rc))
                        return Utils.INFINITE_ALL;
                    else
                        return rc;
                }
            }
            else
            {
                // The caller owns this buffer, and rc_len tells the native call how many slots it
                // may fill in place.
                Double[] rc = new Double[retCount];
                if (distr_extended == null)
                {
                    ret = LantarioChiSqArray_Core(rc, retCount, df, ref U, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    ret = LantarioChiSqArray_Core(rc, retCount, df, ref U,
                        distr_extended.pBoundsMode,
                        distr_extended.pMin,
                        distr_extended.pMax,
                        distr_extended.UseShiftValue ? distr_extended.pShift : null, -1, error_buffer);
                    distr_extended = null;
                }

                if (ret == 0)
                {
                    // On a zero status the array is discarded and a single error text is returned
                    // for the whole range.
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else
                {
                    // The matrix is laid out as [rows, cols]. Samples fill it in order with the first
                    // index outermost, so n runs from 0 to rows*cols-1. For example, with rows=2 and cols=3,
                    // rc[0..2] goes to i=0 and rc[3..5] to i=1.
                    var resultMatrix = new DevExpress.Spreadsheet.CellValue[rows, cols];
                    int n = 0;
                    // Each sample goes through Utils.return_distrib_value instead of the inline
                    // sentinel checks of the one-cell path.
                    for (int i = 0; i < rows; i++)
                    {
                        for (int j = 0; j < cols; j++)
                            resultMatrix[i, j] = Utils.return_distrib_value(rc[n++]);
                    }
                    return resultMatrix;
                }
            }

        }

        /// <summary>
        /// The culture argument is ignored, so the function answers to the same name in every
        /// locale.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }

}
