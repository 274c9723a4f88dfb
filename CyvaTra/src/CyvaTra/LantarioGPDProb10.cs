/*
 * Turns spreadsheet arguments into a numeric result computed in native code. Evaluate converts x
 * into a double array and a, b and c into doubles. It reads an optional cumulative flag at index 4
 * and, if more arguments follow, bound settings through CDistrExtendedParams. These values feed
 * one native call, which is made with or without the bound arrays. Its status byte and a static
 * error buffer then select between an error string, Utils.szero and the returned double.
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
    /// Spreadsheet function LantarioGPDProb10(x, a, b, c, [cumulative], [bound args]). The inputs
    /// are checked here and the calculation is done by the native LantarioGPDProb10_Core.
    /// </summary>
    public class LantarioGPDProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // ----------- Custom function overriden start

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Besides x and its count, the routine takes three scalars a, b and c. Each of the int and
        /// double arrays after them is passed by pointer, or as a null pointer when null.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGPDProb10_Core(out double rc, double[] x, int x_count, double a, double b, double c, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Static, so every evaluation of this class passes the same array.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        // ----------- Custom function overriden end


        string functionName = "LantarioGPDProb10";
        /// <summary>
        /// Example: a formula with 7 arguments has indexes 0 to 3 as x, a, b and c, index 4 as the
        /// flag, and indexes 5 and 6 for bounds.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioGPDProb10()
        {
            // Seven entries. Evaluate reads arguments by index, so reordering this list would
            // shift every parameter read there.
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
        /// Returning false lets the spreadsheet skip recalculating the cell until an input changes.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          

            // define parameters
            var ret_MRGPDProb10 = new ParameterValue(); // declare function return 

      

            // ----------- Custom function overriden start
            CDistrExtendedParams distr_params = null;

            // 'IList<ParameterValue> parameters' will contain the parameters entered for this function
            // Parameter 0:
            double[] px;
            int px_len;


            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out px_len))
                return "Error: x is not valid";
   

       

            double a = 0;

            // Each scalar starts at 0 and is set through ref. A failure returns a message naming
            // the argument.
            if (!Utils.coerce_to_double(parameters[1], ref a))
                return "Error: a is not valid";

            double b = 0;

            if (!Utils.coerce_to_double(parameters[2], ref b))
                return "Error: b is not valid";
            double c = 0;

            if (!Utils.coerce_to_double(parameters[3], ref c))
                return "Error: c is not valid";

            bool bCumulative = false;

            // Skipped entirely when only the four required arguments are given, which leaves the
            // flag false and no bounds.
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
                    // On failure, the bound object's own Error text is the result.
                    if (!distr_params.ReflectDistribBounds())
                        return distr_params.Error;       
                }
   
            }


            // A one-element array, so the native side receives a pointer to the flag value.
            int[] pCumulative = { bCumulative ? 1 : 0 };



            byte ret = 0;
            double tmpOut = 0;


            if (distr_params == null)
            {
                ret = LantarioGPDProb10_Core(out tmpOut, px, px_len, a, b, c, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // Bound mode, min and max come from the bound object. The shift array is included
                // only if UseShiftValue is true.
                ret = LantarioGPDProb10_Core(out tmpOut, px, px_len, a, b, c, pCumulative, distr_params.pBoundsMode, distr_params.pMin, distr_params.pMax, distr_params.UseShiftValue ? distr_params.pShift : null, error_buffer);
                    distr_params = null;
            }


                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer); // return #Num!

                // The sentinel check uses exact double equality, so only that exact value is
                // mapped to Utils.szero.
                if (tmpOut == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;

                ret_MRGPDProb10 = tmpOut;
            // ----------- Custom function overriden end    



            // Return evaluation result
            return ret_MRGPDProb10;

        }

        /// <summary>
        /// Returns the same fixed name for every culture.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




}
