/*
 * Exposes LantarioCVARp as a spreadsheet custom function. Evaluate turns the first argument into a
 * flat double array and the second into a number p, then hands both to the native
 * LantarioCVARp_Core routine and maps its outcome to a cell value. Invalid input and native
 * failures come back as plain text messages, not as spreadsheet error values.
 */
using DevExpress.Spreadsheet;
using DevExpress.Spreadsheet.Functions;
using DevExpress.XtraSpreadsheet;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq.Expressions;
using System.Runtime.InteropServices;
using System.Xml.XPath;

namespace CyvaTra
{
    public class LantarioCVARp : ICustomFunction
    {
        // delegate to appropriate the C++ implementation
        [DllImport("ModelRisk_CoreForLIB.dll", CharSet = CharSet.Unicode, CallingConvention = CallingConvention.Cdecl)]
        public static extern byte LantarioCVARp_Core(
                            out double rc,
                            double[] data,
                            int data_len,
                            double p,
                            byte[] error_buffer);

        /// <summary>
        /// This buffer is static, so every instance and every call shares it. The native routine
        /// writes its failure message here, and ReturnErrorStr reads it back straight after the
        /// call.
        /// </summary>
        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];

        private string functionName = "LantarioCVARp";

        private readonly ParameterInfo[] functionParameters; // EXCEL function parameters

        public LantarioCVARp()
        {
            // Empty cells stay empty instead of becoming 0, so the conversion helpers in Evaluate
            // see them as empty. The array comes first and p second.
            functionParameters = new ParameterInfo[] {
                new ParameterInfo(ParameterType.Array, ParameterAttributes.Required) { ConvertEmptyValueToZero = false },
                new ParameterInfo(ParameterType.Value, ParameterAttributes.Required) { ConvertEmptyValueToZero = false }
            };
        }

        public string Name { get { return functionName; } }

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
                return ParameterType.Value;
            }
        }
        bool IFunction.Volatile { get { return false; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {
            double[] DataArray;
            int DataArraySize;
            if (!CDigitsArray.InitSingleDimArray(parameters[0], out DataArray, out DataArraySize))
                return Utils.ReturnErrorStr("Error: {DataArray} must be a valid array!");

            // p starts as NaN and keeps that value unless coerce_to_double fills it in.
            double p = double.NaN;
            if (!Utils.coerce_to_double(parameters[1], ref p)) return "Error: p value is not valid";

            double rc;
            // The native routine signals success only by returning 1. Any other byte means
            // error_buffer holds the message. A NaN result is shown as the text N/A, not as a
            // number.
            if (1 != LantarioCVARp_Core(out rc, DataArray, DataArraySize, p, error_buffer))
                return Utils.ReturnErrorStr(ref error_buffer);
            if (double.IsNaN(rc)) return "N/A";

            return rc;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }
    }
}
