/*
 * Provides a spreadsheet formula backed by a native routine in ModelRisk_CoreForLIB.dll. The
 * formula takes a scalar-or-range x and a single parameter beta, then an optional Cumulative flag
 * and optional bounds and shift values. Evaluate converts and checks the arguments in order,
 * returning an error string at the first failure. It then calls the native routine once, with or
 * without the bounds arrays depending on the argument count. A zero return byte turns the text in
 * a static buffer, shared by every instance of the class, into the cell's error string; otherwise
 * the computed double is returned.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    public class LantarioExponProb : ICustomFunction 
    {

        #region Core Function Import
        /// <summary>
        /// The routine's result comes through rc and its byte return tells success from failure. x
        /// is passed with x_count because native code receives only a pointer. Optional inputs are
        /// nullable arrays, so null marks "not supplied".
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExponProb_Core(
                                out double rc, double[] x, int x_count, double beta,
                                int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
                                byte[]? error_bufer = null);
        #endregion

        #region CyvaTra registered name of the function
        private string functionName = "LantarioExponProb";
        private readonly ParameterInfo[] functionParameters;

        public LantarioExponProb()
        {


            // Two required slots (x, beta) are followed by three optional scalars. Because
            // ConvertEmptyValueToZero is false, an empty cell is not silently read as 0.
            functionParameters = new ParameterInfo[]
                    {
                                    new ParameterInfo(ParameterType.ScalarOrRange, ParameterAttributes.None) { ConvertEmptyValueToZero = false } // x0 = DevExpress.Spreadsheet.Functions.ParameterInfo(0)
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false }           // x1 = DevExpress.Spreadsheet.Functions.ParameterInfo(1) - Number
                        
                                    // x2 = DevExpress.Spreadsheet.Functions.ParameterInfo(2) - OPTIONALS   - cumulative, min, max, shift
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } 
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } 
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false } 
                    };
        }
        public String Name
        {
            get { return functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                // just return the parameters array of required by signature
                return functionParameters;
            }
        }
        #endregion


        #region Function behaviour
        ParameterType IFunction.ReturnType
        {
            get
            {
                // return Scalar ParameterType
                return ParameterType.Scalar;
            }
        }

        /// <summary>
        /// As a non-volatile function, its cell is recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region Errors

        // to be used to return error
        private static byte[]? error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #endregion

        #region Evaluate the function
        /// <summary>
        /// There are only two required arguments, so index 2 holds the Cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 2;


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            // Array/ Col / rows of x data // =====================================
            double[] data;

            // The x argument is flattened into data and data_count. A value that cannot be
            // flattened ends evaluation with an error string.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out int data_count))
                return "Error: x is not valid";



            double beta = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref beta))
                return ("Error: beta is not valid");


            // read/init all OPTIONALs // =====================================
            bool Cumulative = false;

            // With exactly two arguments this is skipped. For example, =LantarioExponProb(A1:A5,
            // 0.5) sends pCumulative {0} and null bound and shift pointers.
            if (parameters.Count > BaseParametersCount) // we have OPTIONALs
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";


                // Bounds are read only from a fourth argument on. With three arguments, just the
                // Cumulative flag is honoured.
                if (parameters.Count > (BaseParametersCount + 1)) // we have full OPTIONALs: min, max, dshift
                {
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount); // check for errors and exit if has

                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }
            // The flag is sent as a one-element int array, 1 for true and 0 for false, on both
            // call paths.
            int[]? pCumulative = new int[1] { Cumulative ? 1 : 0 };
            



            #region Execute DLL function & Results
            byte rc_res = 0;
            double res = 0.0;

            if (extParams == null)
            {
                rc_res = LantarioExponProb_Core(out res, data, data_count,
                        beta,
                        pCumulative, null, null, null, null,
                        error_buffer);

            }
            else
            {
                // Bounds mode, min and max come from extParams. The shift array is included only
                // when UseShiftValue is true.
                rc_res = LantarioExponProb_Core(out res, data, data_count,
                        beta, pCumulative,
                        extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null,
                        error_buffer);
                extParams = null;
            }



            // On a zero byte, the message stored in the shared static error_buffer becomes the
            // returned string instead of res.
            if (rc_res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            return res;
            #endregion
        }
        #endregion


        String IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

    }



}
