/*
 * Exposes spreadsheet functions for DevExpress Spreadsheet, one class each, that forward cell
 * arguments to a native core library and return the single number it computes. Each Evaluate
 * follows the same path. It flattens the first argument into a double array and coerces the
 * required numeric arguments. It reads an optional cumulative flag at index BaseParametersCount
 * and, when more arguments follow, builds CDistrExtendedParams for bounds and shift. Then it calls
 * the native routine. A zero byte result means failure, and the text left in that class's static
 * error buffer becomes the cell value; otherwise the number is returned, with one sentinel value
 * mapped to Utils.szero.
 */
using System;
using System.Runtime.InteropServices;
using System.Collections.Generic;

using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function taking x, min, max and a values array, plus up to three optional
    /// arguments; the first optional one is the cumulative flag.
    /// </summary>
    public class LantarioHistogramProb10 : ICustomFunction
    {

        #region Core imports
        /// <summary>
        /// Native entry point. It returns a nonzero byte on success with the result in rc, and zero
        /// on failure after writing a message into the error buffer. The arrays are marshalled as
        /// pointers to their first element, so the one-element pCumulative array acts as a pointer
        /// to a single int. The bounds, limit and shift pointers default to null, which Evaluate
        /// passes when no extended arguments are given.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHistogramProb10_Core(out double rc,
                                                                  double[] x, int x_count,
                                                                  double min, double max, double[] values, int values_count,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pCumulative = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMin = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMax = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] error_bufer = null);
        #endregion

        #region Initialization
        /// <summary>
        /// Built once in the constructor and returned as-is by IFunction.Parameters; its order
        /// fixes the argument indices Evaluate reads.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Returned by both Name and GetName, so the two always agree.
        /// </summary>
        private string functionName = "LantarioHistogramProb10";
        /// <summary>
        /// Static, so one buffer is shared by every instance and every call of this class. Its size
        /// comes from Utils.ERROR_BUFFERS_SIZE and is passed to the native routine, which fills it
        /// when it reports failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioHistogramProb10()
        {
            // Seven slots: x (single value or range), min, max, values (single value or range),
            // then three optional numbers. ConvertEmptyValueToZero is false, so an empty cell is
            // not turned into 0 before the checks in Evaluate see it.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion

        #region ICustomFunction realization
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        #endregion

        #region IFunction realization
        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        /// <summary>
        /// Declared as Number even though Evaluate returns plain strings for errors; those strings
        /// reach the cell as text through the implicit string conversion of ParameterValue.
        /// </summary>
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Number;
            }
        }
        /// <summary>
        /// Not volatile, so the spreadsheet recalculates this function only when its inputs change,
        /// not on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// Validates the arguments in order and returns the first error message met. It then runs
        /// the native routine once and maps its outcome to a cell value. No native call happens
        /// when any required argument fails conversion.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            // Remains null unless extended arguments beyond the cumulative flag are present; the
            // null check below chooses which native call form is used.
            CDistrExtendedParams o = null;
            
            double[] x_alloc;
            int x_count;
            // Flattens x, given as a single value or a range, into x_alloc with x_count entries; a
            // false result stops evaluation with a text error.
            if(CDigitsArray.InitSingleDimArray(parameters[0], out x_alloc, out x_count) == false)
            {
                return "Error: x is not valid";
            }

            double min = 0;
            // coerce_to_double writes into min only on success; a false result returns the error
            // text at once, so later arguments are not examined.
            if (Utils.coerce_to_double(parameters[1], ref min) == false)
                return "Error: min is not valid";

            Double max = 0;
            if (Utils.coerce_to_double(parameters[2], ref max) == false)
                return "Error: max is not valid";

            double[] values;
            int values_count;
            // Converts the fourth argument into the values array and its length, which are passed
            // to the native routine as a pointer and count pair.
            if (CDigitsArray.InitArray(parameters[3], out values, out values_count, false) == false)
            {
                return "Error: {f} is not valid";
            }

            // Cumulative defaults to false. It is read only when an argument sits at index
            // BaseParametersCount; for example, with 5 arguments, 5 > 4, so parameters[4] is read
            // as the flag.
            bool Cumulative = false;
            if (parameters.Count > BaseParametersCount) 
            {
                // GetDefaultArgBool decides how the flag argument maps to a bool; a false result
                // stops evaluation with a text error.
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative) == false)
                    return "Error: Histogramtive is not valid";

                // Extended arguments exist only past the flag. With 5 arguments, 5 > 5 is false
                // and o stays null; with 6 or 7, o is built.
                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Receives the whole argument list plus BaseParametersCount so it can locate
                    // the optional arguments after the required ones.
                    o = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // When the bounds cannot be set up, the error text held by the object is
                    // returned as the cell value and the native routine is not called.
                    if (o.ReflectDistribBounds() == false)
                        return o.Error;
                }
            }

            // Wraps the flag as 1 or 0 in a one-element int array so it marshals as a pointer to a
            // 32-bit int, matching the I4 LPArray declaration.
            int[] Cumulative_Ptr = new int[] { Cumulative == true ? 1 : 0 };

            byte bres = 0;
            double retvalue = 0;


            // Without extended arguments, the bounds mode, min, max and shift pointers are all
            // passed as null.
            if (o == null)
            {
                bres = LantarioHistogramProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    min, max, values, values_count, 
                    Cumulative_Ptr, null, null, null, 
                    null, 
                    error_buffer);
            }
            else
            {
                // Passes the bounds arrays prepared by CDistrExtendedParams; the shift array is
                // sent only when UseShiftValue is true, otherwise null.
                bres = LantarioHistogramProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    min, max, values, values_count,
                    Cumulative_Ptr, o.pBoundsMode, o.pMin, o.pMax,
                    o.UseShiftValue == true ? o.pShift : null,
                    error_buffer);

                o = null;
            }

            // Zero from the native routine means failure; the message it wrote into the shared
            // error buffer is turned into the returned text.
            if (bres == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if(retvalue == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return retvalue;
        
        }
        /// <summary>
        /// Ignores the culture and returns the same name for every locale.
        /// </summary>
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            //used to return function name
            return functionName;
        }
        #endregion
        #region Additional functions, parameter, options
        /// <summary>
        /// Number of required arguments, and so also the index of the optional cumulative flag: x,
        /// min, max and values make 4. It is public, static and not readonly, so any change alters
        /// which argument Evaluate reads as the flag.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion
    }

    /// <summary>
    /// Same flow as LantarioHistogramProb10, with two required numbers, mu and sigma, after x, and
    /// three optional slots.
    /// </summary>
    public class LantarioHSProb10 : ICustomFunction
    {

        #region Core imports
        /// <summary>
        /// Native routine with the same result and error convention as the other core imports here:
        /// nonzero byte on success, value in rc, message in the error buffer on failure. Only the
        /// two distribution numbers differ.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHSProb10_Core(out double rc,
                                                    double[] x, int x_count,
                                                    double mu, double sigma,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pCumulative = null,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMin = null,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMax = null,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
                                                    [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] error_bufer = null);
        #endregion


        #region Initialization
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioHSProb10";
        /// <summary>
        /// Shared by all instances and calls of this class only; each class here holds its own
        /// static buffer.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioHSProb10()
        {
            // Six slots: x, mu, sigma and three optional numbers. With BaseParametersCount 3, the
            // flag is at index 3 and the extended arguments use indices 4 and 5.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            };
        }
        #endregion

        #region ICustomFunction realization
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        #endregion

        #region IFunction realization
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
                return false;
            }
        }
        /// <summary>
        /// Converts x, mu and sigma, reads the optional flag and extended arguments, then calls the
        /// native routine once in one of two forms depending on whether extended arguments exist.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams o = null;
            
            double[] x_alloc;
            int x_count;
            if(CDigitsArray.InitSingleDimArray(parameters[0], out x_alloc, out x_count) == false)
            {
                return "Error: x is not valid";
            }

            double mu = 0;
            // A failed coercion returns its message at once, so sigma and the optional arguments
            // are left unchecked.
            if (Utils.coerce_to_double(parameters[1], ref mu) == false)
                return "Error: mu is not valid";

            Double sigma = 0;
            if (Utils.coerce_to_double(parameters[2], ref sigma) == false)
                return "Error: sigma is not valid";

            bool Cumulative = false;
            // Worked case: 4 arguments gives 4 > 3, so parameters[3] is the flag, and 4 > 4 is
            // false, so o stays null; 5 or 6 arguments also build o.
            if (parameters.Count > BaseParametersCount) 
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative) == false)
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Built from the full list and offset 3; a failure in ReflectDistribBounds
                    // below returns its Error text instead of calling the native routine.
                    o = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (o.ReflectDistribBounds() == false)
                        return o.Error;
                }
            }

            // Flag marshalled as a pointer to one int, 1 for true and 0 for false; it is passed in
            // both call forms.
            int[] Cumulative_Ptr = new int[] { Cumulative == true ? 1 : 0 };

            byte bres = 0;
            double retvalue = 0;


            if (o == null)
            {
                bres = LantarioHSProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    mu, sigma,
                    Cumulative_Ptr, null, null, null, 
                    null, 
                    error_buffer);
            }
            else
            {
                // Extended form: the bounds mode, min and max arrays come from o, and the shift
                // array only when o.UseShiftValue is true.
                bres = LantarioHSProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    mu, sigma,
                    Cumulative_Ptr, o.pBoundsMode, o.pMin, o.pMax,
                    o.UseShiftValue == true ? o.pShift : null,
                    error_buffer);

                o = null;
            }

            // A zero byte means the native routine failed and put its message in error_buffer;
            // otherwise the value is returned, with the exact sentinel
            // Utils.EVALUATE_RET_ZERO_PROB replaced by Utils.szero.
            if (bres == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if(retvalue == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return retvalue;
        
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            //used to return function name
            return functionName;
        }
        #endregion
        #region Additional functions, parameter, options
        /// <summary>
        /// Three required arguments (x, mu, sigma), so the cumulative flag sits at index 3.
        /// </summary>
        public static int BaseParametersCount = 3;
        #endregion
    }

    /// <summary>
    /// Takes x plus three required numbers s, n and M, then the optional flag and extended
    /// arguments.
    /// </summary>
    public class LantarioHypergeoDProb10 : ICustomFunction
    {

        #region Core imports
        /// <summary>
        /// Same native calling convention as the other core imports, with three distribution
        /// numbers passed by value between x and the optional pointers.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoDProb10_Core(out double rc,
                                                                  double[] x, int x_count,
                                                                  double s, double n, double M,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pCumulative = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMin = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMax = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] error_bufer = null);
        #endregion


        #region Initialization
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioHypergeoDProb10";
        /// <summary>
        /// One buffer per class, shared by every call of this class; the native routine writes
        /// failure text into it and ReturnErrorStr reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioHypergeoDProb10()
        {
            // Seven slots: x, s, n, M as required, and three optional numbers starting at index 4.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion

        #region ICustomFunction realization
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        #endregion

        #region IFunction realization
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
                return false;
            }
        }
        /// <summary>
        /// Reads x, s, n and M in order and stops at the first invalid one. It then handles the
        /// optional flag and extended arguments the same way as the sibling classes before calling
        /// the native routine.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams o = null;
            
            double[] x_alloc;
            int x_count;
            if(CDigitsArray.InitSingleDimArray(parameters[0], out x_alloc, out x_count) == false)
            {
                return "Error: x is not valid";
            }

            double s = 0;
            // s, n and M are passed to the native routine as doubles exactly as coerced, with no
            // rounding or range check in this method.
            if (Utils.coerce_to_double(parameters[1], ref s) == false)
                return "Error: s is not valid";

            Double n = 0;
            if (Utils.coerce_to_double(parameters[2], ref n) == false)
                return "Error: n is not valid";

            Double M = 0;
            if (Utils.coerce_to_double(parameters[3], ref M) == false)
                return "Error: M is not valid";

            bool Cumulative = false;
            // With 5 arguments only the flag at parameters[4] is read; with 6 or 7,
            // CDistrExtendedParams is also created.
            if (parameters.Count > BaseParametersCount) 
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative) == false)
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset 4 tells the object where the required arguments end; any error it
                    // reports is returned as the cell text.
                    o = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (o.ReflectDistribBounds() == false)
                        return o.Error;
                }
            }

            int[] Cumulative_Ptr = new int[] { Cumulative == true ? 1 : 0 };

            byte bres = 0;
            double retvalue = 0;


            // Plain form: no extended arguments, so every bounds and shift pointer is null.
            if (o == null)
            {
                bres = LantarioHypergeoDProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    s, n, M,
                    Cumulative_Ptr, null, null, null, 
                    null, 
                    error_buffer);
            }
            else
            {
                // Extended form using o's arrays; a null shift pointer is sent when UseShiftValue
                // is false.
                bres = LantarioHypergeoDProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    s, n, M,
                    Cumulative_Ptr, o.pBoundsMode, o.pMin, o.pMax,
                    o.UseShiftValue == true ? o.pShift : null,
                    error_buffer);

                o = null;
            }

            // Failure is signalled only by the byte result; retvalue is used only when bres is
            // nonzero.
            if (bres == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if(retvalue == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return retvalue;
        
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            //used to return function name
            return functionName;
        }
        #endregion
        #region Additional functions, parameter, options
        /// <summary>
        /// Four required arguments: x, s, n and M.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion
    }

    /// <summary>
    /// Like LantarioHypergeoDProb10 but with a fourth required number, max, so there are five
    /// required arguments.
    /// </summary>
    public class LantarioHypergeoMProb10 : ICustomFunction
    {

        #region Core imports
        /// <summary>
        /// Takes four distribution numbers by value, then the same optional pointers and error
        /// buffer as the other imports.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoMProb10_Core(out double rc,
                                                                  double[] x, int x_count,
                                                                  double s, double n, double M, double max,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pCumulative = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMin = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMax = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] error_bufer = null);
        #endregion


        #region Initialization
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioHypergeoMProb10";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioHypergeoMProb10()
        {
            // Eight slots: x, s, n, M and max as required, then three optional numbers starting at
            // index 5.
            functionParameters = new ParameterInfo[]
            {
                new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        #endregion

        #region ICustomFunction realization
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        #endregion

        #region IFunction realization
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
                return false;
            }
        }
        /// <summary>
        /// Converts x and the four numbers s, n, M and max, then reads the optional flag at index 5
        /// and extended arguments at higher indices, and calls the native routine.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams o = null;
            
            double[] x_alloc;
            int x_count;
            if(CDigitsArray.InitSingleDimArray(parameters[0], out x_alloc, out x_count) == false)
            {
                return "Error: x is not valid";
            }

            double s = 0;
            if (Utils.coerce_to_double(parameters[1], ref s) == false)
                return "Error: s is not valid";

            Double n = 0;
            if (Utils.coerce_to_double(parameters[2], ref n) == false)
                return "Error: n is not valid";

            Double M = 0;
            if (Utils.coerce_to_double(parameters[3], ref M) == false)
                return "Error: M is not valid";

            Double max = 0;
            // max is the last required argument; its error message is returned before any optional
            // argument is looked at.
            if (Utils.coerce_to_double(parameters[4], ref max) == false)
                return "Error:  max is not valid";

            bool Cumulative = false;
            // Worked case: 6 arguments gives 6 > 5, so parameters[5] is the flag; 6 > 6 is false,
            // so no extended object is built.
            if (parameters.Count > BaseParametersCount) 
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative) == false)
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    // Offset 5 matches BaseParametersCount here, so the extended object sees the
                    // arguments after the five required ones.
                    o = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (o.ReflectDistribBounds() == false)
                        return o.Error;
                }
            }

            int[] Cumulative_Ptr = new int[] { Cumulative == true ? 1 : 0 };

            byte bres = 0;
            double retvalue = 0;


            if (o == null)
            {
                // All four distribution numbers are passed in the declared order s, n, M, max;
                // swapping them would silently feed the native routine different inputs.
                bres = LantarioHypergeoMProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    s, n, M, max,
                    Cumulative_Ptr, null, null, null, 
                    null, 
                    error_buffer);
            }
            else
            {
                bres = LantarioHypergeoMProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    s, n, M, max,
                    Cumulative_Ptr, o.pBoundsMode, o.pMin, o.pMax,
                    o.UseShiftValue == true ? o.pShift : null,
                    error_buffer);

                o = null;
            }

            // On failure the shared error buffer supplies the text; on success the exact sentinel
            // becomes Utils.szero and any other value is returned as a number.
            if (bres == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if(retvalue == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return retvalue;
        
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            //used to return function name
            return functionName;
        }
        #endregion
        #region Additional functions, parameter, options
        /// <summary>
        /// Five required arguments (x, s, n, M, max), making index 5 the cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 5;
        #endregion
    }

    /// <summary>
    /// Takes x plus three required numbers n, D and M, in that order, then the optional flag and
    /// extended arguments.
    /// </summary>
    public class LantarioHypergeoProb10 : ICustomFunction
    {
        #region Core imports
        /// <summary>
        /// Native routine following the same nonzero-success, rc-result and error-buffer convention
        /// as the imports above.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioHypergeoProb10_Core(out double rc,
                                                                  double[] x, int x_count,
                                                                  double n, double D, double M,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pCumulative = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I4)] int[] pBoundsMode = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMin = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pMax = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.R8)] double[] pShiftValue = null,
                                                                  [MarshalAs(UnmanagedType.LPArray, ArraySubType = UnmanagedType.I1)] byte[] error_bufer = null);
        #endregion


        #region Initialization
        private readonly ParameterInfo[] functionParameters;
        private string functionName = "LantarioHypergeoProb10";
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        public LantarioHypergeoProb10()
        {
            // Seven slots: x, n, D, M as required, and three optional numbers from index 4.
            functionParameters = new ParameterInfo[]
            {
                    new ParameterInfo(ParameterType.SingleValueOrArray, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
                 };
        }
        #endregion

        #region ICustomFunction realization
        public string Name
        {
            get
            {
                return functionName;
            }
        }
        #endregion

        #region IFunction realization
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
                return false;
            }
        }
        /// <summary>
        /// Same validation order and two-form native call as the sibling classes; only the names
        /// and order of the three distribution numbers differ.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            CDistrExtendedParams o = null;
            
            double[] x_alloc;
            int x_count;
            if(CDigitsArray.InitSingleDimArray(parameters[0], out x_alloc, out x_count) == false)
            {
                return "Error: x is not valid";
            }

            // Unlike LantarioHypergeoDProb10, the first number after x here is n, not s; the
            // native routine receives them in this order.
            double n = 0;
            if (Utils.coerce_to_double(parameters[1], ref n) == false)
                return "Error: n is not valid";

            Double D = 0;
            if (Utils.coerce_to_double(parameters[2], ref D) == false)
                return "Error: D is not valid";

            Double M = 0;
            if (Utils.coerce_to_double(parameters[3], ref M) == false)
                return "Error: M is not valid";

            bool Cumulative = false;
            // With 5 arguments the flag is parameters[4]; a 6th or 7th argument triggers
            // CDistrExtendedParams below.
            if (parameters.Count > BaseParametersCount) 
            {
                if (Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative) == false)
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    o = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (o.ReflectDistribBounds() == false)
                        return o.Error;
                }
            }

            // One-element int array so the flag crosses into native code as a pointer to 1 or 0.
            int[] Cumulative_Ptr = new int[] { Cumulative == true ? 1 : 0 };

            byte bres = 0;
            double retvalue = 0;


            if (o == null)
            {
                // No extended arguments: bounds, limits and shift are all passed as null pointers.
                bres = LantarioHypergeoProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    n, D, M,
                    Cumulative_Ptr, null, null, null, 
                    null, 
                    error_buffer);
            }
            else
            {
                // With extended arguments, their arrays are passed, and the shift is included only
                // when UseShiftValue is set.
                bres = LantarioHypergeoProb10_Core(
                    out retvalue,
                    x_alloc, x_count,                    
                    n, D, M,
                    Cumulative_Ptr, o.pBoundsMode, o.pMin, o.pMax,
                    o.UseShiftValue == true ? o.pShift : null,
                    error_buffer);

                o = null;
            }

            // Zero signals failure and the message comes from this class's static buffer; nonzero
            // returns the value, with the sentinel mapped to Utils.szero.
            if (bres == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if(retvalue == Utils.EVALUATE_RET_ZERO_PROB)
                return Utils.szero;
            else
                return retvalue;
        
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            //used to return function name
            return functionName;
        }
        #endregion
        #region Additional functions, parameter, options
        /// <summary>
        /// Four required arguments (x, n, D, M), so index 4 holds the optional cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 4;
        #endregion
    }
}
