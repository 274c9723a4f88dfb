/*
 * Converts the arguments of a spreadsheet formula into native types and returns the number
 * computed by an external routine. The first argument becomes a double array, and alpha, beta and
 * gamma are coerced one at a time. An optional fifth argument sets the cumulative flag, and a
 * sixth or seventh makes CDistrExtendedParams prepare bound arrays. Conversion failures return
 * text errors early. A 0 status from the native call turns the contents of a static error buffer
 * into the result.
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
    /// Spreadsheet function LantarioGLogisticProb10(x, alpha, beta, gamma, [cumulative], [bound
    /// args]). It checks the inputs here and passes the calculation to the native
    /// LantarioGLogisticProb10_Core.
    /// </summary>
    public class LantarioGLogisticProb10 : DevExpress.Spreadsheet.Functions.ICustomFunction
    {
        // ----------- Custom function overriden start

        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Returns a status byte and writes the value through rc. The optional slots are arrays, so
        /// null can be passed when a setting is absent.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioGLogisticProb10_Core(out double rc, double[] x, int x_count, double alpha, double beta, double gamma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, byte[] error_bufer = null);

        /// <summary>
        /// One buffer for the whole class, reused by every evaluation of this function.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        // ----------- Custom function overriden end


        string functionName = "LantarioGLogisticProb10";
        /// <summary>
        /// Count of required arguments. The cumulative flag sits at this index, and bound handling
        /// begins once the count exceeds it by more than one.
        /// </summary>
        public static int BaseParametersCount = 4;

        public LantarioGLogisticProb10()
        {
            // Empty cells are not turned into zero for any argument, so a blank input reaches the
            // converters as empty.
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
        bool IFunction.Volatile { get { return false; } }

        /// <summary>
        /// Every failing check returns before the native call, so the native routine only receives
        /// values that all converted successfully.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
          

            // define parameters
            var ret_MRGLogisticProb10 = new ParameterValue(); // declare function return 

      

            // ----------- Custom function overriden start
            CDistrExtendedParams distr_params = null;

            // 'IList<ParameterValue> parameters' will contain the parameters entered for this function
            // Parameter 0:
            double[] px;
            int px_len;


            // If the first argument cannot be turned into a one-dimensional double array,
            // evaluation stops with a text error.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out px, out px_len))
                return "Error: x is not valid";
   

       

            double alpha = 0;

            if (!Utils.coerce_to_double(parameters[1], ref alpha))
                return "Error: alpha is not valid";

            double beta = 0;

            if (!Utils.coerce_to_double(parameters[2], ref beta))
                return "Error: beta is not valid";
            double gamma = 0;

            if (!Utils.coerce_to_double(parameters[3], ref gamma))
                return "Error: gamma is not valid";

            bool bCumulative = false;

            if (parameters.Count > BaseParametersCount)
            {
                // Reads the flag at index 4. A value it cannot read aborts with a text error
                // rather than defaulting to false.
                if (!Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref bCumulative))
                    return "Error: Cumulative is not valid";


                // Truncated parametes. 
                // Parameter #5 : Min truncate (Optional)
                // Parameter #6 : Max truncate (Optional)
                if (parameters.Count > BaseParametersCount+1)
                {
                    // Built only when at least six arguments are present. ReflectDistribBounds
                    // must succeed before its arrays are read.
                    distr_params = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distr_params.ReflectDistribBounds())
                        return distr_params.Error;       
                }
   
            }


            int[] pCumulative = { bCumulative ? 1 : 0 };



            byte ret = 0;
            double tmpOut = 0;


            if (distr_params == null)
            {
                // No bound arguments, so the bound mode, min, max and shift arrays all go as null.
                ret = LantarioGLogisticProb10_Core(out tmpOut, px, px_len, alpha, beta, gamma, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                ret = LantarioGLogisticProb10_Core(out tmpOut, px, px_len, alpha, beta, gamma, pCumulative, distr_params.pBoundsMode, distr_params.pMin, distr_params.pMax, distr_params.UseShiftValue ? distr_params.pShift : null, error_buffer);
                    distr_params = null;
            }


                // On native failure, the text in the shared buffer replaces the number.
                if (ret == 0)
                    return Utils.ReturnErrorStr(ref error_buffer); // return #Num!

                if (tmpOut == Utils.EVALUATE_RET_ZERO_PROB)
                    return Utils.szero;

                // Any value other than the sentinel is returned unchanged as the numeric result.
                ret_MRGLogisticProb10 = tmpOut;
            // ----------- Custom function overriden end    



            // Return evaluation result
            return ret_MRGLogisticProb10;

        }

        /// <summary>
        /// Culture is ignored, so the name matches Name in every locale.
        /// </summary>
        String IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }




}
