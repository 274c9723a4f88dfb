/*
 * Spreadsheet custom function that takes one value and two numeric arrays and passes them to the
 * native LantarioInterpolate_Core, returning its result or an error string. Evaluate coerces the
 * first argument to a double and converts the other two with CDigitsArray.InitArray. It checks
 * that both arrays have the same length, then calls the core with sort flag 1 and the shared
 * static error buffer. If the core returns zero, the buffer's text becomes the cell value. The
 * constructor builds the parameter descriptors that IFunction.Parameters returns.
 */
using DevExpress.Spreadsheet.Functions;
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioInterpolate : ICustomFunction
    {
        /// <summary>
        /// The function name.
        /// </summary>
        public string Name
        {
            get
            {
                return functionName;
            }
        }

        #region IPolymorphicFunction Members

        /// <summary>
        /// Holds three descriptors, and their order is the order Evaluate reads parameters[0], [1]
        /// and [2].
        /// </summary>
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
        /// <summary>
        /// Returning false marks the function as non-volatile for the spreadsheet engine.
        /// </summary>
        bool IFunction.Volatile
        {
            get
            {
                return false;
            }
        }
        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double Value = 0;
            if (!Utils.coerce_to_double(parameters[0], ref Value))
                return "Error: Value is not valid";

            // get the dependent & independent

            double[] Independent; int Independent_len;
            if (!CDigitsArray.InitArray(parameters[1], out Independent, out Independent_len, false))
            {
                return "Error: Independent must be a valid array";
            }

            double[] Dependent; int Dependent_len;
            if (!CDigitsArray.InitArray(parameters[2], out Dependent, out Dependent_len, false))
            {
                return "Error: Dependent must be a valid array";
            }

            // Only one length, data_size, is passed to the core for both arrays, so they must
            // match here; for example, 4 independent and 3 dependent values are rejected.
            if (Independent_len != Dependent_len)
                return "Error: {independent} and {dependent} arrays must be equal";

            // calculate

            // get value
            int data_size = Independent_len;
            byte bRes;
            double rc;
            // The 1 is the Sort argument, which the import's comment documents as 1=sort.
            bRes = LantarioInterpolate_Core(out rc, Value, Independent, Dependent, data_size, 1, error_buffer);
            if (bRes == 0)
            {
                return Utils.ReturnErrorStr(ref error_buffer);

            }
            else
                return rc;
        }
        string IFunction.GetName(System.Globalization.CultureInfo culture)
        {
            return functionName;
        }

        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode)]
        public static extern byte LantarioInterpolate_Core(out double rc,   //!< [out] return value
            double Value,
            double[] Independent,       //!< [in] independnet vector
            double[] Dependent,         //!< [in] dependent vector
            int data_size,              //!< [in] data size
            int Sort,                   //!< [in] 0=don't sort, 1=sort
            byte[] error_bufer = null);

        private string functionName = @"LantarioInterpolate";

        #region Static properties and methods
        
        /// <summary>
        /// Static, so every instance and every call shares one buffer, and its text is read
        /// straight after the failing call.
        /// </summary>
        static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        #endregion
        #endregion
        public LantarioInterpolate()
        {
            // ConvertEmptyValueToZero is false on all three descriptors, so empty cells are not
            // turned into zeros.
            this.functionParameters = new ParameterInfo[] {
			new ParameterInfo(  ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Array,  ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
			new ParameterInfo(  ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false } };
        }
        readonly ParameterInfo[] functionParameters;
    }
}
