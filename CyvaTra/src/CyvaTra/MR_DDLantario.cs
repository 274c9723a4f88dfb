/*
 * Three DevExpress spreadsheet functions wrap one native ruin routine, and each class declares its
 * own import of it. All three run the same steps: six required arguments go through
 * Utils.GetDistributionExpression, two optional ones are coerced to doubles, and one native call
 * fills five outputs. LantarioRuin first checks the output range size and returns all five outputs
 * as a labelled 5x2 array; LantarioRuinFlag and LantarioRuinMaxSeverity return one output each. On
 * a zero return byte each class reads the message from its own static buffer. Any change to
 * argument order or to the native signature has to be repeated in all three classes.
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
    /// <summary>
    /// Array-returning function whose result is a two-column table: a label in column 0 and a value
    /// in column 1. It has five rows, in the order RuinTime, RuinSeverity, RuinMaxSeverity,
    /// RuinFlag, RuinNPV.
    /// </summary>
    public class LantarioRuin : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Native routine with six input pairs (an expression string plus a nullable one-element
        /// double array) and two nullable optional arrays. It also takes five out values, two fixed
        /// ints and the error buffer. Strings are marshalled as Unicode. With no EntryPoint given,
        /// the export is looked up by this method name, so the name and the parameter order must
        /// stay exactly as the library exports them.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRuinHelper_LIBCore(string DistClaimInterval, double[]? pConstInterval,
                                                         string DistClaimSize, double[]? pConstClaimSize,
                                                         string DistInitialReserve, double[]? pConstInitialReserve,
                                                         string DistPolicyPrice, double[]? pConstPolicyPrice,
                                                         string DistPolicySalesRate, double[]? pConstPolicySalesRate,
                                                         string DistHorizon, double[]? pConstHorizon,
                                                         double[]? pDividendThreshold, double[]? pDiscountRate,
                                                         out double RuinTime, out double RuinFlag, out double RuinSeverity, out double RuinMaxSeverity, out double RuinNPV,
                                                         int bBreak_ForFundFall, int idTwister, byte[] error_buffer);
        string functionName = "LantarioRuin";
        public LantarioRuin()
        {
            // Six required arguments and two marked Optional. ConvertEmptyValueToZero = false
            // matters most for the last two, because Evaluate uses param_is_missing to tell a
            // missing argument apart from a value, and a zero conversion would hide that.
            functionParameters = new[] { new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
            // Array is required because Evaluate returns the 5x2 CellValue table. The two
            // single-value classes below declare Value instead.
            get { return ParameterType.Array; }
        }

        bool IFunction.Volatile
        {
            // Volatile, so the spreadsheet recalculates this function on every recalculation and
            // not only when an argument changes.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int NfuncRows, NfuncCols;
            // Reads the row and column count of the range the formula occupies. Any range with
            // fewer than five rows or fewer than two columns is rejected. For example, a 4x2 range
            // returns the error string, while 5x2 or 6x3 continues. The check runs before argument
            // parsing, so a range that is too small reports that error even when the arguments are
            // also invalid.
            int ncells = Utils.GetOutputCellsCount(out NfuncRows, out NfuncCols, ref context);
            if (NfuncRows < 5 || NfuncCols < 2) return "Error: The output array must be 5x2";

            bool ClaimInterval_param_is_distr = false;
            double ClaimInterval_constDouble = 0;
            string DistClaimInterval;
            // Each required argument yields an expression string, a flag and a double. The first
            // argument that fails returns its own named message, and evaluation stops there, so
            // later arguments are never checked.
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

            bool InitialReserve_param_is_distr = false;
            double InitialReserve_constDouble = 0;
            string DistInitialReserve;
            if (!Utils.GetDistributionExpression(parameters[2], out DistInitialReserve, out InitialReserve_param_is_distr, out InitialReserve_constDouble))
            {
                return "Error: InitialReserve is not valid. Please refer to the help file for allowed options";
            }

            bool PolicyPrice_param_is_distr = false;
            double PolicyPrice_constDouble = 0;
            string DistPolicyPrice;
            if (!Utils.GetDistributionExpression(parameters[3], out DistPolicyPrice, out PolicyPrice_param_is_distr, out PolicyPrice_constDouble))
            {
                return "Error: PolicyPrice is not valid. Please refer to the help file for allowed options";
            }

            bool PolicySalesRate_param_is_distr = false;
            double PolicySalesRate_constDouble = 0;
            string DistPolicySalesRate;
            if (!Utils.GetDistributionExpression(parameters[4], out DistPolicySalesRate, out PolicySalesRate_param_is_distr, out PolicySalesRate_constDouble))
            {
                return "Error: PolicySalesRate is not valid. Please refer to the help file for allowed options";
            }

            bool Horizon_param_is_distr = false;
            double Horizon_constDouble = 0;
            string DistHorizon;
            if (!Utils.GetDistributionExpression(parameters[5], out DistHorizon, out Horizon_param_is_distr, out Horizon_constDouble))
            {
                return "Error: Horizon is not valid. Please refer to the help file for allowed options";
            }


            // DividendThreshhold (optional value)
            double[]? DividendThreshold_constDouble = null;
            // The block runs only when the parameter list holds more than six entries. With six or
            // fewer, the array stays null and null is passed to the native call.
            if (parameters.Count() > 6)
            {
                double temp = 0.0;
                // The nested ifs skip coercion when param_is_missing reports the argument missing.
                // The array is still built with temp left at 0.0. For example, a missing seventh
                // argument sends {0.0}, the number 5 sends {5.0}, and a value that cannot be
                // coerced returns the error message.
                if (!Utils.param_is_missing(parameters[6])) if (!Utils.coerce_to_double(parameters[6], ref temp))
                        return "Error: DividendThreshold must be a value";
                DividendThreshold_constDouble = new double[] { temp };
            }

            double[]? DiscountRate_constDouble = null;
            // Unlike the threshold above, an eighth argument that is reported missing leaves this
            // array null. Only a value that coerces to double produces a one-element array. An
            // absent argument and a missing one therefore both reach the native call as null.
            if (parameters.Count() > 7)
            {
                if (!Utils.param_is_missing(parameters[7]))
                {
                    double temp = 0.0;
                    if (!Utils.coerce_to_double(parameters[7], ref temp))
                        return "Error: DiscountRate must be a value";
                    DiscountRate_constDouble = new double[] { temp };
                }
            }


            // Call helper function to calculate
            double RuinTime, RuinFlag, RuinSeverity, RuinMaxSeverity, RuinNPV;
            // The optional arrays are passed as built above. bBreak_ForFundFall is fixed at 0 and
            // idTwister at -1. All five outputs must be declared as out values even though only
            // some of them are used by the two single-value classes.
            byte ret = LantarioRuin.LantarioRuinHelper_LIBCore(DistClaimInterval, 
                                                             ClaimInterval_param_is_distr ? new double[] { ClaimInterval_constDouble } : null,
                                                             DistClaimSize,
                                                             ClaimSize_param_is_distr ? new double[] { ClaimSize_constDouble } : null,
                                                             DistInitialReserve,
                                                             InitialReserve_param_is_distr ? new double[] { InitialReserve_constDouble } : null,
                                                             DistPolicyPrice,
                                                             PolicyPrice_param_is_distr ? new double[] { PolicyPrice_constDouble } : null,
                                                             DistPolicySalesRate,
                                                             PolicySalesRate_param_is_distr ? new double[] { PolicySalesRate_constDouble } : null,
                                                             DistHorizon,
                                                             Horizon_param_is_distr ? new double[] { Horizon_constDouble } : null,
                                                             DividendThreshold_constDouble, DiscountRate_constDouble,
                                                             out RuinTime, out RuinFlag, out RuinSeverity, out RuinMaxSeverity, out RuinNPV,
                                                             0, -1, error_buffer);
            // This is to deal with any errors in the wrapper function.
            if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }


            // **DevExpress, we must return the results in an array
            CellValue[,] output = new CellValue[5, 2];
            // The table is filled row by row. Its row order differs from the out-parameter order
            // of the native call: RuinFlag is second in the call but fourth here. Any change to
            // one order must leave the labels beside the right values.
            output[0, 0] = "RuinTime";
            output[0, 1] = RuinTime;
            output[1, 0] = "RuinSeverity";
            output[1, 1] = RuinSeverity;
            output[2, 0] = "RuinMaxSeverity";
            output[2, 1] = RuinMaxSeverity;
            output[3, 0] = "RuinFlag";
            output[3, 1] = RuinFlag;
            output[4, 0] = "RuinNPV";
            output[4, 1] = RuinNPV;

            // The CellValue[,] is returned as the ParameterValue. Its 5x2 shape is the minimum
            // range size checked at the start of Evaluate.
            return output;


        }

        /// <summary>
        /// The culture argument is ignored, so the function has the same name in every locale and
        /// matches Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// The static buffer is shared by every LantarioRuin instance and call. It is separate from
        /// the buffers of the two classes below, so each class reads back only what its own call
        /// wrote.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }




    /// <summary>
    /// Single-value variant of LantarioRuin. It runs the same native simulation with the same
    /// argument handling and returns only RuinFlag. The other four outputs are computed and
    /// discarded.
    /// </summary>
    public class LantarioRuinFlag : ICustomFunction
    {
        /// <summary>
        /// Filled once in the constructor and returned unchanged by IFunction.Parameters.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Declared again on this class with the same signature as in LantarioRuin. Both
        /// declarations must stay in step with the native export.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRuinHelper_LIBCore(string DistClaimInterval, double[]? pConstInterval,
                                                         string DistClaimSize, double[]? pConstClaimSize,
                                                         string DistInitialReserve, double[]? pConstInitialReserve,
                                                         string DistPolicyPrice, double[]? pConstPolicyPrice,
                                                         string DistPolicySalesRate, double[]? pConstPolicySalesRate,
                                                         string DistHorizon, double[]? pConstHorizon,
                                                         double[]? pDividendThreshold, double[]? pDiscountRate,
                                                         out double RuinTime, out double RuinFlag, out double RuinSeverity, out double RuinMaxSeverity, out double RuinNPV,
                                                         int bBreak_ForFundFall, int idTwister, byte[] error_buffer);
        /// <summary>
        /// Reported through both Name and GetName, and it must differ from the names of the other
        /// functions in this file so that the spreadsheet can tell them apart.
        /// </summary>
        string functionName = "LantarioRuinFlag";
        public LantarioRuinFlag()
        {
            // Same eight-argument layout as LantarioRuin, with the last two optional.
            functionParameters = new[] { new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
            // Value, because only RuinFlag is returned. There is no array to size, unlike
            // LantarioRuin.
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, as in LantarioRuin, so the result is recomputed on every recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int NfuncRows, NfuncCols;
            int ncells = Utils.GetOutputCellsCount(out NfuncRows, out NfuncCols, ref context);

            bool ClaimInterval_param_is_distr = false;
            double ClaimInterval_constDouble = 0;
            string DistClaimInterval;
            // Argument parsing repeats LantarioRuin step for step, with the same messages in the
            // same order. A given set of arguments is accepted or rejected the same way by both
            // functions.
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

            bool InitialReserve_param_is_distr = false;
            double InitialReserve_constDouble = 0;
            string DistInitialReserve;
            if (!Utils.GetDistributionExpression(parameters[2], out DistInitialReserve, out InitialReserve_param_is_distr, out InitialReserve_constDouble))
            {
                return "Error: InitialReserve is not valid. Please refer to the help file for allowed options";
            }

            bool PolicyPrice_param_is_distr = false;
            double PolicyPrice_constDouble = 0;
            string DistPolicyPrice;
            if (!Utils.GetDistributionExpression(parameters[3], out DistPolicyPrice, out PolicyPrice_param_is_distr, out PolicyPrice_constDouble))
            {
                return "Error: PolicyPrice is not valid. Please refer to the help file for allowed options";
            }

            bool PolicySalesRate_param_is_distr = false;
            double PolicySalesRate_constDouble = 0;
            string DistPolicySalesRate;
            if (!Utils.GetDistributionExpression(parameters[4], out DistPolicySalesRate, out PolicySalesRate_param_is_distr, out PolicySalesRate_constDouble))
            {
                return "Error: PolicySalesRate is not valid. Please refer to the help file for allowed options";
            }

            bool Horizon_param_is_distr = false;
            double Horizon_constDouble = 0;
            string DistHorizon;
            if (!Utils.GetDistributionExpression(parameters[5], out DistHorizon, out Horizon_param_is_distr, out Horizon_constDouble))
            {
                return "Error: Horizon is not valid. Please refer to the help file for allowed options";
            }


            // DividendThreshhold (optional value)
            double[]? DividendThreshold_constDouble = null;
            if (parameters.Count() > 6)
            {
                double temp = 0.0;
                // As in LantarioRuin, a seventh argument reported missing still produces {0.0}.
                // The eighth argument below stays null in that case.
                if (!Utils.param_is_missing(parameters[6])) if (!Utils.coerce_to_double(parameters[6], ref temp))
                        return "Error: DividendThreshold must be a value";
                DividendThreshold_constDouble = new double[] { temp };
            }

            double[]? DiscountRate_constDouble = null;
            if (parameters.Count() > 7)
            {
                if (!Utils.param_is_missing(parameters[7]))
                {
                    double temp = 0.0;
                    if (!Utils.coerce_to_double(parameters[7], ref temp))
                        return "Error: DiscountRate must be a value";
                    DiscountRate_constDouble = new double[] { temp };
                }
            }


            // Call helper function to calculate
            double RuinTime, RuinFlag, RuinSeverity, RuinMaxSeverity, RuinNPV;
            // The call is identical to LantarioRuin, including the fixed 0 and -1, so a given
            // input resolves the same way in both functions.
            byte ret = LantarioRuinFlag.LantarioRuinHelper_LIBCore(DistClaimInterval,
                                                             ClaimInterval_param_is_distr ? new double[] { ClaimInterval_constDouble } : null,
                                                             DistClaimSize,
                                                             ClaimSize_param_is_distr ? new double[] { ClaimSize_constDouble } : null,
                                                             DistInitialReserve,
                                                             InitialReserve_param_is_distr ? new double[] { InitialReserve_constDouble } : null,
                                                             DistPolicyPrice,
                                                             PolicyPrice_param_is_distr ? new double[] { PolicyPrice_constDouble } : null,
                                                             DistPolicySalesRate,
                                                             PolicySalesRate_param_is_distr ? new double[] { PolicySalesRate_constDouble } : null,
                                                             DistHorizon,
                                                             Horizon_param_is_distr ? new double[] { Horizon_constDouble } : null,
                                                             DividendThreshold_constDouble, DiscountRate_constDouble,
                                                             out RuinTime, out RuinFlag, out RuinSeverity, out RuinMaxSeverity, out RuinNPV,
                                                             0, -1, error_buffer);
            // This is to deal with any errors in the wrapper function.
            if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // Reached only when the native call succeeded, because a zero return byte has already
            // returned the buffer's message. RuinTime, RuinSeverity, RuinMaxSeverity and RuinNPV
            // are filled but not used.
            return RuinFlag;


        }

        /// <summary>
        /// Ignores the culture and returns the same fixed name as Name.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// This class's own static buffer, shared by all LantarioRuinFlag instances and independent
        /// of the other two classes.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }





    /// <summary>
    /// Single-value variant that runs the ruin simulation and returns only RuinMaxSeverity.
    /// Argument handling and the native call match LantarioRuin.
    /// </summary>
    public class LantarioRuinMaxSeverity : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// This is the third declaration of the same native export in this file. The method name
        /// serves as the entry point, so it must stay LantarioRuinHelper_LIBCore, and its parameter
        /// list must match the other two declarations.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern Byte LantarioRuinHelper_LIBCore(string DistClaimInterval, double[]? pConstInterval,
                                                         string DistClaimSize, double[]? pConstClaimSize,
                                                         string DistInitialReserve, double[]? pConstInitialReserve,
                                                         string DistPolicyPrice, double[]? pConstPolicyPrice,
                                                         string DistPolicySalesRate, double[]? pConstPolicySalesRate,
                                                         string DistHorizon, double[]? pConstHorizon,
                                                         double[]? pDividendThreshold, double[]? pDiscountRate,
                                                         out double RuinTime, out double RuinFlag, out double RuinSeverity, out double RuinMaxSeverity, out double RuinNPV,
                                                         int bBreak_ForFundFall, int idTwister, byte[] error_buffer);
        string functionName = "LantarioRuinMaxSeverity";
        public LantarioRuinMaxSeverity()
        {
            // The layout is the same as LantarioRuin: six required arguments and two optional
            // ones, with empty cells kept as empty rather than converted to 0.
            functionParameters = new[] { new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
                                         new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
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
            // Value, since a single output is returned rather than the 5x2 table.
            get { return ParameterType.Value; }
        }

        bool IFunction.Volatile
        {
            // Volatile, so the spreadsheet recalculates this function on every recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int NfuncRows, NfuncCols;
            int ncells = Utils.GetOutputCellsCount(out NfuncRows, out NfuncCols, ref context);

            bool ClaimInterval_param_is_distr = false;
            double ClaimInterval_constDouble = 0;
            string DistClaimInterval;
            // The six required arguments are parsed in the same order as LantarioRuin, with the
            // same messages. The first failing argument ends evaluation.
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

            bool InitialReserve_param_is_distr = false;
            double InitialReserve_constDouble = 0;
            string DistInitialReserve;
            if (!Utils.GetDistributionExpression(parameters[2], out DistInitialReserve, out InitialReserve_param_is_distr, out InitialReserve_constDouble))
            {
                return "Error: InitialReserve is not valid. Please refer to the help file for allowed options";
            }

            bool PolicyPrice_param_is_distr = false;
            double PolicyPrice_constDouble = 0;
            string DistPolicyPrice;
            if (!Utils.GetDistributionExpression(parameters[3], out DistPolicyPrice, out PolicyPrice_param_is_distr, out PolicyPrice_constDouble))
            {
                return "Error: PolicyPrice is not valid. Please refer to the help file for allowed options";
            }

            bool PolicySalesRate_param_is_distr = false;
            double PolicySalesRate_constDouble = 0;
            string DistPolicySalesRate;
            if (!Utils.GetDistributionExpression(parameters[4], out DistPolicySalesRate, out PolicySalesRate_param_is_distr, out PolicySalesRate_constDouble))
            {
                return "Error: PolicySalesRate is not valid. Please refer to the help file for allowed options";
            }

            bool Horizon_param_is_distr = false;
            double Horizon_constDouble = 0;
            string DistHorizon;
            if (!Utils.GetDistributionExpression(parameters[5], out DistHorizon, out Horizon_param_is_distr, out Horizon_constDouble))
            {
                return "Error: Horizon is not valid. Please refer to the help file for allowed options";
            }


            // DividendThreshhold (optional value)
            double[]? DividendThreshold_constDouble = null;
            if (parameters.Count() > 6)
            {
                double temp = 0.0;
                // A seventh argument reported missing still yields a one-element array holding
                // 0.0. A value that cannot be coerced to double returns the error message.
                if (!Utils.param_is_missing(parameters[6])) if (!Utils.coerce_to_double(parameters[6], ref temp))
                        return "Error: DividendThreshold must be a value";
                DividendThreshold_constDouble = new double[] { temp };
            }

            double[]? DiscountRate_constDouble = null;
            if (parameters.Count() > 7)
            {
                // The discount rate is passed only when present and coercible; otherwise null goes
                // to the native call.
                if (!Utils.param_is_missing(parameters[7]))
                {
                    double temp = 0.0;
                    if (!Utils.coerce_to_double(parameters[7], ref temp))
                        return "Error: DiscountRate must be a value";
                    DiscountRate_constDouble = new double[] { temp };
                }
            }


            // Call helper function to calculate
            double RuinTime, RuinFlag, RuinSeverity, RuinMaxSeverity, RuinNPV;
            // The argument list matches LantarioRuin, including bBreak_ForFundFall fixed at 0 and
            // idTwister at -1. The same inputs therefore reach the native routine in all three
            // classes.
            byte ret = LantarioRuinMaxSeverity.LantarioRuinHelper_LIBCore(DistClaimInterval,
                                                             ClaimInterval_param_is_distr ? new double[] { ClaimInterval_constDouble } : null,
                                                             DistClaimSize,
                                                             ClaimSize_param_is_distr ? new double[] { ClaimSize_constDouble } : null,
                                                             DistInitialReserve,
                                                             InitialReserve_param_is_distr ? new double[] { InitialReserve_constDouble } : null,
                                                             DistPolicyPrice,
                                                             PolicyPrice_param_is_distr ? new double[] { PolicyPrice_constDouble } : null,
                                                             DistPolicySalesRate,
                                                             PolicySalesRate_param_is_distr ? new double[] { PolicySalesRate_constDouble } : null,
                                                             DistHorizon,
                                                             Horizon_param_is_distr ? new double[] { Horizon_constDouble } : null,
                                                             DividendThreshold_constDouble, DiscountRate_constDouble,
                                                             out RuinTime, out RuinFlag, out RuinSeverity, out RuinMaxSeverity, out RuinNPV,
                                                             0, -1, error_buffer);
            // This is to deal with any errors in the wrapper function.
            if (ret == 0) { return Utils.ReturnErrorStr(ref error_buffer); }

            // Returned only after a nonzero return byte. The other four outputs are filled by the
            // call and then dropped.
            return RuinMaxSeverity;


        }

        /// <summary>
        /// The culture argument is ignored, so the name matches Name in every locale.
        /// </summary>
        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
        #endregion

        /// <summary>
        /// This class's own static buffer, sized by Utils.ERROR_BUFFERS_SIZE and shared by all
        /// LantarioRuinMaxSeverity instances.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }

}
