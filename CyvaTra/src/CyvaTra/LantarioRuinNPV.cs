/*
 * Provides a spreadsheet function, registered as LantarioRuinNPV, that passes eight cell arguments
 * to a native routine and returns the RuinNPV value it produces. Evaluate reads the six required
 * arguments in order, each as a distribution expression with an optional constant. It then reads
 * the optional dividend threshold and discount rate, and stops with a text error at the first
 * argument that fails. The native call fills five outputs, and this class keeps only RuinNPV,
 * while LantarioRuinSeverity and LantarioRuinTime make the same call and keep other outputs. A
 * zero result from the call turns the shared error buffer into the cell's error text.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioRuinNPV : ICustomFunction
    {
        /// <summary>
        /// Platform-invoke entry point: each string goes across as a UTF-16 pointer, each double
        /// array as a pointer that may be null, and the five results come back through out
        /// parameters. The declaration is the same in the sibling ruin classes, so a change to the
        /// native signature has to be made in all three.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        static public extern byte LantarioRuinHelper_LIBCore([MarshalAs(UnmanagedType.LPWStr)] string DistClaimInterval, 
                             double[] pConstInterval,
                             [MarshalAs(UnmanagedType.LPWStr)] string DistClaimSize,
                             double[] pConstClaimSize,
                             [MarshalAs(UnmanagedType.LPWStr)] string DistInitialReserve,
                             double[] pConstInitialReserve,
                             [MarshalAs(UnmanagedType.LPWStr)] string DistPolicyPrice,
                             double[] pConstPolicyPrice,
                             [MarshalAs(UnmanagedType.LPWStr)] string DistPolicySalesRate,
                             double[] pConstPolicySalesRate,
                             [MarshalAs(UnmanagedType.LPWStr)] string DistHorizon,
                             double[] pConstHorizon,
                             double[] pDividendThreshold,
                             double[] pDiscountRate,
                             out double RuinTime,
                             out double RuinFlag,
                             out double RuinSeverity,
                             out double RuinMaxSeverity,
                             out double RuinNPV,
                             Int32 bBreak_ForFundFall,
                             Int32 idTwister,
                             byte[] error_buffer);
        /// <summary>
        /// Returned both by Name and by GetName, so the registered name and the name shown in the
        /// Function Wizard cannot drift apart.
        /// </summary>
        private string functionName = "LantarioRuinNPV";
        /// <summary>
        /// Eight scalar arguments: the first six are required and the last two optional, matching
        /// the indexes Evaluate reads. None converts an empty cell to zero, so a blank argument
        /// reaches Evaluate as empty rather than as 0.
        /// </summary>
        public LantarioRuinNPV()
        {
            // create a parameter list
            this.functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.None) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Scalar, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Static, so one buffer is shared by every instance of this class and reused on each call;
        /// Evaluate reads it only after the native call reports failure.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        public string Name { get { return functionName; } }
        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }
        ParameterType IFunction.ReturnType { get { return ParameterType.Scalar; } }
        /// <summary>
        /// Volatile, so the spreadsheet re-evaluates the function on every recalculation even when
        /// none of its arguments changed.
        /// </summary>
        bool IFunction.Volatile { get { return true; } }
        /// <summary>
        /// Returns RuinNPV as a scalar, or a text message for the first argument that fails.
        /// Because the checks run in argument order, that order decides which message the user sees
        /// when several arguments are bad.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int RowCount;
            int ColumnCount;

            int retval = Utils.GetOutputCellsCount(out RowCount, out ColumnCount, ref context);

            bool pValueExistsClaimInterval = false;
            double pValueClaimInterval = 0;
            string DistClaimInterval;
            // Each required argument yields an expression string and, when the flag is set, a
            // constant value. A false return rejects the call at once, so later arguments are not
            // examined.
            if (!Utils.GetDistributionExpression(parameters[0], out DistClaimInterval, out pValueExistsClaimInterval, out pValueClaimInterval, false))
                return "Error: ClaimInterval is not valid. Please refer to the help file for allowed options";

            bool pValueExistsClaimSize = false;
            double pValueClaimSize = 0;
            string DistClaimSize;
            if (!Utils.GetDistributionExpression(parameters[1], out DistClaimSize, out pValueExistsClaimSize, out pValueClaimSize, false))
                return "Error: ClaimSize is not valid. Please refer to the help file for allowed options";

            bool pValueExistsInitialReserve = false;
            double pValueInitialReserve = 0;
            string DistInitialReserve;
            if (!Utils.GetDistributionExpression(parameters[2], out DistInitialReserve, out pValueExistsInitialReserve, out pValueInitialReserve, false))
                return "Error: InitialReserve is not valid. Please refer to the help file for allowed options";

            bool pValueExistsPolicyPrice = false;
            double pValuePolicyPrice = 0;
            string DistPolicyPrice;
            if (!Utils.GetDistributionExpression(parameters[3], out DistPolicyPrice, out pValueExistsPolicyPrice, out pValuePolicyPrice, false))
                return "Error: PolicyPrice is not valid. Please refer to the help file for allowed options";

            bool pValueExistsPolicySalesRate = false;
            double pValuePolicySalesRate = 0;
            string DistPolicySalesRate;
            if (!Utils.GetDistributionExpression(parameters[4], out DistPolicySalesRate, out pValueExistsPolicySalesRate, out pValuePolicySalesRate, false))
                return "Error: PolicySalesRate is not valid. Please refer to the help file for allowed options";

            bool pValueExistsHorizon = false;
            double pValueHorizon = 0;
            string DistHorizon;
            if (!Utils.GetDistributionExpression(parameters[5], out DistHorizon, out pValueExistsHorizon, out pValueHorizon, false))
                return "Error: Horizon is not valid. Please refer to the help file for allowed options";

            double[] pDividendThreshold = null;
            // When a seventh argument slot exists, a one-element array is always built, even for a
            // blank. A blank leaves dbl at 0, so a blank threshold sends {0}, while a call with
            // only six arguments sends null.
            if (parameters.Count() > 6)
            {
                double dbl = 0;
                if (!Utils.param_is_missing(parameters[6]))
                    if (!Utils.coerce_to_double(parameters[6], ref dbl))
                        return "Error: DividendThreshold must be a value";
                pDividendThreshold = new double[] { dbl };

            }
            double[] pDiscountRate = null;
            // For the discount rate, a blank leaves the array null, so the native side sees null
            // both when the argument is omitted and when it is empty. Only a value that coerces to
            // double produces a one-element array.
            if (parameters.Count() > 7)
            {
                if (!Utils.param_is_missing(parameters[7]))
                { 
                    double dbl = 0;
                    if (!Utils.coerce_to_double(parameters[7], ref dbl))
                        return "Error: DiscountRate must be a value";
                    pDiscountRate = new double[] { dbl };
                }
            }

            double RuinTime;
            double RuinFlag;
            double RuinSeverity;
            double RuinMaxSeverity;
            double RuinNPV;

            Int32 retVal;
            // Each constant is wrapped in a one-element array only when its flag is set, and null
            // is passed otherwise, next to its expression string.
            retVal = LantarioRuinHelper_LIBCore(DistClaimInterval,
                                    pValueExistsClaimInterval ? new double[] { pValueClaimInterval } : null,
                                    DistClaimSize,
                                    pValueExistsClaimSize ? new double[] { pValueClaimSize } : null,
                                    DistInitialReserve,
                                    pValueExistsInitialReserve ? new double[] { pValueInitialReserve } : null,
                                    DistPolicyPrice,
                                    pValueExistsPolicyPrice ? new double[] { pValuePolicyPrice } : null,
                                    DistPolicySalesRate,
                                    pValueExistsPolicySalesRate ? new double[] { pValuePolicySalesRate } : null,
                                    DistHorizon,
                                    pValueExistsHorizon ? new double[] { pValueHorizon } : null,
                                    pDividendThreshold,
                                    pDiscountRate,
                                    out RuinTime,
                                    out RuinFlag,
                                    out RuinSeverity,
                                    out RuinMaxSeverity,
                                    out RuinNPV,
                                    0,
                                    -1,
                                    error_buffer);

            // A zero byte result means failure: the message is read back from error_buffer instead
            // of returning RuinNPV.
            if (retVal == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            return RuinNPV;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            // this function name is used when the function is inserted into a cell using the Function Wizard
            return functionName;
        }
    }
}
