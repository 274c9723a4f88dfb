/*
 * Declares the spreadsheet function LantarioDiscreteFitProb10 together with the signature of a
 * native routine of the same name in ModelRisk_CoreForLIB.dll. That routine's parameters match
 * LantarioDiscreteFitProb_Core. The class reports a Number return type, is volatile, and answers
 * to the name held in functionName.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    /// <summary>
    /// Registered with the same argument layout as LantarioDiscreteFitProb.
    /// </summary>
    public class LantarioDiscreteFitProb10 : ICustomFunction
    {
        /// <summary>
        /// Declared with the x values and their count, the data and its size, optional Min, Max and
        /// Increment arrays, the FillGaps and Uncertainty flags, a Cumulative array, then optional
        /// bounds, min, max, shift, twister id and error buffer.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDiscreteFitProb10_Core
            (out double rc,
             double[] x, Int32 x_count,
             double[] data, Int64 sz,
             double[] pMinValue,
             double[] pMaxValue,
             double[] pIncrement,
             int FillGaps,
             int Uncertainty,
             Int32[] pCumulative,
             Int32[] pBoundsMode = null,
             double[] pMin = null,
             double[] pMax = null,
             double[] pShiftValue = null,
             int idTwister = -1,
             byte[] error_bufer = null);

        private string functionName = "LantarioDiscreteFitProb10";

        ParameterInfo[] functionParameters;

        /// <summary>
        /// Sized by Utils.ERROR_BUFFERS_SIZE and shared by all instances of this class.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        /// <summary>
        /// Index of the Cumulative slot, since indices 0 to 6 hold x, data, Min, Max, Increment,
        /// FillGaps and Uncertainty.
        /// </summary>
        public static int BaseParametersCount = 7; //new parameters must me attached after FillGaps, Uncertainty, U as they are common to all distributions

        public LantarioDiscreteFitProb10()
        {
            // x and data are required arrays; the next eight numbers may be omitted, and empty
            // cells are not turned into 0.
            functionParameters = new ParameterInfo[] {
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Array, ParameterAttributes.None) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false},
                    new ParameterInfo(ParameterType.Number, ParameterAttributes.OmitArgument) {ConvertEmptyValueToZero  = false}
                };
        }

        public string Name
        {
            get { return this.functionName; }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get { return this.functionParameters; }
        }

        ParameterType IFunction.ReturnType
        {
            get { return ParameterType.Number; }
        }

        /// <summary>
        /// Volatile, so the function is re-evaluated on every recalculation.
        /// </summary>
        bool IFunction.Volatile
        {
            get { return true; }
        }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            // Returns TRUE without reading any arguments or calling
            // LantarioDiscreteFitProb10_Core.
            return true;
        }
        string IFunction.GetName(CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
