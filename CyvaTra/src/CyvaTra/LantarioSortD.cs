/*
 * Exposes a native sort as a spreadsheet array function, with LantarioSortD_LIBCore doing the
 * ordering. Evaluate turns the input into a native values array and requires an output range of
 * the same shape. It reads Line and an optional DataInRows flag, creates a native result array of
 * equal size and passes both to the native routine. It then copies each result element back as a
 * number or UTF-16 text. Every return taken after the input array exists destroys it, and the
 * result array is destroyed after its last read.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using DevExpress.Spreadsheet.Functions;
using DevExpress.Spreadsheet;
using System.Runtime.InteropServices;

namespace CyvaTra
{
    public class LantarioSortD : ICustomFunction
    {
        /// <summary>
        /// StdCall entry point that writes the reordered elements into pResultArray; a 0 return is
        /// handled as failure, and error_buffer then carries the message.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("ModelRisk_CoreForLIB.dll",
                    CharSet = System.Runtime.InteropServices.CharSet.Unicode,
                    CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        public extern static byte LantarioSortD_LIBCore(IntPtr pResultArray,
                                                           IntPtr pValuesArray,
                                                           int rows, int cols,
                                                            int Line,
                                                           int DataInRows,
                                                           byte[] error_buffer = null,
                                                           int error_len = 0);

        private readonly ParameterInfo[] functionParameters = new ParameterInfo[] {
            new ParameterInfo(ParameterType.Array) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value) { ConvertEmptyValueToZero = false },
            new ParameterInfo(ParameterType.Value, ParameterAttributes.Optional) { ConvertEmptyValueToZero = false }};

        string functionName = "LantarioSortD";
        public LantarioSortD()
        { }

        public string Name { get { return functionName; } }

        ParameterInfo[] IFunction.Parameters { get { return functionParameters; } }

        ParameterType IFunction.ReturnType { get { return ParameterType.Array; } }

        bool IFunction.Volatile { get { return false/*isVolatile*/; } }

        ParameterValue IFunction.Evaluate(IList<ParameterValue> parameters, EvaluationContext context)
        {

            int out_rws, out_cls;
            // Only out_rws and out_cls are used; the cell count it returns is dropped.
            Utils.GetOutputCellsCount(out out_rws, out out_cls, ref context);


            IntPtr pValues = System.IntPtr.Zero;


            int rws_values;
            int cls_values;

            // pValues is native memory from here on. A failed conversion returns before anything
            // needs freeing.
            if (!Utils.parameter_to_LantarioValuesArray(out pValues, parameters[0], out rws_values, out cls_values))
            {
                return "Error: values array is not valid";
            }

            // Input and output must match in both dimensions; a 3×5 input fits only a 3×5 range.
            if (out_rws != rws_values || out_cls != cls_values)
            {
                Utils.LantarioValuesArray_Destroy(pValues);
                return "Error: Source and output arrays must be of same size";
            }

            int Line = 0;
            // Line only has to convert to an integer here.
            if (!Utils.coerce_to_int(parameters[1], ref Line))
            {
                Utils.LantarioValuesArray_Destroy(pValues);
                return "Error: Line must be an positive integer <= number of sorted columns/rows";
            }

            bool DataInRows = false;
            // Without a third argument DataInRows stays false; it is sent to native code as 1 or
            // 0.
            if (parameters.Count > 2)
            {
                if (!Utils.GetDefaultArgBool(parameters[2], ref DataInRows))
                {
                    Utils.LantarioValuesArray_Destroy(pValues);
                    return "Error: DataInRows must be TRUE or FALSE (1 or 0)";
                }
            }

            int out_size = rws_values * cls_values;

            // Allocated after all argument checks, so only the native-failure path and the normal
            // end free it.
            IntPtr pResult = Utils.LantarioValueArray_Create(out_size);

            // The error buffer is passed with a length of 200.
            byte success = LantarioSortD_LIBCore(pResult, pValues,
                                            rws_values, cls_values,
                                            Line,
                                            DataInRows ? 1 : 0,
                                            error_buffer, 200);
            if (success == 0)
            {
                Utils.LantarioValuesArray_Destroy(pValues);
                Utils.LantarioValuesArray_Destroy(pResult);
                return Utils.ReturnErrorStr(ref error_buffer);
            }

            CellValue[,] returnValue = new CellValue[out_rws, out_cls];
            int cpt = 0;
            IntPtr pv;
            int typ;
            double p1;
            IntPtr p2;
            for (int r = 0; r < out_rws; r++)
            {
                for (int c = 0; c < out_cls; c++)
                {
                    pv = Utils.LantarioValuesArray_GetElementPtr(pResult, cpt);
                    typ = Utils.LantarioValue_GetType(pv);
                    // Type 0 means a numeric element; other types are read through a string
                    // pointer.
                    if (typ == 0)
                    {
                        p1 = Utils.LantarioValue_GetDouble(pv);
                        // A numeric element equal to double.MinValue becomes a single-space text
                        // cell in the output.
                        if (p1 == double.MinValue)
                        {
                            returnValue[r, c] = " ";
                        }
                        else
                        {
                            returnValue[r, c] = p1;
                        }
                    }
                    else
                    {
                        p2 = Utils.LantarioValue_GetString(pv);
                        // The native UTF-16 text is copied into a managed string, which remains
                        // usable after pResult is freed.
                        returnValue[r, c] = Marshal.PtrToStringUni(p2);
                    }
                    cpt++;
                }
            }

            // Both native arrays are released only after the copy loop finishes, since each
            // element pointer refers into pResult.
            Utils.LantarioValuesArray_Destroy(pValues);
            Utils.LantarioValuesArray_Destroy(pResult);

            return returnValue;
        }

        string IFunction.GetName(CultureInfo culture)
        {
            return functionName;
        }

        private static byte[] error_buffer = new byte[Utils.ERROR_BUFFERS_SIZE];
    }
}
