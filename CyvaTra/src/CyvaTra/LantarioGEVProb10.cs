/*
 * Produces a numeric spreadsheet result by converting a formula's cell arguments and calling a
 * native routine. Evaluate reads x as a double array, then a, b and c, then an optional cumulative
 * flag. When further arguments follow, it builds a CDistrExtendedParams object that supplies bound
 * and shift arrays. Any failed conversion ends the call with a text error. Otherwise the native
 * status byte and a static error buffer decide whether the result is an error string, Utils.szero
 * or the computed number.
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
    /// Spreadsheet function LantarioGEVProb10(x, a, b, c, [cumulative], [bound args]). It checks
    /// the inputs here and passes the calculation to LantarioGEVProb10_Core in the native library.
    /// </summary>
    public class LantarioGEVProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // ----------- Custom function overriden start

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Arrays marshal as pointers to their first element, and null arrays marshal as null
        /// pointers. Evaluate passes null for bound settings the user left out and treats a return
        /// of 0 as failure.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGEVProb10_Core(out double rc, double[] x, int x_count, double a, double b, double c, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Shared by all instances and calls. It is handed to the native call, and after a 0 status
        /// Utils.ReturnErrorStr turns it into the error result.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        // ----------- Custom function overriden end


        string functionName = "LantarioGEVProb10";
        /// <summary>
        /// Also the index of the cumulative flag. With 4, arguments 0 to 3 are x, a, b and c, and
        /// index 4 is the flag.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioGEVProb10()
        {
            // Positions here fix the formula shape: one array, three required numbers and three
            // optional ones, so a formula takes 4 to 7 arguments.
            functionParameters = new ParameterInfo[]
            {
                // ----------- Custom function overriden start
                new ParameterInfo (ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        /// <summary>
        /// Not volatile, so the result is recalculated only when its inputs change.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          

            // define parameters
            var ret_MRGEVProb10 = new ParameterValue(); // declare function return 

      

            // ----------- Custom function overriden start
            CDistrExtendedParams distr_params = null;

            // 'IList<ParameterValue> parameters' will contain the parameters entered for this function
            // Parameter 0:
            double[] px;
            int px_len;


            // Yields the values and their count, which go to the native call as x and x_count.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out px_len))
                return "Error: x is not valid";
   

       

            double a = 0;

            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0;

            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";
            double c = 0;

            if (!Utils.coerce_to_double(parameters[3], ref c))
                return "Error: c is not valid";

            bool bCumulative = false;

            // With exactly five arguments only the flag is read. A sixth or seventh argument also
            // builds the bound object.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";


                // Truncated parametes. 
                // Parameter #5 : Min truncate (Optional)
                // Parameter #6 : Max truncate (Optional)
                if (parameters.Count > BaseParametersCount+1)
                {
                    distr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    // If bound reflection fails, its Error text becomes the cell result and the
                    // native routine is not called.
                    if (!distr_params.ReflectDistribBounds())
                        return distr_params.Error;       
                }
   
            }


            // The flag crosses as a one-element int array holding 1 or 0. It stays 0 when the
            // optional argument is absent.
            int[] pCumulative = { bCumulative ? 1 : 0 };



            byte ret = 0;
            double tmpOut = 0;


            if (distr_params == null)
            {
                ret = LantarioGEVProb10_Core(out tmpOut, px, px_len, a, b, c, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is sent only when UseShiftValue is set; otherwise that slot is
                // null, as in the unbound call.
                ret = LantarioGEVProb10_Core(out tmpOut, px, px_len, a, b, c, pCumulative, distr_params.pBoundsMode, distr_params.pMin, distr_params.pMax, distr_params.UseShiftValue ? distr_params.pShift : null, error_buffer);
                    distr_params = null;
            }


                // Status 0 means failure, so tmpOut is ignored and the message comes from the
                // shared buffer.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer); // return #Num!

                // Exact equality with the sentinel switches the result to Utils.szero instead of
                // the raw number.
                if (tmpOut == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;

                ret_MRGEVProb10 = tmpOut;
            // ----------- Custom function overriden end    



            // Return evaluation result
            return ret_MRGEVProb10;

        }

        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




}
