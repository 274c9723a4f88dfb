using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Volatile array function that fills a single row or column with a correlated series generated
    /// by the native core.
    /// </summary>
    public class LantarioTimeSME2Perc : ICustomFunction
    {
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        #region IPolymorphicFunction Members

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return functionParameters;
            }
        }
        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Array;
            }
        }
        bool IFunction.Volatile
        {
            get
            {
                return true;
            }
        }
        /// <summary>
        /// The output length comes from the longer side of the selected range. Percentile arrays
        /// must match that length.
        /// </summary>
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            /* get the output as an array */
            int row_len, col_len;
            int output_length = Utils.GetOutputCellsCount(out row_len, out col_len, ref context);
            int rowStep = 0, colStep = 0;
            // A tie, including a single cell, fills a column. For a 5x1 range, output_length
            // becomes 5 and a advances.
            if (row_len >= col_len)
            {
                output_length = row_len;
                rowStep = 1;
            }
            else
            {
                output_length = col_len;
                colStep = 1;
            }

            // get p1
            double p1 = 0.0;
            if (Utils.param_is_missing(parameters[0]))
                return "Error: p1 is not defined";
            if (!Utils.coerce_to_double(parameters[0], ref p1))
                return "Error: p1 must be a value";

            // get p2
            double p2 = 0.0;
            if (Utils.param_is_missing(parameters[1]))
                return "Error: p2 is not defined";
            if (!Utils.coerce_to_double(parameters[1], ref p2))
                return "Error: p2 must be a value";

            // get percentiles1
            double[] percentiles1; Int32 percentiles1_len;
            if (!CDigitsArray.InitArray(parameters[2], out percentiles1, out percentiles1_len, false))
            {
                return "Error: Percentiles1 must be a valid array";
            }
            // percentiles1_len must equal the output count. With 5 cells selected, each percentile
            // array needs 5 entries.
            if (output_length != percentiles1_len)
                return "Error: Percentiles1 length must be equal to output length";

            // get percentiles2
            double[] percentiles2; Int32 percentiles2_len;
            if (!CDigitsArray.InitArray(parameters[3], out percentiles2, out percentiles2_len, false))
            {
                return "Error: Percentiles2 must be a valid array";
            }
            if (output_length != percentiles2_len)
                return "Error: Percentiles2 length must be equal to output length";

            // get NegativeAllowed
            Boolean NegativeAllowed = false;
            // The boolean is passed to the core as 1 or 0, because the native side takes an Int32
            // by reference.
            if (!Utils.GetDefaultArgBool(parameters[4], ref NegativeAllowed))
                return "Error: NegativeAllowed is not valid";

            // get correlation
            double CorrFactor = 0.0;
            if (Utils.param_is_missing(parameters[5]))
                return "Error: CorrelationFactor is not defined";
            if (!Utils.coerce_to_double(parameters[5], ref CorrFactor))
                return "Error: CorrelationFactor must be a value";

            // get the results as an array
            int res;
            double[] rc = new double[output_length];
            int intNegativeAllowed = NegativeAllowed ? 1 : 0;
            // The -1 selects the default twister in the core. rc is preallocated with output_length
            // elements for the core to fill.
            res = LantarioTimeSME2Perc_Core(
                rc, output_length,        //!< [out] variable where the results will be returned
                ref p1, ref p2,               //!< [in] params
                percentiles1, percentiles2,   //!< [in] arrays
                percentiles1_len,             //!< [in] the length of the other arrays
                ref intNegativeAllowed, ref CorrFactor,               //!< [in] parameters
                -1,                           //!< [in] the object Id, or -1: the default twister
                error_buffer);
            if (res == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
            {
                // The array covers the whole selected block, but only the first row or column is
                // written. In a 3x4 selection, only one line of 4 cells is filled.
                CellValue[,] val = new CellValue[row_len, col_len];
                int a = 0, b = 0;
                for (int i = 0; i < output_length; ++i)
                {
                    // Exactly one of rowStep and colStep is 1, so the index moves along a single axis.
                    val[a, b] = rc[i];
                    a += rowStep;
                    b += colStep; ;
                }
                return val;
            }
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSME2Perc_Core(double[] rc, int rc_len, //!< [out] variable where the results will be returned
            ref double p1, ref double p2,               //!< [in] params
            double[] percentiles1, double[] percentiles2,   //!< [in] arrays
            Int32 percentiles_len,                 //!< [in] the length of the other arrays
            ref Int32 NegativeAllowed, ref double CorrFactor,               //!< [in] parameters
            Int32 idTwister = -1,                         //!< [in] the object Id, or -1: the default twister
            byte[] error_bufer = null); 

        private string functionName = @"LantarioTimeSME2Perc";

        #region Static properties and methods

        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion
        #endregion
        /// <summary>
        /// The arguments are p1, p2, two percentile arrays, the negative-allowed flag and the
        /// correlation factor. All are required.
        /// </summary>
        public LantarioTimeSME2Perc()
        {
            /* double p1, double p2, array percentiles1, array percentiles2, boolean negativeAllowed, double correlationFactor */

            this.functionParameters = new ParameterInfo[] {
			    new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
		        new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
		        new ParameterInfo(  ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			    new ParameterInfo(  ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }
		readonly ParameterInfo[] functionParameters;
	}
}
