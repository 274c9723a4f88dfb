/*
 * Spreadsheet functions that each fit one two-variable copula to a block of paired observations
 * and return, in a single cell, a formula text carrying the fitted parameters together with
 * goodness-of-fit statistics. Each Evaluate checks that it was entered in one cell, reads the data
 * array and two optional flags, and insists that the dimension holding the variables is exactly 2.
 * Data laid out in rows is rearranged in place. A shared helper then supplies the parameters and
 * four statistics, and a native call can replace the parameters when uncertainty is requested. The
 * formula text is cached with the statistics under the caller's address and returned with them.
 * The four classes differ mainly in copula code, native entry point, argument typing, volatility
 * and the arguments written into the formula text.
 */
using System;
using DevExpress.Spreadsheet.Functions;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using MRLic;

namespace CyvaTra
{
    #region Copula Bivariate Fit Objects
    /// <summary>
    /// Spreadsheet function that fits a Frank copula to paired data in two columns (or two rows)
    /// and returns a LantarioCopulaBiFrank formula text together with fit statistics. It must be
    /// entered in a single cell.
    /// </summary>
    public class LantarioCopulaBiFrankFitObject : ICustomFunction
    {
        /// <summary>
        /// Argument descriptions handed to the spreadsheet engine; filled once in the constructor
        /// and never replaced afterwards.
        /// </summary>
        private readonly ParameterInfo[] functionParameters;
        /// <summary>
        /// Receives the native routine's error text when a fit fails; it is static, so one buffer
        /// is shared by every instance and every evaluation of this class.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native Frank fit: writes the parameter and a direction code, takes the flat data and the
        /// observation count, and returns 1 on success; any other value means error_buffer holds
        /// the message. This class calls it only when the uncertainty flag is set.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiFrankFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        public LantarioCopulaBiFrankFitObject()
        {
            // Three arguments: the data block (required), then the Data_In_Rows flag and the
            // uncertainty flag (both optional).
            functionParameters = new ParameterInfo[3];

            // ConvertEmptyValueToZero is off for every argument so an empty cell or omitted value
            // is not silently read as 0.
            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiFrankFitObject";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Volatile, so the engine recalculates this cell on every recalculation, not only when the
        /// data changes.
        /// </summary>
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            // Returns how many cells the formula occupies and fills in the caller's address, which
            // later keys both the statistics cache and the returned fit object.
            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            // The result is one formula text, so a multi-cell entry is refused before any data is
            // read.
            if (outputCellsCount != 1) return "Error: Please select single cell";
            

            // Flattens the first argument into data and reports its value count and shape; any
            // failure ends the call with an error text.
            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int data_count, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");
           

            // Defaults to false, meaning the two variables sit in two columns with one observation
            // per row.
            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                // data_in_rows is only changed when the argument is accepted as a boolean; a false
                // return rejects the whole call.
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            // pairs_num is the dimension that must hold the two variables and directions_num is
            // the number of observations; e.g. a 100x2 block with data_in_rows false gives
            // pairs_num 2 and directions_num 100, while a 2x100 block needs data_in_rows true for
            // the same result.
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
            // Exactly two variables are required; a 100x3 block fails here whatever the flag says.
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                // Reorders the flat array in place before any fit routine reads it, so the row
                // layout is handled here rather than by the callers below.
                Utils.rotate_array_itself(data, rows, columns);
            }
            
            double copula_param;
            int Direction;
            double[] statistics = new double[4];
            
            // Copula code 1 selects Frank in the shared helper, which returns the parameter, the
            // direction as a double and fills the four statistics; the statistics come only from
            // this call, even when the uncertainty branch later replaces the parameters.
            Utils.CopulaBiFit_CalcParamsAndStatistics(1, out copula_param, out double d_Direction, statistics, data, data_count, rows, columns, data_in_rows ? 1 : 0);
            // Truncated to int because the formula text prints the direction as a whole number.
            Direction = (int)d_Direction;
            if (uncertainty) {

                // Reruns the fit natively with the uncertainty flag set, overwriting copula_param
                // and Direction and passing directions_num as the observation count; on any return
                // other than 1 the message in error_buffer is returned instead.
                if (1 != LantarioCopulaBiFrankFitP_Core(out copula_param, out Direction, data, directions_num, 1, error_buffer: error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            string res = "LantarioCopulaBiFrank(";
            string s = "";
            // Writes the parameter with up to 15 digits and trailing zeros dropped, e.g. 2.5
            // rather than 2.500000000000000.
            Utils.dbl_to_str_no_lastzeros(ref s, copula_param, 15);
            // The formula text takes the form LantarioCopulaBiFrank(param<delimiter>Direction).
            // list_delimiter separates the arguments.
            res += s +
                   Utils.list_delimiter + Direction.ToString() + ")";
            // Caches the statistics and formula text under the caller's address before building
            // the result, so the cached entry and the returned object describe the same fit.
            Utils.FitStatsCache_AddCommon_LIBCore(callerAddress, statistics, res);

            // The cell receives an object combining the formula text and the statistics rather
            // than a plain number.
            return Utils.ReturnFitObject(callerAddress, res, statistics);

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    /// <summary>
    /// Gumbel counterpart of the Frank fit object: the same checks and single-cell output, with
    /// copula code 2 and a Gumbel formula text.
    /// </summary>
    public class LantarioCopulaBiGumbelFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native Gumbel fit with the same contract as the Frank one: 1 on success, otherwise the
        /// message is left in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiGumbelFitP_Core(out double rc, out int Direction, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        public LantarioCopulaBiGumbelFitObject()
        {
            functionParameters = new ParameterInfo[3];

            // Unlike the Frank version, the data argument is typed Array only, without Reference.
            functionParameters[0] = new ParameterInfo(ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiGumbelFitObject";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        /// <summary>
        /// Not volatile, so the engine recalculates this cell only when its inputs change.
        /// </summary>
        bool IFunction.Volatile => false;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            if (outputCellsCount != 1) return "Error: Please select single cell";


            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int data_count, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                Utils.rotate_array_itself(data, rows, columns);
            }

            double copula_param;
            int Direction;
            double[] statistics = new double[4];

            // Copula code 2 selects Gumbel in the shared helper; the direction again arrives as a
            // double and is truncated below.
            Utils.CopulaBiFit_CalcParamsAndStatistics(2, out copula_param, out double d_Direction, statistics, data, data_count, rows, columns, data_in_rows ? 1 : 0);
            Direction = (int)d_Direction;
            if (uncertainty)
            {

                // With uncertainty, the native result replaces the helper's parameter and
                // direction, but the helper's statistics are kept.
                if (1 != LantarioCopulaBiGumbelFitP_Core(out copula_param, out Direction, data, directions_num, 1, error_buffer: error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Output form: LantarioCopulaBiGumbel(param<delimiter>Direction).
            string res = "LantarioCopulaBiGumbel(";
            string s = "";
            Utils.dbl_to_str_no_lastzeros(ref s, copula_param, 15);
            res += s +
                   Utils.list_delimiter + Direction.ToString() + ")";
            Utils.FitStatsCache_AddCommon_LIBCore(callerAddress, statistics, res);

            return Utils.ReturnFitObject(callerAddress, res, statistics);

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    /// <summary>
    /// Normal copula fit object: single-cell output like the Frank version, but the fit yields one
    /// parameter and no direction.
    /// </summary>
    public class LantarioCopulaBiNormalFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native Normal fit has no Direction output; it returns 1 on success and otherwise leaves
        /// the message in error_buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiNormalFitP_Core(out double rc, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        

        public LantarioCopulaBiNormalFitObject()
        {
            functionParameters = new ParameterInfo[3];

            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiNormalFitObject";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            if (outputCellsCount != 1) return "Error: Please select single cell";


            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int data_count, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                Utils.rotate_array_itself(data, rows, columns);
            }

            double copula_param;
            double[] statistics = new double[4];

            // Copula code 3; d_Direction is still filled by the helper but takes no part in the
            // Normal formula text.
            Utils.CopulaBiFit_CalcParamsAndStatistics(3, out copula_param, out double d_Direction, statistics, data, data_count, rows, columns, data_in_rows ? 1 : 0);
            if (uncertainty)
            {

                // Only copula_param is overwritten by the uncertainty fit; the statistics remain
                // those of the helper call.
                if (1 != LantarioCopulaBiNormalFitP_Core(out copula_param, data, directions_num, 1, error_buffer: error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Output form: LantarioCopulaBiNormal(param).
            string res = "LantarioCopulaBiNormal(";
            string s = "";
            // e.g. a fitted parameter of 0.6 yields LantarioCopulaBiNormal(0.6).
            Utils.dbl_to_str_no_lastzeros(ref s, copula_param, 15);
            res += s;
            
            res += ")";
            Utils.FitStatsCache_AddCommon_LIBCore(callerAddress, statistics, res);

            return Utils.ReturnFitObject(callerAddress, res, statistics);

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    /// <summary>
    /// Student T copula fit object. It returns LantarioCopulaBiT with two values, Nu and
    /// Covariance, instead of a parameter and a direction.
    /// </summary>
    public class LantarioCopulaBiTFitObject : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Native Student T fit writes Nu and Covariance in place of a parameter and a direction.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioCopulaBiTFitP_Core(out double Nu, out double Covariance, double[] data, int PairsCount, int uncertainty, int idTwister = -1, byte[] error_buffer = null);

        

        public LantarioCopulaBiTFitObject()
        {
            functionParameters = new ParameterInfo[3];

            functionParameters[0] = new ParameterInfo(ParameterType.Reference | ParameterType.Array, ParameterAttributes.Required)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[1] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
            functionParameters[2] = new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional)
            {
                ConvertEmptyValueToZero = false
            };
        }

        #region ICustomFunction Members
        private string functionName = "LantarioCopulaBiTFitObject";
        public string Name => functionName;
        #endregion

        #region IFunction Members

        ParameterInfo[] IFunction.Parameters => functionParameters;

        ParameterType IFunction.ReturnType => ParameterType.Value;
        bool IFunction.Volatile => true;

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int rowsCount, columnsCount, outputCellsCount;
            string callerAddress;

            outputCellsCount = Utils.GetOutputCellsCount(out callerAddress, out rowsCount, out columnsCount, ref context);

            if (outputCellsCount != 1) return "Error: Please select single cell";


            if (!CDigitsArray.InitArray(parameters[0], out double[] data, out int data_count, out int rows, out int columns, true))
                return Utils.ReturnErrorStr("Error: data must be a valid array!");


            bool data_in_rows = false;
            // Verify parameters
            if (parameters.Count > 1)
            {
                if (!Utils.GetDefaultArgBool(parameters[1], ref data_in_rows))
                    return "Error: Uncertainty must boolean";
            }
            bool uncertainty = false;
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref uncertainty))
                    return "Error: Uncertainty must boolean";
            }
            int pairs_num = data_in_rows ? rows : columns;
            int directions_num = data_in_rows ? columns : rows;
            if (pairs_num != 2)
            {
                if (data_in_rows)
                    return "Error: For Data_In_Rows=true {data} array must contain 2 rows";
                else
                    return "Error: For Data_In_Rows=false {data} array must contain 2 columns";
            }
            if (data_in_rows)
            {
                Utils.rotate_array_itself(data, rows, columns);
            }

            double Nu;
            double Covariance;
            double[] statistics = new double[4];

            // Copula code 4; the helper's two out slots receive Nu and Covariance instead of a
            // parameter and a direction.
            Utils.CopulaBiFit_CalcParamsAndStatistics(4, out Nu, out Covariance, statistics, data, data_count, rows, columns, data_in_rows ? 1 : 0);
            if (uncertainty)
            {

                // Uncertainty overwrites both Nu and Covariance, while the statistics stay from
                // the helper call.
                if (1 != LantarioCopulaBiTFitP_Core(out Nu, out Covariance, data, directions_num, 1, error_buffer: error_buffer))
                {
                    return Utils.ReturnErrorStr(ref error_buffer);
                }
            }
            // Builds LantarioCopulaBiT(Nu<delimiter>Covariance); e.g. Nu 4 and Covariance 0.35
            // with a comma delimiter give LantarioCopulaBiT(4,0.35).
            string res = "LantarioCopulaBiT(";
            string s = "";
            Utils.dbl_to_str_no_lastzeros(ref s, Nu, 15);
            // Nu goes through the 15-digit trimmed formatter, while Covariance is written with its
            // default ToString.
            res += s +
                   Utils.list_delimiter + Covariance.ToString() + ")";
            Utils.FitStatsCache_AddCommon_LIBCore(callerAddress, statistics, res);

            return Utils.ReturnFitObject(callerAddress, res, statistics);

        }

        #endregion

        #region ICustomFunction Members
        string IFunction.GetName(System.Globalization.CultureInfo culture) => functionName;
        #endregion
    }
    #endregion
}
