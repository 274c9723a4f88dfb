/*
 * Wraps a two-argument native routine as a spreadsheet function that returns a single double.
 * Evaluate reads x through CDigitsArray.InitSingleDimArray and alpha through
 * CDigitsArray.InitArray, and each conversion has its own error text. It passes both arrays with
 * their element counts to LantarioDirichletProb_Core and returns the double that routine writes
 * out. A return other than 1 turns the shared static error buffer into the cell's text instead.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;

namespace CyvaTra
{
    /// <summary>
    /// This type defines a custom function object.
    /// </summary>
    public class LantarioDirichletProb : ICustomFunction
    {
        private readonly ParameterInfo[] functionParameters;

        /// <summary>
        /// Both counts are passed separately, and this wrapper never compares x_count with
        /// alpha_count; a success is signalled by a return of 1.
        /// </summary>
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioDirichletProb_Core(out double rc, double[] x, int x_count, double[] alpha, int alpha_count, byte[] error_buffer);

        /// <summary>
        /// The buffer is static and shared by all instances; it is read through
        /// Utils.ReturnErrorStr only after a failed native call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioDirichletProb";

        public LantarioDirichletProb()
        {
            this.functionParameters = new ParameterInfo[]{
                new ParameterInfo(ParameterType.AnyScalarOrArray, ParameterAttributes.Required){ConvertEmptyValueToZero = false},
                new ParameterInfo(ParameterType.AnyScalarOrArray, ParameterAttributes.Required){ConvertEmptyValueToZero = false}};

        }

        public string Name
        {
            get
            {
                return this.functionName;
            }
        }

        ParameterInfo[] IFunction.Parameters
        {
            get
            {
                return this.functionParameters;
            }
        }

        ParameterType IFunction.ReturnType
        {
            get
            {
                return ParameterType.Double;
            }
        }

        /// <summary>
        /// Because the function is not volatile, the spreadsheet does not force it to be evaluated
        /// on every recalculation.
        /// </summary>
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            int iCount = 0, jCount = 0;
            int cellsToGenerate = Utils.GetOutputCellsCount(out iCount, out jCount, ref context);

 
            double[] x_arr;
            int x_count;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out x_arr, out x_count))
            {
                return "Error: x is not valid";
            }

            double[] alpha_arr;
            int alpha_1d_count, alpha_dim1, alpha_dim2;
            // Unlike LantarioDirichlet, the dimensions read here are not restricted, so a 2x3
            // block is accepted and passed on with its 1-D count.
            if (!CDigitsArray.InitArray(parameters[1], out alpha_arr, out alpha_1d_count, out alpha_dim1, out alpha_dim2, false))
            {
                return "Error: {a} must be a valid array!";
            }

            double rc_val;
            // rc_val is returned only when the call reports 1; on any other result it is never
            // read.
            if (1 != LantarioDirichletProb_Core(out rc_val, x_arr, x_count, alpha_arr,  alpha_1d_count, error_buffer))
            {
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            return (ParameterValue)rc_val;
            
        }

        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return this.functionName;
        }
    }
}
