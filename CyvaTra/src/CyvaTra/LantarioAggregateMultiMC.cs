/*
 * Exposes a volatile spreadsheet function that gets an aggregate result for several frequency and
 * severity distribution pairs from one native call. Evaluate reads the two expression arrays and
 * requires them to have the same length. It optionally reads a square correlation matrix sized to
 * that pair count, plus a timeout, and then fills one value per output cell. A single cell gets a
 * scalar, with infinity sentinels mapped to Utils constants; larger blocks get their values laid
 * out row by row.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;

namespace CyvaTra
{
    public class LantarioAggregateMultiMC : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        public LantarioAggregateMultiMC()
        {
            // The first three arguments accept a value or an array; the last two are references.
            functionParameters = new ParameterInfo[]{
            new ParameterInfo(ParameterType.Value | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value | ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value | ParameterType.Array, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Reference, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }
            };
        }

        string functionName = "LantarioAggregateMultiMC";

        public string Name
        {
            get { return functionName; }
        }

        #region Core Declarations

        /// <summary>
        /// PairsCount is the number of entries Evaluate puts in each string array. CorrMatrix is
        /// the flattened matrix or null. pTimeOut stays null when the formula has fewer than four
        /// arguments.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioAggregateMultiMC_LIBCore(double[] rc,
                                                               int rc_len,
                                                               string[] lpstrFrequencyArray,
                                                               string[] lpstrSeverityArray,
                                                               int PairsCount,
                                                               double[] CorrMatrix,
                                                               double[] pTimeOut,
                                                               int idTwister = -1,
                                                               byte[] error_bufer = null);

        #endregion others

        /// <summary>
        /// Shared by all calls through this class; the native call writes its failure text here.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #region IFunction Members


        ParameterInfo[] IFunction.Parameters
        {
            get { return functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Reference; }
        }

        bool IFunction.Volatile
        {
            // Volatile: recalculated on every sheet recalculation.
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            //INPUTS -------------------------------------------------------------------------------
            //--------------------------------------------------------------------------------------       
            string[] frequencyDistrArray;
            // Both a false return and a null array are rejected with the same message.
            if (!Utils.GetDistributionsArrayOnly(parameters[0], out frequencyDistrArray))
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");
            if (frequencyDistrArray == null)
                return Utils.ReturnErrorStr("Error: Frequency Distributions array is not valid");

            string[] severityDistrArray;
            if (!Utils.GetDistributionsArrayOnly(parameters[1], out severityDistrArray))
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");
            if (severityDistrArray == null)
                return Utils.ReturnErrorStr("Error: Severity Distributions array is not valid");

            // Pairs are matched by position, so both arrays must have the same length; n is then
            // the pair count passed to the library.
            if (frequencyDistrArray.Length != severityDistrArray.Length)
                return "Error: frequency and severity distributions numbers must be equal";
            int n = frequencyDistrArray.Length;

            double[] pCorr = null;
            if (parameters.Count > 2)
            {
                if (!Utils.param_is_missing(parameters[2]))
                {
                    int rows; int col;
                    int cols;

                    // InitArray flattens the matrix into pCorr. col must equal cols and must also
                    // equal n, so with three pairs both must be 3.
                    if (!CDigitsArray.InitArray(parameters[2], out pCorr, out rows, out col, out cols, false))
                    {
                        return "Error: corr_matrix is not valid";
                    }
                    if (col != cols)
                    {
                        return "Error: corr_matrix must be square";
                    }
                    if (col != n)
                    {
                        return "Error: corr_matrix size must be equal to functions count";
                    }
                }
            }

            double[] pTimeOut = null;
            if (parameters.Count > 3)
            {
                // No failure check is made here; whatever READ_AND_CORRECT_AGGTIMEOUT leaves in
                // pTimeOut is passed on.
                Utils.READ_AND_CORRECT_AGGTIMEOUT(parameters[3], out pTimeOut);
            }

            //VALUES DETERMINATION FROM SHEET LINK --------------------------------------------------------------
            //------------------------------------------------------------------------------------------------------
            int nn = 1;
            int nn2 = 1;
            int array_size = Utils.GetOutputCellsCount(out nn, out nn2, ref context);

            byte call_result = 0;
            double[] _arr = new double[array_size];
            call_result = LantarioAggregateMultiMC_LIBCore(_arr,
                                                 array_size,
                                                 frequencyDistrArray,
                                                 severityDistrArray,
                                                 n,
                                                 pCorr,
                                                 pTimeOut,
                                                 -1,
                                                 error_buffer);

            // 0 means failure, and the message is read from the shared error_buffer.
            if (call_result == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }
            else if (array_size == 1)
            {
                // Single cell: double.MaxValue and double.MinValue map to the positive and
                // negative infinity results before is_infinity is tried, and a plain double is
                // returned instead of a 1x1 block.
                if (_arr[0] == double.MaxValue)
                    return Utils.INFINITE_POSITIVE;
                else if (_arr[0] == double.MinValue)
                    return Utils.INFINITE_NEGATIVE;
                else if (Utils.is_infinity(_arr[0]))
                    return Utils.INFINITE_ALL;
                else return _arr[0];
            }

            // Row-major fill through return_distrib_value: in a 2x2 block, _arr[0] and _arr[1]
            // fill row 0, and _arr[2] and _arr[3] fill row 1.
            CellValue[,] _ret = new CellValue[nn, nn2];
            int ii = 0;
            for (int j = 0; j < nn; j++)
            {
                for (int k = 0; k < nn2; k++)
                    _ret[j, k] = Utils.return_distrib_value(_arr[ii++]);
            }
            return _ret;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        #endregion  others
    }
}
