/*
 * Volatile array function that fills a one-dimensional run of the output range with values from
 * the native LantarioTimeSMEPoisson_Core. Its inputs are an array of mean values, a spread
 * multiplier and a correlation factor. Evaluate reads the output shape and takes the longer axis
 * as the output length. It validates the inputs, preallocates rc with that length and calls the
 * core with the default twister (-1). The results are then copied along the chosen axis into a
 * CellValue grid. A zero return from the core yields the text from the static error buffer
 * instead.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioTimeSMEPoisson : ICustomFunction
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
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            /* get the output as an array */
            int row_len, col_len;
            int output_length = Utils.GetOutputCellsCount(out row_len, out col_len, ref context);
            int rowStep = 0, colStep = 0;
            // A tie, including a single cell, fills a column. For a 1x6 range, output_length
            // becomes 6 and colStep 1. For a 3x3 range, only the three cells of the first column
            // are filled.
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

            // get the mean values
            double[] p; Int32 p_len;
            // The mean-value count is passed to the core as p_len and is not compared with
            // output_length here.
            if (!CDigitsArray.InitArray(parameters[0], out p, out p_len, false))
            {
                return "Error: MeanValues must be a valid array";
            }

            // get spread multiplier
            double SpreadMultiplier = 0.0;
            // Checking for a missing argument before coercing it gives an absent value and a
            // non-numeric value different messages.
            if (Utils.param_is_missing(parameters[1]))
                return "Error: SpreadMultiplier is not defined";
            if (!Utils.coerce_to_double(parameters[1], ref SpreadMultiplier))
                return "Error: SpreadMultiplier must be a value";

            // get correlation
            double CorrFactor = 0.0;
            if (Utils.param_is_missing(parameters[2]))
                return "Error: CorrelationFactor is not defined";
            if (!Utils.coerce_to_double(parameters[2], ref CorrFactor))
                return "Error: CorrelationFactor must be a value";

            // get the results as an array
            int res;
            // rc is sized to output_length, which is passed as rc_len so the core knows how many
            // elements to fill.
            double[] rc = new double[output_length];
            // The -1 selects the default twister, per the import's comment.
            res = LantarioTimeSMEPoisson_Core(
                rc, output_length,        //!< [out] variable where the results will be returned
                p, p_len,		//!< [in] arrays
                ref SpreadMultiplier,               //!< [in] params
                ref CorrFactor,
                -1,                           //!< [in] the object Id, or -1: the default twister
                error_buffer);
            if (res == 0)
                return Utils.ReturnErrorStr(ref error_buffer);

            // The grid matches the full output range, but only cells along the chosen axis receive
            // values.
            CellValue[,] val = new CellValue[row_len, col_len];
            int a = 0, b = 0;
            for (int i = 0; i < output_length; ++i)
            {
                // Exactly one of rowStep and colStep is 1; for example, a 4x1 range writes [0,0],
                // [1,0], [2,0] and [3,0].
                val[a, b] = rc[i];
                a += rowStep;
                b += colStep; ;
            }
            return val;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioTimeSMEPoisson_Core(double[] rc, Int32 rc_len, //!< [out] variable where the results will be returned
            double[] MeanValues, Int32 MeanValues_len,
            ref double SpreadMultiplier, ref double CorrelationFactor,               //!< [in] parameters
            Int32 idTwister = -1,                         //!< [in] the object Id, or -1: the default twister
            byte[] error_bufer = null);

        private string functionName = @"LantarioTimeSMEPoisson";

        #region Static properties and methods

        /// <summary>
        /// Static and shared by all instances, and read immediately after a failing core call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
        #endregion
        #endregion
        public LantarioTimeSMEPoisson()
        {
            // All three arguments are required, in the order Evaluate indexes them, and empty
            // cells are not converted to zero.
            this.functionParameters = new ParameterInfo[] {
			    new ParameterInfo(  ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
		        new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
		        new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }
        readonly ParameterInfo[] functionParameters;
    }
}
