/*
 * Evaluates a native probability routine from a DevExpress spreadsheet cell, taking a range of x
 * values, nu1, nu2, an optional cumulative flag and optional bounds and shift arguments. The
 * constructor fixes the argument shapes. Evaluate converts each argument in order, builds
 * CDistrExtendedParams only when arguments follow the flag, and then calls LantarioFProb_Core.
 * That call writes its number into rc and returns 0 on failure, in which case the message is taken
 * from the static error_buffer instead. Every failure comes back as an "Error: ..." string, not as
 * an exception.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;


namespace CyvaTra
{
    public class LantarioFProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // Native method DLL import
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioFProb_Core(out double rc, double[] x, int x_count, double nu1, double nu2, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null,  byte[] error_bufer = null);
        
        // Constructor
        private string functionName = "LantarioFProb";
        /// <summary>
        /// Spreadsheet function LantarioFProb. Its 400-byte error buffer is shared by all instances
        /// and is filled by the native call. The text is read back only after that call returns 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Count of required arguments (x, nu1 and nu2), so index 3 holds the cumulative flag. With
        /// 4 arguments only the flag is read; with 5 or 6 the bounds path runs.
        /// </summary>
        public static int BaseParametersCount = 3;
        /// <summary>
        /// ConvertEmptyValueToZero = false on every slot keeps an empty cell from arriving in
        /// Evaluate as 0.
        /// </summary>
        public LantarioFProb()
        {
            // Get parameter info
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false}
            };
        }

        // Function name
        public string Name { get { return functionName; } }

        #region IFunction

        // Get parameters info
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        // Get result type
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }

        // Get if volatile
        bool IFunction.Volatile { get { return false; } }

        // Evaluate
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            CDistrExtendedParams DistrParams = null;
            {
                double[] x_values;
                int num_x;
                    // x is flattened into x_values with its length in num_x, and both go to the
                    // native call together. A bad x returns before any other argument is read.
                    if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out num_x)) return "Error: x is not valid";

                double nu1 = 0;
                if (!Utils.coerce_to_double(parameters[1], ref nu1)) return "Error: nu1 is not valid";
                double nu2 = 0;
                if (!Utils.coerce_to_double(parameters[2], ref nu2)) return "Error: nu2 is not valid";


                bool cumulative_flag = false;
                if (parameters.Count > BaseParametersCount) // Optionals exists
                {
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag)) return "Error: Cumulative is not valid";
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        if (!DistrParams.ReflectDistribBounds()) return DistrParams.Error;
                    }
                }
                
                // The native side takes the flag through an int array, so one element carries 1
                // for cumulative and 0 otherwise.
                int[] iarg_cumulativ = new int[1] { cumulative_flag ? 1 : 0 };
                byte cresult = 0;
                double rc = 0;
                if (DistrParams == null)
                {
                    cresult = LantarioFProb_Core(out rc, x_values, num_x, nu1, nu2, iarg_cumulativ, null, null, null, null, error_buffer);
                }
                else
                {
                    // Shift is passed only when UseShiftValue is set; otherwise null goes in its
                    // place while the bounds still apply.
                    cresult = LantarioFProb_Core(out rc, x_values, num_x, nu1, nu2, iarg_cumulativ, DistrParams.pBoundsMode, DistrParams.pMin, DistrParams.pMax, DistrParams.UseShiftValue ? DistrParams.pShift : null, error_buffer);
                    DistrParams = null;
                }
                // A result byte of 0 means failure and rc is discarded; any other value returns rc
                // as a number.
                if (cresult == 0)
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
                else return rc;
            }
        }

        // Localize
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            // Returns the same name for every culture.
            return functionName;
        }

        #endregion // IFunction
    }
}
