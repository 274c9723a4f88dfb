/*
 * Exposes a DevExpress spreadsheet function that sends four inputs to a native routine and returns
 * one number. Evaluate turns each argument into an expression string, a flag and a double through
 * Utils.GetDistributionExpression, and returns a message at the first argument that fails. It then
 * calls the native export once. A zero return byte means failure, and the message is read from a
 * static buffer that every instance of the class shares. Otherwise rc goes to the cell, and the
 * second output, DepletionShortfall, is dropped.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;


namespace CyvaTra
{
    public class LantarioDepletionTime : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native entry point, with strings marshalled as Unicode. Each input is a string paired
        /// with a nullable one-element double array. Results come back through rc and
        /// DepletionShortfall, and error text is written into error_buffer. The parameter order and
        /// types must match the native export exactly.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioDepletionHelper_LIBCore(out double rc, string DistClaimInterval, double[]? pConstInterval, string DistClaimSize, double[]? pConstClaimSize, string DistResource, double[]? pConstResource, string DistHorizon, double[]? pConstHorizon, out double DepletionShortfall, int idTwister, byte[] error_buffer);
        string functionName = "LantarioDepletionTime";
        public LantarioDepletionTime()
        {
            // Four entries fix the argument count and match the four indexes read in Evaluate.
            // ConvertEmptyValueToZero = false keeps an empty cell from arriving as 0, so
            // GetDistributionExpression receives the empty value itself.
            functionParameters = new[] { new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                     };
        }

        #region ICustomFunction Members

        public string Name
        {
            get { return functionName; }
        }


        #endregion

        #region IFunction Members
        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Value; }
        }

        /// <summary>
        /// A volatile function is recalculated on every spreadsheet recalculation, not only when
        /// one of its arguments changes.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            bool ClaimInterval_param_is_distr = false;
            double ClaimInterval_constDouble = 0;
            string DistClaimInterval;
            // Arguments are parsed in order, and the first failure returns a message string in
            // place of a number. Later arguments are then not examined, so only one problem is
            // reported at a time.
            if (!Utils.GetDistributionExpression(parameters[0], out DistClaimInterval, out ClaimInterval_param_is_distr, out ClaimInterval_constDouble))
            {
                return "Error: ClaimInterval is not valid. Please refer to the help file for allowed options";
            }

            bool ClaimSize_param_is_distr = false;
            double ClaimSize_constDouble = 0;
            string DistClaimSize;
            if (!Utils.GetDistributionExpression(parameters[1], out DistClaimSize, out ClaimSize_param_is_distr, out ClaimSize_constDouble))
            {
                return "Error: ClaimSize is not valid. Please refer to the help file for allowed options";
            }

            bool Resource_param_is_distr = false;
            double Resource_constDouble = 0;
            string DistResource;
            if (!Utils.GetDistributionExpression(parameters[2], out DistResource, out Resource_param_is_distr, out Resource_constDouble))
            {
                return "Error: Resource is not valid. Please refer to the help file for allowed options";
            }

            bool Horizon_param_is_distr = false;
            double Horizon_constDouble = 0;
            string DistHorizon;
            if (!Utils.GetDistributionExpression(parameters[3], out DistHorizon, out Horizon_param_is_distr, out Horizon_constDouble))
            {
                return "Error: Horizon is not valid. Please refer to the help file for allowed options";
            }

            // Call the GEM wrapper function
            double rc, DepletionShortfall;
            // For each input the expression string is always passed. Its one-element array holding
            // the companion double is passed only when the flag from GetDistributionExpression
            // came back true; otherwise null is passed. idTwister is fixed at -1.
            byte ret = LantarioDepletionTime.LantarioDepletionHelper_LIBCore(
                out rc, 
                DistClaimInterval, 
                ClaimInterval_param_is_distr ? new double[]{ClaimInterval_constDouble} : null, 
                DistClaimSize, 
                ClaimSize_param_is_distr ? new double[]{ClaimSize_constDouble} : null, 
                DistResource, 
                Resource_param_is_distr ? new double[]{Resource_constDouble} : null, 
                DistHorizon, 
                Horizon_param_is_distr ? new double[]{Horizon_constDouble} : null,
                out DepletionShortfall, 
                -1, error_buffer);
            // A return byte of 0 means failure, and the message is built from the static buffer
            // that the native call wrote. Any other byte returns rc, and DepletionShortfall is not
            // used.
            if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }
            else { return rc; }


        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// Being static, this one buffer is shared by all instances and calls of this class and is
        /// sized by Utils.ERROR_BUFFERS_SIZE. Each native call writes into it before ReturnErrorStr
        /// reads it back.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
