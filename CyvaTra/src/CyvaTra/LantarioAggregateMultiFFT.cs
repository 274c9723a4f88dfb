/*
 * Defines three spreadsheet functions that the DevExpress spreadsheet engine calls through
 * ICustomFunction.Evaluate. The first one checks its two distribution-string arrays, which must
 * have the same length, and its optional U and extended bound arguments. It then calls one of two
 * native entry points: one returns a single value for a one-cell formula, the other fills every
 * cell of an array formula. The Object variant calls nothing native and only builds the text of a
 * LantarioAggregateMultiFFT formula from its arguments. The Prob variant passes x values and a
 * cumulative flag to a third native entry point. The native-calling classes each keep a static
 * byte buffer that the native code fills with an error message when it returns 0.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Globalization;

namespace CyvaTra
{
    /// <summary>
    /// Since array functions cannot have optional parameters I have to create two independet functions LantarioAggregateMultiFFT (for distribtution string input) and LantarioAggregateMultiFFTObject (to create distribution strings)
    /// </summary>
    public class LantarioAggregateMultiFFT : ICustomFunction
    {
        /// <summary>
        /// The two Pair entries are the required frequency and severity arrays, and the Value
        /// entries are optional. ConvertEmptyValueToZero is false on every entry, so a blank cell
        /// reaches Evaluate as empty rather than as zero.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},//frequency array
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},//severity array
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//U
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//bounds mode
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Min
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Max
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//shift value
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},
    };

        /// <summary>
        /// Scalar native entry point. Optional inputs are passed as one-element arrays, and null
        /// means not supplied. A return byte of 0 means failure, and in that case the message is
        /// written into error_bufer. Every call in this file passes -1 for idTwister.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioAggregateMultiFFT_LIBCore(out double rc, string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount, double[] pU = null,
                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);

        /// <summary>
        /// Array variant of the entry point above. It writes rc_len results into the
        /// caller-allocated rc array instead of one out value.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioAggregateMultiFFT_Array_LIBCore(double[] rc, int rc_len, string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount, double[] pU = null,
                    int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, int idTwister = -1, byte[] error_bufer = null);


        /// <summary>
        /// Number of required leading arguments. Index 2 is therefore U, and this index is also the
        /// start position given to CDistrExtendedParams.
        /// </summary>
        public static int BaseParametersCount = 2;
        private string functionName = "LantarioAggregateMultiFFT";

        public LantarioAggregateMultiFFT()
        {
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Volatile, so the engine re-evaluates the function on every recalculation even when no
        /// input changed.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Stays null unless at least four arguments were passed. While it is null, the native
            // calls receive null for bounds mode, min, max and shift.
            CDistrExtendedParams p = null;

            string[] FreqDistrArr;
            // A false return and a null array both give the same error, so the code below can rely
            // on a non-null array.
            if (!Utils.GetDistributionsArrayOnly(parameters[0], out FreqDistrArr))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");
            if (FreqDistrArr == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] SevDistrArr;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out SevDistrArr))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");
            if (SevDistrArr == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            // Element i of the frequency array is paired with element i of the severity array, so
            // both arrays must have the same length. This message and the U message are returned
            // as plain strings, not through ReturnErrorStr.
            if (FreqDistrArr.Length != SevDistrArr.Length)
                return "Error: frequency and severity distributions numbers must be equal";

            int Count = FreqDistrArr.Length;
            // U keeps -1 when the argument is absent or blank, and that -1 is passed to native
            // code unchanged.
            double U = -1;
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.param_is_missing(parameters[BaseParametersCount]))
                {
                    if (!Utils.coerce_to_double(parameters[BaseParametersCount], ref U))
                        return "Error: U is not valid";
                }

                // Extended parameters are built only when something follows U, for example a
                // bounds mode in the fourth argument.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    p = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!p.ReflectDistribBounds())
                        return p.Error;

                    // Short-circuit: when p allows a fixed twister and reports a static value,
                    // that value is returned at once and native code is never called.
                    if (p.IsAllowedFixedTwister())
                        if (p.IsStaticValue())
                            return p.GetStaticValue();//return value immediatley
                }
            }

            int output_rows, output_cols;
            // The size of the calling cell range decides the path below. A count of 1 takes the
            // scalar call, and any other count allocates that many results.
            int output_cells_count = Utils.GetOutputCellsCount(out output_rows, out output_cols, ref context);

            // The native signature takes U by pointer, so it is wrapped in a one-element array.
            double[] pU = new double[1] { U };
            byte lb_rc = 0;

            if (output_cells_count == 1)
            {
                double RetVal = 0;
                if (p == null)
                {
                    lb_rc = LantarioAggregateMultiFFT_LIBCore(out RetVal, FreqDistrArr, SevDistrArr, Count, pU, null, null, null, null, -1, error_buffer);
                }
                else
                {
                    // The shift array is passed only when UseShiftValue is set. Otherwise null
                    // tells native code that no shift was supplied.
                    lb_rc = LantarioAggregateMultiFFT_LIBCore(out RetVal, FreqDistrArr, SevDistrArr, Count, pU, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null, -1,
                                                         error_buffer);
                    p = null;
                }
                pU = null;

                // 0 means the native call failed. Its message is read from the shared
                // error_buffer, which the call has just filled.
                if (lb_rc == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }

                // Native sentinels are mapped to spreadsheet infinity markers: Double.MaxValue
                // becomes INFINITE_POSITIVE and Double.MinValue becomes INFINITE_NEGATIVE. These
                // two checks come before the general is_infinity test, which maps any other
                // infinite value to INFINITE_ALL.
                if (RetVal == Double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else
                if (RetVal == Double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(RetVal))
                    return Utils.INFINITE_ALL;

                return RetVal;
            }


            //array
            double[] x_val_array = new double[output_cells_count];
            if (p == null)
            {
                // A single native call fills all output_cells_count results at once.
                lb_rc = LantarioAggregateMultiFFT_Array_LIBCore(x_val_array, output_cells_count, FreqDistrArr, SevDistrArr, Count, pU, null, null, null, null, -1, error_buffer);
            }
            else
            {
                lb_rc = LantarioAggregateMultiFFT_Array_LIBCore(x_val_array, output_cells_count, FreqDistrArr, SevDistrArr, Count, pU, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null,
                                                     -1, error_buffer);
                p = null;
            }
            pU = null;
            if (lb_rc == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The result grid matches the caller's range. Results are laid out row by row: with 2
            // rows and 3 columns, indexes 0 to 2 go to row 0 and indexes 3 to 5 go to row 1. Each
            // value passes through return_distrib_value.
            DevExpress.Spreadsheet.CellValue[,] RetArr = new DevExpress.Spreadsheet.CellValue[output_rows, output_cols];

            int index = 0;
            for (int row = 0; row < output_rows; row++)
                for (int col = 0; col < output_cols; col++)
                    RetArr[row, col] = Utils.return_distrib_value(x_val_array[index++]);


            return RetArr;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this class. Each
        /// failing native call overwrites it, and ReturnErrorStr reads it immediately afterwards.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }


    /// <summary>
    /// Since array functions cannot have optional parameters I have to create two independet functions LantarioAggregateMultiFFT (for distribtution string input) and LantarioAggregateMultiFFTObject (to create distribution strings)
    /// </summary>
    public class LantarioAggregateMultiFFTObject : ICustomFunction
    {
        /// <summary>
        /// Two required distribution arrays followed by three optional values, which are handed to
        /// CDistrExtendedParams.
        /// </summary>
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//bounds mode
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Min
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Max
    };


        /// <summary>
        /// The extended parameters start right after the two arrays, at index 2.
        /// </summary>
        public static int BaseParametersCount = 2;
        private string functionName = "LantarioAggregateMultiFFTObject";

        public LantarioAggregateMultiFFTObject()
        {
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        /// <summary>
        /// Not volatile: the result is formula text that depends only on the arguments.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Builds the text LantarioAggregateMultiFFT( + frequency text + list_delimiter + severity
        /// text + the extended-parameter text + ). A range argument becomes a cell reference, a
        /// single text value is converted in place, and a literal list becomes a braced array of
        /// quoted strings. Nothing is evaluated here.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            string RetStr = "LantarioAggregateMultiFFT("; string tmpStr = "";

            CDistrExtendedParams p = null;
            if (parameters[0].IsEmpty) return Utils.ReturnErrorStr("Error: Frequency distributions array is missing");
            // A range is written as its reference text, so the generated formula still reads from
            // those cells.
            if (parameters[0].IsRange)
            {
                Utils.makeStringReference(out tmpStr, parameters[0]);
            }
            else
            {
                int i_arr_dim;
                string[] FreqDistrArr;
                if (!CStrArray.InitArray(parameters[0], out FreqDistrArr, out i_arr_dim,false))//don't skip_empty_cels. This will cause dimension mismatch
                {
                    return Utils.ReturnErrorStr("Error: Frequency distributions array is not valid. Please refer to the help file for allowed options");
                }
                if (FreqDistrArr == null)
                {
                    return Utils.ReturnErrorStr("Error: Frequency distributions array is not valid. Please refer to the help file for allowed options");
                }
                // A one-element input must be text. Its leading equals sign and quotes are
                // stripped, and it is converted through ConvertDistribToObject.
                if (i_arr_dim == 1)
                {
                    if (!parameters[0].IsText) return Utils.ReturnErrorStr("Error: Frequency Distribution is not valid");

                    tmpStr = parameters[0].TextValue;
                    Utils.RemoveEqual(ref tmpStr);
                    Utils.RemoveQuotas(ref tmpStr);
                    Utils.ConvertDistribToObject(ref tmpStr);
                }
                else
                {
                    // Several elements are each quoted and joined with array_col_separator. For
                    // example, elements A and B give {"A"<sep>"B"}.
                    tmpStr = "{";
                    for (long i = 0; i < i_arr_dim; i++)
                    {
                        tmpStr = tmpStr + "\"" + FreqDistrArr[i] + "\"";
                        if (i < i_arr_dim - 1)
                            tmpStr += Utils.array_col_separator;
                    }
                    tmpStr += "}";
                }
            }
            
            RetStr += tmpStr;
            RetStr += Utils.list_delimiter;

            // A missing severity argument is returned as a plain string, unlike the frequency
            // case, which goes through ReturnErrorStr.
            if (parameters[1].IsEmpty) return "Error: Severity distributions array is missing";
            if (parameters[1].IsRange)
            {
                Utils.makeStringReference(out tmpStr, parameters[1]);
            }
            else
            {
                int i_arr_dim;
                string[] SevDistrArr;
                if (!CStrArray.InitArray(parameters[1], out SevDistrArr, out i_arr_dim,false))//don't skip_empty_cels. This will cause dimension mismatch
                {
                    return Utils.ReturnErrorStr("Error: Severity distributions array is not valid. Please refer to the help file for allowed options");
                }
                if (SevDistrArr == null)
                {
                    return Utils.ReturnErrorStr("Error: Severity distributions array is not valid. Please refer to the help file for allowed options");
                }
                if (i_arr_dim == 1)
                {
                    if (!parameters[1].IsText) return Utils.ReturnErrorStr("Error: Severity Distribution is not valid");

                    tmpStr = parameters[1].TextValue;
                    Utils.RemoveEqual(ref tmpStr);
                    Utils.RemoveQuotas(ref tmpStr);
                    Utils.ConvertDistribToObject(ref tmpStr);
                }
                else
                {
                    tmpStr = "{";
                    for (long i = 0; i < i_arr_dim; i++)
                    {
                        tmpStr = tmpStr + "\"" + SevDistrArr[i] + "\"";
                        if (i < i_arr_dim - 1)
                            tmpStr += Utils.array_col_separator;
                    }
                    tmpStr += "}";
                }
            }
            
            RetStr += tmpStr;

            // Any argument beyond the two arrays builds extended parameters with the flag true.
            // Their MakeString text is appended right after the severity text and before the
            // closing parenthesis.
            if (parameters.Count > BaseParametersCount)
            {
                p = new CDistrExtendedParams(parameters, BaseParametersCount, true);
                if (!p.ReflectDistribBounds())
                    return p.Error;
                RetStr += p.MakeString();
            }
            RetStr += ")";

            return RetStr;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }
    }

    /// <summary>
    /// Passes x values, the paired distribution arrays and a cumulative flag to native code, and
    /// returns the single double it produces.
    /// </summary>
    public class LantarioAggregateMultiFFTProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
        new ParameterInfo(ParameterType.Array, ParameterAttributes.None){ConvertEmptyValueToZero = false},//x array
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},//frequency array
        new ParameterInfo(ParameterType.Pair, ParameterAttributes.None){ConvertEmptyValueToZero = false},//severity array
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//cumulative
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//bounds mode
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Min
        new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional){ConvertEmptyValueToZero = false},//Max
    };

        /// <summary>
        /// Unlike the other entry points, this one takes no idTwister, and its cumulative flag is
        /// an int array. UseLog10 keeps its default of 0 in both calls below.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, SetLastError = false)]
        public static extern byte LantarioAggregateMultiFFTProb_LIBCore(out double rc, double[] x, int x_count, string[] lpstrFrequencyArray, string[] lpstrSeverityArray, int PairsCount,
                                                                                   int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,
                                                                                   byte[] error_bufer = null, int UseLog10 = 0);


        /// <summary>
        /// Three required leading arguments (x, frequency, severity), so the cumulative flag is at
        /// index 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        private string functionName = "LantarioAggregateMultiFFTProb";

        public LantarioAggregateMultiFFTProb()
        {
        }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams p = null;

            double[] x_values;
            int x_values_count;
            // x must convert to a one-dimensional numeric array, and its element count is passed
            // to native code alongside it.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out x_values_count))
            {
                return "Error: x is not valid";
            }

            string[] FreqDistrArr;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out FreqDistrArr))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");
            if (FreqDistrArr == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] SevDistrArr;
            if (!Utils.GetDistributionsArrayOnly(parameters[2], out SevDistrArr))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");
            if (SevDistrArr == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            if (FreqDistrArr.Length != SevDistrArr.Length)
                return "Error: frequency and severity distributions numbers must be equal";

            int Count = FreqDistrArr.Length;
            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount)
            {
                // Cumulative stays false when the argument is absent. Otherwise GetDefaultArgBool
                // must accept it, or an error string is returned.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // The extended parameters are built only when at least five arguments exist.
                    // They are given start index 3, the same index as the cumulative argument.
                    p = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!p.ReflectDistribBounds())
                        return p.Error;
                }
            }

            // The boolean is passed to native code as 1 or 0 inside a one-element array.
            int[] pCumulativeInt = new int[1] { Cumulative ? 1 : 0 };
            byte lb_rc = 0;
            double RetVal = 0;

            if (p == null)
            {
                lb_rc = LantarioAggregateMultiFFTProb_LIBCore(out RetVal, x_values, x_values_count, FreqDistrArr, SevDistrArr, Count, pCumulativeInt, null, null, null, null, error_buffer);
            }
            else
            {
                // As in the FFT function, the shift array is passed only when UseShiftValue is
                // set.
                lb_rc = LantarioAggregateMultiFFTProb_LIBCore(out RetVal, x_values, x_values_count, FreqDistrArr, SevDistrArr, Count, pCumulativeInt, p.pBoundsMode, p.pMin, p.pMax, p.UseShiftValue ? p.pShift : null,
                                                     error_buffer);
                p = null;
            }

            if (lb_rc == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            // One double is returned however many x values were supplied.
            return RetVal;
        }

        string IFunction.GetName(CultureInfo culture) { return functionName; }

        /// <summary>
        /// Static error buffer shared by every call of this class. It is read right after a native
        /// call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

}
