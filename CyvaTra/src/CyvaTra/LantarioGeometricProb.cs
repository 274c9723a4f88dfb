/*
 * Evaluates a native routine from a spreadsheet cell for a range of x values and a single
 * parameter p. Evaluate checks x and p, reads the optional cumulative flag, and builds
 * CDistrExtendedParams only when further arguments follow. It then calls
 * LantarioGeometricProb_Core with either null or real bounds and shift arrays. A zero result byte
 * sends back the text from the shared error_buffer; otherwise rc is returned.
 */
using System;
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;


namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGeometricProb. It takes x and p, then the optional cumulative
    /// flag and the bounds and shift arguments. Any input or native failure is returned as an error
    /// text.
    /// </summary>
    public class LantarioGeometricProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        // Native method DLL import
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll", CharSet = System.Runtime.InteropServices.CharSet.Unicode)]
        public static extern byte LantarioGeometricProb_Core(out double rc, double[] x, int x_count, double p, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        // Constructor
        private string functionName = "LantarioGeometricProb";
        /// <summary>
        /// Static and shared across instances; it is read only after a native call has returned 0.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        /// <summary>
        /// Only x and p are required, so index 2 is the cumulative flag. With 3 arguments only the
        /// flag is read; with 4 or 5 bounds and shift are read too.
        /// </summary>
        public static int BaseParametersCount = 2;
        /// <summary>
        /// Five slots: x as an array and the rest as single values. Empty cells are not turned into
        /// 0.
        /// </summary>
        public LantarioGeometricProb()
        {
            // Get parameter info
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false},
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
                    // x is flattened into x_values with num_x entries. A bad x returns before p is
                    // read.
                    if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_values, out num_x)) return "Error: x is not valid";

                double p = 0;
                if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p is not valid";


                bool cumulative_flag = false;
                if (parameters.Count > BaseParametersCount) // Optionals exists
                {
                    // Reached only when a third argument is supplied; otherwise cumulative_flag
                    // stays false.
                    if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative_flag)) return "Error: Cumulative is not valid";
                    
                    if (parameters.Count > BaseParametersCount + 1)
                    {
                        DistrParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                        // If the bounds cannot be applied, the object's Error text is the result
                        // and no native call happens.
                        if (!DistrParams.ReflectDistribBounds()) return DistrParams.Error;
                    }
                }

                // A one-element int array, as the native signature expects: 1 for cumulative, 0
                // otherwise.
                int[] iarg_cumulativ = new int[1] { cumulative_flag ? 1 : 0 };
                byte cresult = 0;
                double rc = 0;
                if (DistrParams == null)
                {
                    cresult = LantarioGeometricProb_Core(out rc, x_values, num_x,  p, iarg_cumulativ, null, null, null, null, error_buffer);
                }
                else
                {
                    // Shift is passed only when UseShiftValue is set; bounds mode, minimum and
                    // maximum always go in on this branch.
                    cresult = LantarioGeometricProb_Core(out rc, x_values, num_x, p, iarg_cumulativ, DistrParams.pBoundsMode, DistrParams.pMin, DistrParams.pMax, DistrParams.UseShiftValue ? DistrParams.pShift : null,  error_buffer);
                    DistrParams = null;
                }
                // Zero signals failure and the returned text comes from error_buffer; any other
                // byte returns rc.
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
            // Returns the same name whatever the culture.
            return functionName;
        }

        #endregion // IFunction
    }
}
