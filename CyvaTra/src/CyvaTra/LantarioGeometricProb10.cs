/*
 * Produces a formula's numeric result by validating its arguments and calling a native routine
 * that takes a single scalar p. Evaluate converts x into a double array and coerces p. It then
 * optionally reads a cumulative flag at index 2 and, with more arguments, bound settings through
 * CDistrExtendedParams. Failed conversions return text errors before any native call. The native
 * status and a static error buffer, declared at the end of the class, decide between an error
 * string, Utils.szero and the returned double.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;




namespace CyvaTra
{
    /// <summary>
    /// Spreadsheet function LantarioGeometricProb10(x, p, [cumulative], [bound args]). It checks
    /// the inputs in managed code and passes the calculation to LantarioGeometricProb10_Core in the
    /// native library.
    /// </summary>
    public class LantarioGeometricProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // ----------- Custom function overriden start

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Returns a status byte and writes the value to rc. x, the flag and the bound arrays are
        /// passed by pointer, and a null array is passed as a null pointer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGeometricProb10_Core(
            out double rc,
            double[] x,
            int x_count,
            double p,
            int[] pCumulative = null,
            int[] pBoundsMode = null,
            double[] pMin = null,
            double[] pMax = null,
            double[] pShiftValue = null,
            byte[] error_bufer = null);

        // ----------- Custom function overriden end


        string functionName = "LantarioGeometricProb10";
        /// <summary>
        /// Two required arguments, x and p. The flag is at index 2, and indexes 3 and 4 carry
        /// bounds, giving 2 to 5 arguments in all.
        /// </summary>
        public static int BaseParametersCount = 2;

        public LantarioGeometricProb10()
        {
            // Five entries. Empty cells are not converted to zero for any of them.
            functionParameters = new ParameterInfo[]
            {
                // ----------- Custom function overriden start
                new ParameterInfo (ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
         
            new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
 // ----------- Custom function overriden end 
            };
        }

        public String Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Number; } }
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Checks run in argument order and return text on the first failure, so the native routine
        /// only ever sees converted values.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          

            // define parameters
            var ret_MRGeometricProb10 = new ParameterValue(); // declare function return 

      

            // ----------- Custom function overriden start
            CDistrExtendedParams distr_params = null;

            // 'IList<ParameterValue> parameters' will contain the parameters entered for this function
            // Parameter 0:
            double[] px;
            int px_len;


            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out px_len))
                return "Error: x is not valid";
   

       

            double p = 0;

            // p starts at 0 and is set through ref. A failure reports p by name.
            if (!Utils.coerce_to_double(parameters[1], ref p))
                return "Error: p is not valid";

            bool bCumulative = false;

            // Example: with 3 arguments only the flag is read. With 4 or 5 arguments the bound
            // object is built too.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";


                // Truncated parametes. 
                // Parameter #3 : Min truncate (Optional)
                // Parameter #4 : Max truncate (Optional)
                if (parameters.Count > BaseParametersCount+1)
                {
                    // Its Error text becomes the result if ReflectDistribBounds returns false.
                    distr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_params.ReflectDistribBounds())
                        return distr_params.Error;       
                }
   
            }


            // Sent as a one-element int array: 1 for cumulative, 0 otherwise or when the flag is
            // omitted.
            int[] pCumulative = { bCumulative ? 1 : 0 };



            byte ret = 0;
            double tmpOut = 0;


            if (distr_params == null)
            {
                // Without bound arguments, the bound mode, min, max and shift slots are all null.
                ret = LantarioGeometricProb10_Core(out tmpOut, px, px_len, p, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioGeometricProb10_Core(out tmpOut, px, px_len, p, pCumulative, distr_params.pBoundsMode, distr_params.pMin, distr_params.pMax, distr_params.UseShiftValue ? distr_params.pShift : null, error_buffer);
                    distr_params = null;
            }


                // Status 0 marks failure, and the shared buffer supplies the message.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer); // return #Num!

                // Exact equality with the sentinel returns Utils.szero.
                if (tmpOut == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;

                ret_MRGeometricProb10 = tmpOut;
            // ----------- Custom function overriden end    



            // Return evaluation result
            return ret_MRGeometricProb10;

        }

        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        /// <summary>
        /// Declared after the methods, but as a static field it is initialized before Evaluate
        /// first uses it. All instances share it.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

    }




}
