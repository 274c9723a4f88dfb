/*
 * Exposes a native routine from ModelRisk_CoreForLIB.dll as a spreadsheet formula that returns one
 * scalar. Evaluate converts a scalar-or-range x and the numbers a and b, stopping with an error
 * string at the first failure. An optional fourth argument sets the Cumulative flag, and any
 * argument after it brings in bounds and shift values through CDistrExtendedParams. The native
 * result is returned on success. On a zero return byte, the message from a static buffer shared by
 * every instance of the class is returned instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
namespace CyvaTra
{
    public class LantarioExtValueMinProb : ICustomFunction 
    {

        #region Core Function Import
        /// <summary>
        /// rc receives the computed value, and the returned byte is nonzero when the routine
        /// succeeds. x_count is required because x reaches native code as a pointer without its
        /// length. Optional inputs are nullable arrays.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioExtValueMinProb_Core(
                                out double rc, double[] x, int x_count, double a, double b,
                                int[]? pCumulative = null, int[]? pBoundsMode = null, double[]? pMin = null, double[]? pMax = null, double[]? pShiftValue = null,
                                byte[]? error_bufer = null);
        #endregion

        #region CyvaTra registered name of the function
        private string functionName = "LantarioExtValueMinProb";
        private readonly ParameterInfo[] functionParameters;

        public LantarioExtValueMinProb()
        {


            // x, a and b are required, followed by three optional scalars. ConvertEmptyValueToZero
            // is false, so an empty argument is not read as 0.
            functionParameters = new ParameterInfo[]
                    {
                                    new ParameterInfo(ParameterType.ScalarOrRange, ParameterAttributes.None) { ConvertEmptyValueToZero = false } // x0 = DevExpress.Spreadsheet.Functions.ParameterInfo(0)
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false }           // x1 = DevExpress.Spreadsheet.Functions.ParameterInfo(1) - Number
                                    , new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false }           // x2 = DevExpress.Spreadsheet.Functions.ParameterInfo(2) 
                        
                                    // x3 = DevExpress.Spreadsheet.Functions.ParameterInfo(3) - OPTIONALS   - cumulative, min, max, shift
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
        /// Not volatile: the cell recalculates only when one of its inputs changes.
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
        /// This is the count of required arguments, which is also the index of the Cumulative flag.
        /// </summary>
        public static int BaseParametersCount = 3;


        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams extParams = null;

            // Array/ Col / rows of x data // =====================================
            double[] data;

            // x becomes a double array plus its element count, whether it comes from one cell or a
            // range. Otherwise an error string is returned.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out data, out int data_count))
                return "Error: x is not valid";



            double a = 0.0;
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return ("Error: a is not valid");
            double b = 0.0;
            if (!Utils.coerce_to_double(parameters[2], ref b))
                return ("Error: b is not valid");


            // read/init all OPTIONALs // =====================================
            bool Cumulative = false;

            // With exactly three arguments this block is skipped. For example,
            // =LantarioExtValueMinProb(A1:A5, 1, 2) sends pCumulative {0} and null bound and shift
            // pointers.
            if (parameters.Count > BaseParametersCount) // we have OPTIONALs
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref Cumulative))
                    return "Error: Cumulative is not valid";


                // The bounds set is read only when a fifth argument exists. With four arguments,
                // only Cumulative is taken.
                if (parameters.Count > (BaseParametersCount + 1)) // we have full OPTIONALs: min, max, dshift
                {
                    // The full argument list and the base count are passed. ReflectDistribBounds
                    // then validates the trailing values, and its Error text is returned when it
                    // fails.
                    extParams = new CDistrExtendedParams(parameters, BaseParametersCount); // check for errors and exit if has

                    if (!extParams.ReflectDistribBounds())
                        return extParams.Error;
                }
            }
            // The cumulative choice is encoded as a one-element int array, 1 for true and 0 for
            // false, and is passed on both paths.
            int[]? pCumulative = new int[1] { Cumulative ? 1 : 0 };
            



            #region Execute DLL function & Results
            byte rc_res = 0;
            double res = 0.0;

            if (extParams == null)
            {
                rc_res = LantarioExtValueMinProb_Core(out res, data, data_count,
                        a, b,
                        pCumulative, null, null, null, null,
                        error_buffer);

            }
            else
            {
                // Bounds mode, min and max come from extParams. Shift is passed only when
                // UseShiftValue is set, otherwise null.
                rc_res = LantarioExtValueMinProb_Core(out res, data, data_count,
                        a, b, pCumulative,
                        extParams.pBoundsMode, extParams.pMin, extParams.pMax, extParams.UseShiftValue ? extParams.pShift : null,
                        error_buffer);
                extParams = null;
            }



            // A zero return byte means failure. The text held in the shared static error_buffer is
            // then returned in place of res.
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
