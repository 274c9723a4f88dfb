/*
 * Converts a formula's arguments and obtains its numeric result from a native routine that takes
 * six scalar shape values. Evaluate turns x into a double array and then coerces min, leftmode,
 * rightmode, max, m and n in argument order. The cumulative flag is optional and read at index 7,
 * and bound settings come from CDistrExtendedParams when more arguments follow. The first
 * conversion that fails returns a text error naming that argument. After the native call, a zero
 * status yields the text in a static shared buffer, and a sentinel value yields Utils.szero.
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
    /// Spreadsheet function LantarioGTUProb10(x, min, leftmode, rightmode, max, m, n, [cumulative],
    /// [bound args]). The inputs are checked here and the calculation is done by the native
    /// LantarioGTUProb10_Core.
    /// </summary>
    public class LantarioGTUProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // ----------- Custom function overriden start

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Six scalars follow x and x_count in the order Evaluate reads them. Passing them in a
        /// different order would feed the wrong value without any error, because marshalling is
        /// positional.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGTUProb10_Core(out double rc, double[] x, int x_count, double min, double leftmode, double rightmode, double max, double m, double n, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// Shared by all instances and calls. After a 0 status it is read by Utils.ReturnErrorStr.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        // ----------- Custom function overriden end


        string functionName = "LantarioGTUProb10";
        /// <summary>
        /// Seven required arguments: x plus six scalars. The flag therefore sits at index 7, and
        /// bounds are read once there are 9 or 10 arguments.
        /// </summary>
        public static int BaseParametersCount = 7;

        public LantarioGTUProb10()
        {
            // Ten entries: one array, six required numbers and three optional numbers, so formulas
            // take 7 to 10 arguments.
            functionParameters = new ParameterInfo[]
            {
                // ----------- Custom function overriden start
                new ParameterInfo (ParameterType.Array, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
            new ParameterInfo (ParameterType.Number, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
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
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Arguments are read strictly by index, so the first invalid one in argument order names
        /// the error.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          

            // define parameters
            var ret_MRGTUProb10 = new ParameterValue(); // declare function return 

      

            // ----------- Custom function overriden start
            CDistrExtendedParams distr_params = null;

            // 'IList<ParameterValue> parameters' will contain the parameters entered for this function
            // Parameter 0:
            double[] px;
            int px_len;


            // x and its element count come from one conversion. Nothing else is evaluated if it
            // fails.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out px_len))
                return "Error: x is not valid";
   

       

            double min = 0;

            // Only convertibility is tested in this method. No ordering among min, leftmode,
            // rightmode and max is checked here.
            if (!Utils.coerce_to_double(parameters[1], ref min))
                return "Error: min is not valid";

            double leftmode = 0;

            if (!Utils.coerce_to_double(parameters[2], ref leftmode))
                return "Error: leftmode is not valid";
            double rightmode = 0;

            if (!Utils.coerce_to_double(parameters[3], ref rightmode))
                return "Error: rightmode is not valid";
            double max = 0;

            if (!Utils.coerce_to_double(parameters[4], ref max))
                return "Error: max is not valid";
            double m = 0;

            if (!Utils.coerce_to_double(parameters[5], ref m))
                return "Error: m is not valid";
            double n = 0;

            if (!Utils.coerce_to_double(parameters[6], ref n))
                return "Error: n is not valid";

            bool bCumulative = false;

            // Example: with 8 arguments only the flag at index 7 is read. With 9 or 10 arguments
            // the bound object is also built.
            if (parameters.Count > BaseParametersCount)
            {
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";


                // Truncated parametes. 
                // Parameter #8 : Min truncate (Optional)
                // Parameter #9 : Max truncate (Optional)
                if (parameters.Count > BaseParametersCount+1)
                {
                    // Receives the whole argument list and the base count 7. Its arrays are used
                    // only after ReflectDistribBounds returns true.
                    distr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_params.ReflectDistribBounds())
                        return distr_params.Error;       
                }
   
            }


            // 1 when the flag is set, 0 when it is false or not supplied.
            int[] pCumulative = { bCumulative ? 1 : 0 };



            byte ret = 0;
            double tmpOut = 0;


            if (distr_params == null)
            {
                // With no bound arguments, all four bound arrays go as null pointers.
                ret = LantarioGTUProb10_Core(out tmpOut, px, px_len, min, leftmode, rightmode, max, m, n, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioGTUProb10_Core(out tmpOut, px, px_len, min, leftmode, rightmode, max, m, n, pCumulative, distr_params.pBoundsMode, distr_params.pMin, distr_params.pMax, distr_params.UseShiftValue ? distr_params.pShift : null, error_buffer);
                    distr_params = null;
            }


                // A 0 status means the native call failed. The error text is taken from the shared
                // buffer and tmpOut is discarded.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer); // return #Num!

                // Exact match against the sentinel returns Utils.szero instead of the double.
                if (tmpOut == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;

                // Any other value is returned as the number.
                ret_MRGTUProb10 = tmpOut;
            // ----------- Custom function overriden end    



            // Return evaluation result
            return ret_MRGTUProb10;

        }

        /// <summary>
        /// Culture is ignored, so the name always equals Name.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




}
