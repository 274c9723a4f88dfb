/*
 * Implements a spreadsheet custom function that passes x, mu, sigma and options to a native core
 * routine and returns the double it produces. Evaluate flattens x into a double array, coerces mu
 * and sigma, and reads an optional cumulative flag and any shift or truncation arguments. It then
 * calls LantarioNormalProb_Core. A zero result byte means failure, and the message the native call
 * wrote into error_buffer is returned as text; otherwise rc becomes the cell value.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using CyvaTra;
using ModelRiskModelSimulEngine;
using System;
using System.Collections.Generic;
using System.Data.Common;
using System.Runtime.InteropServices;

namespace ModelRiskModelSimulEngine
{
    public class LantarioNormalProb : ICustomFunction
    {
        #region Public members -----------
        //constructor
        public LantarioNormalProb()
        {
            // x is an Array slot, so a range or array can be passed. mu and sigma are required;
            // cumulative and the two trailing extended-parameter slots are optional.
            functionParameters = new ParameterInfo[6]
            {
               new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //x
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //mu
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }, //sigma
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }, //cumulative
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
               new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        public static int BaseParametersCount = 3;

        /// <summary>
        /// Native entry point. rc receives the value, and the returned byte is treated as failure
        /// when zero. The array arguments are marshalled as pointers and passed as null where
        /// unused.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", EntryPoint = "LantarioNormalProb_Core")]
        public static extern byte LantarioNormalProb_Core(out double rc, double[] x, int x_count, double mu, double sigma, int[] pCumulative = null, int[] pBoundsMode = null, double[] pMin = null, double[] pMax = null, double[] pShiftValue = null, Byte[] error_bufer = null);

#endregion
        #region ICustomFunction implementation -----------
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Value; } }
        bool IFunction.Volatile { get { return false; } }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            if ((parameters.Count < LantarioNormalProb.BaseParametersCount) || (parameters.Count > (BaseParametersCount + 3)))
                return "Error: invalid number of parameters";

            CDistrExtendedParams distrExtendedParams = null;

            double[] x;
            int x_count;
            // InitSingleDimArray fills x and its element count x_count from the first argument,
            // and both go to the native call together.
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x, out x_count))
                return "Error: x is not valid";

            double mu = 0.0;
            if (!CyvaTra.Utils.coerce_to_double(parameters[1], ref mu))
                return "Error: mu is not valid";

            double sigma = 0.0;
            if (!CyvaTra.Utils.coerce_to_double(parameters[2], ref sigma))
                return "Error: sigma is not valid";

            bool cumulative = false;
            // A fourth argument is read as cumulative, which stays false when absent. Only a fifth
            // or sixth argument brings in CDistrExtendedParams, so with four arguments the native
            // call gets null bounds and shift.
            if (parameters.Count >= BaseParametersCount + 1)
            {
                if (!CyvaTra.Utils.GetDefaultArgBool(parameters[BaseParametersCount], ref cumulative))
                    return "Error: Cumulative is not valid";

                if (parameters.Count > BaseParametersCount + 1)
                {
                    distrExtendedParams = new CDistrExtendedParams(parameters, BaseParametersCount, false);
                    if (!distrExtendedParams.ReflectDistribBounds())
                    {
                        return distrExtendedParams.Error;
                    }
                }
            }

            // Cumulative travels as a one-element int array, 1 for true and 0 for false, because
            // the native signature takes an int array.
            int[] pCumulative = new int[1] { cumulative ? 1 : 0 };

            byte result = 0;
            double rc = 0.0;
            if (distrExtendedParams == null)
            {
                result = LantarioNormalProb_Core(out rc, x, x_count, mu, sigma, pCumulative, null, null, null, null, error_buffer);
            }
            else
            {
                // The shift array is passed only when UseShiftValue is set; bounds mode, min and
                // max always come from the extended parameters.
                result = LantarioNormalProb_Core(out rc, x, x_count, mu, sigma, pCumulative, distrExtendedParams.pBoundsMode, distrExtendedParams.pMin, distrExtendedParams.pMax, distrExtendedParams.UseShiftValue ? distrExtendedParams.pShift : null, error_buffer);
            }

            // error_buffer is static, so every call of this class writes to and reads from the
            // same 160-byte buffer. The message is converted right after the failing call.
            if (result == 0)
            {
                return CyvaTra.Utils.CPPStrToString(ref error_buffer); 
            }

            return rc;
        }
        #endregion
        #region Fields -----------
        private const string functionName = "_xll.LantarioNormalProb";

        //last error handler
        private static Byte[] error_buffer = new byte[160];

        //information for Devexpress with parameter count and allowance of cells as args
        readonly ParameterInfo[] functionParameters;



        #endregion
    }
}
