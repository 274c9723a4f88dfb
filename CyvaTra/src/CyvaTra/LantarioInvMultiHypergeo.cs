/*
 * Computes one number in the native engine from two one-dimensional arrays, S and D. Evaluate
 * loads both through CDigitsArray.InitArray and rejects either if it spans more than one row and
 * more than one column. It then calls LantarioInvMultiHypergeo_Core with each array and its count.
 * A return of 1 yields the value; anything else yields the message the core wrote into the shared
 * error buffer.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using CyvaTra;

namespace CyvaTra
{
    public class LantarioInvMultiHypergeo : ICustomFunction
    {
        /// <summary>
        /// rc receives the result, and s and D go in with their lengths w and w2. error_buffer is
        /// filled with a message when the call does not return 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInvMultiHypergeo_Core([Out] out double rc, [In] double[] s, int w, [In] double[] D, int w2, int idTwister, [Out] byte[] error_buffer);

        /// <summary>
        /// Static, so every instance and every evaluation writes into and reads from the same
        /// buffer.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE]; 
        readonly ParameterInfo[] functionParameters;
        string functionName = "LantarioInvMultiHypergeo";

        public LantarioInvMultiHypergeo()
        {
            functionParameters = new ParameterInfo[5];
            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[0].ConvertEmptyValueToZero = false;
            functionParameters[1] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required);
            functionParameters[1].ConvertEmptyValueToZero = false;
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[2].ConvertEmptyValueToZero = false;
            functionParameters[3] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[3].ConvertEmptyValueToZero = false;
            functionParameters[4] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional);
            functionParameters[4].ConvertEmptyValueToZero = false;
        }

        public string Name
        {
            get { return functionName; }
        }

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, so the function is evaluated again on every recalculation, not only when S
            // or D change.
            get { return true; }
        }

        //-------------------------------------------------------------------------
        // Evaluate
        //-------------------------------------------------------------------------
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // s -------------------------------------------
            if (!CDigitsArray.InitArray(parameters[0], out double[] s, out int w, out int h1, out int w1, false))
                return "Error: {S} must be a valid array!";

            // D -------------------------------------------
            if (!CDigitsArray.InitArray(parameters[1], out double[] d, out int td, out int n, out int one, false))
                return "Error: {D} must be a valid array!";


            // A fixed -1 is passed as idTwister; no argument changes it.
            int iTwister = -1;

            // Only a block with both dimensions above 1 is rejected: a 1 x 5 or 5 x 1 S passes, a
            // 2 x 3 S does not.
            if (h1 > 1 && w1 > 1)
                return "Error: s values must be in single row or column";

            if (one > 1 && n > 1)
                return "Error: D values must be in single row or column";

            double rc = 0.0;

             
            // w and td, the first counts InitArray gave for S and D, are what the core gets as the
            // array lengths.
            if (1 == LantarioInvMultiHypergeo_Core(out rc, s, w, d, td, iTwister, error_buffer))
            { 
                return rc;
            }
            else
                return Utils.ReturnErrorStr(ref error_buffer);
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion 
    }
}
